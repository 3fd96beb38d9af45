/*
 * Shows monthly, weekly and daily rankings, ten rows per page. At start it makes sure the city
 * list is cached, then requests the rankings and shows the daily tab. A tab fetches data only
 * while its list is still null; otherwise it switches at once. SetRankingType sets the tab buttons
 * and the period label, and UpdateRankingData picks the array and the own-rank panel.
 * SetDataAtDataIndex then builds the visible page and the pager buttons. Footer pager presses run
 * a slide animation that changes the page halfway through, and every step shares
 * currentRankingData and _currentindex.
 */
using UnityEngine;
using System.Collections;
using GeneralUI;
using UIExtention;
using System;

public class RankingUI : ContentBody {
	/// <summary>
	/// Rows per page; used for slicing, paging steps and the page count.
	/// </summary>
	protected const int PAGE_LENGTH = 10;

	protected TRankingData [] currentRankingData;
	public TRankingList monthly_list;
	public TRankingList weekly_list;
	public TRankingList daily_list;
	protected MyRankingList myRankingList;

	/// <summary>
	/// Index of the first row on the current page; it only moves in steps of PAGE_LENGTH or resets
	/// to 0, so it stays a multiple of it.
	/// </summary>
	protected int _currentindex;

	/// <summary>
	/// The numeric values are sent as the request's ranking type: Monthly 1, Weekly 2, Daily 3.
	/// </summary>
	public enum RankingType{
		Monthly = 1,
		Weekly,
		Daily,
	}


	public override void StartRun ()
	{
		base.StartRun ();

		// Clicks
		_UIBtnDic["btn_monthly"].SetOnClick(()=>{
			// A null list means this period has not been fetched yet; the fetch's success handler
			// applies the type itself, and the callback applies it once more.
			if(monthly_list == null)
				StartRankingAPI(RankingType.Monthly,()=>{
					// データ取得時に月間ランキングを表示する
					SetRankingType(RankingType.Monthly);
				});
			else
				SetRankingType(RankingType.Monthly);
		});
		_UIBtnDic["btn_weekly"].SetOnClick(()=>{
			if(weekly_list == null)
				StartRankingAPI(RankingType.Weekly,()=>{
					// データ取得時に週間ランキングを表示する
					SetRankingType(RankingType.Weekly);
				});
			else
				SetRankingType(RankingType.Weekly);
		});
		_UIBtnDic["btn_daily"].SetOnClick(()=>{
			if(daily_list == null)
				StartRankingAPI(RankingType.Daily,()=>{
					// データ取得時に日間ランキングを表示する
					SetRankingType(RankingType.Daily);
				});
			else
				SetRankingType(RankingType.Daily);
		});
		// The city list must be cached before the first ranking request is made.
		GetCityList (()=>{
			// 初期表示時に日間ランキングを表示する
			StartRankingAPI (RankingType.Daily,()=>{
				SetRankingType (RankingType.Daily);
			});
		});

		_TransformDic ["_your_rank"].gameObject.SetActive (false);
		_TransformDic ["_your_no_rank"].gameObject.SetActive (false);

		CustomContents.VisibleSubHeader("ランキング", false);

		StartCoroutine (Init ());

		// BGMを再生する
		UnityClassExtentions.SingletonMonoBehaviour<Sound.SoundManager>.instance.PlayBGM (8);
		UnityClassExtentions.SingletonMonoBehaviour<Sound.SoundManager>.instance.BGMSource.volume = 0.6f;
	}

	/// <summary>
	/// Polls each frame until the footer pager content exists, then binds its next button to
	/// OnSwipeLeft and its back button to OnSwipeRight.
	/// </summary>
	IEnumerator Init()
	{
		FooterPagerUI pager;
		while((pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>()) == null)
			yield return true;
		

		if (pager != null) {
			pager.SetOnNext (OnSwipeLeft);
			pager.SetOnBack (OnSwipeRight);	
			UpdatePagerLabel ();
		}
	}
	public void UpdatePagerLabel(){
		FooterPagerUI pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>();
		if (pager != null) {
			if (currentRankingData != null) {
				// For 25 rows, pageMax is ceil(2.5) = 3; with _currentindex at 20 the current page
				// is 20/10+1 = 3, giving "3/3".
				int pageMax = (int)Math.Ceiling (currentRankingData.Length / (double)PAGE_LENGTH);
				int currentPage = _currentindex / PAGE_LENGTH + 1;
				string text = string.Format ("{0}/{1}", currentPage, pageMax);
				pager.SetPageLabel (text);
			}
			else {
				pager.SetPageLabel("-");
				pager.SetBackBtnEnable (false);
				pager.SetNextBtnEnable (false);
			}
		}
	}

