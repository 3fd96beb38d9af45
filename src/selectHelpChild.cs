/*
 * List row that shows one help entry's title and keeps the entry in _helpData for its click
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UIExtention;

public class SelectHelpChild : UIListChild {

	public MHelp _helpData;

	public override void StartRun () {
		base.StartRun ();

		if (_contextData != null) {
			MHelp help = (MHelp)_contextData;
			SetMHelp(help);
		}
		
		// The click handler is bound even when no context data was given.
		_UIBtnDic["btn_menu_item"].SetOnClick( _onClick );
	}

	/// <summary>
	/// データ登録
	/// </summary>
	public void SetMHelp(MHelp help) {

		_helpData = help;
		_TextDic["lbl_help_text"].text = help.title;
	}
}
