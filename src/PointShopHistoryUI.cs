/*
 * Shows the user's point purchase history as a paged list of ten entries, with a footer pager and
 * swipe animations to move between pages. StartRun requests the history from the server; on
 * success the records are kept in _currentHistoryData and the page at _currentindex is drawn
 * through SetDataAtDataIndex. At the same time, the Init coroutine waits for the footer pager and
 * hooks its next and back buttons to the swipe handlers. Each page change slides the list off
 * screen, swaps its contents through OnNext or OnBack, then slides it back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GeneralUI;
using UIExtention;
using UnityEngine;
using UnityEngine.UI;

//アイテム購入履歴
public class PointShopHistoryUI : GeneralUI.ContentBody
{
    protected const int PAGE_LENGTH = 10;
    public GameObject _historyChildPrefab;
    public UIList _historyList;

    /// <summary>
    /// Index of the first record on the current page; it is always a multiple of PAGE_LENGTH.
    /// </summary>
    protected int _currentindex;
    /// <summary>
    /// Stays null until the request succeeds, and every paging method checks it before use.
    /// </summary>
    public HUserBilling[] _currentHistoryData;

    public override void StartRun()
    {
        base.StartRun();
        //購入履歴
        var api = new ApiBillingHistory();
        api.SetData("0", 50);
        api.SetOnSuccess((ApiBillingHistoryResponce result) =>
            {
                _currentHistoryData = result.h_user_billing;
                SetDataAtDataIndex(_currentHistoryData, _currentindex, PAGE_LENGTH);
            });
        // On failure the user gets an error dialog, and pressing OK returns them to the top
        // screen.
        api.SetOnFailed((result) =>
            {
                DialogManager.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめの上\nもう一度お試しください", "ＯＫ",
                    () =>
                    {
                        CustomContents.OpenTop();
                    });
            });
        api.SendRequest();


        CustomContents.VisibleSubHeader("Pt購入履歴", false, true);

        //各種イベントの登録とUI表示
        StartCoroutine(Init());
    }



    private IEnumerator Init()
    {
        FooterPagerUI pager;
        // Waits one frame at a time until the footer pager content exists, because it may be
        // created after this screen.
        while ((pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>()) == null)
        {
            yield return true;
        }
        if (pager != null)
        {
            pager.SetOnNext(OnSwipeLeft);
            pager.SetOnBack(OnSwipeRight);
            // Sets the label in case the history data arrived before the pager did; while the data
            // is still null, the call does nothing.
            UpdatePagerLabel();
        }
    }

    /// <summary>
    /// ページャーのラベルの更新
    /// </summary>
    public void UpdatePagerLabel()
    {
        if (_currentHistoryData != null)
        {
            var pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>();
            if (pager != null)
            {
                // Rounds the page count up and shows at least one page, so 23 records give
                // (23+9)/10 = 3 pages and 0 records give 1.
                int pageCount = Math.Max(1, (_currentHistoryData.Length + PAGE_LENGTH - 1) / PAGE_LENGTH);
                int currentPage = _currentindex / PAGE_LENGTH + 1;

                string text = string.Format("{0}/{1}", currentPage, pageCount);
                pager.SetPageLabel(text);
            }
        }
    }

    /// <summary>
    /// リストに指定したデータを表示する
    /// </summary>
    /// <param name="datas"></param>
    /// <param name="index"></param>
    /// <param name="length"></param>
    public void SetDataAtDataIndex(HUserBilling[] datas, int index, int length)
    {
        // Clears the list first, so only the requested slice is shown; the loop stops early at the
        // end of the array.
        _historyList.RemoveAll();
        int startIndex = index;
        for (int endIndex = index + length; index < endIndex; index++)
        {
            if (index >= datas.Length)
            {
                break;
            }
            var data = datas[index];
            _historyList.AddItem<PointShopHistoryChild>(_historyChildPrefab, data);
        }

        var pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>();
        if (pager != null)
        {
            if (startIndex <= 0)
            {
                //ボタン非表示
                pager.SetBackBtnEnable(false);
            }
            else
            {
                //ボタン表示
                pager.SetBackBtnEnable(true);
            }

            // Next is disabled when this page reaches the last record, so with 23 records it is
            // off only at start index 20.
            if (startIndex + length >= datas.Length)
            {
                //ボタン非表示
                pager.SetNextBtnEnable(false);
            }
            else
            {
                //ボタン表示
                pager.SetNextBtnEnable(true);
            }

            UpdatePagerLabel();
        }

        // The no-data marker is shown only when the whole history is empty, not when a page is
        // empty.
        _TransformDic["_no_data"].gameObject.SetActive((datas.Length == 0));
    }

    /// <summary>
    /// 次ページに移動
    /// </summary>
    public void OnNext()
    {
        if (_currentHistoryData != null)
        {
            _currentindex += PAGE_LENGTH;
            if (_currentindex >= _currentHistoryData.Length)
            {
                // Past the end the index wraps to the first page, while OnBack stops at the first
                // page instead.
                _currentindex = 0;
            }
            SetDataAtDataIndex(_currentHistoryData, _currentindex, PAGE_LENGTH);
        }
    }

    /// <summary>
    /// 前ページに移動
    /// </summary>
    public void OnBack()
    {
        if (_currentHistoryData != null)
        {
            _currentindex -= PAGE_LENGTH;
            if (_currentindex < 0)
            {
                _currentindex = 0;
            }
            SetDataAtDataIndex(_currentHistoryData, _currentindex, PAGE_LENGTH);
        }
    }


    public virtual void OnSwipeRight()
    {
        //スワイプで右にムーブ
        StartLeftAnimation(
            () =>
            {
                OnBack();
            });
    }

    public virtual void OnSwipeLeft()
    {
        //スワイプで左にムーブ
        StartRightAnimation(() =>
        {
            // Swiping left runs the right-hand animation, which slides the list out to the left,
            // and moves to the next page.
            OnNext();
        });
    }

    public void StartLeftAnimation(Action onFinish)
    {
        _historyList.transform.localPosition = Vector3.zero;
        LeanTween.cancel(_historyList.gameObject);
        // The list slides out by 640 units; onFinish swaps the page while it is off screen, then
        // the list enters from the opposite side.
        LeanTween.moveLocalX(_historyList.gameObject, 640, 0.125f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            if (onFinish != null)
            {
                onFinish();
            }
            _historyList.transform.localPosition = new Vector3(-640, 0, 0);
            LeanTween.moveLocalX(_historyList.gameObject, 0, 0.125f).setEase(LeanTweenType.easeOutQuad);
        });
    }

    public void StartRightAnimation(Action onFinish)
    {
        LeanTween.cancel(_historyList.gameObject);
        LeanTween.moveLocalX(_historyList.gameObject, -640, 0.125f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            if (onFinish != null)
            {
                onFinish();
            }
            _historyList.transform.localPosition = new Vector3(640, 0, 0);
            LeanTween.moveLocalX(_historyList.gameObject, 0, 0.125f).setEase(LeanTweenType.easeOutQuad);

        });
    }
}
