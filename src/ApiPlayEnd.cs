/*
 * Reports the end of a crane play to crane/play_end, sending the crane id and an end status as its
 * integer value.
 */
using UnityEngine;
using LitJson;

public class ApiPlayEndResponce : TBaseResponse {
}


public class ApiPlayEnd : ApiRequestBase<ApiPlayEndResponce>
{
	public enum Status
	{
		NoInput=0,
		Retire=1,
		TimeUp=2
	}
	/// <summary>
	/// On a network error, the dialog offers only retry and no cancel.
	/// </summary>
	protected override bool showCancelButtonIfNetworkError {
		get { return false;}
	}
	protected override string GetURL ()
	{
		return "crane/play_end";
	}

	public void SetEndData (long crane_id,Status status)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("crane_id", crane_id.ToString());
		// The enum is sent as its number, so TimeUp is sent as 2.
		form.AddField ("status", ((int)status).ToString());
		Debug.Log ("crane_id:" + crane_id.ToString ());
		Debug.Log ("status:" + ((int)status).ToString ());
		SetPostData (form);
	}
}
