/*
 * Top screen: StartRun wires the navigation buttons, requests the top data and plays the screen's
 * BGM. Every button first hides the secondary banner, passing it as the pre-transition action of
 * the static helpers. The ApiTop response drives, in order, a token refresh check, the news badge,
 * the top image and a chain of reward dialogs. The header status is refreshed at the end of that
 * chain, or directly when there is nothing to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TopUI : GeneralUI.ContentBody
{
	public override void StartRun()
	{
		base.StartRun();

        var switcher = _TransformDic["banners"].GetComponent<TopBannerSwitcher>();
        _UIBtnDic["btn_game"].SetOnClick(() => GameStart(switcher.HideSecondaryBanner));
        _UIBtnDic["btn_ranking"].SetOnClick(() => GotoRanking(switcher.HideSecondaryBanner));
        _UIBtnDic["btn_correction"].SetOnClick(() => GotoCollection(switcher.HideSecondaryBanner));
        _UIBtnDic["btn_news"].SetOnClick(() => GotoNotification(switcher.HideSecondaryBanner));
        // The news badge starts hidden and is shown only if the response reports new information.
        _UIBtnDic["btn_news"].gameObject.transform.GetChild(0).gameObject.SetActive(false);

        CustomContents.HideSubHeader();
        var api = new ApiTop();
        api.SetOnSuccess((ApiTopResponse result) =>
        {
            CheckTokenUpdate(result.request_time, result.t_user_status.token_id_update_last_date);

            // Without new information the separate img_badge image is hidden instead, and the
            // btn_news child stays hidden from StartRun.
            if (result.NewInfomation) {
                _UIBtnDic["btn_news"].gameObject.transform.GetChild(0).gameObject.SetActive(true);
            } else {
                this._ImageDic["img_badge"].gameObject.SetActive(false);
            }

            if (result.m_top_img != null && result.m_top_img.Length > 0) {
                var topImage = result.m_top_img[0];

                // Only the first top image is used; its completion callback is empty, so nothing
                // is resized after loading.
                var downloadImage = _ImageDic["img_top_image"].gameObject.GetComponent<DownloadImage>();
                if (downloadImage != null) {
                    downloadImage.SetImagePath(topImage.img_url);
                    downloadImage.LoadStart(() => {
                    });
                }
            }
            // Login bonuses take precedence: when both lists are present, this response opens no
            // received presents.
            if (result.received_login_bonus != null && result.received_login_bonus.Length > 0)
            {
                OpenReceiveBonus(result.received_login_bonus.ToList());
            } else if (result.received_present_list != null && result.received_present_list.Length > 0) {
                OpenReceivePresent(result.received_present_list.ToList());
            } else {
                CustomContents.UpdateHeaderStatus();
            }
        });
        api.SendRequest();
		Sound.SoundManager.instance.PlayBGM((int) E_BGM.bgm_008);
		Sound.SoundManager.instance.BGMSource.volume = 0.6f;
	}

    /// <summary>
    /// The last date goes through DateTime.Parse, which throws on an unparsable value, and is compared
    /// with the server time in Japan time (TimeEx), the clock the server keeps its dates in. A null last
    /// date always triggers a token update; otherwise it updates only when more than one day has
    /// passed, e.g. 25 hours.
    /// </summary>
    private void CheckTokenUpdate(string now, string last_update) {
        var needsTokenUpdate = false;

        var nowDateTime = TimeEx.NowDateTime();
        if (last_update != null) {
            var lastTokenUpdate = DateTime.Parse(last_update);
            needsTokenUpdate = (nowDateTime - lastTokenUpdate) > TimeSpan.FromDays(1);
        } else {
            needsTokenUpdate = true;
        }
        if (needsTokenUpdate) {
            var request = new ApiUpdateTokenId();
            request.SendRequest();
        }
    }

    public void OpenReceiveBonus(List<HUserLoginBonusReceive> presents) {
        // Shows one dialog at a time: closing it removes the first entry and recurses, so the
        // header is refreshed once, after the last dialog. The passed list is emptied along the
        // way; two bonuses give two dialogs, then one header update.
        if (presents.Count == 0) {
            CustomContents.UpdateHeaderStatus();
            return;
        }

        var dialog = DialogContentBase.CreateDialog<DialogContentGetItem>(string.Empty);
        dialog.SetReceivedPresent(presents[0], () => {
            presents.RemoveAt(0);
            OpenReceiveBonus(presents);
        });
    }

    /// <summary>
    /// Same chain as OpenReceiveBonus, for presents.
    /// </summary>
    public void OpenReceivePresent(List<HUserPresentReceive> presents) {
        if (presents.Count == 0) {
            CustomContents.UpdateHeaderStatus();
            return;
        }
        var dialog = DialogContentBase.CreateDialog<DialogContentGetItem>(string.Empty);
        dialog.SetReceivedPresent(presents[0], () => {
            presents.RemoveAt(0);
            OpenReceivePresent(presents);
        });
    }

    public static void GameStart(Action preTransitionAction = null)
    {
        // Each navigation helper runs the optional action first; StartRun uses it to hide the
        // secondary banner before leaving the top screen.
        if (preTransitionAction != null) {
            preTransitionAction();
        }

        // The category selector opens only from CheckCraneIndex's callback.
        SelectCategoryUI.CheckCraneIndex(
            () =>
            {
                CustomContents.OpenCategorySelector();
            });
    }

    public static void GotoRanking(Action preTransitionAction = null)
    {
        if (preTransitionAction != null) {
            preTransitionAction();
        }

        CustomContents.OpenRanking();
    }

    public static void GotoCollection(Action preTransitionAction = null)
    {
        if (preTransitionAction != null) {
            preTransitionAction();
        }

        CustomContents.OpenSelectCollection();
    }

    public static void GotoNotification(Action preTransitionAction = null)
    {
        if (preTransitionAction != null) {
            preTransitionAction();
        }

        CustomContents.OpenNotificationBoard();
    }
}
