/*
 * Drives the registration screen, which has a nickname field, a random-name button and a
 * confirm-then-register flow that ends by fading into the game scene. Random names are fetched in
 * batches of 50 and handed out one per press from a cached array. Date and location dropdown
 * helpers build option lists and keep the day count in step with the chosen month and year.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using GeneralUI;


/// <summary>
/// 登録画面の管理クラス
/// </summary>
public class RegisterMainUI : ContentBody {

    private Dropdown yearDropdown;
    private Dropdown monthDropdown;
    private Dropdown dayDropdown;
    private Dropdown locationDropDown;

    private Text nickText;

    MName[] random_name_list;
    int current_random_index;

    /// <summary>
    /// 初期処理
    /// </summary>
    public override void StartRun(){

        nickText = _TextDic["reg_input_field_value"];

        base.StartRun ();

        _UIBtnDic["reg_btn_complete"].SetOnClick(
            () => Register()
        );

        _UIBtnDic["reg_btn_random_nick"].SetOnClick(
            () => GetRandomName()
        );

		// Caps typed nicknames at NickMaxLength, which is 8 characters.
		_TransformDic ["reg_input_field"].
		gameObject.GetComponent<InputField> ().
		characterLimit = NickMaxLength;
    }


	readonly int NickMaxLength = 8;

    /// <summary>
    /// Waits one frame, selects index 1 in each date dropdown, and only then attaches the change
    /// listeners, so these first assignments do not trigger UpdateLeapYear or UpdateDayCounter.
    /// </summary>
    IEnumerator dropDownRefresh()
    {
        yield return null;

        yearDropdown.value = 1;
        monthDropdown.value = 1;
        dayDropdown.value = 1;

        yearDropdown.onValueChanged.AddListener(UpdateLeapYear);

        monthDropdown.onValueChanged.AddListener(UpdateDayCounter);
    }

    IEnumerator dayDropDownRefresh()
    {
        yield return null;

        dayDropdown.value = 1;
    }

    public void GetRandomName()
    {
        // A batch is fetched when nothing is cached or every cached name has been used. On success
        // the index resets and the method calls itself, which now takes the else branch. Example:
        // after 50 presses the index is 50, equal to Length, so the 51st press fetches again.
        if(random_name_list == null || current_random_index >= random_name_list.Length)
        {
            ApiGetRandomName request = new ApiGetRandomName();
            request.SetData(50);
            request.SetOnSuccess(result =>
                {
                    current_random_index = 0;
                    random_name_list = ApiResponseDB.instance.GetCache<MName[]>("random_name_list");
                    GetRandomName();
                });
            request.SendRequest();
        }
        else
        {
            _TransformDic["reg_input_field"].GetComponent<InputField>().text = random_name_list[current_random_index].Name;
            current_random_index++;
        }
    }

    // UPDATE 更新処理 ----------------------------------------------------

    /// <summary>
    /// 更新処理
    /// </summary>
    public override void UpdateRun () {
        base.UpdateRun ();
    }

    // INIT 更新処理 ----------------------------------------------------

    /// <summary>
    /// Populates dropdown inputs with correct date values.
    /// </summary>
    private void PopulateDobDropdowns()
    {
        // Years run from 2015 down to 1916 (100 values, newest first).
        yearDropdown.AddOptions(Enumerable.Range(1916, 100).ToList<int>().Reverse<int>().Select(year => year.ToString()).ToList<string>());

        monthDropdown.AddOptions(Enumerable.Range(1, 12).ToList<int>().Select(month => month.ToString()).ToList<string>());

        dayDropdown.AddOptions(Enumerable.Range(1, 31).ToList<int>().Select(day => day.ToString()).ToList<string>());
    }

    /// <summary>
    /// The year index itself is not used. The month is read back from the selected option's text,
    /// so February's length is recomputed for the new year.
    /// </summary>
    private void UpdateLeapYear(int yearIndex)
    {
        var month = int.Parse(monthDropdown.options[monthDropdown.value].text);
        UpdateDayCounter(month);
    }

    /// <summary>
    /// A month of 2 gives 28 or 29 days depending on the selected year, a month in longMonths gives
    /// 31, and any other value gives 30. Example: month 2 with 2000 selected gives 29 days.
    /// </summary>
    private void UpdateDayCounter(int month)
    {
        List<int> longMonths = new List<int>() { 1, 3, 5, 7, 8, 10, 12 };

        dayDropdown.ClearOptions();

        if (month == 2)
        {
            int year = int.Parse(yearDropdown.options[yearDropdown.value].text);

            if (DateTime.IsLeapYear(year))
            {
                dayDropdown.AddOptions(Enumerable.Range(1, 29).ToList<int>().Select(day => day.ToString()).ToList<string>());
            }
            else
            {
                dayDropdown.AddOptions(Enumerable.Range(1, 28).ToList<int>().Select(day => day.ToString()).ToList<string>());
            }
        }
        else if (longMonths.Contains(month))
        {
            dayDropdown.AddOptions(Enumerable.Range(1, 31).ToList<int>().Select(day => day.ToString()).ToList<string>());
        }
        else
        {
            dayDropdown.AddOptions(Enumerable.Range(1, 30).ToList<int>().Select(day => day.ToString()).ToList<string>());
        }

        dayDropdown.gameObject.GetComponent<UIExtention.UIDropDown>().ResetPlaceholderItems();

        // Index 0 is selected now, and one frame later dayDropDownRefresh moves the selection to
        // index 1.
        dayDropdown.value = 0;

        StartCoroutine(dayDropDownRefresh());
    }


    void PopulateLocationDropdown()
    {
        ApiGetCityList city_list_req = new ApiGetCityList();
        city_list_req.SetOnSuccess(result => {

            MCity[] all_cities = ApiResponseDB.instance.GetCityList();

            // read区画 
			locationDropDown.AddOptions(all_cities.ToList().Select(city => city.name).ToList());
        });

        city_list_req.SetOnFailed(result => {

        });
        city_list_req.SendRequest();
    }

	private void Register(){
		
		string nickName = nickText.text;
        
        // An invalid name shows an error dialog and returns before the confirm dialog or any
        // request.
        if (!NetworkUtill.IsValidUserName(nickName))
        {

			DialogManager.instance.OpenDialogOneButton (
				"入力エラー",
                    "無効なユーザー名です\n",
				"はい"
			);

			return;
        }

        // The ApiRegist request is built and sent only when the player presses the confirm button.
        // The last argument labels the button that leaves the name for editing.
        var confirm_dialog = DialogManager.instance.OpenDialogTwoButton(
            "登録確認",
            string.Empty,
            "登録する！",
            () => {
		        ApiRegist request = new ApiRegist();
                request.SetRegistData(nickName);
                request.SetOnSuccess(result =>
                {
                    Debug.Log("Registration was successful");
		            DialogManager.instance.OpenDialogOneButton(
				        "登録完了！",
                        "\n\n\n\n" + "ユーザー登録が完了しました",
                        "はい",
                        ()  => GoToGameTutorial()
            		);
                });
                request.SetOnFailed(result =>
                {
                    DialogManager.instance.OpenDialogOneButton(
                        "通信エラー",
                        "ユーザー登録に失敗しました",
				        "はい"
                    );
                });
                request.SendRequest();
            },
            "修正する");

        // Loads the register content prefab under the confirm dialog and passes it the nickname to
        // display.
        var dialogConfirmRegister = (GameObject)Instantiate(Resources.Load("UI/DialogContent/dialog_content_register"));
        if (dialogConfirmRegister != null) {
            dialogConfirmRegister.transform.SetParent(confirm_dialog.gameObject.transform);
            dialogConfirmRegister.transform.localScale = Vector3.one;
            var dialogRegisterConfirmMessage = dialogConfirmRegister.GetComponent<DialogContentRegister>();
            dialogRegisterConfirmMessage.name_text = nickName;
        }

    }


    public void GoToGameTutorial(){

        FadeManager.instance.SetTipsEnable(false);
        
        // The back control is hidden and NetworkGameScene_rebuild is loaded only inside the fade
        // callback, after the fade has run.
        FadeManager.TransitionFade (true, () => {
            ContentBackGround.instance.SetBackEnable(false);
            Application.LoadLevel("NetworkGameScene_rebuild");
        });

    }


}
