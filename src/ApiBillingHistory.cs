/*
 * Fetches purchase history by posting last_id and count. The reply holds rows of string fields,
 * and each property read parses one of them; int.Parse and ParseExact throw when a field is null
 * or malformed.
 */
using UnityEngine;
using System;

// 履歴用のデータ
public class HUserBilling
{
	// OS type: ios, googlePlay
	public string os_type;
	// レシートID
	public string receipt_id;
	// ユーザーID
	public string user_id;
	// 商品ID
	public string product_id;
	// 購入数
	public string amount;
	// 価格
	public string price;
	// 日付
	public string create_date;
	/** 購入数 */
	public int Amount { get { return ( int.Parse( amount ) ); } }
	/** 価格 */
	public int Price { get { return ( int.Parse( price ) ); } }
	/** 作成日時 */
	public DateTime CreateDate { get { return ( DateTime.ParseExact( create_date, "yyyy-MM-dd HH:mm:ss", null ) ); } }
}

public class ApiBillingHistoryResponce : TBaseResponse
{
	// 履歴データ
	public HUserBilling[] h_user_billing;
}

public class ApiBillingHistory : ApiRequestBase<ApiBillingHistoryResponce>
{
	protected override string GetURL()
	{
		return "billing/history";
	}
	public void SetData(string last_id, int count)
	{
		WWWForm PostData = new WWWForm();
			PostData.AddField("last_id", last_id);
			// WWWForm fields are strings, so the count is posted as its decimal text, e.g. 20
			// becomes "20".
			PostData.AddField("count", count.ToString());
		SetPostData(PostData);
	}
}
