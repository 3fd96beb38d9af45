/*
 * Fills one row of the point shop with a billing item: total points, yen price, description and a
 * purchase button.
 */
using UnityEngine;
using UnityEngine.UI;
using UIExtention;

//アイテムの子
public class PointShopItemChild : UIListChild
{
    public MBilling _billing;

    public override void Init(object data)
    {
        _billing = (MBilling)data;

        if (_billing != null)
        {
            // The total adds the paid and free amounts parsed from strings, so "100" and "20" show
            // as 120.
            int total = int.Parse(_billing.amount_paid) + int.Parse(_billing.amount_free);
            _TextDic["lbl_item_pt_value"].text = total.ToString();
            _TextDic["lbl_item_price_value"].text = string.Format("価格:{0}円", _billing.price);
            _TextDic["lbl_description"].text = _billing.sub_title;
            _UIBtnDic["btn_submit"].SetOnClick(_onClick);
        }
    }

}
