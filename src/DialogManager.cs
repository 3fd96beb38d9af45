/*
 * Creates dialogs from prefabs under its own transform and counts open dialogs to drive one shared
 * blocker. Opening adds one, shows the blocker and hides the web view. Closing subtracts one and
 * hides the blocker and shows the web view again once the count reaches zero. The button callbacks
 * set up here destroy the dialog and release the blocker before running the caller's callback.
 */
using UnityEngine;

using UnityClassExtentions;
using UnityEngine.UI;
using MiniJSON;

public class DialogManager : SingletonMonoBehaviour<DialogManager>
{
    /// <summary>
    /// 毎回生成されるブロック
    /// </summary>
    public GameObject _dialogBasePrefab;

    public GameObject _dialogBaseLongPrefab;

    /// <summary>
    /// 開いていなくても必ずあるブロック
    /// </summary>
    public GameObject _blocker;

    /// <summary>
    /// 開いているダイアログの数
    /// </summary>
    public int _dialogCount;

    public override void StartRun()
    {
        base.StartRun();

        // Starting at 1 lets the SetBlocker(false) below bring the count to 0 and hide the
        // blocker; without a blocker the count stays at 1.
        _dialogCount = 1;

        SetBlocker(false);

    }

    /// <summary>
    /// ダイアログブロックのアクティブを変更する
    /// </summary>
    public void SetBlocker(bool value)
    {
        if (_blocker != null)
        {
            if (value)
            {
                _dialogCount += 1;

                _blocker.SetActive(value);
                CustomContents.HiddenWebView();
            }
            else
            {
                _dialogCount -= 1;

                // Example: two dialogs raise the count to 2; closing one leaves 1 with the blocker
                // still shown, and closing the other reaches 0 and hides it.
                if (_dialogCount <= 0)
                {
                    _blocker.SetActive(value);
                    CustomContents.ShowWebView();
                }
            }

            // A count below zero is logged but not clamped.
            if (_dialogCount < 0)
            {
                Debug.LogError("DialogCount Less 0");
            }
        }
    }

    public DialogBase OpenDialogOneButton(string title, string message, string button_text, System.Action onButton = null)
    {
        GameObject go = (GameObject)Instantiate(_dialogBasePrefab);

        if (go != null)
        {
            go.transform.parent = transform;

            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            SetBlocker(true);


            DialogBase dialog = go.GetComponent<DialogBase>();

            dialog.SetOneButton(title, message, button_text,
                () =>
                {
                    SetBlocker(false);

                    GameObject.Destroy(go);

                    // The caller's callback runs last, so a callback that opens another dialog
                    // brings the count from 0 back to 1 and shows the blocker again.
                    if (onButton != null) { onButton(); }

                }
            );

            return dialog;
        }

        return null;
    }

    public DialogBase OpenDialogTwoButton(string title, string message, string positive_text, System.Action onPositive, string negative_text, System.Action onNegative = null, bool longVersion = false)
    {

        GameObject go;

        if (longVersion)
        {

            // longVersion only picks the alternate prefab; setup is otherwise the same.
            go = (GameObject)Instantiate(_dialogBaseLongPrefab);
        }
        else
        {
            go = (GameObject)Instantiate(_dialogBasePrefab);
        }


        if (go != null)
        {

            go.transform.parent = transform;

            
                go.transform.localPosition = Vector3.zero;

            go.transform.localScale = Vector3.one;

            SetBlocker(true);

            DialogBase dialog = go.GetComponent<DialogBase>();

            dialog.SetTwoButton(
                title,
                message,
                positive_text,
                () =>
                {
                    GameObject.Destroy(go);
                    SetBlocker(false);
                    if (onPositive != null) { onPositive(); }

                },
                negative_text,
                () =>
                {
                    GameObject.Destroy(go);
                    SetBlocker(false);
                    if (onNegative != null) { onNegative(); }

                }
            );

            return dialog;
        }

        return null;
    }

    /// <summary>
    /// ブロッカーを表示する
    /// </summary>
    /// <returns>The private blocker.</returns>
    public GameObject OpenPrivateBlocker()
    {
        // Makes a copy of the shared blocker that is not counted in _dialogCount; nothing here
        // destroys it, so the caller owns it.
        GameObject go = (GameObject)Instantiate(_blocker);

        if (go != null)
        {
            go.transform.parent = transform;

            go.transform.localPosition = Vector3.zero;

            // RectTransform の場合は Stretch してみる
            RectTransform rt = go.transform.GetComponent<RectTransform>();
            if (rt != null)
            {
                // Zero offsets put its edges on its anchors, so it fills the parent when the
                // anchors span it.
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
            }

            go.transform.localScale = Vector3.one;

            // Activated because the shared blocker being copied may be inactive.
            go.SetActive(true);


        }

        return go;
    }

    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public void CloseDialog(DialogBase dialog)
    {

        if (dialog == null)
        {
            return;
        }

        GameObject.Destroy(dialog.gameObject);

        // Each call releases the blocker once, so closing a dialog whose button already ran
        // releases it a second time.
        SetBlocker(false);
    }
}
