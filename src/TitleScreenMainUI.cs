/*
 * Runs the title screen. It wires the start and settings buttons, shows the app version and stored
 * user ID, starts background music at volume 0.6 and clears the icon badge. Pressing start sends
 * ApiTop. On success, InitialManager.StartInitial receives three callbacks: one leading to the top
 * or terms page, one to registration, and one to a faded load of the network game scene.
 */
using GeneralUI;
using Sound;
using UnityEngine;

/// <summary>
/// タイトル画面の管理クラス
/// </summary>
public class TitleScreenMainUI : ContentBody {
    /// <summary>
    /// 初期処理
    /// </summary>
    public override void StartRun()
    {
        base.StartRun();

        _UIBtnDic["title_btn_start"].SetOnClick(
      () => PressStart()
    );

        _UIBtnDic["title_btn_settings"].SetOnClick(
      () => PressOptions()
    );

        SetBuildVersion();
        SetUserId();

        SoundManager.instance.PlayBGM(8);
        SoundManager.instance.BGMSource.volume = 0.6f;
        CommonPlugin.CleanIconBadge();
    }


    // UPDATE 更新処理 ----------------------------------------------------

    /// <summary>
    /// 更新処理
    /// </summary>
    public override void UpdateRun()
    {
        base.UpdateRun();
    }


    // INIT 初期処理 ----------------------------------------------------


    /// <summary>
    /// スタートボタンが押されたときの処理
    /// </summary>
    public void PressStart()
    {
        ContentBackGround.instance.SetNormalBG();

        ApiTop top_request = new ApiTop();
        top_request.SetOnSuccess(result =>
        {
            // 初期処理の開始
            InitialManager.instance.StartInitial(
            () =>
            {
                // Once the first callback runs, GetAcceptTerms decides between the top page and
                // the terms page. InitialManager decides which of the three callbacks runs.
                if (UserDataManager.GetAcceptTerms())
                {
                    CustomContents.OpenTop();
                }
                else
                {
                    CustomContents.OpenTutorialTerm();
                }
            },
            () =>
            {
                CustomContents.OpenRegistration();
            },
            () =>
            {
                FadeManager.instance.SetTipsEnable(false);
                FadeManager.TransitionFade(true, () =>
                {
                    ContentBackGround.instance.SetBackEnable(false);
                    Application.LoadLevel("NetworkGameScene_rebuild");

                });
            }
            );
        });

        // The error dialog's button callback does nothing, so the player stays on the title screen
        // and can press start again.
        top_request.SetOnFailed(result =>
        {
            Debug.Log("null = " + (result == null));
            Debug.Log("res_status" + result.res_status);
            DialogManager.instance.OpenDialogOneButton(
                "通信エラー",
                "通信に失敗しました\n通信環境をお確かめの上\nもう一度お試しください",
                "ＯＫ",
                () => {
                });
        });
        top_request.SendRequest();

    }


    /// <summary>
    /// オプションボタンが押されたときの処理
    /// </summary>
    public void PressOptions()
    {
        DialogContentTitleOption optionDialog = DialogContentBase.CreateDialog<DialogContentTitleOption>
        (   "設定"
        );
    }


    /// <summary>
    /// ユーザーIDの更新
    /// </summary>
    private void SetUserId()
    {
        // A missing user_id key reads back from PlayerPrefs as an empty string, so a fresh install
        // shows ---.
        if (PlayerPrefs.GetString("user_id") == string.Empty)
        {
            _TextDic["title_txt_userid"].text = "ユーザーID : ---";
        }
        else
        {
            _TextDic["title_txt_userid"].text = string.Format("ユーザーID : {0}", PlayerPrefs.GetString("user_id"));
        }
    }


    /// <summary>
    /// アプリバージョンの更新
    /// </summary>
    private void SetBuildVersion()
    {
        string appVersion = "0.0.0";
        appVersion = AppVersion.appVersion;

        // Example: an appVersion of 1.2.3 is displayed as ver.1.2.3.
        _TextDic["title_txt_version"].text = string.Format("ver.{0}", appVersion);
    }
}
