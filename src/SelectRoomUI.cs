/*
 * Shows cranes as pages of nine rows, filtered by status: all, playable, or watchable. On start it
 * requests the crane list and the Photon room list at the same time, and renders the first
 * filtered page only after both have returned. Filter and page index are kept in static fields and
 * restored when the screen opens again with the same view_id and options. Paging slides the list
 * out, swaps the data, and slides it back in. Every page render also triggers a status refresh.
 */
using GeneralUI;
using UnityEngine;
using AssemblyCSharp;
using OpenRecJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sound;
using UIExtention;
using UnityClassExtentions;
using UnityEngine.UI;

public class SelectRoomUI : ContentBody
{
	/// <summary>
	/// InTransition is true while a page slide runs. InFilter is true from SetFilterType until
	/// SetDataAtDataIndex finishes, so it stays set when a filter is chosen before the crane list
	/// has arrived.
	/// </summary>
	public static bool InTransition { get; private set; }
	public static bool InFilter { get; private set; }

	/// <summary>
	/// This is also the number of rows created in StartRun.
	/// </summary>
	private const int PAGE_LENGTH = 9;

	/// <summary>
	/// allDataList holds every fetched crane. currentDataList holds the filtered subset on screen,
	/// and stays null until the first filter runs.
	/// </summary>
	private MCrane[] allDataList;
	private MCrane[] currentDataList;
	/// <summary>
	/// Data index of the crane shown in the first row.
	/// </summary>
	private int currentIndex;
	private FilterType currentFilter;
	public SelectRoomInfoUI _selectRoomInfo;
	public UIList _list_x9;

	[EnumDescriptionPrinter]
	public enum FilterType
	{
		[EnumDescription("すべて")] All,
		[EnumDescription("プレイOK")] PlayOk,
		[EnumDescription("のぞき見OK")] Peeping,
	}

	/// <summary>
	/// Handles for the requests in flight. Each update cancels its previous request, and OnDestroy
	/// cancels both.
	/// </summary>
	private CancellationToken photonRoomUpdatingToken;
	private CancellationToken craneListUpdatingToken;

	private UIList activeList
	{
		get { return _list_x9; }
	}

	public static SelectRoomUI Instance { get; private set; }

	public override void StartRun()
	{
		ContentsManager.GetContent<HeaderUI>()._UIBtnDic["btn_menu"].Button.interactable = true;
		Instance = this;

        string preferenceString = PlayerPrefs.GetString("load_shop");

        // When the shop flag is set, the shop opens and the flag resets. The method returns before
        // any list, banner or request is set up.
        if (preferenceString == "true")
        {
            CustomContents.OpenPointShop();

            PlayerPrefs.SetString("load_shop", "false");

            return;
        }

        GameObject bannerObject = GameObject.Instantiate(BannerListChild.Template) as GameObject;
        bannerObject.transform.SetParent(_TransformDic["_banner_anchor"].transform, false);
        bannerObject.transform.localScale = Vector3.one;
        bannerObject.gameObject.SetActive(true);
		var banner = bannerObject.GetComponent<BannerListChild>();
		banner.SetBannerType(BannerListChild.BannerType.Fix);

		_UIBtnDic["btn_filter_all"].SetOnClick(() => SetFilterType(FilterType.All));
		_UIBtnDic["btn_filter_play"].SetOnClick(() => SetFilterType(FilterType.PlayOk));
		_UIBtnDic["btn_filter_observe"].SetOnClick(() => SetFilterType(FilterType.Peeping));
		
        _selectRoomInfo.gameObject.SetActive(false);

		CustomContents.VisibleSubHeader("台選択", true, true, default(KeyValuePair<string, Action>), default(KeyValuePair<string, Action>));

		StartCoroutine(SearchPagerButtons());

		SoundManager.instance.PlayBGM(8);
		SoundManager.instance.BGMSource.volume = 0.6f;

		// The rows are cloned from the hidden _selectRoomInfo template.
		for(int i = 0; i < PAGE_LENGTH; i++)
		{
			activeList.AddItem<SelectRoomInfoUI>(_selectRoomInfo.gameObject, null);
		}

		var viewID = GetContextData<long>("view_id");
		var options = GetContextData<int[]>("options");
		var context = new Context(viewID, options);

		// Returning to the same view with the same options restores the last filter and page. A
		// first visit compares against a null lastContext, which Equals treats as different.
		if(context.Equals(lastContext))
		{
			currentFilter = lastFilter;
			currentIndex = lastIndex;
		}

		lastContext = context;

		ConnectingPanelUI.SetFooterConectingEnable(true);
		// Counts the two requests as they finish. Only after both (count 2) are the banner filled
		// with the first crane and the saved filter applied, so filtering sees both the cranes and
		// the room statuses.
		int endCount = 0;

		Action actionOnBothEnd = () =>
		{
			endCount++;
			if(endCount == 2)
			{
				if(allDataList.Length > 0)
				{
					banner.Init(allDataList[0]);
				}
				SetFilterType(currentFilter);
				ConnectingPanelUI.SetFooterConectingEnable(false);
			}
		};

		UpdatePhotonRoomList(actionOnBothEnd);
		UpdateCraneList((m_crane_list) =>
		{
			allDataList = m_crane_list;
			actionOnBothEnd();
		}, false);
	}

