/*
 * A list row for one crane. Init stores the crane, shows its id or a private label and draws its
 * status from SelectRoomNetworkManager; UpdateRun polls that status each frame and redraws only on
 * change. Tapping select starts play for the PlayOK and Peeping statuses, checking first that a
 * private crane is free. It then fetches crane details, fades out and loads the game scene after
 * the footer loading animation. The static StartingGame flag blocks taps on every row from the
 * moment details arrive until the scene load is requested.
 */
using UnityEngine;
using System.Collections;
using UIExtention;
using System.Security.Cryptography;
using UnityEngine.Networking;
using LitJson;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class SelectRoomInfoUI : UIListChild
{
    protected MCrane _crane;
    protected SelectRoomNetworkManager.CraneStatus _craneStatus;

    public Sprite _spriteMaintenance;
    public Sprite _spritePlayOK;
    public Sprite _spritePeeping;
    public Sprite _spriteFull;

    public static bool StartingGame = false;

    public override void StartRun()
    {
        base.StartRun();
        _UIBtnDic["btn_select"].SetOnClick(OnStartGameButton);
    }

    public override void Init(object data)
    {
        base.Init(data);
        SetCrane((MCrane)data);
        // Caching the status lets UpdateRun compare against it and skip redrawing when nothing has
        // changed.
        SelectRoomNetworkManager.CraneStatus status = SelectRoomNetworkManager.instance.GetCraneStatus(_crane);
        SetStatusSprite(status);
        _craneStatus = status;
    }

    public override void UpdateRun()
    {
        base.UpdateRun();
        // When the manager instance is null, the row keeps the status it last drew.
        if (SelectRoomNetworkManager.instance != null)
        {
            SelectRoomNetworkManager.CraneStatus status = SelectRoomNetworkManager.instance.GetCraneStatus(_crane);
            if (status != _craneStatus)
            {
                SetStatusSprite(status);
                _craneStatus = status;
            }
        }
    }

    public void SetCrane(MCrane data)
    {
        _crane = data;
        if (_crane != null)
        {
            gameObject.SetActive(true);
            // A public crane shows its display id on the normal frame at width 136; a private one
            // shows PRIVATE on the private frame at width 150. The height is kept from the current
            // sizeDelta.
            if (!_crane.IsPrivate)
            {
                _TextDic["lbl_crane_id"].text = "台番号 " + _crane.crane_display_id;
                _ImageDic["bg_crane_id"].sprite = Resources.Load<Sprite>("play/select/btn/frame_numbox");
                _ImageDic["bg_crane_id"].rectTransform.sizeDelta = new Vector2(136,  _ImageDic["bg_crane_id"].rectTransform.sizeDelta.y);
            }
            else
            {
                _TextDic["lbl_crane_id"].text = "PRIVATE";
                _ImageDic["bg_crane_id"].sprite = Resources.Load<Sprite>("play/select/btn/frame_numbox_private");
                _ImageDic["bg_crane_id"].rectTransform.sizeDelta = new Vector2(150, _ImageDic["bg_crane_id"].rectTransform.sizeDelta.y);
            }
        }
        else
        {
            // A null crane deactivates the whole row's GameObject instead of filling the labels.
            gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// The loading and maintenance overlays are toggled apart from the switch, so at most one is
    /// visible. Loading uses the same sprites as PlayOK. Maintenance changes only the icon and
    /// keeps whatever background was set before, and any unlisted status leaves both images
    /// unchanged.
    /// </summary>
    public void SetStatusSprite(SelectRoomNetworkManager.CraneStatus status)
    {
        if(status == SelectRoomNetworkManager.CraneStatus.Loading){
            _TransformDic["bg_loading"].gameObject.SetActive(true);
        }else{
            _TransformDic["bg_loading"].gameObject.SetActive(false);
        }
        if(status == SelectRoomNetworkManager.CraneStatus.Maintenance){
            _TransformDic["bg_maintenance"].gameObject.SetActive(true);
        }else{
            _TransformDic["bg_maintenance"].gameObject.SetActive(false);
        }
        switch (status)
        {
            case SelectRoomNetworkManager.CraneStatus.Loading:{
                    _ImageDic["img_select_type"].sprite = _spritePlayOK;
                    _ImageDic["bg_select_type"].sprite = Resources.Load<Sprite>("play/select/btn/bg_playok");
                    break;
                }
            case SelectRoomNetworkManager.CraneStatus.Maintenance:{
                    _ImageDic["img_select_type"].sprite = _spriteMaintenance;
                    break;
                }
            case SelectRoomNetworkManager.CraneStatus.PlayOK:{
                    _ImageDic["img_select_type"].sprite = _spritePlayOK;
                    _ImageDic["bg_select_type"].sprite = Resources.Load<Sprite>("play/select/btn/bg_playok");
                    break;
                }
            case SelectRoomNetworkManager.CraneStatus.Peeping:{
                    _ImageDic["img_select_type"].sprite = _spritePeeping;
                    _ImageDic["bg_select_type"].sprite = Resources.Load<Sprite>("play/select/btn/bg_watchok");
                    break;
                }
            case SelectRoomNetworkManager.CraneStatus.Full:{
                    _ImageDic["img_select_type"].sprite = _spriteFull;
                    _ImageDic["bg_select_type"].sprite = Resources.Load<Sprite>("play/select/btn/bg_empty");
                    break;
                }
        }
    }

    public void SetSelectButton(bool isEnable,string text)
    {
    }

    public void SetPeepingButton(bool isEnable ,string text = null)
    {
    }

    public void OnStartGameButton()
    {
        // Taps are ignored while the room screen is transitioning or filtering, or a game is starting.
        if (SelectRoomUI.InTransition || SelectRoomUI.InFilter || StartingGame) return;

        SelectRoomNetworkManager.CraneStatus status = SelectRoomNetworkManager.instance.GetCraneStatus(_crane);
        // Play starts only from the PlayOK or Peeping states; any other status does nothing.
        if (status == SelectRoomNetworkManager.CraneStatus.PlayOK || status == SelectRoomNetworkManager.CraneStatus.Peeping)
        {
            // activeCrane is set before the detail request, so it stays set even if that request
            // fails. StartingGame is raised only on success, so a failed request leaves taps
            // enabled.
            System.Action action = () =>{
                GlobalOptions.AddOption("activeCrane", _crane);
                ApiCraneDetail api = new ApiCraneDetail();
                api.SetData(_crane.CraneId);
                api.SetOnSuccess((ApiCraneDetailResponce result) =>
                {
                    StartingGame = true;
                    UnityClassExtentions.SingletonMonoBehaviour<FadeManager>.instance.SetTipsEnable(true); //Tips表示をONにする
                    FadeManager.TransitionFade(true, () =>
                    {
                        UnityClassExtentions.SingletonMonoBehaviour<ContentBackGround>.instance.SetBackEnable(false);
                        GlobalOptions.AddOption("simulate", 0);
                        StartCoroutine(GoToPlayWithAnimDelay());
                    });

                });
                api.SetOnFailed((TBaseResponse result) =>
                {
                    UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("入力エラー", "景品情報の取得に失敗しました\n時間置いてもう一度お試しいただいて\n改善しない場合はサポートへお問い合わせください", "はい");
                });
                api.SendRequest();
            };

            // For a private crane, the player lookup must report PlayerUserId 0 before the action
            // runs. Any other id shows a dialog whose button reloads room statuses through
            // SelectRoomUI.
            if (_crane.IsPrivate)
            {
                ApiGetCranePlayer api = new ApiGetCranePlayer();
                api.SetData(_crane.CraneId);
                api.SetOnSuccess((ApiGetCranePlayerResponce r) =>
                {
                    if (r.PlayerUserId == 0)
                    {
                        action();
                    }
                    else
                    {
                        UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("通信エラー", "既にほかのプレイヤーがプレイ中です", "はい", () =>
                        {
                            SelectRoomUI.Instance.ReloadRoomStatus();
                        });
                    }
                });
                api.SetOnFailed((TBaseResponse r) =>
                {
                    UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("入力エラー", "景品情報の取得に失敗しました\n時間置いてもう一度お試しいただいて\n改善しない場合はサポートへお問い合わせください", "はい");
                });
                api.SendRequest();
            }
            else
            {
                action();
            }
        }      
    }

    /// <summary>
    /// Shows the footer loading indicator, then adds Time.deltaTime once per frame until
    /// _footerConnectingAnimTime seconds have passed. For example, with 0.5 seconds at 60 fps this
    /// waits about 30 frames.
    /// </summary>
    private IEnumerator GoToPlayWithAnimDelay()
    {
        ConnectingPanelUI.SetFooterConectingEnable(true); //画面下部のローディング表示を有効にする
        float time = 0;
        while (time < ConnectingPanelUI._footerConnectingAnimTime)
        {
            time += Time.deltaTime;
            yield return null;
        }
        SceneManager.LoadScene("NetworkGameScene_rebuild");
        // A non-async LoadScene completes on a later frame, so this line still runs. Because the
        // flag is static, its cleared value carries into the next scene.
        StartingGame = false;
    }

}
