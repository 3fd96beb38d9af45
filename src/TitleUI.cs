/*
 * Setup screen where the player picks an arm prefab and a settings file, then starts the game
 * scene. Start fills the arm dropdown and asks the server for the list of settings files.
 * DownloadOptionFileList fills the settings dropdown and _option_file_paths in step, so a dropdown
 * index is also a path index. OnStartButton downloads the chosen file into GlobalOptions, or loads
 * the game scene at once if the list failed and its selector was hidden. DownloadFile and
 * UploadFile are coroutines that poll a WWW request each frame and report through callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using System;

public class TitleUI : MonoBehaviour {
    

    public Dropdown _armDropDown;
    public Dropdown _settingFileDropDown;

    public Button _startGameButton;
    public Button _backButton;

    public GameObject _progress_panel;

    /// <summary>
    /// Keys are dropdown labels and values are Resources prefab paths; Start and
    /// OnArmDropDownValueChange both walk this dictionary in enumeration order, which is how an
    /// index maps back to a key.
    /// </summary>
    protected Dictionary<string, string> _armPrefabNames = new Dictionary<string, string>() {
        {"２本ツメ", "Prefab/Arm/dual_arm"},
        {"３本ツメ", "Prefab/Arm/three_arm"},
        {"２本ツメ（返しなし）", "Prefab/Arm/dual_arm_no_swap"},
    };

    /// <summary>
    /// Filled in the same loop as the settings dropdown, so its indexes match the dropdown's
    /// options.
    /// </summary>
    protected List<string> _option_file_paths = new List<string>();
	// Use this for initialization
	void Start () {
        foreach (var arm in _armPrefabNames)
        {
            _armDropDown.options.Add(new Dropdown.OptionData(arm.Key));
        }
        _armDropDown.onValueChanged.AddListener(OnArmDropDownValueChange);
        _armDropDown.value = 0;

        _startGameButton.onClick.AddListener(OnStartButton);

        _backButton.onClick.AddListener(() =>
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("main_title");
        });

        DownloadOptionFileList("get_setting_file_list.php");

	}

    public void OnArmDropDownValueChange(int value)
    {
        string resultString = string.Empty;
        foreach (var arm in _armPrefabNames)
        {
            // The index maps to a key by counting down, so value 2 skips two entries and picks the
            // third key. A negative value picks the first key; a value past the end leaves
            // resultString empty, and the lookup below throws KeyNotFoundException.
            if (value <= 0)
            {
                resultString = arm.Key;
                break;
            }
            --value;
        }

        GlobalOptions.AddOption("Arm_PrefabName(アームのファイル名)", _armPrefabNames[resultString]);

        Debug.Log("TitleUI.OnArmDropDownValueChange:set Prefab Path = " + _armPrefabNames[resultString]);
    }

    public void OnStartButton()
    {
        // The selector's parent is hidden when the list download fails, which sends this method to
        // the branch that starts the game without a settings file.
        if (_settingFileDropDown.transform.parent.gameObject.activeSelf) {
            DownloadOptionFile(
                _option_file_paths[_settingFileDropDown.value],
                OnSuccess: () =>
                {
                    GlobalOptions.AddOption("selectPlatformName", "test");
                    // Either button records replayEnable as "0" or "1" in GlobalOptions before
                    // loading the game scene.
                    DialogManager.instance.OpenDialogTwoButton("確認", "最後にプレイされたリプレイを見ますか？",
                        "遊ぶ", () =>
                        {
                            GlobalOptions.AddOption("replayEnable", "0");
                            Application.LoadLevel("sample_game");
                        }, "見る", () =>
                        {
                            GlobalOptions.AddOption("replayEnable", "1");
                            Application.LoadLevel("sample_game");
                        });

                },
                OnFailed: () =>
                {
                    DialogManager.instance.OpenDialogOneButton("エラー", "設定ファイルの読み込みに失敗しました。",
                        "了解", () =>
                        {

                        });
                });
        } else
        {
            Application.LoadLevel("sample_game");
        }
    }

	// Update is called once per frame
	void Update () {
	
	}

    public void DownloadOptionFileList(string url)
    {
        // Requests go to the server base URL plus "ghb/" plus the given name.
        var urlString = NetworkUtill.GetServerURL() + "ghb/";
        _progress_panel.SetActive(true);
        StartCoroutine(DownloadFile(
            urlString + url,
            (float value) =>
            {
                Debug.Log("progress : " + value.ToString());
            },
            (byte[] result) =>
            {
                _progress_panel.SetActive(false);
                var listText = DecordStringUTF8(result);
                _settingFileDropDown.options.Clear();
                _option_file_paths.Clear();
                // Only lines containing "setting/" are kept; the label drops that text while the
                // path keeps the full line, so "setting/easy.json" is shown as "easy.json".
                var lines = listText.Split('\n');
                foreach (var line in lines)
                {
                    if (line.Contains("setting/"))
                    {
                        _settingFileDropDown.options.Add(new Dropdown.OptionData(line.Replace("setting/", string.Empty)));
                        _option_file_paths.Add(line);
                    }
                }
                // Both lists are rebuilt from scratch on each successful download.
                _settingFileDropDown.value = 0;
            },
            (string error) =>
            {
                DialogManager.instance.OpenDialogOneButton("エラー", "設定ファイルの読み込みに失敗しました。", "了解",
                    () =>
                    {
                        _progress_panel.SetActive(false);
                    });
                // Hiding the selector sends OnStartButton down its direct-start branch; the
                // progress panel stays up until the dialog's button is pressed.
                _settingFileDropDown.transform.parent.gameObject.SetActive(false);
            }));
    }

    public void DownloadOptionFile(string url, Action OnSuccess = null, Action OnFailed = null)
    {
        var urlString = NetworkUtill.GetServerURL() + "ghb/";
        _progress_panel.SetActive(true);
        StartCoroutine(DownloadFile(
            urlString + url,
            null,
            (byte[] result) =>
            {
                // The panel is hidden on both outcomes before the caller's callback runs, and the
                // decoded text goes to GlobalOptions.LoadOption as JSON.
                _progress_panel.SetActive(false);
                var jsonString = DecordStringUTF8(result);
                GlobalOptions.LoadOption(jsonString);
                if (OnSuccess != null)
                    OnSuccess();
            },
            (string error) =>
            {
                _progress_panel.SetActive(false);
                Debug.LogError(url + ":" + error);
                if (OnFailed != null)
                    OnFailed();
            }));
    }

    public static IEnumerator DownloadFile(string url, Action<float> OnProgress, Action<byte[]> OnSuccess, Action<string> OnFailed)
    {
        // Yields once per frame until the request is done and reports progress each frame and once
        // more at the end. A null or empty error counts as success, and the using block disposes
        // the request after the callbacks run.
        using (var www = new WWW(url))
        {
            while (!www.isDone)
            {
                if (OnProgress != null)
                    OnProgress(www.progress);
                yield return true;
            }
            if (OnProgress != null)
                OnProgress(www.progress);

            if (string.IsNullOrEmpty(www.error))
            {
                if (OnSuccess != null)
                    OnSuccess(www.bytes);
            }
            else
            {
                if (OnFailed != null)
                    OnFailed(www.error);
            }
        }
    }

    public static IEnumerator UploadFile(string url, string upload_path, byte[] body, Action<float> OnProgress, Action<byte[]> OnSuccess, Action<string> OnFailed)
    {
        // POST通信用のフォームを生成
        var form = new WWWForm();
        // The body travels as base64 text in the upload_file form field next to upload_path;
        // polling and callbacks then work as in DownloadFile.
        string base64encoded = Convert.ToBase64String(body);

        form.AddField("upload_file", base64encoded);
        form.AddField("upload_path", upload_path);

        using (var www = new WWW(url, form))
        {
            while (!www.isDone)
            {
                if (OnProgress != null)
                    OnProgress(www.progress);
                yield return true;
            }
            if (OnProgress != null)
                OnProgress(www.progress);

            if (string.IsNullOrEmpty(www.error))
            {
                if (OnSuccess != null)
                    OnSuccess(www.bytes);
            }
            else
            {
                if (OnFailed != null)
                    OnFailed(www.error);
            }
        }
    }

    public static string DecordStringUTF8(byte[] data)
    {
        // Strips a UTF-8 byte order mark before decoding: offset counts matching leading bytes and
        // drops back to 0 on the first mismatch. Example: EF BB BF 41 gives offset 3 and decodes
        // "A", while EF BB alone gives offset 2 and an empty string.
        var enc = new System.Text.UTF8Encoding(true);
        byte[] preamble = enc.GetPreamble();

        int offset = 0;
        for (int i = 0; i < preamble.Length && i < data.Length; i++)
        {
            if (data[i] == preamble[i])
            {
                ++offset;
            }
            else
            {
                offset = 0;
                break;
            }
        }
        return enc.GetString(data, offset, data.Length - offset);
    }
}
