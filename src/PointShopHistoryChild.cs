/*
 * Fills one billing-history row by casting the Init data to HUserBilling.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UIExtention;

public class PointShopHistoryChild : UIListChild {

	public HUserBilling _data;

	public override void Init(object data)
	{
		base.Init(data);

		if (data != null) {
			// Null leaves the labels untouched. Any other type throws InvalidCastException here.
			_data = (HUserBilling)data;
			SetHUserBilling(_data);
        }
    }

    /// <summary>
    /// データのセット
    /// </summary>
    /// <param name="data">HUserBilling</param>
    public void SetHUserBilling(HUserBilling data)
    {
		DateTime createDate = data.CreateDate;

      // For amount 500 and price 480 this shows "500pt 480円".
      _TextDic["lbl_info_text"].text = string.Format("{0}pt {1}円", data.amount, data.price);

      _TextDic["lbl_day"].text = createDate.ToString("獲得日:yyyy年MM月dd日 HH:mm");

    }


}
