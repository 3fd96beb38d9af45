/*
 * Wraps the singleton capture SDK controller so the game can record play sessions. Awake publishes
 * this component as the static instance. Start then fetches and configures the SDK controller,
 * subscribes to its UI events and loads the saved record and microphone choices. StartRecording
 * and StopRecording check the saved record flag, the device support status and the current
 * recording state before calling the SDK. SDK UI events pause and resume the BGM, and the face
 * camera event sets the camera and voice overlay. OnDestroy removes the handlers and clears the
 * static instance.
 */
using System;
using UnityEngine;

public class CaptureController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the first Awake and after the
    /// component is destroyed.
    /// </summary>
    private static CaptureController instance;
    private OpenRecCaptureController controller;
    /// <summary>
    /// These fields mirror the PlayerPrefs keys "IsRecordEnabled" and "IsMikeEnabled". Start
    /// assigns the fields directly, so loading the values does not write them back.
    /// </summary>
    private bool isRecordEnabled = false;
    private bool isMikeEnabled = false;

    public static CaptureController GetInstance()
    {
        return instance;
    }
    
    public static CaptureController Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Assigned once in Start. Until then it holds the enum's default value.
    /// </summary>
    public RECXSDKSupportedStatus supportedStatus { get; private set; }

    public bool IsRecordEnabled
    {
        get { return isRecordEnabled; }
        set
        {
            // The value is persisted and saved before the field changes, so the choice survives a
            // restart and Start reads it back.
            PlayerPrefs.SetInt("IsRecordEnabled", (value ? 1 : 0));
            PlayerPrefs.Save();
            isRecordEnabled = value;
        }
    }
    
    public bool IsMikeEnabled
    {
        get { return isMikeEnabled; }
        set
        {
            PlayerPrefs.SetInt("IsMikeEnabled", (value ? 1 : 0));
            PlayerPrefs.Save();
            isMikeEnabled = value;
        }
    }

    public bool IsRecording
    {
        // Asks the SDK on every read, with no cached state. It needs Start to have found a
        // controller.
        get { return controller.IsRecording(); }
    }

    private void Awake()
    {
        instance = this;
    }

    void Start ()
    {
        controller = OpenRecCaptureController.GetInstance();
        if (controller != null)
        {
            controller.SetSDKKey("YOUR_SDK_APP_KEY", "YOUR_SDK_SECRET_KEY");
            // デバッグ
            controller.SetDebug(false);
            // Pauses the BGM while the SDK UI is on screen and resumes it when the UI is hidden.
            // OnDestroy removes these handlers.
            controller.OnRecxUIShown += StopBGM;
            controller.OnRecxUIHidden += StartBGM;

            //カメラ設定が終わったら呼ばれるイベントをハンドリング
            controller.OnRecxFaceCameraSettingHidden += OnRecxFaceCameraSettingHidden;

            //サポートAPIリスト作成
            controller.GetSupportedDevicesList();
            // The support status is read after the device list call, and this order should be
            // kept.
            supportedStatus = controller.IsSupportTheDevice();

            // With no saved value, the default depends on support. For example, a Supported status
            // gives 1, so recording is on; any other status gives 0, so recording is off. Once the
            // property setter has saved a value, that saved value wins.
            isRecordEnabled = PlayerPrefs.GetInt("IsRecordEnabled",
                                  supportedStatus == RECXSDKSupportedStatus.RECXSDKSupportedStatusSupported ? 1 : 0) == 1;
            isMikeEnabled = PlayerPrefs.GetInt("IsMikeEnabled", 0) == 1;
                  
            Debug.Log("IsRecordEnabled: " + isRecordEnabled);
            Debug.Log("IsMikeEnabled: " + isMikeEnabled);
        }
        else
        {
            Debug.LogError("OpenRecCaptureController.Instanceが取得できません");
        }
    }
    
    /// <summary>
    /// Maps the chosen face camera type to the camera and voice overlay. Hide turns both off,
    /// VideoCamera shows only the camera and VideoVoice uses only the voice. Any other type leaves
    /// both settings as they are, but the log line still runs.
    /// </summary>
    void OnRecxFaceCameraSettingHidden(object sender, System.EventArgs e)
    {
        // A direct cast, so an event argument of any other type throws InvalidCastException.
        RecxFaceCameraSettingHiddenEventArgs recargs = (RecxFaceCameraSettingHiddenEventArgs)e;

        if (recargs.recordFaceCameraSettingType == RECXFaceCameraSettingType.RECXFaceCameraSettingTypeHide)
        {
            controller.SetVoiceOverlayEnabled (false);
            controller.SetCameraEnabled (false, RECXCaptureViewPosition.RECXCaptureViewPositionLeftTop);
        }
        else if (recargs.recordFaceCameraSettingType == RECXFaceCameraSettingType.RECXFaceCameraSettingTypeVideoCamera)
        {
            controller.SetVoiceOverlayEnabled (false);
            controller.SetCameraEnabled (true, RECXCaptureViewPosition.RECXCaptureViewPositionLeftTop);
        }
        else if (recargs.recordFaceCameraSettingType == RECXFaceCameraSettingType.RECXFaceCameraSettingTypeVideoVoice)
        {
            controller.SetVoiceOverlayEnabled (true);
            controller.SetCameraEnabled (false, RECXCaptureViewPosition.RECXCaptureViewPositionLeftTop);
        }
        Debug.Log("録画始めてよいの？");
    }

    public void StartRecording()
    {
        // The checks run in this order: the saved flag, then device support, then whether a
        // recording is already running. Any status other than NotSupported passes the support
        // check.
        if (!IsRecordEnabled)
        {
            Debug.Log("自動録画がオフのため、録画を開始しませんでした");
            return;
        }
        if (supportedStatus != RECXSDKSupportedStatus.RECXSDKSupportedStatusNotSupported)
        {
            if (!IsRecording)
            {
                // The voice overlay follows the mic preference on each start, replacing whatever
                // the face camera handler set.
                controller.SetVoiceOverlayEnabled(isMikeEnabled);
                // このやり方はAPIではなく仕様ですが、録画中は録画ステータスを消します
                controller.SetRecordStatusEnabled(false, RECXCaptureViewPosition.RECXCaptureViewPositionLeftTop);
                controller.StartCapture();
                Debug.Log("録画を開始しました");
            }
            else
            {
                Debug.Log("既に録画中のため、録画を開始しませんでした 2");
            }
        }
        else
        {
            Debug.LogError("サポート外の端末のため、録画を開始できませんでした");
        }
    }

    /// <summary>
    /// Does not check IsRecordEnabled, so a running recording can still be stopped after the flag
    /// is turned off.
    /// </summary>
    public void StopRecording()
    {
        if (supportedStatus != RECXSDKSupportedStatus.RECXSDKSupportedStatusNotSupported)
        {
            if (IsRecording)
            {
                controller.StopRecording();
                Debug.Log("録画を停止しました");
            }
            else
            {
                Debug.LogError("録画中ではないので停止できません");
            }
        }
        else
        {
            Debug.LogError("サポート外の端末のため、停止できません");
        }
    }
    
    public void SetUserInfo(int userID, string userName)
    {
        controller.SetNickname(userName);
        // The numeric ID is sent as its decimal string.
        controller.SetPlayerId(userID.ToString());
    }

    /// <summary>
    /// Sets the title first, then the user info, then a fixed tag string.
    /// </summary>
    public void SetVideoInfo(string title, int userID, string userName)
    {
        controller.SetMetaInfo(title);
        SetUserInfo(userID, userName);
        controller.SetMetaTags("神の手 サンプルゲームス サンプルスタジオ クレーンゲーム UFOキャッチャー ゲームセンター ゲーセン 景品 キャラクター ぬいぐるみ フィギュア アニメ お菓子 Prize 場空缶 AKB、SKE HKT、NMB 乃木坂 欅坂");
    }
    
    /// <summary>
    /// Opens the posting view only when no recording is running. Otherwise it logs an error and
    /// returns.
    /// </summary>
    public void ShowVideoView()
    {
        if (IsRecording)
        {
            Debug.LogError("録画中のため投稿画面を開けません");
            return;
        }

        controller.ShowVideoView();
    }

    public void ShowMyPage()
    {
        controller.ShowMyPage();
    }

    /// <summary>
    /// Each button runs its callback, skipping a null one, and then closes the dialog, so the
    /// callback runs while the dialog is still open.
    /// </summary>
    public void OpenCaptureDialog(Action onYes, Action onNo)
    {
        var dialog = DialogContentBase.CreateDialog<DialogContentPostOpenRec>("確認");
        var dialogBase = dialog.GetDialogBase();
        dialogBase.SetTwoButton("はい", () =>
        {
            if (onYes != null)
            {
                onYes();
            }

            DialogManager.instance.CloseDialog(dialog.GetDialogBase());
        }, "いいえ", () =>
        {
            if (onNo != null)
            {
                onNo();
            }
            DialogManager.instance.CloseDialog(dialog.GetDialogBase());
        });
    }

    private void StopBGM(object sender, System.EventArgs args)
    {
        Debug.Log("StopBGM");
        Sound.SoundManager.instance.BGMSource.Pause();
    }

    private void StartBGM(object sender, System.EventArgs args)
    {
        Debug.Log("StartBGM");
        Sound.SoundManager.instance.BGMSource.Play();
    }

    /// <summary>
    /// The handlers are removed only if Start found a controller.
    /// </summary>
    void OnDestroy()
    {
        if (controller != null)
        {
            controller.OnRecxUIShown -= StopBGM;
            controller.OnRecxUIHidden -= StartBGM;
            controller.OnRecxFaceCameraSettingHidden -= OnRecxFaceCameraSettingHidden;
        }
        instance = null;
    }
}
