/*
 * Request and response types for reporting a store purchase to the server. The Android and iOS
 * request classes each return their own relative endpoint path and pack receipt values into a form
 * that is handed to SetPostData. Both read the same response type, whose price and paid and free
 * point values arrive as strings. GooglePlaySignedData only holds the fields of a signed Google
 * Play purchase, with a numeric time and state.
 */
using UnityEngine;

public class GooglePlaySignedData
{
	public string	orderId;
	public string	packageName;
	public string	productId;
	public long		purchaseTime;
	public int 		purchaseState;
}

//-------------------------------------------
/* レスポンスクラス */
//-------------------------------------------
public class ApiBillingPurchaseResponce : TBaseResponse
{
	public string price;
	public string point_paid;
	public string point_free;
}

//-------------------------------------------
/* 通信リクエストクラス Android */
//-------------------------------------------
public class ApiBillingPurchaseAndroid : ApiRequestBase<ApiBillingPurchaseResponce>
{
	protected override string GetURL()
	{
		return "billing/purchase_android";
	}

	/// <summary>
	/// All seven values are posted as strings exactly as given, so the caller must already have
	/// turned the purchase time and state into text.
	/// </summary>
	public void SetData(string receipt_id, string receipt_data, string signature, string order_id, string product_id, string purchase_time, string purchase_state)
	{
		WWWForm post = new WWWForm();
		post.AddField("receipt_id", receipt_id);
		post.AddField("receipt_data", receipt_data);
		post.AddField("signature", signature);
		post.AddField("order_id", order_id);
		post.AddField("product_id", product_id);
		post.AddField("purchase_time", purchase_time);
		post.AddField("purchase_state", purchase_state);
		
		this.SetPostData(post);
	}
}
//-------------------------------------------
/* 通信リクエストクラス iOS */
//-------------------------------------------
public class ApiBillingPurchaseIOS : ApiRequestBase<ApiBillingPurchaseResponce>
{
	protected override string GetURL()
	{
		return "billing/purchase_ios";
	}

	/// <summary>
	/// The iOS request posts only the receipt id, the receipt data and the product id.
	/// </summary>
	public void SetData(string receipt_id, string receipt_data, string product_id)
	{
		WWWForm post = new WWWForm();
		post.AddField("receipt_id", receipt_id);
		post.AddField("receipt_data", receipt_data);
		post.AddField("product_id", product_id);
		
		this.SetPostData(post);
	}
}
