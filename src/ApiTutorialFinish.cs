/*
 * Posts the finished tutorial scene number as decimal text in the scene_no field to
 * tutorial/finish. The reply is read as the base response.
 */
using UnityEngine;

/////////////////////////////////////////////////////
//
// チュートリアル更新 
//
/////////////////////////////////////////////////////
public class ApiTutorialFinish : ApiRequestBase<TBaseResponse>
{
	public ApiTutorialFinish () : base () {}

	protected override string GetURL () {
		return "tutorial/finish";
	}

	public void SetData (int scene_no) {
		WWWForm wwwf = new WWWForm();
		wwwf.AddField ("scene_no", scene_no.ToString());

		SetPostData (wwwf);
	}
}
