/*
 * Fetches the user's crane push list and caches it as a string array.
 */
using UnityEngine;


//レスポンスクラス
public class ApiGetCranePushListResponse : TBaseResponse
{
	public string[] crane_push_list;
}

public class ApiGetCranePushList : ApiRequestBase<ApiGetCranePushListResponse>
{
	protected override string GetURL()
	{
		return "user/get_crane_push_list";
	}

	protected override void UpdateGameData (ApiGetCranePushListResponse result)
	{
		// A null list and an empty list are both cached as null, so readers only need to check for
		// null.
		if( result.crane_push_list != null && result.crane_push_list.Length > 0)
		{
			ApiResponseDB.instance.UpdateCache( "m_crane_push_list", result.crane_push_list );
		}
		else
		{
			ApiResponseDB.instance.UpdateCache( "m_crane_push_list", null );
		}
	}	
}
