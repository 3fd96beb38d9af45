/*
 * Shows one help entry's title and description, taken from the context data "help", under the Help
 * subheader.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HelpUI : GeneralUI.ContentBody {

	public override void StartRun () {
		base.StartRun();

		MHelp helpData = GetContextData<MHelp>("help");
		if (helpData != null) SetHelp(helpData);

		CustomContents.VisibleSubHeader("ヘルプ");
	}

	public void SetHelp(MHelp help) {

        _TextDic["lbl_title"].text = help.title;
        // "<br />" tags are removed, not turned into line breaks.
        _TextDic["lbl_description"].text = help.description.Replace("<br />", string.Empty);
    }
}
