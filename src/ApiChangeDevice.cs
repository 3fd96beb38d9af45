/*
 * Posts a user name and password to the device change endpoint; the response has only base fields.
 */
using UnityEngine;

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiChangeDevice : ApiRequestBase<TBaseResponse>
{
	protected override string GetURL()
	{
		return "user/change_device";
	}

	public void SetData(
		string user_name,
		string password
	){
		WWWForm post = new WWWForm();
		// Only the name is URL-escaped before it is added to the form, and the password is sent as
		// given.
		post.AddField("name",WWW.EscapeURL(user_name));
		post.AddField("password",password);
		
		this.SetPostData(post);
	}

}
