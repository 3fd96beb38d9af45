/*
 * Fetches the user's stored address from user/get_setting_info. On success, it hands the returned
 * TUserAddress to UserDataManager before any success callback runs.
 */
using UnityEngine;
using LitJson;

public class ApiGetUserAddressResponce : TBaseResponse {
	public TUserAddress t_user_address;
}
public class ApiGetUserAddress : ApiRequestBase<ApiGetUserAddressResponce>
{
	
	protected override string GetURL ()
	{
		return "user/get_setting_info";
	}

	protected override void UpdateGameData(ApiGetUserAddressResponce result){
		UserDataManager.instance.UpdateUserAddress (result.t_user_address);
	}
}
