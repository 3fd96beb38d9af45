/*
 * Starts a crane play through crane/play_start with the crane, the prize and the play count. On
 * success, it passes the returned ticket list to UserDataManager.
 */
using UnityEngine;
using LitJson;

public class ApiPlayStartResponce : TBaseResponse {
	public TUserTicket[] user_ticket_list;
}

public class ApiPlayStart : ApiRequestBase<ApiPlayStartResponce>
{
	/// <summary>
	/// With cancel turned off, a network error leaves the user only the retry dialog.
	/// </summary>
	protected override bool showCancelButtonIfNetworkError {
		get { return false;}
	}
	protected override string GetURL ()
	{
		return "crane/play_start";
	}

	public void SetStartData (long crane_id, long prize_id, int play_count)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("crane_id", crane_id.ToString());
		form.AddField ("prize_id", prize_id.ToString());
		form.AddField ("play_count", play_count.ToString());

		SetPostData (form);
	}
	protected override void UpdateGameData(ApiPlayStartResponce result){
		// The base hook does nothing. The ticket update runs before the caller's success callback.
		base.UpdateGameData (result);
		UserDataManager.instance.UpdateUserTicket (result.user_ticket_list);
	}
}
