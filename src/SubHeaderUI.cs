using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// サブヘッダー
/// ページタイトル、戻るボタン、お知らせ表示、2 つのタブを持つ
/// </summary>
public class SubHeaderUI : GeneralUI.ContentBody
{
	protected Action _onTab1;
	protected Action _onTab2;

	public override void StartRun ()
	{
		base.StartRun ();

		// 戻るボタンは履歴を一つ戻る
		_UIBtnDic ["btn_prev"].SetOnClick (() => {
			CustomContents.OpenBackPage ();
		});
	}

	/// <summary>
	/// ページタイトルの設定
	/// </summary>
	public void SetSubHeaderText (string text)
	{
		_TextDic ["lbl_page_title"].text = text;
	}

	/// <summary>
	/// お知らせ表示の出し入れ
	/// </summary>
	public void SetVisibleNews (bool visible)
	{
		_ImageDic ["bg_news"].gameObject.SetActive (visible);
	}

	/// <summary>
	/// 戻るボタンの出し入れ
	/// </summary>
	public void SetVisiblePrevButton (bool visible)
	{
		_UIBtnDic ["btn_prev"].gameObject.SetActive (visible);
	}

	public bool GetVisiblePrevButton ()
	{
		return _UIBtnDic ["btn_prev"].gameObject.activeInHierarchy;
	}

	/// <summary>
	/// タブを表示する（Key: タブ名, Value: 選択時の処理）
	/// 表示した時は 1 つ目のタブを選択する
	/// </summary>
	public void SetVisibleDualTabBar (KeyValuePair<string, Action> tab1, KeyValuePair<string, Action> tab2)
	{
		_TransformDic ["_tab_bar"].gameObject.SetActive (true);

		_TextDic ["lbl_tab1"].text = tab1.Key;
		_TextDic ["lbl_tab2"].text = tab2.Key;

		_onTab1 = tab1.Value;
		_onTab2 = tab2.Value;

		_UIBtnDic ["btn_tab1"].SetOnClick (() => SelectTab (1));
		_UIBtnDic ["btn_tab2"].SetOnClick (() => SelectTab (2));

		// The openers change only the sub-header, so the first tab's page is opened here.
		SelectTab (1);
	}

	/// <summary>
	/// タブを隠す
	/// </summary>
	public void HideTabBar ()
	{
		_TransformDic ["_tab_bar"].gameObject.SetActive (false);
	}

	/// <summary>
	/// The chosen tab is shown as pressed (not interactable) and its action runs.
	/// </summary>
	protected void SelectTab (int index)
	{
		_UIBtnDic ["btn_tab1"].interactable = index != 1;
		_UIBtnDic ["btn_tab2"].interactable = index != 2;

		Action action = index == 1 ? _onTab1 : _onTab2;
		if (action != null) {
			action ();
		}
	}
}
