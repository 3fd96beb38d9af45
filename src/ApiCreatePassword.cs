/*
 * Requests the create_password endpoint with no form data set here, and reads a password string
 * from the response.
 */
using UnityEngine;

//レスポンスクラス
public class ApiCreatePasswordResponce : TBaseResponse
{
	public string password;
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiCreatePassword : ApiRequestBase<ApiCreatePasswordResponce>
{
	protected override string GetURL()
	{
		return "user/create_password";
	}
}
