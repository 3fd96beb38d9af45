/*
 * Posts a crane id, sent as its decimal text, to cancel that crane's push setting; the response
 * has only base fields.
 */
using UnityEngine;

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiCancelCranePush : ApiRequestBase<TBaseResponse>
{
	protected override string GetURL()
	{
		return "user/cancel_crane_push" ;
	}

	public void SetData( long crane_id)
	{
		WWWForm post = new WWWForm();
		post.AddField("crane_id",crane_id.ToString());
		this.SetPostData(post);
	}	
}
