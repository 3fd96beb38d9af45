/*
 * Fetches the help list and builds a grouped list: a title row for each category, then a button
 * for each entry in it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UIExtention;

public class SelectHelpUI : GeneralUI.ContentBody {
	public UIList _helpList;
    public GameObject _helpTitlePrefab;
    public GameObject _helpBtnPrefab;
	
    public override void StartRun () {
		base.StartRun();

        ApiGetHelpList api = new ApiGetHelpList();
        api.SetOnSuccess(( result ) =>
        {
            // The grouped entries come from ApiResponseDB, not from result.
            Dictionary<MHelpCategory, MHelp[]> dictionary = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetHelpDictionary();

            foreach(KeyValuePair<MHelpCategory,MHelp[]> pair in dictionary)
            {
                UIListChild helpTitile = _helpList.AddItem<UIListChild>(_helpTitlePrefab);

                helpTitile._TextDic["lbl_title"].text = pair.Key.title;

                foreach (MHelp help in pair.Value)
                {
                    _helpList.AddItem<SelectHelpChild>(
                    _helpBtnPrefab,
                    help,
                    (item) =>
                    {
                        // Entries in category 6 open the information page instead of the help
                        // detail.
                        if (help.CategoryId == 6)
                        {
                            CustomContents.OpenInformation();

                        }
                        else
                        {
                            CustomContents.OpenHelp(item._helpData);
                        }
                    });
                }
            }
        });
        // The request is sent after the handler is attached. The subheader is shown at once,
        // without waiting for the reply.
        api.SendRequest();

        CustomContents.VisibleSubHeader("ヘルプ");
    }
}
