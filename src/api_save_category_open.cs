/*
 * Posts a category id and its entry code to "crane/save_category_open"; the typed response carries
 * a TUserCraneCategory beside the base status fields.
 */
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

//カテゴリのパスワードが認証された際に該当カテゴリのIDをサーバに保存する（リログインで消失してしまうためDBに登録しておく）

public class ApiSaveCategoryOpenResponce : TBaseResponse {
    public TUserCraneCategory t_user_crane_category;
}

public class ApiSaveCategoryOpen : ApiRequestBase<ApiSaveCategoryOpenResponce>{
	protected override string GetURL(){
		return "crane/save_category_open";
	}

    public void SetData(string category_id,string code)
    {
		WWWForm request = new WWWForm();
		request.AddField ("crane_category_id", category_id);
		request.AddField ("code", code);

		SetPostData (request);
	}
}
