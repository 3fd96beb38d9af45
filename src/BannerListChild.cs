/*
 * A scroll-list banner item that shows either a crane stock (MCrane) or a crane category
 * (MCraneCategory), and loads its image only while it is on screen. Init stores the data, fills
 * the points label and caches components, and it sets initialized, which UpdateRun needs before it
 * does anything. Each frame UpdateRun compares the item's bounds with its parent ScrollRect. It
 * calls LoadBanner when the item scrolls into view and CancelLoadBanner when it leaves, and the
 * two share downloadImage and the onBecameInvisible subject. ShowMachine opens category selection
 * for whatever the item shows.
 */
using AssemblyCSharp;
using UIExtention;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class
    BannerListChild : UIListChild
{
    /// <summary>
    /// Each type's description is a path pattern, and LoadBanner fills its {0} with a crane
    /// category id.
    /// </summary>
    [EnumDescriptionPrinter]
    public enum BannerType
    {
        [EnumDescription("assets/img/category_banner/m/{0}.png")]
        Normal,
        [EnumDescription("assets/img/category_banner/s/{0}.png")]
        Other,
        [EnumDescription("assets/img/category_banner/detail/{0}.png")]
        Detail,
        [EnumDescription("assets/img/category_banner/fix/{0}.png")]
        Fix
    }

    /// <summary>
    /// Left unset it is Normal, the first member, and only LoadBanner reads it, so SetBannerType
    /// must be called before the item first becomes visible.
    /// </summary>
    protected BannerType _bannerType;

    /// <summary>
    /// Each Init call assigns one of these two from its data; where both are set, the stock wins in
    /// LoadBanner and ShowMachine.
    /// </summary>
    public MCrane craneStock;
    public MCraneCategory craneCategory;

    public static GameObject Template
    {
        // Loads the prefab through Resources on every access; nothing is cached.
        get { return (GameObject) Resources.Load("UI/ChildParts/BannerTemplate"); }
    }

    /// <summary>
    /// Listの初期化
    /// </summary>
    /// <param name="data">要素内容</param>
    public override void Init(object data)
    {
        base.Init(data);
        // With null data nothing below runs, so initialized stays false and UpdateRun does nothing
        // for this item.
        if (data == null)
            return;

        if (data is MCrane)
            craneStock = (MCrane)data;
        else if (data is MCraneCategory)
            craneCategory = (MCraneCategory)data;
        Debug.Log(string.Format("Stock {0}", craneStock));
        Debug.Log(string.Format("Category {0}", craneCategory));

        this._UIBtnDic["btn_banner"].SetOnClick(this._onClick);
        // A category with child categories shows no points; a leaf category shows DispPt, and a
        // stock then overrides it with its own point string.
        if (craneCategory != null && !craneCategory.HasChildCategory) {
            this._TransformDic["_lbl_point"].gameObject.SetActive(true);
            this._TextDic["lbl_point_num"].text = craneCategory.DispPt.ToString();
        } else
            this._TransformDic["_lbl_point"].gameObject.SetActive(false);
        if (craneStock != null) {
            this._TransformDic["_lbl_point"].gameObject.SetActive(true);
            this._TextDic["lbl_point_num"].text = craneStock.point;
        }

        // These must be assigned before CancelLoadBanner, which uses both; it also hides the
        // points label again, so the label only reappears through LoadBanner.
        onBecameInvisible = new Subject<Unit>();
        downloadImage = _TransformDic["btn_banner"].GetComponent<DownloadImage>();
        rectTransform = GetComponent<RectTransform>();
        // The ScrollRect may be missing, in which case UpdateRun treats the item as visible.
        scrollRect = GetComponentInParent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRectTransform = scrollRect.GetComponent<RectTransform>();
        }
        CancelLoadBanner();

        initialized = true;
    }
    
    /// <summary>
    /// List相当の計算
    /// </summary>
    public override void UpdateRun()
    {
        base.UpdateRun();
        if (!initialized)
        {
            return;
        }

        if (scrollRect != null)
        {
            // The center is measured in the scroll rect's local space, and the item's height comes
            // from its own sizeDelta.
            var position = RectTransformUtility.CalculateRelativeRectTransformBounds(
                    scrollRectTransform,
                    rectTransform
                ).center.y; 
            var height = rectTransform.sizeDelta.y;

            var topY = position + height / 2;
            var bottomY = position - height / 2;

            // The view runs from y 0 down to minus the scroll rect's height, which matches its
            // rect when its pivot is at the top. Example: center -50 and height 100 give top 0 and
            // bottom -100; in a view 400 high, -100 < 0 and -400 < 0, so the item is visible. The
            // comparisons are strict, so an item whose bottom edge sits exactly at 0 counts as
            // hidden.
            var viewTopY = 0f;
            var viewBottomY = -scrollRectTransform.rect.height;

            var visible = bottomY < viewTopY && viewBottomY < topY ;
            // Loading and cancelling happen only when visibility changes, not every frame;
            // lastVisibility starts false, so the first visible frame starts the load.
            if (visible != lastVisibility)
            {
                if (visible)
                {
                    LoadBanner();
                }
                else
                {
                    CancelLoadBanner();
                }
                lastVisibility = visible;
            }
        }
        else
        {
            // Without a ScrollRect the banner is loaded once and never cancelled here.
            if (!lastVisibility)
            {
                lastVisibility = true;
                LoadBanner();
            }
        }
    }

    bool initialized = false;
    ScrollRect scrollRect;
    RectTransform scrollRectTransform;
    RectTransform rectTransform;
    bool lastVisibility;
    Subject<Unit> onBecameInvisible;
    DownloadImage downloadImage;

    #region 画像処理
    /// <summary>
    /// 画像を読み込む
    /// </summary>
    private void LoadBanner() {
        // Stock takes precedence over category. For example, the Normal pattern with category id
        // 12 gives assets/img/category_banner/m/12.png.
        string banner_path = null;
        if (craneStock != null) {
            banner_path = string.Format(_bannerType.GetStringRepresentation(), craneStock.crane_category_id);
        } else if (craneCategory != null) {
            banner_path = string.Format(_bannerType.GetStringRepresentation(), craneCategory.crane_category_id);
        }

        // The points label is shown again because CancelLoadBanner hid it, using the same rule as
        // Init: any stock, or a category without child categories.
        if (!string.IsNullOrEmpty(banner_path)) {
            if (craneStock != null || (craneCategory != null && !craneCategory.HasChildCategory)) {
                _TransformDic["_lbl_point"].gameObject.SetActive(true);
            }
            _TransformDic["_loading"].gameObject.SetActive(true);
            downloadImage.SetImagePath(banner_path);
            // On completion this item's LayoutElement is sized to the texture's pixel size, and
            // Fix banners also resize the button rect. The second argument is a stream that emits
            // when CancelLoadBanner fires onBecameInvisible or when this object is destroyed.
            downloadImage.LoadStart(() =>
                {
                    if (downloadImage.isLoadComplete) {
                        // Set Active
                        downloadImage.rawimage.enabled = true;
                        _TransformDic["_loading"].gameObject.SetActive(false);

                        // Set Finish
                        int width = downloadImage.rawimage.mainTexture.width;
                        int height = downloadImage.rawimage.mainTexture.height;
                        gameObject.GetComponent<LayoutElement>().preferredWidth = width;
                        gameObject.GetComponent<LayoutElement>().preferredHeight = height;

                        if (_bannerType == BannerType.Fix)
                        {
                            _TransformDic["btn_banner"].sizeDelta = new Vector2(width, height);
                        }
                    }
                },
                Observable.Merge(
                    onBecameInvisible,
                    this.OnDestroyAsObservable()
                )
            );
        }
    }

    /// <summary>
    /// 画像読み込みを中断する
    /// </summary>
    private void CancelLoadBanner() {
        // The pending load is cancelled and onBecameInvisible is notified before the texture is
        // cleared; the image then stays disabled until a later load completes.
        downloadImage.CancelLoad();
        onBecameInvisible.OnNext(Unit.Default);
        downloadImage.rawimage.texture = null;
        downloadImage.rawimage.enabled = false;
        _TransformDic["_loading"].gameObject.SetActive(false);
        _TransformDic["_lbl_point"].gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// バナーの種類を設定する
    /// デフォルトはNormal
    /// </summary>
    /// <param name="type"></param>
    public void SetBannerType(BannerType type) {
        _bannerType = type;
    }

    public override void StartRun()
    {
        base.StartRun();
    }

    #region ボタン類
    public void ShowMachine()
    {
        if (craneStock != null) {
            // A stock is mapped to its category through ApiResponseDB; if none is found, the call
            // does nothing.
            var category = ApiResponseDB.instance.GetCraneCategory(this.craneStock.CraneCategoryId);
            if (category == null) {
                return;
            }

            SelectCategoryUI.OnSelectCategory(category);
            return;
        }

        if (craneCategory != null) {
            SelectCategoryUI.OnSelectCategory(craneCategory);
            return;
        }
    }

    void OnDestroy ()
    {
        // The subject is created in Init, which returns early on null data, so it may still be
        // null here.
        if (onBecameInvisible != null)
        {
            onBecameInvisible.Dispose();
        }
    }
    #endregion
}