	/// <summary>
	/// Every tab is made clickable and then the selected one is disabled, so it looks pressed and
	/// cannot be chosen again.
	/// </summary>
	public void SetRankingType(RankingType type){
		// セッティング変更時はとりあえず押下状態をリセットしておく（見た目調整）
		_UIBtnDic ["btn_monthly"].Button.interactable = true;
		_UIBtnDic ["btn_weekly"].Button.interactable = true;
		_UIBtnDic ["btn_daily"].Button.interactable = true;
		switch (type) {
		case RankingType.Monthly:
			_UIBtnDic ["btn_monthly"].Button.interactable = false;
			break;
		case RankingType.Weekly:
			_UIBtnDic ["btn_weekly"].Button.interactable = false;
			break;
		case RankingType.Daily:
			_UIBtnDic ["btn_daily"].Button.interactable = false;
			break;
		}
		SetRankingDateText (type);
		UpdateRankingData (type);
	}

	/// <summary>
	/// Monthly and weekly use the server's from and to values, so their lists must already be
	/// loaded; daily shows only the device's current date.
	/// </summary>
	public void SetRankingDateText(RankingType type){
		string displayDate = string.Empty;

		switch (type) {
		case RankingType.Monthly:
			displayDate = string.Format ("集計期間 : {0} ~ {1}", monthly_list.from, monthly_list.to);
			break;
		case RankingType.Weekly:
			displayDate = string.Format ("集計期間 : {0} ~ {1}", weekly_list.from, weekly_list.to);
			break;
		case RankingType.Daily:
			displayDate = string.Format ("集計期間 : {0}", DateTime.Now.ToString ("yyyy/MM/dd"));
			break;
		}

		_TextDic ["lbl_ranking_time"].text = displayDate;
	}

	/// <summary>
	/// Switching type always returns to the first page; the own-rank panel shows only when the
	/// user's rank for that period is above zero.
	/// </summary>
	public void UpdateRankingData(RankingType type){
		_currentindex = 0;
		currentRankingData = null;
		bool selfExists = false;
		switch (type) {
		case RankingType.Monthly:
			currentRankingData = monthly_list.monthly_list;
			if (myRankingList != null && myRankingList.monthly_my_rank > 0) {
				selfExists = true;
				_TextDic ["lbl_your_rank"].text = myRankingList.monthly_my_rank.ToString ();
			}
			break;
		case RankingType.Weekly:
			currentRankingData = weekly_list.weekly_list;
			if (myRankingList != null && myRankingList.weekly_my_rank > 0) {
				selfExists = true;
				_TextDic ["lbl_your_rank"].text = myRankingList.weekly_my_rank.ToString ();
			}
			break;
		case RankingType.Daily:
			currentRankingData = daily_list.daily_list;
			if (myRankingList != null && myRankingList.daily_my_rank > 0) {
				selfExists = true;
				_TextDic ["lbl_your_rank"].text = myRankingList.daily_my_rank.ToString ();
			}
			break;
		}
		// With no array, the no-data panel is shown and the own-rank area switches to its no-rank
		// panel.
		if(currentRankingData == null){
			SetVisibleMyRank (false);
			_TransformDic ["_no_data"].gameObject.SetActive (true);
		}
		else {
			SetVisibleMyRank (selfExists);
			_TransformDic ["_no_data"].gameObject.SetActive (false);
		}
		SetDataAtDataIndex (currentRankingData, _currentindex, PAGE_LENGTH);
	}

	/// <summary>
	/// 自分の順位の表示切替
	/// </summary>
	/// <param name="visible">表示：trueの場合有効</param>
	public void SetVisibleMyRank(bool visible){
		_TransformDic ["_your_no_rank"].gameObject.SetActive (!visible);
		_TransformDic ["_your_rank"].gameObject.SetActive (visible);
	}

	bool _ResetPositionRequest;
	/// <summary>
	/// The scroll reset is deferred from SetDataAtDataIndex to this per-frame update; 1 means the
	/// top of the list.
	/// </summary>
	public override void UpdateRun ()
	{
		if(_ResetPositionRequest)
		{
			// ２フレーム連続ぐらいじゃないとScrollRectがロードされない
			this.gameObject.GetComponentInChildren<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1f;
			_ResetPositionRequest = false;
		}

	}

	public UIExtention.UIList _rankingList;
	public GameObject _rankingChildPrefab;

	/// <summary>
	/// Clears the list and adds up to length rows starting at index. With 25 rows and index 20 it
	/// adds rows 20 to 24, enables back and disables next, because 20+10 &gt;= 25. Null data only
	/// clears the pager and returns without asking for a scroll reset.
	/// </summary>
	public void SetDataAtDataIndex(TRankingData[] datas, int index, int length)
	{
		_rankingList.RemoveAll ();

		int first = index;
		int end = index + length;
		var pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>();
		if (datas == null) {
			if (pager != null) {
				pager.SetPageLabel ("-");
				pager.SetBackBtnEnable (false);
				pager.SetNextBtnEnable (false);
			}
			return;
		}
		for(; index < end; index++)
		{
			if(index >= datas.Length)
				break;
			var d = datas[index];
			_rankingList.AddItem< RankingListChild>(_rankingChildPrefab, d,null);
		}
		if (pager != null) {
			if (first <= 0) {
				pager.SetBackBtnEnable (false);
			} else {
				pager.SetBackBtnEnable (true);
			}

			if (first+length >= datas.Length) {
				pager.SetNextBtnEnable (false);
			} else {
				pager.SetNextBtnEnable (true);
			}
			UpdatePagerLabel ();
		}
		_ResetPositionRequest = true;

	}

