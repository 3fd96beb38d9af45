/*
 * Asks the server whether a crane category is open, and reads the answer as a bool.
 */
using UnityEngine;

//レスポンスクラス
public class ApiCheckCategoryOpenResponce : TBaseResponse
{
	public bool is_category_open;
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiCheckCategoryOpen : ApiRequestBase<ApiCheckCategoryOpenResponce>
{
	protected override string GetURL()
	{
		return "crane/check_category_open";
	}

	public void SetData(string category_id)
	{
		WWWForm post = new WWWForm();
		// The form key is crane_category_id, not the parameter's name.
		post.AddField("crane_category_id",category_id);

		this.SetPostData(post);
	}
}
