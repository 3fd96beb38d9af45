using UnityEngine;
using LitJson;
using System;

public class TBaseResponse {
	public int res_status;			//ステータス
	public TUserStatus t_user_status;
	public string request_time;		//リクエスト日時
	public string err_cd;		//エラーコード
}

public class TUserStatus {

	public string user_id;				//ユーザーID
	public int UserId {
		get {
			// A null user_id reads as 0.
			return user_id == null ? 0 : int.Parse(user_id);
		}
	}

	public string display_user_id;//表示ID
    public int DisplayUserId
    {
        get
        {
            return int.Parse(display_user_id);
        }
    }
	public string nick_name;			//ニックネーム
	public string name;				//氏名
	public string Name {
		get {
			// Decodes URL escapes, e.g. "a%20b" becomes "a b".
			return WWW.UnEscapeURL(name);
		}
	}

	public string tutorial_scene;	//チュートリアル
	public int TutorialScene {
		get {
			if (tutorial_scene == null) {
				return 0;
			} else {
				return int.Parse (tutorial_scene);
			}
		}
	}

	/// <summary>
	/// 所有ポイント(プレイヤーページ)
	/// </summary>
	public int user_pt{
		get {
			return Point;
		}
	}

	/// <summary>
	/// プレイヤーページで表示されるポイント
	/// </summary>
	public int Point{
		get {
			if (point == null) {
				return 0;
			}
			return int.Parse (point);
		}
	}
	/// <summary>
	/// 所有ポイント
	/// </summary>
	public string point;		

	public string city_id;				
	public int CityId {
		get {
			if (city_id == null) {
				return 0;
			} else {
				return int.Parse (city_id);
			}
		}
	}

    //都道府県Idから都道府県名をひっぱって返す
    //もしJsonの書き方変えて都道府県名も一緒にサーバから返したら必要ない
	public string GetCityName(){
		// Returns an empty string when the city is unknown or the city list is not cached, since
		// GetCityById returns null in both cases.
		MCity city = ApiResponseDB.instance.GetCityById (CityId);
		if (city != null) {
			return city.name;
		}
		return string.Empty;
	}

    /// <summary>
    /// 誕生日
    /// </summary>
	public string birthday;				
	public DateTime BirthDay {
		get {
			// A missing birthday reads as the current time, so GetAge gives 0.
			if (birthday == null) {
				return DateTime.Now;
			} else {
                DateTime _ret = DateTime.Now;
                // Tries "yyyy-MM-dd HH:mm:ss" first and falls back to a date-only "yyyy-MM-dd"
                // value, which parses as midnight; if both formats fail, the second exception
                // reaches the caller.
                try{
                    _ret = DateTime.ParseExact(birthday, "yyyy-MM-dd HH:mm:ss", null);
                }catch(Exception){
                    _ret = DateTime.ParseExact(birthday, "yyyy-MM-dd", null);
                }
				return _ret;
			}
		}
	}

    public int GetAge() {
		return GetAge (BirthDay);
	}

	public static int GetAge(DateTime birth){
		DateTime now = DateTime.Now;
		// Subtracts the years, then removes one if this year's birthday has not come yet; e.g. a
		// year difference of 30 with the birthday one day ahead gives 29.
		int age = now.Year - birth.Year;
		if (now.Month < birth.Month
			|| now.Month == birth.Month && now.Day < birth.Day) {
			age -= 1;
		}
		return age;
	}

	//年齢層
	public string age_type;				

	public string email;			//メールアドレス

	//お知らせ、DMを受け取る
	public string option_mail_maga;		
	public bool OptionMailMaga {
		get {
			// Anything but the exact text "0", including null, counts as opted in.
			return !"0".Equals(option_mail_maga);
		}
	}

	//メール配信を受け取る 0;受け取らない、1;受け取る
	public string option_push_event;	
	public bool OptionPushEvent {
		get {
			// Same rule: only "0" turns it off.
			return !"0".Equals(option_push_event);
		}
	}
	public string token_id_update_last_date;	//ユーザーのtoken_id最終更新日
	public DateTime TokenIdUpdateLastDate {
		get {
			// Parsed like BirthDay: null gives the current time, then a full timestamp is tried,
			// then a date only.
			if (token_id_update_last_date == null) {
				return DateTime.Now;
			} else {
				DateTime _ret = DateTime.Now;
				try{
					_ret = DateTime.ParseExact(token_id_update_last_date, "yyyy-MM-dd HH:mm:ss", null);
				}catch(Exception){
					_ret = DateTime.ParseExact(token_id_update_last_date, "yyyy-MM-dd", null);
				}
				return _ret;
			}
		}
	}
}


/// <summary>
/// コインのtotalの部分
/// </summary>
public class TUserTicket{
	public string id;		//レード

	public string user_id;	//ユーザーID
	public int UserId {
		get {
			return int.Parse(user_id);
		}
	}

	public string ticket_id;	//チケット種別

	public int TicketId {
		get {
			return int.Parse(ticket_id);
		}
	}

	public string amount;		//所有数
	public int Amount {
		get {
			return int.Parse(amount);
		}
	}

	public MTicket GetMTicket() {
		// Null when the ticket master is not cached or no ticket_id text matches; each master
		// entry's ticket_id must be non-null.
		MTicket[] datas = ApiResponseDB.instance.GetMTicket();//検索用データがあれば配列から探す
		if (datas != null) {
			foreach (MTicket param in datas) {
				if (param.ticket_id.Equals(ticket_id)) {
					return param;
				}
			}
		}
		return default(MTicket);
	}
}

public class TUserAddress {
	public string address_id; //住所ID

	public string user_id; //ユーザーID
	public int UserId{
		get{
			return int.Parse (user_id);
		}
	}

	public string name;	//住所名
	/// <summary>
	/// Only name, city, town and other are decoded; tel and zipcode are exposed as raw strings.
	/// </summary>
	public string Name{
		get{ return WWW.UnEscapeURL (name); }
	}

	public string tel; //電話番号
	public string zipcode; //郵便番号
	public string city; //市区町郡
	public string City{
		get{ return WWW.UnEscapeURL (city); }
	}

	public string town;	//町以下
	public string Town{
		get{ return WWW.UnEscapeURL (town); }
	}

	public string other; //あて先
	public string Other{
		get{ return WWW.UnEscapeURL (other); }
	}

}

public class TUserFreeCranePlay {
	public string id;				//ID

	public string crane_id;			//クレーンID
	public long CraneId {
		get {
			return long.Parse (crane_id);
		}
	}

	public string user_id;			//ユーザーID
	public int UserId {
		get {
			return int.Parse (user_id);
		}
	}

	public string play_count;		//プレイ済み回数(クレーンごとの通算プレイ回数)
	public int PlayCount {
		get {
			return int.Parse (play_count);
		}
	}

	public string last_play_date;	//最終プレイ日時
	public string create_date;		//作成日時
	public string update_date;		//更新日時

	public int Id {
		get {
			return int.Parse (id);
		}
	}


}

/// <summary>
/// ユーザークレーンカテゴリPOD
/// </summary>
public class TUserCraneCategory{
	private string user_id; // ユーザーID

	private string crane_category_id; //カテゴリID
}
