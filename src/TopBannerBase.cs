/*
 * One top-page banner in a UI list: Init casts its data to MTopBanner, wires the click and
 * downloads the image, then sizes the item's LayoutElement to the texture once it has loaded.
 */
using UIExtention;
using UnityEngine;
using UnityEngine.UI;

public class
    TopBannerChild : UIListChild
{
    public MTopBanner _topBanner;
    public static GameObject Template
    {
        get { return (GameObject) Resources.Load("UI/ChildParts/TopBannerTemplate"); }
    }

    /// <summary>
    /// Listの初期化
    /// </summary>
    /// <param name="data">要素内容</param>
    public override void Init(object data)
    {
        // The cast throws on data of another type; null data leaves url empty, so no download
        // starts and _loading is left as it is.
        _topBanner = (MTopBanner) data;
        _UIBtnDic["btn_banner"].SetOnClick(_onClick);
        var downloadImage = _ImageDic["btn_banner"].GetComponent<DownloadImage>();
        var url = string.Empty;
        if (_topBanner != null){
            url = _topBanner.img_url;
        }
        if (!string.IsNullOrEmpty(url) && downloadImage != null) {
            downloadImage.SetImagePath(url);
            downloadImage.LoadStart(() => {
                if (downloadImage.isLoadComplete) {
                    _TransformDic["_loading"].gameObject.SetActive(false);

                    int width = _ImageDic["btn_banner"].mainTexture.width;
                    int height = _ImageDic["btn_banner"].mainTexture.height;
                    gameObject.GetComponent<LayoutElement>().preferredWidth = width;
                    gameObject.GetComponent<LayoutElement>().preferredHeight = height;
                }
            });
        }
    }
}
