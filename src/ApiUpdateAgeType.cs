/*
 * Sends an age category in the age_type field to user/update_age_type. The value comes either from
 * a raw string or from a user status object.
 */
using UnityEngine;

/////////////////////////////////////////////////////
//
// 年齢区分の更新
//
/////////////////////////////////////////////////////
public class ApiUpdateAgeType : ApiRequestBase<TBaseResponse>
{
	public ApiUpdateAgeType () : base () {}

	protected override string GetURL () {
		return "user/update_age_type";
	}

	public void SetData (string age_range) {
		
		WWWForm wwwf = new WWWForm();
		wwwf.AddField ("age_type", age_range);
		
		SetPostData (wwwf);
	}

	public void SetData (TUserStatus user) {
		WWWForm wwwf = new WWWForm();
		// Reads user.age_type directly, so passing a null user throws before any form is set.
		wwwf.AddField ("age_type", user.age_type);
		
		SetPostData (wwwf);
	}
}
