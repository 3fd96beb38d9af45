/*
 * Builds the POST form for the "crane/save_prize_location" request, sending a crane id as text and
 * a base64 string under "prize_location"; sending and response handling belong to ApiRequestBase,
 * and a network error here offers no cancel button.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ApiSavePrizeLocation : ApiRequestBase<TBaseResponse>{
	protected override bool showCancelButtonIfNetworkError {
		get {
			return false;
		}
	}

	protected override string GetURL(){
		return "crane/save_prize_location";
	}

	/// <summary>
	/// 用途はお任せします
	/// </summary>
	/// <param name="crane_id">Crane identifier.</param>
	/// <param name="base64">Base64.</param>
	public void SetData(long crane_id, string base64) {
		WWWForm request = new WWWForm();
		request.AddField ("crane_id", crane_id.ToString());
		request.AddField ("prize_location", base64);
		SetPostData (request);
	}
}
