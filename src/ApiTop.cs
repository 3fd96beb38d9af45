/*
 * Declares the data shapes of the top endpoint's response and the request that fetches it. Receive
 * records and master rows keep every value as a string, and small properties turn code strings
 * into enums, flags or numbers. After the base processing, ApiTop.UpdateGameData hands the user's
 * tickets to UserDataManager. It then stores the ticket, tips, banner and image arrays in
 * ApiResponseDB under keys named after the response fields.
 */
using UnityEngine;
using System;
using System.Globalization;


/////////////////////////////////////////////////////
//
// アイテム受け取り記録（台帳） 
//
/////////////////////////////////////////////////////
public class HUserItemGetReceive
{
	public string   id;              		// 	ID
	public string   resource_type;         	// 	リソースタイプ（ポイント/チケット）
	public string   resource_id;         	// 	リソースID
	public string   amount;         		// 	amount
	public string   message;         		// 	メッセージ

	public enum ItemResourceType
	{
		UNKNOWN = 0,
		Pt = 1,
		Ticket = 2,
	}

	/// <summary>
	/// Compares against string literals, so a null resource_type gives UNKNOWN rather than an
	/// exception. "1" maps to Pt, "2" to Ticket, and any other text maps to UNKNOWN.
	/// </summary>
	public ItemResourceType ResourceType {
		get {
			if ("1".Equals(resource_type))
				return ItemResourceType.Pt;
			if ("2".Equals(resource_type))
				return ItemResourceType.Ticket;
			
			return ItemResourceType.UNKNOWN;
		}
	}

}

/////////////////////////////////////////////////////
//
// ログインボーナス
//
/////////////////////////////////////////////////////
public class HUserLoginBonusReceive : HUserItemGetReceive
{
	public string	start_date;
	public string	end_date;
}

/////////////////////////////////////////////////////
//
// プレゼントBOX
//
/////////////////////////////////////////////////////
public class HUserPresentReceive : HUserItemGetReceive
{
	public string	user_id_form;	// 	送信者ユーザID
}

//チケットマスタ
public struct MTicket
{
	public string   ticket_id;              // 	ID
	public string   name;                   // 	タイトル
	public string   description;              // 	説明
	public string   img_url;                // 	画像URL
	public string   type;                   // 	イベントチケット
/*
			0 => 通常 
			1 => イベントチケット 
			2 => フレンドチケット 
			3 => フレンド招待のお礼
*/ 
	public string   start_date;            // 	開始日時
	public string   end_date;             // 	終了日時

	//メンバ変数を直接使わないように・・・
	private DateTime start;
	private DateTime end;

	/// <summary>
	/// ParseExact needs the exact "yyyy-MM-dd HH:mm:ss" layout with the invariant culture. Any
	/// other layout throws FormatException, and a null string throws ArgumentNullException.
	/// </summary>
	private void InitializeDates () {
		start = DateTime.ParseExact (start_date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		end    = DateTime.ParseExact (end_date  , "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
	}

	public bool isEventTicket {
		// Any type other than "0", including null or empty, makes this true. For example, a type
		// of "2" counts as an event ticket.
		get { return !"0".Equals(type);	}		//とりあえずTypeが0以外はイベントチケットとして扱う
	}

	public bool IsExpired {
		// Works on the raw start_date and end_date strings through NetworkUtill.isInTerm, not on
		// the private DateTime fields.
		get { return !NetworkUtill.isInTerm(start_date, end_date); }
	}
}

// TOP用キャッシュ群
public class MTopBanner
{
	public string   id;                // 	ユニークなID
	public string   name;              // 	バナー名
	public string   link_url;          // 	リンクURL
	public string   img_url;           // 	バナー画像URL
	public string   type;              // 	バナーの種別 <--- 仮定義
	public string   os;                // 	OSサポート <--- 仮定義
	public string   order;             // 	並び順
	public string   disp_start_date;   // 	表示開始日時
	public string   disp_end_date;     // 	表示終了日時

	public bool isOsEnable {
		get {
			// Only an os code of "0" or "2" enables the banner. A null code, or any other value
			// such as "1", disables it.
			if ("0".Equals(os) || "2".Equals(os))
				return true;
			else
				return false;
		}
	}

	public int Order {
		// Parses on every read. For example, "3" gives 3, while a null or non-numeric order
		// throws.
		get { return int.Parse(order); }
	}
}

public class MTopImage
{
	public string   id;                // 	id
	public string   img_url;           // 	バナー画像URL
	public string   disp_start_date;   // 	表示開始日時
	public string   disp_end_date;     // 	表示終了日時
}

public class MTips
{
	public string   tips_id;                // 	ユニークなID
	public string   content;              // 	説明
	public string   img_url;          // 	リンク先画像URL
}

public class ApiTopResponse : TBaseResponse
{
	public MTicket[]				m_ticket;				//	チケットマスタキャッシュ
	public HUserLoginBonusReceive[]	received_login_bonus;	//	最近のログインボーナス受取結果
	public HUserPresentReceive[]	received_present_list;	//	最近のプレゼント受取結果
	public TUserTicket[]			t_user_ticket;			//	ユーザの所持ticketリスト

	//TOP共通化キャッシュHTTPアクセス対応
	public MTopBanner[] 			m_top_banner;		//	トップバナーマスタ
	public MTopImage[] 				m_top_img;			//	トップ画像マスタ
	public int						new_infomation;		// 	お知らせ未読フラグ
	public MTips[]					m_tips;				//	TIPSマスタ

	//ApiTopのみ
	public bool NewInfomation {
		// Any non-zero flag reads as unread news, so a value of 2 gives true just as 1 does.
		get { return (new_infomation != 0); } 
	}
}
public class ApiTop : ApiRequestBase<ApiTopResponse>
{
	public ApiTop () : base () {}

	protected override string GetURL () {
		return "top";
	}

	protected override void UpdateGameData(ApiTopResponse result)
	{
		// The base processing runs before the user tickets and caches are replaced.
		base.UpdateGameData(result);

		//ユーザチケット情報
		UserDataManager.instance.UpdateUserTicket(result.t_user_ticket);

		//チケットマスターキャッシュ
		ApiResponseDB.instance.UpdateCache("m_ticket",	result.m_ticket);
		// Each cache key matches its response field name, so readers of ApiResponseDB look the
		// data up under those same strings.
		ApiResponseDB.instance.UpdateCache("m_tips",	result.m_tips);

		//TOP共通化キャッシュHTTPアクセス対応
		ApiResponseDB.instance.UpdateCache("m_top_banner",	result.m_top_banner);
		ApiResponseDB.instance.UpdateCache("m_top_img",		result.m_top_img);
	}

}
