/*
 * Asks the server for a prize location string for a given crane id.
 */
using UnityEngine;

//レスポンスクラス
public class ApiGetPrizeLocationResponce : TBaseResponse
{
	public string prize_location;
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiGetPrizeLocation : ApiRequestBase<ApiGetPrizeLocationResponce>
{
	protected override string GetURL()
	{
		return "crane/get_prize_location";
	}

	/// <summary>
	/// The crane id is posted as decimal text.
	/// </summary>
	public void SetData(long crane_id)
	{
		WWWForm post = new WWWForm();
		post.AddField("crane_id",crane_id.ToString());
		this.SetPostData(post);
	}
}
