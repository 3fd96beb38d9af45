/*
 * Builds the user/update_setting form from a nickname, an age category, address values, an
 * optional email and two opt-in flags. Nickname, name and the three address parts are URL-escaped.
 * Age, phone, postal code and email are added as given.
 */
using UnityEngine;
using System;

/////////////////////////////////////////////////////
//
// 情報更新
//
/////////////////////////////////////////////////////
public class ApiUpdateSetting : ApiRequestBase<TBaseResponse>
{
	public ApiUpdateSetting () : base () {}

	protected override string GetURL () {
		return "user/update_setting";
	}

	public void SetData (string nick_name,
	                     string age_range,
	                     TUserAddress user,
	                     string email = null,
	                     bool mailmaga = true,
	                     bool push_event = true) {
		
		WWWForm wwwf = new WWWForm();
		wwwf.AddField ("nick_name", WWW.EscapeURL(nick_name));
		wwwf.AddField ("age_type", age_range);
		wwwf.AddField ("name", WWW.EscapeURL(user.name));
		// A null reference in tel, zipcode, city, town or other throws when ToString is called,
		// and no post data is set.
		wwwf.AddField ("tel",  user.tel.ToString());
		wwwf.AddField ("zipcode", user.zipcode.ToString());
		wwwf.AddField ("city", WWW.EscapeURL(user.city.ToString()));
		wwwf.AddField ("town", WWW.EscapeURL(user.town.ToString()));
		wwwf.AddField ("other", WWW.EscapeURL(user.other.ToString()));
		
		// A null or empty email still sends the email key, with an empty value.
		if (!String.IsNullOrEmpty(email)) {
			wwwf.AddField ("email", email);
		} else {
			//空文字を明示
			wwwf.AddField ("email", String.Empty);
		}
		
		//メールマガジン
		wwwf.AddField ("option_mail_maga", mailmaga == true ? "1" : "0");
		
		//プッシュ通知（イベント情報）
		wwwf.AddField ("option_push_event", push_event == true ? "1" : "0");
		
		SetPostData (wwwf);
	}
}
