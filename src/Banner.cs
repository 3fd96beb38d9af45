/*
 * Groups the parts of one banner entry (image downloader, Image, button, RectTransform and
 * GameObject), all set together by the constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public struct Banner
{
    public DownloadImage ImgDownloader;

    public Image Image;

    public UIBtn Btn;

    public RectTransform Xform;

    public GameObject Obj;

    public Banner(DownloadImage imgLoader, Image img, UIBtn btn, RectTransform transform, GameObject bannerObj)
    {
        ImgDownloader = imgLoader;
        Image = img;
        Btn = btn;
        Xform = transform;
        Obj = bannerObj;
    }
}