	/// <summary>
	/// Moving past the end wraps to the first page: with 25 rows, index 20 becomes 30 and then 0.
	/// </summary>
	public void OnNext()
	{
		if (currentRankingData != null) {
			_currentindex += PAGE_LENGTH;
			if (_currentindex >= currentRankingData.Length) 
				_currentindex = 0;
			SetDataAtDataIndex (currentRankingData, _currentindex, PAGE_LENGTH);
		}
	}
	/// <summary>
	/// Clamps at the first page instead of wrapping.
	/// </summary>
	public void OnBack()
	{
		if (currentRankingData != null) {
			_currentindex -= PAGE_LENGTH;
			if (_currentindex < 0) {
				_currentindex = 0;
			}
			SetDataAtDataIndex (currentRankingData, _currentindex, PAGE_LENGTH);
		}
	}

	/// <summary>
	/// 右スワイプ
	/// </summary>
	public virtual void OnSwipeRight()
	{
		StartLeftAnimation (OnBack);
	}

	/// <summary>
	/// 左スワイプ
	/// </summary>
	public virtual void OnSwipeLeft()
	{
		StartRightAnimation (OnNext);
	}
	/// <summary>
	/// Slides the list out to x=640 in 0.125 seconds, swaps the page at the end, jumps to -640 and
	/// slides back to 0; earlier tweens are cancelled so fast presses do not stack.
	/// </summary>
	public void StartLeftAnimation(System.Action onFinish){
		_rankingList.transform.localPosition = Vector3.zero;
		LeanTween.cancel (_rankingList.gameObject);
		LeanTween.moveLocalX (_rankingList.gameObject, 640, 0.125f).setEase (LeanTweenType.easeInSine).setOnComplete (() => {
			if (onFinish != null)
				onFinish ();
			_rankingList.transform.localPosition = new Vector3 (-640, 0, 0);
			LeanTween.moveLocalX (_rankingList.gameObject, 0, 0.125f).setEase (LeanTweenType.easeOutSine);
		});
	}
	/// <summary>
	/// Mirrors StartLeftAnimation in the opposite direction, but does not snap the list to zero
	/// before starting.
	/// </summary>
	public void StartRightAnimation(System.Action onFinish){
		LeanTween.cancel (_rankingList.gameObject);
		LeanTween.moveLocalX (_rankingList.gameObject, -640, 0.125f).setEase (LeanTweenType.easeInSine).setOnComplete (() => {
			if(onFinish != null)
				onFinish();
			_rankingList.transform.localPosition = new Vector3(640,0,0);
			LeanTween.moveLocalX(_rankingList.gameObject,0,0.125f).setEase(LeanTweenType.easeOutSine);
		});
	}

    /// <summary>
    /// One request loads the rankings; only non-null lists replace the stored ones, so lists loaded
    /// earlier survive when the response omits them, while my_ranking_list is always replaced. The
    /// type is applied before the optional action runs.
    /// </summary>
    void StartRankingAPI(RankingType ranking_type, Action action = null)
    {
        ApiRankingList api = new ApiRankingList();
        api.SetOnSuccess((ApiRankingListResponce result) => {
            if (result.monthly != null)
                monthly_list = result.monthly;
            if (result.weekly != null)
                weekly_list = result.weekly;
            if (result.daily != null)
                daily_list = result.daily;
            myRankingList = result.my_ranking_list;

            SetRankingType(ranking_type);

            if (action != null)
            {
                Debug.Log("Start Action");
                action();
            }
        });
        // On failure only the dialog is shown; the lists stay as they were, so a null tab fetches
        // again when it is next pressed.
        api.SetOnFailed((TBaseResponse result) => {
            Debug.Log("null = " + (result == null));
            Debug.Log("res_status" + result.res_status);
            UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton(
                "通信エラー",
                "通信に失敗しました\n通信環境をお確かめの上\nもう一度お試しください",
                "ＯＫ", () =>
                {
                }
                );
        });
        api.SetRankingData((int)ranking_type);
        api.SendRequest();
    }


	/// <summary>
	/// After a successful fetch the method calls itself to read the cache again, and it requests
	/// again if the cache is still empty; a failure dialog sends the user back to the top page.
	/// </summary>
	void GetCityList(Action action){
		MCity[] cityList = null;
		if (ClassExtentions.SingletonClass<ApiResponseDB>.instance != null) {
			cityList = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetCityList ();
		}

		if (cityList == null) {
			var api = new ApiGetCityList ();
			api.SetOnSuccess ((result) => {
				GetCityList (action);
			});
			api.SetOnFailed ((result) => {
				UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton(
					"通信エラー",
					"環境設定の取得に失敗しました\n通信環境をお確かめの上\nもう一度お試しください",
					"ＯＫ",()=>{
						CustomContents.OpenTop();
					}
				);
			});
			api.SendRequest ();
		} else {
			if(action != null)
				action();
		}
	}


}
