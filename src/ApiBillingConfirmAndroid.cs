/*
 * Requests confirmation of an Android purchase for one product ID; the reply carries the product
 * ID and a receipt ID.
 */
using UnityEngine;

public class ApiBillingConfirmResponce : TBaseResponse
{
	// 商品ID
	public string product_id;
	// レシートID
	public string receipt_id;
}

public class ApiBillingConfirmAndroid : ApiRequestBase<ApiBillingConfirmResponce>
{
	protected override string GetURL()
	{
		return "billing/confirm_android";
	}
	public void SetData(string product_id)
	{
		WWWForm PostData = new WWWForm();
			PostData.AddField("product_id", product_id);
		SetPostData(PostData);
	}
}
