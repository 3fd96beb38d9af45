/*
 * Posts a code event id and a code to code/send_reward. The response adds an array of reward
 * entries to the base response fields.
 */
using UnityEngine;

/////////////////////////////////////////////////////
//
// スクラッチコード
//
/////////////////////////////////////////////////////
public class ApiSendRewardResponce : TBaseResponse
{
	public MCodeEventReward[] 	m_code_event_reward;	// リクエストしたスクラッチコードで取得したアイテム
}

public class ApiSendReward : ApiRequestBase<ApiSendRewardResponce>
{
	public ApiSendReward () : base () {}

	protected override string GetURL () {
		return "code/send_reward";
	}

	public void SetData (string code_event_id, string code) {
		// Both raw inputs go to the Unity log before the form is built, and they are sent
		// unescaped.
		Debug.Log ("code_event_id:" + code_event_id);
		Debug.Log ("code:" + code);

		WWWForm wwwf = new WWWForm();
		wwwf.AddField ("code_event_id", code_event_id);
		wwwf.AddField ("code", code);

		SetPostData (wwwf);
	}
}