	/// <summary>
	/// Checks once per frame until the footer pager exists, then wires its next and back buttons.
	/// </summary>
	IEnumerator SearchPagerButtons()
	{
		FooterPagerUI pager;
		while((pager = ContentsManager.GetContent<FooterPagerUI>()) == null)
		{
			yield return true;
		}

		if(pager != null)
		{
			pager.SetOnNext(OnNextButton);
			pager.SetOnBack(OnBackButton);
		}
	}

	/// <summary>
	/// 状態更新をかける
	/// </summary>
	public void ReloadRoomStatus()
	{
		// The crane refresh covers only the playing list, and neither refresh passes a callback.
		UpdateCraneList(null, true);
		UpdatePhotonRoomList(null);
	}

	private void UpdateCraneList(Action<MCrane[]> onSuccess, bool updateOnlyPlayingList)
	{
		// Cancelling before a new request leaves only the latest request able to call back.
		if(craneListUpdatingToken != null)
		{
			craneListUpdatingToken.Cancel();
			craneListUpdatingToken = null;
		}

		var viewID = GetContextData<long>("view_id");
		var options = GetContextData<int[]>("options");

		craneListUpdatingToken = SelectRoomNetworkManager.instance.UpdateCraneList(viewID, options, onSuccess, updateOnlyPlayingList);
	}

	private void UpdatePhotonRoomList(Action onSuccess = null)
	{
		if(photonRoomUpdatingToken != null)
		{
			photonRoomUpdatingToken.Cancel();
			photonRoomUpdatingToken = null;
		}

		photonRoomUpdatingToken = SelectRoomNetworkManager.instance.TryUpdatePhotonRoomList(onSuccess, (cause) =>
		{
			// When a cached room list exists, the dialog also offers a "no" button that keeps the
			// cached data. Otherwise retry is the only choice. Retry passes onSuccess on, so the
			// StartRun counter still completes.
			int dialogType = SelectRoomNetworkManager.instance.IsRoomListCached ? 2 : 1;
			string message = cause == DisconnectCause.MaxCcuReached ? "接続が大変込み合っております\nリトライしますか？" : "通信に失敗しました\n通信環境をお確かめください";

			if(dialogType == 1)
			{
				SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("通信エラー", message, "リトライ", () =>
				{
					UpdatePhotonRoomList(onSuccess);
				});
			}
			else
			{
				SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton("通信エラー", message, "リトライ", () =>
				{
					UpdatePhotonRoomList(onSuccess);
				}, "いいえ", () => { }, false);
			}
		});
	}
	
