/*
 * Fills a list row from an MCraneCategory. It points the banner's DownloadImage at a png path
 * built from the category id and starts loading, shows the category name, and wires the menu
 * button to the row's click handler.
 */
using UnityEngine;
using UIExtention;

public class CategoryItem : UIListChild {

    public MCraneCategory _category;

    public override void Init(object data)
    {
        _category = (MCraneCategory)data;

        if (_category != null)
        {
            DownloadImage downloadImage = _ImageDic["img_banner"].GetComponent<DownloadImage>();
            if (downloadImage != null)
            {
                downloadImage.SetImagePath("assets/img/category_banner/m/" + _category.crane_category_id + ".png");
                downloadImage.LoadStart();
            }
            _TextDic["lbl_loading_text"].text = _category.name;
        }

        _UIBtnDic["btn_menu_item"].SetOnClick(_onClick);
    }
}
