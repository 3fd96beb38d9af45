/*
 * Loads the crane category list, pending play data and free-play rows, and caches each under its
 * own key.
 */
using UnityEngine;

public class PlayCraneData
{
	public string crane_id;
	public string prize_id;
	
	/// <summary>
	/// These getters parse on every read; long.Parse throws if the string is null or not numeric.
	/// </summary>
	public long CraneID	{
		get { return long.Parse(crane_id); }
	}
	public long PrizeId {
		get { return long.Parse(prize_id); }
	}
}

//レスポンスクラス
public class ApiCraneIndexResponce : TBaseResponse
{
	public MCraneCategory[] m_crane_category;
	public bool empty_address_flag;
	public PlayCraneData play_crane_data;
	public TUserFreeCranePlay[] t_user_free_crane_play;
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiCraneIndex : ApiRequestBase<ApiCraneIndexResponce>
{
	protected override string GetURL()
	{
		return "crane/index";
	}

	protected override void UpdateGameData (ApiCraneIndexResponce result)
	{
		ApiResponseDB.instance.UpdateCache( "m_crane_category", result.m_crane_category );
		// This entry is later read and cleared by the crane detail request.
		ApiResponseDB.instance.UpdateCache( "play_crane_data", result.play_crane_data );
		ApiResponseDB.instance.UpdateCache( "t_user_free_crane_play", result.t_user_free_crane_play );
	}	
}
