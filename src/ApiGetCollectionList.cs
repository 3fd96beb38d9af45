/*
 * Requests a page of won prizes starting after a given id. On success it joins the three per-crane
 * prize arrays, gives each prize a user prize id matched from the used-prize list, and caches both
 * lists. Matching relies on the field last_t_user_prize_list, which is set before the Select and
 * shrinks with each match, so the order of prizes decides which entry each one gets.
 */
using UnityEngine;
using System;
using System.Linq;

//クレーンプライズ用の使用済みプライズデータ
public class TUserPrizeList
{
	public string user_prize_id;
	public string user_id;
	public string crane_id;
	public string prize_id;
	public string crane_type;
	public string name;
	public string tel;
	public string zipcode;
	public string address;
	public string send_flag;
	public string send_date;
	public string create_date;
	public string update_date;
	/// <summary>
	/// Each getter parses on every read, so a null or malformed field throws only when it is read.
	/// </summary>
	public long UserPrizeId
	{
		get { return long.Parse(user_prize_id); }
	}
	public long UserId
	{
		get { return long.Parse(user_id); }
	}
	public long CraneId
	{
		get { return long.Parse(crane_id); }
	}
	public long PrizeId
	{
		get { return long.Parse(prize_id); }
	}
	public long CraneType
	{
		get { return long.Parse(crane_type); }
	}
	public int SendFlag
	{
		get { return int.Parse(send_flag); }
	}
	public DateTime SendDate
	{
		get { return DateTime.ParseExact(send_date, "yyyy-MM-dd HH:mm:ss", null); }
	}
	public DateTime CreateDate
	{
		get { return DateTime.ParseExact(create_date, "yyyy-MM-dd HH:mm:ss", null); }
	}
	public DateTime UpdateDate
	{
		get { return DateTime.ParseExact(update_date, "yyyy-MM-dd HH:mm:ss", null); }
	}
}
//レスポンスクラス
public class ApiGetCollectionListResponce : TBaseResponse
{
	//１円クレーンで獲得したプライズ一覧
	public MCranePrize[] m_crane_1_prize;
	//メダルクレーンで獲得したプライズ一覧
	public MCranePrize[] m_crane_2_prize;
	//大穴クレーンで獲得したプライズ一覧
	public MCranePrize[] m_crane_3_prize;
	//使用済みプライズ一覧
	public TUserPrizeList[] t_user_prize_list;
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiGetCollectionList : ApiRequestBase<ApiGetCollectionListResponce>
{
	
	protected override string GetURL()
	{
		return "collection/list";
	}
	
	/// <summary>
	/// startId is posted as last_id, and count is posted as its decimal text.
	/// </summary>
	public void SetData(string startId, int count)
	{
		WWWForm post = new WWWForm();
		post.AddField("last_id", startId);
		post.AddField("count", count.ToString());
		this.SetPostData(post);
	}
	
	protected override void UpdateGameData(ApiGetCollectionListResponce result)
	{
		//ResponseDBに格納
		last_t_user_prize_list = result.t_user_prize_list;
		// Concat throws ArgumentNullException if any of the three arrays is null, so all three
		// must be present, even if empty; the joined order is type 1, type 2, then type 3.
		MCranePrize[] wonPrizes = result.m_crane_1_prize.Concat(result.m_crane_2_prize).ToArray();
		wonPrizes = wonPrizes.Concat(result.m_crane_3_prize).ToArray();
		// The lambda reads the field again on each call, and ToArray runs the calls in order, so
		// each prize sees the list already reduced by earlier matches.
		MCranePrize[] prizes = wonPrizes.Select(p => addUserPrizeId( p, last_t_user_prize_list)).ToArray();
		ApiResponseDB.instance.UpdateCache( "m_crane_prize", prizes );
		// The full list from the response is cached here, not the reduced field.
		ApiResponseDB.instance.UpdateCache( "t_user_prize_list", result.t_user_prize_list );
	}
	
	//ユーザプライズIDを付与する
	private TUserPrizeList[] last_t_user_prize_list;
	/// <summary>
	/// Each prize takes the first remaining entry with the same prize id, and that entry is then
	/// dropped. Example: prizes A, A with entries (10,A) and (11,A) get 10 and 11, not 10 twice.
	/// A prize with no remaining entry is left without a user prize id.
	/// </summary>
	private MCranePrize addUserPrizeId(MCranePrize mp, TUserPrizeList[] userPrizeList)
	{
		TUserPrizeList userPrize = userPrizeList
			.Where(pl => pl.PrizeId == mp.PrizeId)
				.FirstOrDefault();
		if(userPrize == null){return mp;}
		// The removal below filters by this user prize id, so every entry that carries the same id
		// is dropped together.
		mp.UserPrizeId = userPrize.UserPrizeId;
		//1度使用したキャッシュは,リストから削除しておく
		last_t_user_prize_list = userPrizeList
			.Where(upl => upl.UserPrizeId != mp.UserPrizeId)
				.ToArray();
		return mp;
	}
}
