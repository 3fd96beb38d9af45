/*
 * Asks which user is playing a given crane, posting the crane id as decimal text.
 */
using UnityEngine;

//レスポンスクラス
public class ApiGetCranePlayerResponce : TBaseResponse
{
	public string player_user_id;
	/// <summary>
	/// Parsed as int on each read, so a value outside int range throws OverflowException, and null
	/// or non-numeric text throws as well.
	/// </summary>
	public int PlayerUserId
	{
		get { return int.Parse(player_user_id); }
	}
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiGetCranePlayer : ApiRequestBase<ApiGetCranePlayerResponce>
{
	protected override bool showCancelButtonIfNetworkError { get { return false; } }
	protected override string GetURL()
	{
		return "crane/get_player";
	}
	
	public void SetData(long crane_id)
	{
		WWWForm post = new WWWForm();
		post.AddField("crane_id",crane_id.ToString());
		this.SetPostData(post);
	}
}
