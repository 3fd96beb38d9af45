/*
 * Drives screen navigation by telling ContentsManager which named content to load into the header,
 * main, footer and overlay slots, each with a transition type. Most Open methods set the header
 * first, then main and footer, and then append a delegate that reopens the same screen to a shared
 * static history list. Lambdas capture their arguments, so replaying an entry rebuilds the screen
 * with the same data. OpenBackPage and OpenLastPage replay entries from that list, and the sub
 * header helpers trim it to the current page whenever the previous button is hidden. The web view
 * helpers hide or show the web views of the notification and prize info screens around overlays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GeneralUI;
using System;

/// <summary>
/// Every member is static, so the history list and the top flag are shared by all callers.
/// </summary>
public class CustomContents
{
	//Page History.
	protected static List<System.Action> _openPageActionHistory = new List<System.Action>();

	/// <summary>
	/// Set to true by every OpenTop call and never cleared here. OpenLastPage undoes that change
	/// when it falls back to OpenTop.
	/// </summary>
	private static bool _isOpenTop = false;

	public static bool isOpenTop
	{
		get
		{
			return _isOpenTop;
		}
	}

	/// <summary>
	/// Replays the newest entry, which redraws the current screen. Trace: with history [A, B], B
	/// runs and appends itself, giving [A, B, B]; the RemoveAt then drops that copy and leaves [A,
	/// B]. When the history is empty, it shows the top screen, returns false and leaves the list as
	/// [OpenTop].
	/// </summary>
	public static bool OpenLastPage()
	{
		if (_openPageActionHistory != null && _openPageActionHistory.Count > 0)
		{
			var action = _openPageActionHistory[_openPageActionHistory.Count - 1];
			if (action != null)
			{
				action();
			}

			_openPageActionHistory.RemoveAt(_openPageActionHistory.Count - 1);

			return true;
		}
		else
		{
			// OpenTop sets the flag to true. Saving the value and restoring it afterwards keeps
			// this fallback from changing isOpenTop.
			var isOpenTop = _isOpenTop;

			OpenTop();

			_isOpenTop = isOpenTop;

			return false;
		}
	}

	/// <summary>
	/// Goes back one screen by replaying the second newest entry and then cutting the list after
	/// it. Trace: [A, B, C] picks B; B appends a new entry, giving [A, B, C, B']; IndexOf finds B
	/// at index 1, and RemoveRange(2, 2) leaves [A, B]. With fewer than two entries, it opens the
	/// top screen and returns false.
	/// </summary>
	public static bool OpenBackPage()
	{
		// Logs the current history depth.
		Debug.Log("" + _openPageActionHistory.Count);

		if (_openPageActionHistory != null && _openPageActionHistory.Count > 1)
		{
			System.Action action = _openPageActionHistory[_openPageActionHistory.Count - 2];
			
			if (action != null)
			{
				action();
			}

			// IndexOf returns the first equal delegate. For a method group such as OpenTop, an
			// earlier identical entry is therefore found first, and everything after it is
			// dropped. Lambda entries are new instances on each call, so the exact entry picked
			// above is the one found.
			var currentIdx = _openPageActionHistory.IndexOf(action);
			_openPageActionHistory.RemoveRange(currentIdx + 1, _openPageActionHistory.Count - (currentIdx + 1));
			
			return true;
		}
		else
		{
			OpenTop();

			return false;
		}
	}

	/// <summary>
	/// Replaces the whole history with a single entry. OpenLastPage then replays it, while
	/// OpenBackPage, which needs two entries, falls back to the top screen.
	/// </summary>
	public static void SetLastPageActionHistory(System.Action action)
	{
		_openPageActionHistory.Clear();
		_openPageActionHistory.Add(action);
	}

	/// <summary>
	/// Every page method calls this last, after its slots are set, so the entry it adds becomes the
	/// current screen.
	/// </summary>
	public static void AddPageActionHistory(System.Action action)
	{
		if (_openPageActionHistory != null)
		{
			_openPageActionHistory.Add(action);
		}
	}

	/// <summary>
	/// Keeps only the newest entry, the screen currently shown, so a following OpenBackPage has
	/// nothing before it and falls back to the top screen. An empty history stays empty.
	/// </summary>
	public static void ClearPageActionHistory()
	{
		if (_openPageActionHistory != null)
		{
			System.Action action = null;
			if (_openPageActionHistory.Count > 0)
			{
				action = _openPageActionHistory[_openPageActionHistory.Count - 1];
			}

			_openPageActionHistory.Clear();

			if (action != null)
			{
				_openPageActionHistory.Add(action);
			}
		}
	}

	//全てのコンテンツ表示をクリア
	public static void AllClose()
	{
		// Passes null content to all four slots. The header slides with Upper and the other slots
		// with LeftToRight.
		ContentsManager.instance.ChangeContent("header", null, null, ContentTransitionType.Upper);
		ContentsManager.instance.ChangeContent("main", null, null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("overlay", null, null, ContentTransitionType.LeftToRight);
	}

	// ------------------------------------------------------------------
	//ただいまのヘッダーUI表示
	public static void OpenGrobalHeader()
	{
		// Loads the standard header and refreshes its status at once. Most page methods call this
		// first, so the header exists before any sub header work.
		ContentsManager.instance.ChangeContent("header", "content_header", null, ContentTransitionType.Upper);
		UpdateHeaderStatus();
	}

	public static void UpdateHeaderStatus()
	{
		// Prefers the normal header and falls back to the in-game header, updating whichever is
		// found. Nothing happens if neither is loaded.
		HeaderUI header = ContentsManager.GetContent<HeaderUI>();

		if (header != null)
		{
			header.UpdateHeaderStatus();
		}
		else
		{
			MainGameHeaderUI mainheader = ContentsManager.GetContent<MainGameHeaderUI>();
			if( mainheader != null)
			{
				mainheader.UpdateHeaderStatus();
			}
		}
	}

	//ヘッダーUI非表示
	public static void CloseGrobalHeader()
	{
		ContentsManager.instance.ChangeContent("header", null, null, ContentTransitionType.Upper);
	}

	/// <summary>
	/// Does nothing when no HeaderUI is loaded.
	/// </summary>
	public static void HeaderBtnSetting(bool enable)
	{
		HeaderUI header = ContentsManager.GetContent<HeaderUI>();
		if (header != null)
		{
			header.SetHeaderBtnSetting(enable);
		}
	}

	/// <summary>
	/// Shows and configures the sub header inside the main slot. The default tab argument is a
	/// KeyValuePair with a null key and a null action; the dual tab bar is shown only when both
	/// tabs differ from that, and otherwise it is hidden. Hiding the previous button also trims the
	/// history to the current screen.
	/// </summary>
	public static void VisibleSubHeader(string headerName, bool visibleNews = false, bool visiblePrev = false, 
										KeyValuePair<string, System.Action> tab1 = new KeyValuePair<string, System.Action>(), KeyValuePair<string, System.Action> tab2 = new KeyValuePair<string, System.Action>())
	{
		SubHeaderUI subHeader = ContentsManager.GetContent<SubHeaderUI>();
		if (subHeader == null)
		{
			// Loads the sub header under the main slot's parent when none exists yet. The cast
			// yields null if the loaded content is not a SubHeaderUI, and the method then returns
			// without changes.
			subHeader = ContentsManager.GetContentParent("main").ReplaceSubContent("content_sub_header", null) as SubHeaderUI;
		}
		if (subHeader == null)
		{
			return;
		}

		// Reactivates the sub header in case HideSubHeader deactivated it earlier.
		subHeader.gameObject.SetActive(true);
		subHeader.SetSubHeaderText(headerName);
		subHeader.SetVisibleNews(visibleNews);
		subHeader.SetVisiblePrevButton(visiblePrev);

		if (!tab1.Equals(default(KeyValuePair<string, System.Action>)) && !tab2.Equals(default(KeyValuePair<string, System.Action>)))
		{
			subHeader.SetVisibleDualTabBar(tab1, tab2);
		}
		else
		{
			subHeader.HideTabBar();
		}

		// This trim runs before callers append their own page. For example, a page that shows no
		// previous button ends up with the history [previous screen, new page].
		if (!visiblePrev)
		{
			ClearPageActionHistory();
		}
	}

	/// <summary>
	/// Uses the same lookup and lazy load as VisibleSubHeader, but only changes the title and
	/// leaves visibility, tabs and history alone.
	/// </summary>
	public static void SetSubHeaderName(string headerName)
	{
		SubHeaderUI subHeader = ContentsManager.GetContent<SubHeaderUI>();
		if (subHeader == null)
		{
			subHeader = ContentsManager.GetContentParent("main").ReplaceSubContent("content_sub_header", null) as SubHeaderUI;
		}
		if (subHeader == null)
		{
			return;
		}

		subHeader.SetSubHeaderText(headerName);
	}

	/// <summary>
	/// Returns false when no sub header is loaded.
	/// </summary>
	public static bool GetPrevVisible()
	{
		SubHeaderUI subHeader = ContentsManager.GetContent<SubHeaderUI>();
		
		return subHeader != null && subHeader.GetVisiblePrevButton();
	}

	public static void SetSubHeaderPrev(bool visiblePrev)
	{
		SubHeaderUI subHeader = ContentsManager.GetContent<SubHeaderUI>();
		if (subHeader != null)
		{
			subHeader.SetVisiblePrevButton(visiblePrev);
		}
	}

	/// <summary>
	/// Deactivates the sub header instead of unloading it, so later lookups still find it. The
	/// history is trimmed even when no sub header exists.
	/// </summary>
	public static void HideSubHeader()
	{
		SubHeaderUI subHeader = ContentsManager.GetContent<SubHeaderUI>();
		if (subHeader != null)
		{
			subHeader.gameObject.SetActive(false);
		}
		ClearPageActionHistory();
	}

	// ------------------------------------------------------------------
	//グローバルメニューUI表示

	//グローバルメニュー表示
	public static void OpenGrobalMenu()
	{
		// The notification and prize info web views are hidden while the overlay menu is open;
		// CloseGrobalMenu shows them again.
		HiddenWebView();

		ContentsManager.instance.ChangeContent("overlay", "content_global_menu", null, ContentTransitionType.OpenAnim);

		// Needs a loaded HeaderUI. The menu button is switched off while the menu is open and back
		// on in CloseGrobalMenu.
		ContentsManager.GetContent<HeaderUI>().ToggleMenuButton(false);
	}


	//グローバルメニュー非表示
	public static void CloseGrobalMenu()
	{
		ShowWebView();

		ContentsManager.instance.ChangeContent("overlay", null, null, ContentTransitionType.CloseAnim);

		ContentsManager.GetContent<HeaderUI>().ToggleMenuButton(true);
	}

	/// <summary>
	/// Uses the same web view handling as the global menu, but with no transition animation and no
	/// menu button change.
	/// </summary>
	public static void OpenDebugWebMenu()
	{
		HiddenWebView();

		ContentsManager.instance.ChangeContent("overlay", "content_debug_web", null, ContentTransitionType.None);
	}

	public static void CloseDebugWebMenu()
	{
		ShowWebView();

		ContentsManager.instance.ChangeContent("overlay", null, null, ContentTransitionType.None);
	}
	// ------------------------------------------------------------------

	//利用規約
	public static void OpenAgreementWebView()
	{
		// Removes the header, then puts the terms content in the footer and the web view in main.
		CloseGrobalHeader();
		ContentsManager.instance.ChangeContent("footer", "content_terms", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("main",   "content_webview", null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenAgreementWebView);
	}
	
	public static void OpenTitleScreen()
	{
		// Goes through HideSubHeader, which trims the history to one entry before this page
		// appends itself. ReplaceContent, which takes no transition type, clears header and footer
		// and loads the title main.
		HideSubHeader();
		ContentsManager.instance.ReplaceContent("header", null, null);		
		ContentsManager.instance.ReplaceContent("main",   "content_title_main", null);		
		ContentsManager.instance.ReplaceContent("footer", null, null);
		
		AddPageActionHistory(OpenTitleScreen);
	}

	//クレーンコレクションの表示
	public static void OpenCollection(MCranePrize prize)
	{
		// The prize reaches the collection screen in the context under the key crane_prize. The
		// history lambda captures the prize, so replaying the entry rebuilds the same screen.
		Hashtable context = new Hashtable();
		context.Add("crane_prize", prize);

		OpenGrobalHeader();
		VisibleSubHeader("コレクションケース", false, true);
		ContentsManager.instance.ChangeContent("main",   "content_collection", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", "content_standard_footer", null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(()=>{OpenCollection(prize);});
	}

	//お知らせ
	public static void OpenNotificationBoard()
	{
		OpenGrobalHeader();
		VisibleSubHeader("お知らせ", false, true);
		ContentsManager.instance.ChangeContent("main",   "content_notification_board", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", "content_footer_pager", null, ContentTransitionType.Downer);
		
		AddPageActionHistory(OpenNotificationBoard);
	}

	//お知らせ
	public static void OpenNotification(Hashtable context = null)
	{
		OpenGrobalHeader();
		VisibleSubHeader("お知らせ", false, true);
		ContentsManager.instance.ChangeContent("main", "content_notification", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		// The context may be null. The lambda captures the same Hashtable reference, so a replay
		// passes that object again, including any changes made to it since.
		AddPageActionHistory(()=>{OpenNotification(context);});
	}

	//カテゴリ選択
	public static void OpenCategorySelector()
	{
		// The two tab actions swap only the main content and add no history entry. Back from
		// either tab therefore goes to the screen before the category selector.
		OpenGrobalHeader();

		string tab1Name = "カテゴリから選ぶ";
		System.Action action1 = () => {
			ContentsManager.instance.ChangeContent("main",   "content_select_category", null, ContentTransitionType.LeftToRight);
		};

		KeyValuePair<string, System.Action> tab1 = new KeyValuePair<string, System.Action>(tab1Name, action1);

		string tab2Name = "すべての景品から選ぶ";
		System.Action action2 = () => {
			ContentsManager.instance.ChangeContent("main",   "content_category_selector", null, ContentTransitionType.LeftToRight);
		};

		KeyValuePair<string, System.Action> tab2 = new KeyValuePair<string, System.Action>(tab2Name, action2);

		// Empty title, with news and the previous button visible. Both tabs are set, so the dual
		// tab bar is shown.
		VisibleSubHeader("", true, true, tab1, tab2);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenCategorySelector);
	}

	//登録画面
	public static void OpenRegistration()
	{
		// Only main changes; the header and footer keep whatever the previous screen left.
		ContentsManager.instance.ChangeContent("main", "content_register_main_new", null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenRegistration);
	}

	//最初のコンテンツ
	public static void OpenTop()
	{
		// Marks that the top screen has been shown. The flag ends true either way.
		if (!_isOpenTop)
		{
			_isOpenTop = true;
		}

		// Resets the background, which OpenGetPrize switches to its prize variant.
		UnityClassExtentions.SingletonMonoBehaviour<ContentBackGround>.instance.SetNormalBG();
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main",   "content_top", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		// Appends OpenTop as a method group, so repeated visits add entries that are equal to each
		// other. This affects how OpenBackPage trims the list.
		AddPageActionHistory(OpenTop);
	}

	//カテゴリ選択
	public static void OpenSelectCategory()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main",   "content_select_category", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenSelectCategory);
	}

	//サブカテゴリ選択
	public static void OpenSelectSubCategory(long typeId = 0, bool isFreeOnly = false)
	{
		// The context keys view_id and isFreeOnly carry the arguments, and the defaults 0 and
		// false pass through unchanged. The header is left as it is.
		Hashtable context = new Hashtable();
		context.Add("view_id", typeId);
		context.Add("isFreeOnly", isFreeOnly);

		ContentsManager.instance.ChangeContent("main",   "content_select_sub_category", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(()=>{OpenSelectSubCategory(typeId, isFreeOnly);});
	}

	//景品ルーム詳細
	public static void OpenPrizeInfomation(long crane_category_id, string btnText, System.Action onButton)
	{
		// Hands the button text and callback to the prize info content through the context. The
		// history lambda keeps the same callback instance.
		var context = new Hashtable();
		context.Add("category_id", crane_category_id);
		context.Add("btnText", btnText);
		context.Add("onButton", onButton);

		OpenGrobalHeader();

		string tab1Name = "カテゴリから選ぶ";
		System.Action action1 = () => {
			ContentsManager.instance.ChangeContent("main",   "content_select_category", null, ContentTransitionType.LeftToRight);
		};
		
		KeyValuePair<string, System.Action> tab1 = new KeyValuePair<string, System.Action>(tab1Name, action1);
		
		string tab2Name = "すべての景品から選ぶ";
		System.Action action2 = () => {
			ContentsManager.instance.ChangeContent("main",   "content_category_selector", null, ContentTransitionType.LeftToRight);
		};
		
		KeyValuePair<string, System.Action> tab2 = new KeyValuePair<string, System.Action>(tab2Name, action2);

		// Sets the same two tabs as OpenCategorySelector. Main is then replaced by the prize info
		// screen, so a tab leads away from it without adding a history entry.
		VisibleSubHeader("", true, true, tab1, tab2);
		
		ContentsManager.instance.ChangeContent("main",   "content_prize_info", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(()=>{OpenPrizeInfomation(crane_category_id, btnText, onButton);});
	}

	//提供クレーン台の選択
	public static void OpenSelectOption(MCraneCategory category)
	{
		Hashtable context = new Hashtable();
		context.Add("category", category);

		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_select_option", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(()=>{OpenSelectOption(category);});
	}

	//ルーム選択
	public static void OpenSelectRoom(long categoryId = 0)
	{
		// Here view_id holds a category id, whereas OpenSelectSubCategory stores a type id under
		// the same key.
		Hashtable context = new Hashtable();
		context.Add("view_id", categoryId);

		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_select_room", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", "content_footer_pager", null, ContentTransitionType.Downer);
		
		AddPageActionHistory(()=>{OpenSelectRoom(categoryId);});
	}

	//クレーンフィルター付きルーム選択
	public static void OpenSelectRoom(long categoryId, int[] options)
	{
		// Adds the options array under options. The history entry captures the same array
		// reference.
		Hashtable context = new Hashtable();
		context.Add("view_id", categoryId);
		context.Add("options", options);
		
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_select_room", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", "content_footer_pager", null, ContentTransitionType.Downer);
		
		AddPageActionHistory(()=>{OpenSelectRoom(categoryId, options);});
	}

	//在庫確率チェック画面
	public static void OpenStockProbabilityCheck()
	{
		// Leaves the header untouched, like OpenRegistration.
		ContentsManager.instance.ChangeContent("main", "content_check_stock_probability", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenStockProbabilityCheck);
	}

	//ポイントショップ画面
	public static void OpenPointShop()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_point_shop", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenPointShop);
	}

	//ポイントショップ履歴画面
	public static void OpenPointShopHistory()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_point_shop_history", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", "content_footer_pager", null, ContentTransitionType.Downer);
		
		AddPageActionHistory(OpenPointShopHistory);
	}
	
	//ポイントショップ利用規約
	public static void OpenPointShopTerm(string title, string termText)
	{
		var context = new Hashtable();
		context.Add("title", title);
		context.Add("termText", termText);

		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_point_shop_term", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(()=>{OpenPointShopTerm(title, termText);});
	}

	//ランキング画面
	public static void OpenRanking()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_ranking", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", "content_footer_pager", null, ContentTransitionType.Downer);
		
		AddPageActionHistory(OpenRanking);
	}

	//個人情報確認
	public static void OpenInformation()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_information", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenInformation);
	}

	public static void OpenUserSetting()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_user_setting", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenUserSetting);
	}

	//録画設定
	public static void OpenRecord()
	{
		OpenGrobalHeader();
		VisibleSubHeader("録画設定", false, true);
		ContentsManager.instance.ChangeContent("main", "content_record", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenRecord);
	}

	//ヘルプ選択
	public static void OpenSelectHelp()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_select_help", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);

		AddPageActionHistory(OpenSelectHelp);
	}

	//ヘルプ
	public static void OpenHelp(MHelp help)
	{
		Hashtable context = new Hashtable();
		context.Add("help", help);

		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_help", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);

		AddPageActionHistory(()=>{OpenHelp(help);});
	}

	public static void OpenSelectCollection()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main",   "content_select_collection", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", "content_footer_pager", null, ContentTransitionType.Downer);
		
		AddPageActionHistory(OpenSelectCollection);
	}

	//来店でポイントチャージ　コードを持ってくるところ
	public static void OpenPassword()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_password", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenPassword);
	}

	//景品受け取り
	public static void OpenGetPrize()
	{
		// Switches to the prize background; OpenTop later restores the normal one. HideSubHeader
		// trims the list to its newest entry and nothing is appended. OpenLastPage therefore
		// replays the previous screen, and OpenBackPage falls back to the top screen.
		UnityClassExtentions.SingletonMonoBehaviour<ContentBackGround>.instance.SetGetPrizeBG();
		
		// Passes an empty context rather than null.
		Hashtable context = new Hashtable();
		
		CloseGrobalHeader();
		HideSubHeader();
		ContentsManager.instance.ChangeContent("main",   "content_get_prize", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
	}
	public static void OpenGetPrizeDestination()
	{
		// Uses the same layout as OpenGetPrize, but keeps the current background and records
		// itself in the history.
		Hashtable context = new Hashtable();
		CloseGrobalHeader();
		HideSubHeader();
		ContentsManager.instance.ChangeContent("main",   "content_get_prize_input_form", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);

		AddPageActionHistory(OpenGetPrizeDestination);
	}
	public static void OpenGetAllPrizeDestination()
	{
		Hashtable context = new Hashtable();
		CloseGrobalHeader();
		HideSubHeader();
		ContentsManager.instance.ChangeContent("main",   "content_get_all_prize_input_form", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);

		AddPageActionHistory(OpenGetAllPrizeDestination);
	}
	//チュートリアルパスワード
	public static void OpenTutorialPassword()
	{

		// Tutorial screens run without the global header.
		CloseGrobalHeader();
		ContentsManager.instance.ChangeContent("main",   "content_tutorial_password", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenTutorialPassword);
	}

	//チュートリアル同意
	public static void OpenTutorialTerm()
	{
		CloseGrobalHeader();
		ContentsManager.instance.ChangeContent("main",   "content_tutorial_term", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenTutorialTerm);
	}

	//キャンペーンコード選択
	public static void OpenSelectCode()
	{
		OpenGrobalHeader();
		ContentsManager.instance.ChangeContent("main", "content_entry_code", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(OpenSelectCode);
	}
	
	//キャンペーンコード入力
	public static void OpenInputCode(SelectCodeChild code_child)
	{
		// Logs the name of the selected code event. code_child itself is passed on under the key
		// code_event.
		Debug.Log("OpenInputCode::" + code_child._codeEventData.name);
		
		Hashtable context = new Hashtable();
		context.Add("code_event", code_child);
		
		OpenGrobalHeader();
		
		ContentsManager.instance.ChangeContent("main", "content_code", context, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
		
		AddPageActionHistory(()=>{OpenInputCode(code_child);});
	}

	//ゲーム内ヘッダー　
	public static void OpenBackGameHeader()
	{
		// Only the header slot changes.
		ContentsManager.instance.ChangeContent("header", "content_backgame_header", null, ContentTransitionType.Upper);
	}

	//ゲーム内ポイントショップ画面
	public static void OpenPointShopInGame()
	{
		// Uses the in-game header and adds no history entry, unlike OpenPointShop.
		OpenBackGameHeader();
		ContentsManager.instance.ChangeContent("main", "content_point_shop", null, ContentTransitionType.LeftToRight);
		ContentsManager.instance.ChangeContent("footer", null, null, ContentTransitionType.LeftToRight);
	}

	//ゲーム内コントローラ
	public static void OpenGameController()
	{
		// Builds the game layout with ReplaceContent: game header, empty main and controller
		// footer. It adds no history entry and does no sub header handling.
		ContentsManager.instance.ReplaceContent("header", "content_game_header", null);
		ContentsManager.instance.ReplaceContent("main",   null, null);
		ContentsManager.instance.ReplaceContent("footer", "content_game_controller", null);
	}

	//ゲーム内(Multi)コントローラ
	public static void OpenMultiGameController()
	{
		// Same as OpenGameController, but with the multi variant of the header.
		ContentsManager.instance.ReplaceContent("header", "content_game_header_multi", null);
		ContentsManager.instance.ReplaceContent("main",   null, null);
		ContentsManager.instance.ReplaceContent("footer", "content_game_controller", null);
	}

	// ------------------------------------------------------------------

	public static void HiddenWebView()
	{
		// Each screen type is looked up separately, so either, both or neither may be affected.
		NotificationMainUI notification_ui = ContentsManager.GetContent<NotificationMainUI>();

		if (notification_ui != null)
		{
			notification_ui.SetVisibleWebView(false);
		}

		PrizeInfoUI prize_info_ui = ContentsManager.GetContent<PrizeInfoUI>();
		
		if (prize_info_ui != null)
		{
			prize_info_ui.SetVisibleWebView(false);
		}
	}

	/// <summary>
	/// Mirrors HiddenWebView and makes the same two web views visible again.
	/// </summary>
	public static void ShowWebView()
	{
		NotificationMainUI notification_ui = ContentsManager.GetContent<NotificationMainUI>();
		
		if (notification_ui != null)
		{
			notification_ui.SetVisibleWebView(true);
		}

		PrizeInfoUI prize_info_ui = ContentsManager.GetContent<PrizeInfoUI>();
		
		if (prize_info_ui != null)
		{
			prize_info_ui.SetVisibleWebView(true);
		}
	}
}
