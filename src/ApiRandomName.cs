/*
 * Requests a number of random names and caches the returned list. Each entry keeps its name
 * escaped and unescapes it only when Name is read.
 */
using UnityEngine;

//ランダム名前データ
public class MName : TBaseResponse
{
	public string id;
	public string name;
	/// <summary>
	/// The raw field stays escaped; each read calls UnEscapeURL again.
	/// </summary>
	public string Name{
		get {return WWW.UnEscapeURL(name);}
	}	
}


//レスポンスクラス
public class ApiGetRandomNameResponce : TBaseResponse
{
	public MName[] random_name_list;
}

//通信リクエストクラス
public class ApiGetRandomName : ApiRequestBase<ApiGetRandomNameResponce>
{

	protected override string GetURL()
	{
		return "user/get_random_name";
	}

	/// <summary>
	/// count is posted as decimal text.
	/// </summary>
	public void SetData(int count)
	{
		WWWForm post = new WWWForm();
		post.AddField("count", count.ToString());
		this.SetPostData(post);
	}

	//-------------------------------------------
	/* 受け取りデータのキャッシュ */
	//-------------------------------------------
	protected override void UpdateGameData(ApiGetRandomNameResponce result)
	{
		ApiResponseDB.instance.UpdateCache( "random_name_list", result.random_name_list );
	}
}
