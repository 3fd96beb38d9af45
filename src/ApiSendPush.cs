/*
 * Builds the request for the user/send_push endpoint. Its form has one field, the crane id as
 * decimal text, which is passed to SetPostData.
 */
using UnityEngine;

/////////////////////////////////////////////////////
//
// CraneGameのプッシュ通知送信
//
/////////////////////////////////////////////////////
public class ApiSendPush : ApiRequestBase<TBaseResponse>
{
	public ApiSendPush () : base () {}

	protected override string GetURL () {
		return "user/send_push";
	}

	public void SetData (long crane_id) {
		WWWForm wwwf = new WWWForm();
		wwwf.AddField ("crane_id", crane_id.ToString());

		SetPostData (wwwf);
	}
}
