/*
 * Loads the billing master list for an age bracket; each MBilling arrives as strings, and Amount
 * adds the parsed free and paid counts, e.g. 100 paid plus 10 free gives 110.
 */
using UnityEngine;

// マスターデータ
public class MBilling
{
	// 商品ID
	public string product_id;
	// OS type: ios, googlePlay
	public string os_type;
	// タイトル
	public string title;
	// サブタイトル
	public string sub_title;
	// 値段
	public string price;
	// 有料石数
	public string amount_paid;
	// 無料石数
	public string amount_free;
	/** 有料数 */
	public int AmountPaid { get { return ( int.Parse( amount_paid ) ); } }
	/** 無料数 */
	public int AmountFree { get { return ( int.Parse( amount_free ) ); } }
	/** トータル数 */
	public int Amount { get { return AmountFree + AmountPaid; } }
}

public class ApiBillingIndexResponce : TBaseResponse
{
	// マスターデータ
	public MBilling[] m_billing;
}

public class ApiBillingIndex : ApiRequestBase<ApiBillingIndexResponce>
{
	public enum AgeType : int
	{
		Little	= 1,
		Middle	= 2,
		Adult	= 3,
	}

	protected override string GetURL()
	{
		return "billing/index";
	}
	public void SetData(AgeType age_type)
	{
		WWWForm PostData = new WWWForm();
			// The cast posts the enum's number rather than its name, so Middle is sent as "2".
			PostData.AddField("age_type", ((int)age_type).ToString());
		SetPostData(PostData);
	}
}
