/*
 * Defines a prize row with a float rate and stock count, and a request that caches the returned
 * array of these rows.
 */
using UnityEngine;

//賞品データ
public class MBonusRateInfo
{
	public string	prize_id;
	public string	name;
	public string	thumnail;
	public float	rate;
	public string	stock_cnt;
}

//レスポンスクラス
public class ApiBonusRateInfoResponse : TBaseResponse
{
	public MBonusRateInfo[]	bonus_rate_info;
}

//リクエストクラス
public class ApiBonusRateInfoList : ApiRequestBase<ApiBonusRateInfoResponse>
{
	protected override string GetURL()
	{
		return "crane/get_bonus_rate_info";
	}

	/// <summary>
	/// The cache entry is replaced by the new array, which may be null if the server omits it.
	/// </summary>
	protected override void UpdateGameData(ApiBonusRateInfoResponse result)
	{
		ApiResponseDB.instance.UpdateCache( "bonus_rate_info", result.bonus_rate_info );
	}
}
