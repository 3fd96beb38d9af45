/*
 * Shows the server's notices as a paged list that can be filtered by category, with footer pager
 * buttons and slide animations. StartRun fills the category dropdown, requests the notice list and
 * starts Init, which waits for the footer pager and wires its next and back buttons to the swipe
 * handlers. The server response, the dropdown and the pager all lead into SetDataAtDataIndex,
 * which rebuilds the visible list for one page of currentData under the current filterType.
 * _currentindex is the first filtered position of the page on screen, and the paging handlers and
 * the page label share it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GeneralUI;
using UIExtention;
using System.Linq;

public class NotificationBoardMainUI : ContentBody {
	/// <summary>
	/// Number of notices per page; also the step for _currentindex and the divisor for the page
	/// label.
	/// </summary>
	protected const int PAGE_LENGTH = 10;

	[SerializeField]
	private GameObject notificationTemplate;
	private UIList notificationList;
	protected int _currentindex;
	private Dropdown dropDown;
	private readonly ReadOnlyCollection<string> notificationCategories;
	/// <summary>
	/// 0 shows all notices; any other value keeps only notices whose category_id parses to that
	/// value.
	/// </summary>
	public int filterType;
		
	// Each MInfomation is an announcement or alert
	protected MInfomation[] currentData;
	/**
	 * Constructor
	 */
	public NotificationBoardMainUI() {
		// Each label's position becomes its dropdown index, and that index is compared directly
		// with a notice's numeric category_id. Position 0 therefore stands for every category, and
		// the order of this list must follow the category ids.
		var categories = new List<string>();

		categories.Add("すべて");
		categories.Add("お知らせ");
		categories.Add("イベント");
		categories.Add("不具合");
		categories.Add("個別");

		notificationCategories = new ReadOnlyCollection<string>(categories);
	}

	/**
	 * Run at the beginning, the entry point of the class execution
	 */
	public override void StartRun() {
		// Run the animation start method of the base class
		base.StartRun();

		// Obtain the transition list object to add notifications
		notificationList = GetComponentInChildren<UIList>();

		// Set up the filter dropdown
		dropDown = _DropdownDic["notification_category_dropdown"];
		dropDown.AddOptions(notificationCategories.ToList());
		dropDown.value = 0;
		dropDown.onValueChanged.AddListener(FilterNotifications);

		// Prepare the request for information from the server
		var requestDataServer = new ApiInfomationList();
		// The response's info_list comes first, followed by my_info_list; the merged array is kept
		// in currentData for later paging and filtering, and then the first page is drawn.
		requestDataServer.SetOnSuccess((ApiInfomationListResponce result) => {
			var data = new List<MInfomation>();
			data.AddRange(result.info_list);
			data.AddRange(result.my_info_list);
			currentData = data.ToArray();
			SetDataAtDataIndex(currentData, 0, PAGE_LENGTH);
		});
		requestDataServer.SendRequest();

        StartCoroutine(Init());
    }

    public IEnumerator Init()
    {
		FooterPagerUI pager;
		// Polls once per frame until ContentsManager returns a footer pager.
		while ((pager = ContentsManager.GetContent<FooterPagerUI>()) == null)
        {
            yield return true;
        }

        if (pager != null)
        {
            pager.SetOnNext(OnSwipeLeft);
            pager.SetOnBack(OnSwipeRight);
            // If the server response has not arrived yet this returns early; the label is set
            // later when SetDataAtDataIndex runs.
            UpdatePagerLabel();
        }
    }

    public void UpdatePagerLabel()
    {
		if (currentData == null)
		{
			return;
		}

		var pager = ContentsManager.GetContent<FooterPagerUI>();

		// とりあえず一ページに表示しきれると仮定したら、ページ数は以下の計算。
		// カテゴリ決めたら個数変わるので、それ込みで計算するとこうなる。
		int totalCount = 0;
		// Uses the same category test as SetDataAtDataIndex, so the page count reflects the
		// filtered list.
		foreach (var data in currentData)
		{
			if (filterType == 0 || int.Parse(data.category_id) == filterType)
			{
				totalCount++;
			}
		}
		
		if (pager != null)
		{
			if (totalCount > 0)
			{
				// Ceiling division: 23 matching notices give (23 + 9) / 10 = 3 pages, and
				// _currentindex 20 gives page 20 / 10 + 1 = 3, so the label reads 3/3.
				var pageCount = (totalCount + PAGE_LENGTH - 1) / PAGE_LENGTH;
				var currentPage = (_currentindex / PAGE_LENGTH) + 1;
				var pageLabel = $"{currentPage}/{pageCount}";
				pager.SetPageLabel(pageLabel);
			}
			else
			{
				// With nothing to show, both buttons are disabled so paging cannot start from an
				// empty list.
				pager.SetPageLabel("-");
				pager.SetBackBtnEnable(false);
				pager.SetNextBtnEnable(false);
			}
		}

		// The no-data marker is toggled even when no pager exists.
		_TransformDic["_no_data"].gameObject.SetActive(totalCount <= 0);
	}

	/**
	 * Add a notification to the internal UI list
	 */
	public void AddNotification(NotificationChildData data) {
		notificationList.AddItem<NotificationListChild>(notificationTemplate, data);
	}

	/**
	 * Add a collection of notifications to the internal UI list
	 */
	public void AddNotifications(IEnumerable<NotificationChildData> data)
    {
		// Sorts by Date before adding; SetDataAtDataIndex passes one notice per call, so there the
		// displayed order is the order of the filtered array.
		data = data.OrderBy(dataItem => dataItem.Date);

		foreach (var datum in data)
        {
			notificationList.AddItem<NotificationListChild>(notificationTemplate, datum);
        }
	}

	/**
	 * Handle changes in the filtering dropdown
	 */
	void FilterNotifications(int categoryIndex) {
		// Update the list (filter)
		filterType = categoryIndex; // the first entry (ALL) maps to 0
		_currentindex = 0;
		SetDataAtDataIndex(currentData, _currentindex, PAGE_LENGTH);
	}

	/**
	 * 現在データから。指定した部分を 
	 */
	public void SetDataAtDataIndex(MInfomation[] datas, int index, int length)
	{
		// 以前あったやつ
		notificationList.RemoveAll();

		// firstIndex keeps the page start for the button checks, because the loop below advances
		// index.
		int firstIndex = index;
		int lastIndex = index + length;

		// With null data the list stays cleared and the pager is left untouched.
		if (datas == null) {
			return;
		}
		// Pages run over the notices of the chosen category, so the index, the next button and
		// the label all count the same list.
		datas = datas.Where(data => filterType == 0 || filterType == int.Parse(data.category_id)).ToArray();

		// Copies at most length notices, starting at index in the filtered array; a page past the
		// end shows nothing.
		for (; index < lastIndex; index++)
		{
			if (index >= datas.Length)
			{
				break;
			}

			MInfomation data = datas[index];
			if (filterType == 0 || filterType == int.Parse(data.category_id))
			{
				NotificationChildData notificationData = new NotificationChildData();
				// int.Parse and ParseExact throw on a malformed id, category_id or start_date,
				// which stops building this page partway.
				notificationData.Id = int.Parse(data.id);
				// A read_flag of 0 marks the notice as new.
				notificationData.NewTag = data.read_flag == 0;
				notificationData.Date = System.DateTime.ParseExact(data.start_date,
																	"yyyy-MM-dd HH:mm:ss",
																	null);
				notificationData.Category = (NotificationCategory)int.Parse(data.category_id);
				notificationData.Title = data.title;
				notificationData.Contents = data.content;
				notificationData.ShowButton = true;
				notificationData.Url = "file:///android_asset/notification_html/index.html";
				// The item's Url points at a bundled Android asset page and carries the notice
				// content, URL-escaped, in the c query parameter.
				notificationData.Url = notificationData.Url + "?c=" + System.Uri.EscapeDataString(data.content);
				Debug.Log("notificationData.Url = " + notificationData.Url);

				// Add the notification to the list
				List<NotificationChildData> list = new List<NotificationChildData>();
				list.Add(notificationData);
				AddNotifications(list);
			}
		}

		var pager = ContentsManager.GetContent<FooterPagerUI>();

		if (pager != null)
		{
			// Back is enabled on every page except the first.
			if (firstIndex <= 0)
			{
				pager.SetBackBtnEnable(false);
			}
			else
			{
				pager.SetBackBtnEnable(true);
			}

			// Next is disabled when this page reaches the end of the filtered list: with 23
			// matches, a page starting at 20 gives 30 >= 23.
			if ((firstIndex + length) >= datas.Length)
			{
				pager.SetNextBtnEnable(false);
			}
			else
			{
				pager.SetNextBtnEnable(true);
			}

			UpdatePagerLabel();
		}
	}

	// 次のページ
	public void OnNext()
	{
		if (currentData != null)
		{
			{
				// Steps one page forward and wraps to the first page once the index reaches the
				// length of currentData, which counts all loaded notices.
				_currentindex += PAGE_LENGTH;
				
				if (_currentindex >= currentData.Length)
				{
					_currentindex = 0;
				}
			}

			SetDataAtDataIndex(currentData, _currentindex, PAGE_LENGTH);
		}
	}

	// 前のページ
	public void OnBack()
	{
		if (currentData != null)
		{
			{
				// Steps one page back, clamped at the first page.
				_currentindex -= PAGE_LENGTH;

				if (_currentindex < 0)
				{
					_currentindex = 0;
				}
			}

			SetDataAtDataIndex(currentData, _currentindex, PAGE_LENGTH);
		}
	}

	/// <summary>
	/// A right swipe pages back and a left swipe pages forward; the pager's back and next buttons
	/// call these handlers as well.
	/// </summary>
	public virtual void OnSwipeRight()
	{
		StartLeftAnimation(OnBack);
	}

	public virtual void OnSwipeLeft()
	{
		StartRightAnimation(OnNext);
	}

	/// <summary>
	/// Slides the list right off screen over 0.125 s and then runs onFinish, so the new page is
	/// built while the list is hidden. It then jumps the list to the left edge and slides it in to
	/// the center. Cancelling first keeps a quick repeat from running two tweens on the list at
	/// once.
	/// </summary>
	public void StartLeftAnimation(System.Action onFinish)
	{
		notificationList.transform.localPosition = Vector3.zero;
		LeanTween.cancel(notificationList.gameObject);
		LeanTween.moveLocalX(notificationList.gameObject, 640, 0.125f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
		{
			onFinish?.Invoke();
			notificationList.transform.localPosition = new Vector3(-640, 0, 0);
			LeanTween.moveLocalX(notificationList.gameObject, 0, 0.125f).setEase(LeanTweenType.easeOutSine);
		});
	}

	/// <summary>
	/// Mirror of StartLeftAnimation: the list slides out to the left and back in from the right.
	/// Unlike that method, it does not reset the position first, so it starts from wherever a
	/// cancelled tween left the list.
	/// </summary>
	public void StartRightAnimation(System.Action onFinish)
	{
		LeanTween.cancel(notificationList.gameObject);
		LeanTween.moveLocalX(notificationList.gameObject, -640, 0.125f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
		{
			onFinish?.Invoke();
			notificationList.transform.localPosition = new Vector3(640, 0, 0);
			LeanTween.moveLocalX(notificationList.gameObject, 0, 0.125f).setEase(LeanTweenType.easeOutSine);
		});
	}
}
