/*
 * Global menu screen. StartRun wires each named button to open one content screen, and all but the
 * debug button then close the menu. Each key is looked up in the button dictionary as it is wired,
 * so a key missing from the layout throws and stops the wiring of later buttons. AddMenuItem adds
 * extra entries at runtime under the item grid.
 */
using UnityEngine;
using System;
using UIExtention;

public class GlobalMenuUI : GeneralUI.ContentBody {
	protected Transform _menuItemGrid;
	public GameObject _menuItemPrefab;
	
	public GlobalMenuUI(){
	}

	public override void StartRun(){
		base.StartRun ();
		_UIBtnDic ["_back"].SetOnClick (() => {
			CustomContents.CloseGrobalMenu ();
		});

		_UIBtnDic ["btn_play"].SetOnClick (() => {
			// The game start is triggered before the menu closes.
			TopUI.GameStart();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_top"].SetOnClick (() => {
			CustomContents.OpenTop ();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_shop"].SetOnClick (() => {
			CustomContents.OpenPointShop ();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_cache_clear"].SetOnClick (() => {
			// On "yes", the Unity download cache is cleared. The callback of the first
			// TransitionFade call then swaps the menu for the title screen, and the second call,
			// with false, ends the transition. On "no", only the menu closes.
			DialogManager.instance.OpenDialogTwoButton("確認","ダウンロードデータを初期化します。\n本当によろしいですか？","はい",()=>{
			Caching.CleanCache();
				FadeManager.TransitionFade(true, ()=>{
					CustomContents.CloseGrobalMenu();
					CustomContents.OpenTitleScreen();
					FadeManager.TransitionFade(false);
				});
			},"いいえ",()=>{
				CustomContents.CloseGrobalMenu();
				});
		});

		_UIBtnDic ["btn_ranking"].SetOnClick (() => {
			CustomContents.OpenRanking ();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_contact"].SetOnClick (() => {
			CustomContents.OpenInformation();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_capture"].SetOnClick (() => {
			CustomContents.OpenRecord ();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_setting"].SetOnClick (() => {
			CustomContents.OpenUserSetting ();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_help"].SetOnClick (() => {
			CustomContents.OpenSelectHelp (); 
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_correction"].SetOnClick (() => {
			CustomContents.OpenSelectCollection ();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_change"].SetOnClick (() => {
			CustomContents.OpenPassword ();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_news"].SetOnClick (() => {
			CustomContents.OpenNotificationBoard ();
			CustomContents.CloseGrobalMenu ();
		});

		_UIBtnDic ["btn_entrycode"].SetOnClick (() => {
			Debug.Log("Click btn_entrycode");
			CustomContents.OpenSelectCode ();
			CustomContents.CloseGrobalMenu ();
		});
		_UIBtnDic ["btn_stock_probability"].SetOnClick (() => {
			CustomContents.OpenStockProbabilityCheck ();
			CustomContents.CloseGrobalMenu ();
		});
		// The debug menu takes the menu's place in the overlay, so only the header's button is put back.
		_UIBtnDic ["btn_debug_web"].SetOnClick (() => {
			CustomContents.OpenDebugWebMenu ();
			GeneralUI.ContentsManager.GetContent<HeaderUI> ().ToggleMenuButton (true);
		});
	}

	/// <summary>
	/// Creates an item from the prefab, parents it under the grid and returns it for the caller to
	/// keep.
	/// </summary>
	public GlobalMenuItem AddMenuItem(string text ,Action onClick){
		GlobalMenuItem item = UIListChild.Create<GlobalMenuItem>(_menuItemPrefab,text,onClick);
		item.transform.SetParent(_menuItemGrid);
		// SetParent keeps world scale by default, which alters local scale under a scaled grid, so
		// local scale is reset to one.
		item.transform.localScale = Vector3.one;
		// Activated explicitly, so an item made from an inactive prefab still shows.
		item.gameObject.SetActive(true);
		return item;
	}
}