	/// <summary>
	/// Example: with 20 cranes and index 9, rows show cranes 9 to 17, back is enabled, next is
	/// enabled since 20 &gt; 18, and the label reads "2/3". With index 18, rows show 18 and 19, and
	/// the other seven rows get null. An empty list clamps to 0 and gives (−1)/9+1 = 1, so the
	/// label reads "1/1". length is used only in the next-button test.
	/// </summary>
	private void SetDataAtDataIndex(int index, int length)
	{ 
		if(activeList == null)
		{
			return;
		}

		if(this.currentDataList == null)
		{
			return;
		}
		
		if(currentDataList.Length == 0)
		{
			this._ImageDic["img_empty"].gameObject.SetActive(true);
		}
		else
		{
			this._ImageDic["img_empty"].gameObject.SetActive(false);
		}

		// The clamp keeps a page step past either end inside the list, for example 27 becomes 19
		// when there are 20 cranes.
		currentIndex = Mathf.Clamp(index, 0, Mathf.Max(0, currentDataList.Length - 1));
		lastIndex = currentIndex;

		for(int i = 0; i < activeList._list_childs.Count; i++)
		{
			var indexNow = currentIndex + i;
			
			//空室でないなら、表示します
			if(indexNow < currentDataList.Length)
			{
				var crane = currentDataList[indexNow];
				activeList._list_childs[i].Init(crane);
			}
			else
			{
				activeList._list_childs[i].Init(null);
			}
		}


		FooterPagerUI pager = ContentsManager.GetContent<FooterPagerUI>();
		if(pager != null)
		{
			if(currentIndex <= 0)
			{
				pager.SetBackBtnEnable(false);
			}
			else
			{
				pager.SetBackBtnEnable(true);
			}

			if(currentDataList.Length == 0)
			{
				pager.SetNextBtnEnable(false);
			}
			else if(currentDataList.Length > (currentIndex + length))
			{
				pager.SetNextBtnEnable(true);
			}
			else
			{
				pager.SetNextBtnEnable(false);
			}

			var maxPageValue = (currentDataList.Length - 1) / PAGE_LENGTH + 1;
			var currentPageValue = (currentIndex / PAGE_LENGTH) + 1;

			var pageLabelText = string.Format("{0}/{1}", currentPageValue, maxPageValue);
			pager.SetPageLabel(pageLabelText);
		}

		// Every render asks the server for fresh statuses.
		ReloadRoomStatus();

		InFilter = false;
	}


	/// <summary>
	/// Paging is ignored while a game is starting.
	/// </summary>
	void OnBackButton()
	{
		if(SelectRoomInfoUI.StartingGame)
		{
			return;
		}
		
		StartLeftAnimation();
	}


	void OnNextButton()
	{
		if(SelectRoomInfoUI.StartingGame)
		{
			return;
		}
		
		StartRightAnimation();
	}


	void StartLeftAnimation()
	{
		InTransition = true;
		// Cancelling stops an earlier slide so two never run at once. The list leaves to the right
		// in 0.125 s, swaps data while off-screen, jumps to the left side, and slides back in.
		LeanTween.cancel(activeList.gameObject);
	
		LeanTween.moveLocalX(activeList.gameObject, +640.0f, 0.125f).setEase(LeanTweenType.easeInSine)
		.setOnComplete(()=>
			{
				SetDataAtDataIndex(currentIndex - PAGE_LENGTH, PAGE_LENGTH);
			
				activeList.transform.localPosition = new Vector3(-640.0f, activeList.transform.localPosition.y, 0.0f);
			
				LeanTween.moveLocalX(activeList.gameObject, 0.0f, 0.125f).setEase(LeanTweenType.easeOutSine)
					.setOnComplete(()=>
				{
					InTransition = false;
				});
				
		});
		
	}

