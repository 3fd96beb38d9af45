/*
 * A dialog panel with two alternative button layouts: a single confirm button, or a positive and
 * negative pair. The Set methods fill labels and buttons found by name in dictionaries from the
 * UIParts base. Each layout method activates its own root and deactivates the other, so the last
 * call decides which layout shows. Starting the dialog in play mode stops all sound effects and
 * then plays the error sound.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityClassExtentions;

public class DialogBase : UIParts {

    public GameObject _oneButtonRoot;

    public GameObject _twoButtonRoot;

    public override void StartRun()
    {
        base.StartRun();

        SingletonMonoBehaviour<global::Sound.SoundManager>.instance.StopAllSE();

        SingletonMonoBehaviour<global::Sound.SoundManager>.instance.PlaySE(
            global::Sound.SEID.ERROR, 
            true
        );

    }

    /// <summary>
    /// 決定ボタンのみのダイアログを表示
    /// </summary>
    public void SetOneButton(string title, string message, string button, System.Action OnButton)
    {
        _TextDic["lbl_title"].text = title;

        _TextDic["lbl_message"].text = message;

        // The two-argument overload sets only the button, so the title and message keep whatever
        // the caller set here.
        SetOneButton(button, OnButton);

    }

    /// <summary>
    /// メッセージなしで決定ボタンのみのダイアログを表示
    /// </summary>
    public void SetOneButton( string button, System.Action OnButton)
    {
        _oneButtonRoot.SetActive(true);
        _twoButtonRoot.SetActive(false);

        _TextDic["lbl_one"].text = button;

        _UIBtnDic["btn_one"].SetOnClick(OnButton);
    }

    public void SetTwoButton(string title, string message, string positive_text, System.Action onPositiveButton, string negative_text, System.Action onNegativeButton)
    {
        _TextDic["lbl_title"].text = title;

        _TextDic["lbl_message"].text = message;

        SetTwoButton(positive_text, onPositiveButton, negative_text, onNegativeButton);

    }

    /// <summary>
    /// 決定ボタン、戻るボタン二つが存在するタイプのダイアログ
    /// </summary>
    public void SetTwoButton(string positive_text, System.Action onPositiveButton, string negative_text, System.Action onNegativeButton)
    {

        _oneButtonRoot.SetActive(false);
        _twoButtonRoot.SetActive(true);

        _TextDic["lbl_positive"].text = positive_text;

        _UIBtnDic["btn_positive"].SetOnClick(onPositiveButton);

        // The positive and negative buttons get separate sound IDs; the one-button path assigns
        // none here.
        _UIBtnDic["btn_positive"].SetSEId(global::Sound.SEID.ALERT_OK);

        _TextDic["lbl_negative"].text = negative_text;

        _UIBtnDic["btn_negative"].SetOnClick(onNegativeButton);

        _UIBtnDic["btn_negative"].SetSEId(global::Sound.SEID.ALERT_CANCEL);
    }

    /// <summary>
    /// 何れのボタンも非表示
    /// </summary>
    public void SetHideButton()
    {
        _oneButtonRoot.SetActive(false);

        _twoButtonRoot.SetActive(false);
    }

    public void SetDialogSize(Vector2 size)
    {
        RectTransform rect = GetComponent<RectTransform>();

        // Without a RectTransform the size is left unchanged.
        if(rect != null)
        {
            rect.sizeDelta = size;
        }
    }

    public void SetBlackBg(bool value)
    {
        // This dialog's own "_touch", found through the dictionary even while it is hidden.
        _ImageDic["_touch"].gameObject.SetActive(value);
    }

    public void SetOneButtonEnable(bool value)
    {
        // Both the Button's interactable flag and the wrapper component's enabled flag follow
        // value; the positive and negative variants below do the same for their buttons.
        _UIBtnDic["btn_one"].Button.interactable = value;
        _UIBtnDic["btn_one"].enabled = value;
                
    }

    public void SetPositiveButtonEnable(bool value)
    {
        _UIBtnDic["btn_positive"].Button.interactable = value;
        _UIBtnDic["btn_positive"].enabled = value;

    }

    public void SetNegativeButtonEnable(bool value)
    {
        _UIBtnDic["btn_negative"].Button.interactable = value;
        _UIBtnDic["btn_negative"].enabled = value;

    }
}
