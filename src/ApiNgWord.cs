/*
 * Fetches the NG word list and caches it under m_ng_word_list.
 */
using UnityEngine;

//レスポンスクラス
public class ApiGetNgWordResponse : TBaseResponse
{
	public MNgWord[] m_ng_word_list;
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiGetNgWord : ApiRequestBase<ApiGetNgWordResponse>
{
	protected override string GetURL()
	{
		return "user/get_ng_word_list";
	}
	
	protected override void UpdateGameData (ApiGetNgWordResponse result)
	{
		// The base implementation runs before the cache write.
		base.UpdateGameData(result);
		ApiResponseDB.instance.UpdateCache( "m_ng_word_list", result.m_ng_word_list );
	}
}
