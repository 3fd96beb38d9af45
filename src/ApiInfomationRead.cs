/*
 * Tells information/read that an item was read, sending a numeric type and the item id as form
 * fields. The response has no fields beyond the base response.
 */
using UnityEngine;
using LitJson;

public class ApiInfomationReadResponce : TBaseResponse {
}

public class ApiInfomationRead : ApiRequestBase<ApiInfomationReadResponce>
{
	protected override string GetURL ()
	{
		return "information/read";
	}

	public void SetData(int type, string id){
		WWWForm form=new WWWForm ();
		form.AddField ("type", type);
		form.AddField("id",id);
		SetPostData (form);
	}
}
