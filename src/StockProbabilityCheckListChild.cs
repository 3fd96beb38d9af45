using UnityEngine;
using UIExtention;

/// <summary>
/// 在庫確率チェック画面の1行: 景品名、ボーナス確率、在庫数
/// A row without data shows dashes.
/// </summary>
public class StockProbabilityCheckListChild : UIListChild
{
	public MBonusRateInfo _bonusRateInfo;

	public static GameObject Template
	{
		get { return (GameObject) Resources.Load("UI/ChildParts/StockProbabilityCheckTemplate"); }
	}

	public override void Init(object data)
	{
		base.Init(data);

		_bonusRateInfo = data as MBonusRateInfo;
		if (_bonusRateInfo == null)
		{
			_TextDic["lbl_prize_name"].text = "-";
			_TextDic["lbl_rate"].text = "-";
			_TextDic["lbl_stock"].text = "-";
			return;
		}

		_TextDic["lbl_prize_name"].text = _bonusRateInfo.name;
		// rate is shown as the server sends it, as a percentage, e.g. 2.5 shows "2.5%".
		_TextDic["lbl_rate"].text = string.Format("{0}%", _bonusRateInfo.rate);
		_TextDic["lbl_stock"].text = string.Format("在庫:{0}", _bonusRateInfo.stock_cnt);
	}
}
