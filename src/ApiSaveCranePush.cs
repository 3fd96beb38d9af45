/*
 * Posts a crane id to user/save_crane_push. The response is the plain base response.
 */
using UnityEngine;
using LitJson;


public class ApiSaveCranePush : ApiRequestBase<TBaseResponse>
{
	protected override string GetURL ()
	{
		return "user/save_crane_push";
	}

	public void SetData (long crane_id)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("crane_id", crane_id.ToString ());
		SetPostData (form);
	}
}
