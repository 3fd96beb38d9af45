/*
 * A list row whose data is a Hashtable that may carry a category and a free-play count. On start
 * it reads both keys, loads that category's banner, shows the count and wires the button.
 */
using UnityEngine;
using System.Collections;
using UIExtention;

public class FreeCategoryChild : UIListChild {
    
    public int freeCount;

    public MCraneCategory _category;

    public override void StartRun()
    {
        base.StartRun();
        // A missing key leaves that field at its current value. The (int) cast requires the stored
        // freeCount to be a boxed int, or it throws InvalidCastException.
        Hashtable hash = (Hashtable)listData;
        if (hash != null)
        {
            if (hash.ContainsKey("category"))
            {
                _category = (MCraneCategory)hash["category"];
            }
            if (hash.ContainsKey("freeCount"))
            {
                freeCount = (int)hash["freeCount"];
            }
        }

        if (_category != null)
        {
            // The button background sprite is swapped only when a category is present; the count
            // label and click handler are set either way.
            _ImageDic["btn_menu_item"].sprite = Resources.Load<Sprite>("play/select/free/banner_sample_event");

            DownloadImage downloadImage = _ImageDic["img_banner"].GetComponent<DownloadImage>();
            if (downloadImage != null)
            {
                downloadImage.SetImagePath("assets/img/category_banner/m/" + _category.crane_category_id + ".png");
                downloadImage.LoadStart();
            }
        }
        _TextDic["lbl_free_count"].text = freeCount.ToString();
        _UIBtnDic["btn_menu_item"].SetOnClick(_onClick);
    }
}
