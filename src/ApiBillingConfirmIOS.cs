/*
 * Sends the same one-field request as the Android confirmation, but to the iOS path, and reuses
 * its response type.
 */
using UnityEngine;

public class ApiBillingConfirmIOS : ApiRequestBase<ApiBillingConfirmResponce>
{
	protected override string GetURL()
	{
		return "billing/confirm_ios";
	}
	public void SetData(string product_id)
	{
		WWWForm PostData = new WWWForm();
			PostData.AddField("product_id", product_id);
		SetPostData(PostData);
	}
}
