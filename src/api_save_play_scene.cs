/*
 * Posts a crane id and a play scene number, both sent as text, to "crane/save_play_scene"; the
 * response adds nothing to TBaseResponse.
 */
using LitJson;
using UnityEngine;

public class ApiSavePlaySceneResponce : TBaseResponse {
}

public class ApiSavePlayScene : ApiRequestBase<ApiSavePlaySceneResponce>{
	protected override string GetURL(){
		return "crane/save_play_scene";
	}

	public void SetEndData(long crane_id, int play_scene)
    {
		WWWForm request = new WWWForm();
		request.AddField ("crane_id", crane_id.ToString());
		request.AddField ("play_scene", play_scene.ToString());

		SetPostData (request);
	}
}
