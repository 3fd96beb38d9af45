/*
 * Runs the top banner carousel. Notices and banner data are fetched first. Then two banner views
 * take turns: one stays centered while the other is loaded off-screen with the neighbouring image
 * and slid in. Start fetches notices and, once that request ends, reads the banners, builds the
 * image URL list and the per-position tap actions, and starts the forward coroutine.
 * SwitchBannerImageFwd and SwitchBannerImageBwd step through one shared state field, so a swipe
 * stops one by name and starts the other, which carries on from the current state. After a
 * backward swipe, FixedUpdate returns to forward play once four seconds pass.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UIExtention;
using EnumerableUtils;
using ClassExtentions;
using AssemblyCSharp;

/// <summary>
/// topバナーの表示と切り替えを管理します。
/// </summary>
public class TopBannerSwitcher : UISwipeEventListener
{
	private const string BasePath = "assets/img/category_banner/m/";
	private const string Extension = ".png";

	/// <summary>
	/// Indicator dots in display order; UpdateIndicators indexes them by currentIndex, so there
	/// must be at least as many dots as banners.
	/// </summary>
	[SerializeField] private GameObject[] bannerIndicators;
	[SerializeField] private UIBtn leftArrow;
	[SerializeField] private UIBtn rightArrow;

	List<string> imageUrls;
	/// <summary>
	/// Position in imageUrls of the image loaded most recently; -1 means none yet, so the first
	/// GetNextUrl gives 0 and UpdateIndicators does nothing.
	/// </summary>
	private int currentIndex = -1;

	/// <summary>
	/// Tap actions keyed by banner position, in the same order as imageUrls, so currentIndex picks
	/// the action for the image just loaded; null when the type and link lists don't line up.
	/// </summary>
	Dictionary<int, Transition> transitions;
	MTopBanner[] bannerData;
    MInfomation[] infoData;

	/// <summary>
	/// False only after a backward swipe; together with timer it lets FixedUpdate switch back to
	/// forward play.
	/// </summary>
	private bool forwardFlow;
	private float timer;

	/// <summary>
	/// Shared by both switching coroutines and not reset on a swipe, so the one started continues
	/// from where the stopped one left off, e.g. SWITCH when stopped during the five-second DISPLAY
	/// wait.
	/// </summary>
	private State state;

	/// <summary>
	/// The view at the center; the secondary is the one preloaded beside it, and REVERSE swaps the
	/// two references each cycle.
	/// </summary>
	private Banner primaryBanner;
	private Banner secondaryBanner;
	/// <summary>
	/// Holds the old primary only during the swap in REVERSE.
	/// </summary>
	private Banner tempBanner;      //一時保存

	public override void OnSwipeLeft()
	{
		base.OnSwipeLeft();
		forwardFlow = true;

		// StopCoroutine with a string stops only coroutines started with that same string name,
		// which is why every start of these loops uses the name form.
		StopCoroutine("SwitchBannerImageFwd");
		StopCoroutine("SwitchBannerImageBwd");

		StartCoroutine("SwipeLeftSwitcher");
	}


	public override void OnSwipeRight()
	{
		base.OnSwipeRight();
		forwardFlow = false;

		// Time of the last backward swipe; FixedUpdate resumes forward play four seconds after it.
		timer = Time.unscaledTime;

		StopCoroutine("SwitchBannerImageFwd");
		StopCoroutine("SwitchBannerImageBwd");

		StartCoroutine("SwipeRightSwitcher");
	}

	public void HideSecondaryBanner()
	{
		secondaryBanner.Obj.SetActive(false);
	}

	/// <summary>
	/// 次の画像URLを取得
	/// </summary>
	private string GetNextUrl()
	{
		// Advances with wrap-around: with 3 URLs, index 2 goes to 0, and the initial -1 also goes
		// to 0. It must run before SetBannerTransition, which reads currentIndex.
		if (currentIndex + 1 <= imageUrls.Count - 1)
		{
			++currentIndex;
		}
		else
		{
			currentIndex = 0;
		}

		return imageUrls[currentIndex];
	}

	private string GetPreviousUrl()
	{
		// From the initial -1, or from 0, it wraps to the last index.
		if (currentIndex - 1 >= 0 && currentIndex - 1 <= imageUrls.Count - 1)
		{
			--currentIndex;
		}
		else
		{
			currentIndex = imageUrls.Count - 1;
		}

		return imageUrls[currentIndex];
	}

	/// <summary>
	/// バナースワイプ右から左
	/// </summary>
	private IEnumerator SwipeRightSwitcher()
	{
		// Starts the backward loop under its string name so StopCoroutine can stop it later, then
		// ends at once.
		StartCoroutine("SwitchBannerImageBwd");
		yield break;
	}

	/// <summary>
	/// バナースワイプ左から右
	/// </summary>
	private IEnumerator SwipeLeftSwitcher()
	{
		StartCoroutine("SwitchBannerImageFwd");
		yield break;
	}

	/// <summary>
	/// バナーデータのロード
	/// </summary>
	private void LoadBannerData()
	{
		// ゲットコンポーネント
		DownloadImage pimg = gameObject.GetComponentsInChildren<DownloadImage>()[0];
		// Each lookup rescans the children and relies on hierarchy order, with the primary view's
		// parts found first and the secondary's second.
		DownloadImage simg = gameObject.GetComponentsInChildren<DownloadImage>()[1];
		Image primage = gameObject.GetComponentsInChildren<Image>()[0];
		Image simage = gameObject.GetComponentsInChildren<Image>()[1];
		UIBtn pbtn = gameObject.GetComponentsInChildren<UIBtn>()[0];
		UIBtn sbtn = gameObject.GetComponentsInChildren<UIBtn>()[1];
		// GetComponentsInChildren includes this object's own RectTransform at index 0, so the
		// banner rects sit at the later indices 1 and 3.
		RectTransform pRect = gameObject.GetComponentsInChildren<RectTransform>()[1];
		RectTransform sRect = gameObject.GetComponentsInChildren<RectTransform>()[3];

		// バナーインスタンス
		primaryBanner = new Banner(pimg, primage, pbtn, pRect, gameObject.transform.GetChild(0).gameObject);
		// Child 0 is the primary view and child 1 the secondary; these must match the component
		// indices taken above.
		secondaryBanner = new Banner(simg, simage, sbtn, sRect, gameObject.transform.GetChild(1).gameObject);
	}

    // Use this for initialization
    void Start()
    {
        // The banner views must exist before any switching coroutine reads them.
        LoadBannerData();

        forwardFlow = true;
        // Banner data is read only after the notice request ends, whether or not it succeeded, so
        // type 2 banners can look up notices already fetched.
        StartCoroutine(RetrieveInfoData(onFinish: () =>
        {
            RetrieveBannerData();
        }));

        // The arrows are optional; when present, the left arrow acts as a forward swipe and the
        // right arrow as a backward one.
        if (leftArrow != null && rightArrow != null)
        {
            SetArrowActions();
        }
    }

    void FixedUpdate()
	{
		// Uses unscaled time, so a changed Time.timeScale doesn't delay it; setting forwardFlow
		// makes this fire once per backward swipe.
		if (Time.unscaledTime - timer > 4f && !forwardFlow)
		{
			// バナースライダー
			StartCoroutine("SwitchBannerImageFwd");

			// Ends the backward loop; the forward loop then carries on from the shared state.
			StopCoroutine("SwitchBannerImageBwd");

			// バナー挙動フラグ
			forwardFlow = true;
		}
	}

	private void SetArrowActions()
	{
		leftArrow.SetOnClick(OnSwipeLeft);
		rightArrow.SetOnClick(OnSwipeRight);
	}

	/// <summary>
	/// バナーインジケーター表示の更新
	/// </summary>
	private void UpdateIndicators()
	{
		// Skipped while nothing is loaded; otherwise it turns off every lit dot and lights the one
		// at currentIndex.
		if (currentIndex >= 0)
		{
			bannerIndicators.Select(obj => obj.GetComponent<UISwitcher>()).Where(switcher => switcher._isEnable)
				.ToList().ForEach(switcher =>
				{
					switcher._isEnable = false;
				});
			bannerIndicators[currentIndex].GetComponent<UISwitcher>()._isEnable = true;
		}
	}

    /// <summary>
    /// お知らせデータを取得し処理を行う
    /// </summary>
    IEnumerator RetrieveInfoData(Action onFinish = null)
    {
        var info = new ApiInfomationList();
        // my_info_list is appended after info_list; a null info_list or an empty merged result
        // leaves infoData null, so type 2 banners get no tap action.
        info.SetOnSuccess((ApiInfomationListResponce result) =>
        {
            if (result.info_list == null)
            {
                infoData = null;
                return;
            }
            var data = new List<MInfomation>(result.info_list);
            data.AddRange(result.my_info_list);
            infoData = data.ToArray();
            if (infoData.Length == 0)
            {
                Debug.LogException(new System.Exception("Info data not found API error"));
				infoData = null;
            }
        });

        info.SendRequest();
        // Polls once per frame until the request ends either way, and onFinish runs even when no
        // notices came back.
        while (!info.requestFinished)
        {
            yield return true;
        }

        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// 表示するTOPバナーデータの取得
    /// バナーデータが無い場合はゲームオブジェクトの非表示
    /// </summary>
    private void RetrieveBannerData()
    {
        bannerData = ApiResponseDB.instance.GetTopBanner();
        // With no banners the whole parent object is hidden and no switching coroutine is started.
        if (bannerData == null || bannerData.Length == 0)
        {
            transform.parent.gameObject.SetActive(false);
            Debug.LogException(new System.Exception("Banner data not found API error"));
            return;
        }
        // URLs keep the banners' order, so each position matches its transition entry and
        // indicator dot.
        imageUrls = bannerData.ToList().Select(data => data.img_url).ToList();
        // A single banner shows no indicator dots.
        if (imageUrls.Count >= 2)
        {
            DisplayBannerIndicators(imageUrls.Count);
        }

        SaveTransitionData(bannerData.ToList().Select(data => data.type).ToList(),
            bannerData.ToList().Select(data => data.link_url).ToList());

        //矢印表示
        GameObject.Find("img_arrow_left").GetComponent<Image>().enabled = true;
        // GameObject.Find locates only active objects, so both arrow images must be active in the
        // scene when this runs.
        GameObject.Find("img_arrow_right").GetComponent<Image>().enabled = true;

        // 初期化
        state = State.INITIAL;
        // With state set to INITIAL, the forward loop first fills the primary view with banner 0.
        StartCoroutine("SwitchBannerImageFwd");
    }

	// 格納処理
	private void SaveTransitionData(List<string> types, List<string> links)
	{
		transitions = new Dictionary<int, Transition>();

		// Both lists must be non-empty and of equal length; entry i pairs the type and link of
		// banner i.
		if (types.Count > 0 && types.Count == links.Count)
		{
			types.Zip(links).IndexedForEach((KeyValuePair<string, string> pair, int index) =>
			{
				transitions.Add(index, new Transition(pair.Key, pair.Value));
			});
		}
		else
		{
			transitions = null;
			Debug.LogException(new System.Exception("Banner transition data not found API error"));
		}
	}

	/// <summary>
	/// クラウン標準機能への誘導
	/// </summary>
	private void SetBannerTransition(UIBtn button)
	{
		// Reads the action for currentIndex, so it must follow the URL call that set it; the new
		// handler replaces any earlier one on this button.
		string type = transitions[currentIndex].Type;
		string link = transitions[currentIndex].Link;

        switch (type)
        {
            case "1":   //外部リンク OK
                button.SetOnClick(() =>
                {
                    // The closure reads secondaryBanner when tapped, not when set, so it hides
                    // whichever view is off-center at that moment.
                    secondaryBanner.Obj.SetActive(false);
                    Application.OpenURL(link);
                });
                break;
            case "2":   //infoページ OK
                // With no matching notice, the earlier banner's handler is cleared, so a tap does
                // nothing.
                var data = infoData == null ? null : infoData.ToList().Where(x => x.id == link).FirstOrDefault();
                if (data == null)
                {
                    Debug.LogError($"飛び先がない link:{link}, type: {type}");
                    button.SetOnClick(null);
                    return;
                }
                button.SetOnClick(() =>
                {
                    secondaryBanner.Obj.SetActive(false);
                    DisplayStandaloneInfo(data);
                });
                break;
            case "3":   //カテゴリー OK
				button.SetOnClick(() =>
				{
					// The link is parsed as a category id at tap time, and the sub-category opens
					// only if that category is known.
					var myCategory = ApiResponseDB.instance.GetCraneCategory(int.Parse(link));
					if ( myCategory != null )
					{
						secondaryBanner.Obj.SetActive(false);
						CustomContents.OpenSelectSubCategory(int.Parse(link), false);
					}
				});
                break;
            default:
                button.SetOnClick(() =>
                {
					Debug.Log("Transition not defined...");
				});
                break;
        }
    }

	/// <summary>
	/// お知らせの単体表示
	/// </summary>
	private void DisplayStandaloneInfo(MInfomation data)
	{
		// start_date must match this exact pattern, or ParseExact throws; month and day keep
		// leading zeros from the "MM" and "dd" formats.
		var startDate = DateTime.ParseExact(data.start_date, "yyyy-MM-dd HH:mm:ss", null);
		string date = string.Format("{0}年{1}月{2}日", startDate.ToString("yyyy"), startDate.ToString("MM"), startDate.ToString("dd"));
		// category_id is parsed as an integer and cast to the enum, whose string form is the
		// Resources path of the category icon.
		NotificationCategory category = (NotificationCategory)Int32.Parse(data.category_id);
		Sprite picture = Resources.Load<Sprite>(category.GetStringRepresentation());

		Hashtable returnData;

		returnData = new Hashtable();
        returnData.Add("new", false);//【NEW】マークを非表示
		returnData.Add("date", date);
		returnData.Add("category", picture);
		returnData.Add("title", data.title);
		returnData.Add("body", data.content);
        returnData.Add("id",data.id);
        Debug.Log("id=" + data.id);

		CustomContents.OpenNotification(returnData);
	}

	/// <summary>
	/// バナーインジケーター生成
	/// </summary>
	private void DisplayBannerIndicators(int bannerNum)
	{
		// Shows the first bannerNum dots and sets the row's left padding: 35 for two, 18 for
		// three, 5 for four, 0 for five; any other count logs an exception and shows none.
		var parent = bannerIndicators[0].transform.parent.gameObject;
		var layoutGroup = parent.GetComponent<HorizontalLayoutGroup>();

		// indicatorの個数
		switch (bannerNum)
		{
			case 2:
				bannerIndicators
					.Take(2).ToList().ForEach(indicator => indicator.SetActive(true));
				layoutGroup.padding = new RectOffset(35, 0, 0, 0);
				break;
			case 3:
				bannerIndicators
					.Take(3).ToList().ForEach(indicator => indicator.SetActive(true));
				layoutGroup.padding = new RectOffset(18, 0, 0, 0);
				break;
			case 4:
				bannerIndicators
					.Take(4).ToList().ForEach(indicator => indicator.SetActive(true));
				layoutGroup.padding = new RectOffset(5, 0, 0, 0);
				break;
			case 5:
				bannerIndicators
					.Take(5).ToList().ForEach(indicator => indicator.SetActive(true));
				layoutGroup.padding = new RectOffset(0, 0, 0, 0);
				break;
			default:
				Debug.LogException(new System.Exception("Cannot have more than 5 banners..."));
				break;
		}

	}

	/// <summary>
	/// バナーイメージ 左から右
	/// </summary>
	private IEnumerator SwitchBannerImageBwd()
	{
		// Both views need a downloader, or the coroutine ends at once; otherwise it loops until
		// stopped by name.
		if (primaryBanner.ImgDownloader != null && secondaryBanner.ImgDownloader != null)
		{
			while (true)
			{
				switch (state)
				{
					// Reached only if backward play starts before any image is shown: from -1,
					// GetPreviousUrl loads the last image into the primary view.
					case State.INITIAL:

						// 画像の読み込み
						primaryBanner.ImgDownloader.SetImagePath(GetPreviousUrl());

						// クラウン標準機能への誘導
						SetBannerTransition(primaryBanner.Btn);

						// 画像とサイズの再取得
						var img1 = primaryBanner.Image;
						primaryBanner.ImgDownloader.LoadStart( () =>
						{
							// Width is fixed at 550; height comes from the sprite the load put on
							// the Image.
							if (img1.sprite != null)
							{
								float height = img1.sprite.textureRect.height;
								primaryBanner.Xform.sizeDelta = new Vector2(550, height);
							}
						});

						// 右配置のセカンダリバナーを左配置へ移動
						var xScrPos = secondaryBanner.Xform.localPosition.x;
						// A secondary view waiting on the right at 750 after forward play is
						// hidden, sent to -750 and shown again after 0.3 s, so it enters from the
						// left.
						if (xScrPos > 0)
						{
							secondaryBanner.Obj.SetActive(false);
							LeanTween.moveLocalX(secondaryBanner.Xform.gameObject, -750f, 0.9f).setEase(LeanTweenType.easeOutBack);
							yield return new WaitForSeconds(0.3f);
							secondaryBanner.Obj.SetActive(true);
						}

						// UIのバナーインジケーターを更新
						UpdateIndicators();
						// After INITIAL the loop only cycles through DISPLAY, SWITCH and REVERSE.
						state = State.DISPLAY;

						break;
					case State.DISPLAY:

						// 画像の読み込み
						secondaryBanner.ImgDownloader.SetImagePath(GetPreviousUrl());

						// クラウン標準機能への誘導
						SetBannerTransition(secondaryBanner.Btn);

						// 画像とサイズの再取得
						var img2 = secondaryBanner.Image;
						secondaryBanner.ImgDownloader.LoadStart( () =>
						{
							if (img2.sprite != null)
							{
								float height = img2.sprite.textureRect.height;
								secondaryBanner.Xform.sizeDelta = new Vector2(550, height);
							}
						});

						// State is set before the five-second hold, so a swipe during the hold
						// goes straight to SWITCH.
						state = State.SWITCH;
						yield return new WaitForSeconds(5.0f);

						break;
					case State.SWITCH:

						// 開始位置と終了位置　(start:-550 ~ finish:250)
						// 終了位置を超えて、右にセカンダリバナーが配置する時（セカンダリバナーの現在位置>0)
						var x1 = secondaryBanner.Xform.localPosition.x;
						// A secondary still on the right holds the next image from forward play,
						// so the index steps back twice: showing 2 with 3 preloaded, the two calls
						// give 2 and then 1, and 1 is loaded.
						if (x1 > 0)
						{
							GetPreviousUrl();

							// 画像の読み込み
							secondaryBanner.ImgDownloader.SetImagePath(GetPreviousUrl());

							// クラウン標準機能への誘導
							SetBannerTransition(secondaryBanner.Btn);

							// 画像とサイズの再取得
							var img3 = secondaryBanner.Image;
							secondaryBanner.ImgDownloader.LoadStart( () =>
							{
								if (img3.sprite != null)
								{
									float height = img3.sprite.textureRect.height;
									secondaryBanner.Xform.sizeDelta = new Vector2(550, height);
								}
							});

							// バナーを非表示
							secondaryBanner.Obj.SetActive(false);
							LeanTween.moveLocalX(secondaryBanner.Xform.gameObject, -750f, 0.9f).setEase(LeanTweenType.easeOutBack);
							yield return new WaitForSeconds(0.2f);
							secondaryBanner.Obj.SetActive(true);
						}

						// 左配置のプライマリバナーと右配置のセカンダリバナーを入れ変えて移動
						LeanTween.moveLocalX(primaryBanner.Xform.gameObject, 750f, 0.9f).setEase(LeanTweenType.easeOutBack);
						// The centered view slides off to the right while the preloaded one slides
						// to 0; the 0.3 s wait is shorter than the 0.9 s tweens, which keep
						// running.
						LeanTween.moveLocalX(secondaryBanner.Xform.gameObject, 0.0f, 0.9f).setEase(LeanTweenType.easeOutBack);

						// UIのバナーインジケーターを更新してインターバルまで待つ
						UpdateIndicators();
						yield return new WaitForSeconds(0.3f);

						// フラグオーバー
						state = State.REVERSE;

						break;
					case State.REVERSE:

						// 非表示
						primaryBanner.Obj.SetActive(false);
						// The old centered view, now off to the right, is hidden and sent to -750
						// so it sits on the left for the next backward preload.
						LeanTween.moveLocalX(primaryBanner.Xform.gameObject, -750f, 0.9f).setEase(LeanTweenType.easeOutBack);
						yield return new WaitForSeconds(0.5f);

						// ガベージ
						primaryBanner.Obj.SetActive(true);
						// After the swap, the view at the center is the primary again, and the
						// next DISPLAY preloads the other one.
						tempBanner = primaryBanner;
						primaryBanner = secondaryBanner;
						secondaryBanner = tempBanner;

						// stateフラグ変更
						state = State.DISPLAY;

						break;
				}
			}
		}

		yield break;
	}

	/// <summary>
	/// バナーイメージ 右から左
	/// </summary>
	private IEnumerator SwitchBannerImageFwd()
	{
		if (primaryBanner.ImgDownloader != null && secondaryBanner.ImgDownloader != null)
		{
			while (true)
			{
				switch (state)
				{
					// First pass after the data loads: GetNextUrl moves -1 to 0, so banner 0 fills
					// the primary view.
					case State.INITIAL:


						// 画像の読み込み
						primaryBanner.ImgDownloader.SetImagePath(GetNextUrl());

						// クラウン標準機能への誘導
						SetBannerTransition(primaryBanner.Btn);

						// 画像とサイズの再取得
						var img1 = primaryBanner.Image;
						primaryBanner.ImgDownloader.LoadStart( () =>
						{
							if (img1.sprite != null)
							{
								float height = img1.sprite.textureRect.height;
								primaryBanner.Xform.sizeDelta = new Vector2(550, height);
							}
						});

						// 左配置のセカンダリバナーを右配置へ移動
						var xScrPos = secondaryBanner.Xform.localPosition.x;
						// A secondary view left at -750 by backward play is hidden, sent to 750
						// and shown again, so it enters from the right.
						if (xScrPos < 0)
						{
							secondaryBanner.Obj.SetActive(false);
							LeanTween.moveLocalX(secondaryBanner.Xform.gameObject, 750f, 0.9f).setEase(LeanTweenType.easeOutBack);
							yield return new WaitForSeconds(0.3f);
							secondaryBanner.Obj.SetActive(true);
						}

						// UIのバナーインジケーターを更新
						UpdateIndicators();
						state = State.DISPLAY;

						break;
					case State.DISPLAY:


						// 画像の読み込み
						secondaryBanner.ImgDownloader.SetImagePath(GetNextUrl());

						// クラウン標準機能への誘導
						SetBannerTransition(secondaryBanner.Btn);

						// 画像とサイズの再取得
						var img2 = secondaryBanner.Image;
						secondaryBanner.ImgDownloader.LoadStart( () =>
						{
							if (img2.sprite != null)
							{
								float height = img2.sprite.textureRect.height;
								secondaryBanner.Xform.sizeDelta = new Vector2(550, height);
							}
						});

						// As in the backward loop, state is set before the hold so a swipe during
						// it resumes at SWITCH.
						state = State.SWITCH;
						yield return new WaitForSeconds(5.0f);

						break;
					case State.SWITCH:

						// 開始位置と終了位置　(start:-550 ~ finish:250)
						// 終了位置を超えて、左にセカンダリバナーが配置する（セカンダリバナーの現在位置<0）時
						var x = secondaryBanner.Xform.localPosition.x;
						// A secondary still on the left holds the previous image from backward
						// play, so the index steps forward twice: showing 2 with 1 preloaded, the
						// calls give 2 and then 3, and 3 is loaded.
						if (x < 0)
						{
							GetNextUrl();

							// 画像の読み込み
							secondaryBanner.ImgDownloader.SetImagePath(GetNextUrl());

							// クラウン標準機能への誘導
							SetBannerTransition(secondaryBanner.Btn);

							// 画像とサイズの再取得
							var img3 = secondaryBanner.Image;
							secondaryBanner.ImgDownloader.LoadStart( () =>
							{
								if (img3.sprite != null)
								{
									float height = img3.sprite.textureRect.height;
									secondaryBanner.Xform.sizeDelta = new Vector2(550, height);
								}
							});

							// バナーを非表示
							secondaryBanner.Obj.SetActive(false);
							LeanTween.moveLocalX(secondaryBanner.Xform.gameObject, 750f, 0.9f).setEase(LeanTweenType.easeOutBack);
							yield return new WaitForSeconds(0.2f);
							secondaryBanner.Obj.SetActive(true);
						}

						// 左配置のプライマリバナーと右配置のセカンダリバナーを入れ変えて移動

						LeanTween.moveLocalX(primaryBanner.Xform.gameObject, -750f, 0.9f).setEase(LeanTweenType.easeOutBack);
						// The centered view slides off to the left while the preloaded one slides
						// to the center at 0.
						LeanTween.moveLocalX(secondaryBanner.Xform.gameObject, 0.0f, 0.9f).setEase(LeanTweenType.easeOutBack);

						// UIのバナーインジケーターを更新してインターバルまで待つ
						UpdateIndicators();
						yield return new WaitForSeconds(0.3f);

						// フラグオーバー
						state = State.REVERSE;

						break;
					case State.REVERSE:

						// 非表示
						primaryBanner.Obj.SetActive(false);
						// Sent to the right side so the next forward preload enters from there.
						LeanTween.moveLocalX(primaryBanner.Xform.gameObject, 750f, 0.9f).setEase(LeanTweenType.easeOutBack);
						yield return new WaitForSeconds(0.5f);

						// ガベージ
						primaryBanner.Obj.SetActive(true);
						tempBanner = primaryBanner;
						primaryBanner = secondaryBanner;
						secondaryBanner = tempBanner;

						// stateフラグ変更
						state = State.DISPLAY;


						break;
				}
			}
		}

		yield break;
	}
}