	void StartRightAnimation()
	{
		InTransition = true;
		LeanTween.cancel(activeList.gameObject);

		// Mirror of the back slide: the list leaves to the left and re-enters from the right.
		LeanTween.moveLocalX(activeList.gameObject, -640.0f, 0.125f).setEase(LeanTweenType.easeInSine)
		.setOnComplete(()=>
			{
				SetDataAtDataIndex(currentIndex + PAGE_LENGTH, PAGE_LENGTH);
			
				activeList.transform.localPosition = new Vector3(640.0f, activeList.transform.localPosition.y, 0.0f);
			
				LeanTween.moveLocalX(activeList.gameObject, 0.0f, 0.125f).setEase(LeanTweenType.easeOutSine)
				.setOnComplete(()=>
				{
					InTransition = false;
				});
				
			});

	}

	private void SetFilterType(FilterType filter)
	{
		if(SelectRoomInfoUI.StartingGame)
		{
			return;
		}

		InFilter = true;

		// oldType decides later whether the page index is kept.
		var oldType = currentFilter;
		currentFilter = filter;
		
		lastFilter = currentFilter;

		_UISwitcherDic["btn_filter_all"]._isEnable = currentFilter == FilterType.All;
		_UISwitcherDic["btn_filter_play"]._isEnable = currentFilter == FilterType.PlayOk;
		_UISwitcherDic["btn_filter_observe"]._isEnable = currentFilter == FilterType.Peeping;

		_TextDic["lbl_empty"].text = string.Format("{0}台はありません", filter.GetStringRepresentation());

		// Before the crane list has come there is nothing to filter; it is built with this filter
		// when it comes.
		if(allDataList == null)
		{
			return;
		}

		List<MCrane> filteredList = new List<MCrane>();
		
		foreach(var crane in allDataList)
		{
			// Cranes outside their display period are dropped before the filter runs.
			if(crane.IsExpired)
			{
				continue;
			}
			var status = SelectRoomNetworkManager.instance.GetCraneStatus(crane);
	
			// Any status other than PlayOK or Peeping shows only under All.
			if(filter == FilterType.All || (filter == FilterType.PlayOk && status == SelectRoomNetworkManager.CraneStatus.PlayOK) || 
				(filter == FilterType.Peeping && status == SelectRoomNetworkManager.CraneStatus.Peeping))
			{
				filteredList.Add(crane);
			}
		}
		
		this.currentDataList = filteredList.ToArray();
		
		if(this.currentDataList != null)
		{
			_TextDic["lbl_value"].text = string.Format("{0}台", currentDataList.Length);
		}
		else
		{
			_TextDic["lbl_value"].text = "0台";
		}
		
		// Choosing the same filter again keeps the current page. This is the case on the first
		// restore, where currentFilter already equals the saved filter. Choosing a new filter
		// starts from the first page.
		SetDataAtDataIndex(currentFilter == oldType ? currentIndex : 0, PAGE_LENGTH);
	}

	/// <summary>
	/// Clears the static instance and cancels any request still in flight.
	/// </summary>
	void OnDestroy()
	{
		Instance = null;

		if(photonRoomUpdatingToken != null)
		{
			photonRoomUpdatingToken.Cancel();
		}

		if(craneListUpdatingToken != null)
		{
			craneListUpdatingToken.Cancel();
		}
	}

	/// <summary>
	/// Identifies a screen visit by view ID and options. The options are compared element by
	/// element, and null options equal only null options.
	/// </summary>
	private class Context
	{
		public readonly long ViewID;
		public readonly int[] Options;

		public Context(long viewID, int[] options)
		{
			ViewID = viewID;
			Options = options;
		}

		public override bool Equals(object obj)
		{
			if(obj == null)
			{
				return false;
			}

			if(obj is Context)
			{
				var other = obj as Context;
				
				if(other.Options != null)
				{
					if(Options == null)
					{
						return false;
					}
					
					return other.ViewID == ViewID && other.Options.SequenceEqual(Options);
				}
				else
				{
					if(Options != null)
					{
						return false;
					}
					
					return other.ViewID == ViewID;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// These statics outlive the screen instance, which is what lets a later visit restore its
	/// filter and page.
	/// </summary>
	private static Context lastContext;

	private static int lastIndex;

	private static FilterType lastFilter;
}
