/*
 * Loads the city list and caches it under m_city.
 */
using UnityEngine;

//都道府県データ
public class MCity
{
	public string	city_id;
	public string	name;
	public string	position;
	
	/// <summary>
	/// Parsed on each read; int.Parse throws on a null or non-numeric id.
	/// </summary>
	public int CityID {
		get { return int.Parse(city_id); }
	}
}

//レスポンスクラス
public class ApiGetCityListResponce : TBaseResponse
{
	public MCity[]	m_city;
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiGetCityList : ApiRequestBase<ApiGetCityListResponce>
{
	protected override string GetURL()
	{
		return "user/get_city_list";
	}

	protected override void UpdateGameData(ApiGetCityListResponce result)
	{
		// Replaces the cached list with the new array, even if it is null.
		ApiResponseDB.instance.UpdateCache( "m_city", result.m_city );
	}
}
