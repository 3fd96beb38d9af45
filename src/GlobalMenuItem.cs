/*
 * Shows the given data's text on the item label, if any, and wires its button to the inherited
 * click handler.
 */
using UnityEngine;

using UIExtention;

// 排他制御付きボタン
public class GlobalMenuItem : UIListChild {

	public GlobalMenuItem()
	{
	}

	public override void Init(object data){
		if( data != null ){
			_TextDic["lbl_item_text"].text = data.ToString();
		}
		_UIBtnDic["btn_menu_item"].SetOnClick(_onClick);
	}
}
