/*
 * Lists bonus rate entries from the server. StartRun finds the child UIList, wires the confirm
 * button to go back a page and sends the request. The success callback copies
 * result.bonus_rate_info into bonusData and adds one StockProbabilityCheckListChild item per
 * entry.
 */
using UnityEngine;
using System.Collections.Generic;
using GeneralUI;
using System.Linq;

public class StockProbabilityCheckListMainUI : ContentBody {
    GameObject stockDetailsTemplate;
    UIExtention.UIList stockDetailsList;
    MBonusRateInfo[] bonusData;
	
	public override void StartRun () {
		base.StartRun ();

        stockDetailsList = GetComponentInChildren<UIExtention.UIList>();

		_UIBtnDic["btn_confirm"].SetOnClick(() => CustomContents.OpenBackPage());

        ApiBonusRateInfoList req = new ApiBonusRateInfoList();
        req.SetOnSuccess((result) => {
            
            var list_bonus_rate_info = new List<MBonusRateInfo>(result.bonus_rate_info);
            bonusData = list_bonus_rate_info.ToArray();
            AddBonusInfoData();
        });
        req.SendRequest();
    }

   
    private void AddBonusInfoData()
    {
        // An empty response adds no items.
        if (bonusData.Length <= 0)
        {
            return;
        }

        foreach (var data in bonusData)
        {
            stockDetailsList.AddItem<StockProbabilityCheckListChild>(
                StockProbabilityCheckListChild.Template, 
                data, null);
        }
    }

    /// <summary>
    /// Adds count items built from the template with null data, for example three blank rows when
    /// count is 3.
    /// </summary>
    private void AddSampleBonusInfoData(int count)
    {
        for (int i = 0; i < count; i++)
        {
            stockDetailsList.AddItem<StockProbabilityCheckListChild>(
                StockProbabilityCheckListChild.Template, null, null);
        }
    }
}
