using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// User settings screen: the nickname, age type, profile address, e-mail and the mail-magazine and
/// event-push options, prefilled from the user status and user/get_setting_info, saved with
/// ApiUpdateSetting.
/// </summary>
public class UserSettingUI : GeneralUI.ContentBody {

	// In the order of the purchase age check: the age type is the index plus one.
	static readonly string[] AgeSwitches = { "swt_age_child", "swt_age_teenager", "swt_age_adult" };

	string ageType;
	TUserAddress address;

	public override void StartRun()
	{
		base.StartRun();

		CustomContents.VisibleSubHeader("ユーザー設定", false, true);

		ApiGetUserAddress api = new ApiGetUserAddress();
		api.SetOnSuccess(result => {
			TUserStatus user = UserDataManager.instance.user;
			_TransformDic["input_nick"].GetComponent<InputField>().text = user.Name;
			_TransformDic["input_email"].GetComponent<InputField>().text = user.email;
			_TransformDic["toggle_mail_maga"].GetComponent<Toggle>().isOn = user.OptionMailMaga;
			_TransformDic["toggle_push_event"].GetComponent<Toggle>().isOn = user.OptionPushEvent;
			SetAgeType(user.age_type);
			SetAddress(Plain(UserDataManager.instance.userAddress));

			// The buttons work only once the stored address is known, so a save always sends one.
			_UIBtnDic["btn_address"].SetOnClick(() => GetPrizeInputDistinationUI.OpenInputDistinationDialog(address, SetAddress));
			_UIBtnDic["btn_save"].SetOnClick(Save);
		});
		api.SetOnFailed(OpenFailedDialog);
		api.SendRequest();

		for (int i = 0; i < AgeSwitches.Length; i++) {
			string type = (i + 1).ToString();
			_UISwitcherDic[AgeSwitches[i]].SetOnChange(on => SetAgeType(type));
		}
	}

	void SetAgeType(string type)
	{
		ageType = type;
		for (int i = 0; i < AgeSwitches.Length; i++) {
			_UISwitcherDic[AgeSwitches[i]]._isEnable = type == (i + 1).ToString();
		}
	}

	void SetAddress(TUserAddress value)
	{
		address = value;
		_TextDic["lbl_address"].text = string.Join(" ", new[] { value.name, value.tel, value.zipcode, value.city, value.town, value.other });
	}

	/// <summary>
	/// The stored address holds its free-text fields URL-escaped, as ApiUpdateSetting sends them; it is kept as plain
	/// text, as the address dialog returns it, so a save escapes it once.
	/// </summary>
	static TUserAddress Plain(TUserAddress stored)
	{
		return new TUserAddress {
			address_id = stored.address_id, user_id = stored.user_id, name = stored.Name, tel = stored.tel,
			zipcode = stored.zipcode, city = stored.City, town = stored.Town, other = stored.Other
		};
	}

	/// <summary>
	/// [btn_save] The nickname is held to the registration rule; the answer's user status carries the
	/// new values to the header.
	/// </summary>
	void Save()
	{
		string nick = _TransformDic["input_nick"].GetComponent<InputField>().text;
		if (!NetworkUtill.IsValidUserName(nick)) {
			DialogManager.instance.OpenDialogOneButton("入力エラー", "無効なユーザー名です\n", "はい");
			return;
		}

		ApiUpdateSetting api = new ApiUpdateSetting();
		api.SetData(nick, ageType, address,
			_TransformDic["input_email"].GetComponent<InputField>().text,
			_TransformDic["toggle_mail_maga"].GetComponent<Toggle>().isOn,
			_TransformDic["toggle_push_event"].GetComponent<Toggle>().isOn);
		api.SetOnSuccess(result => {
			UserDataManager.instance.UpdateUserAddress(address);
			CustomContents.UpdateHeaderStatus();
			DialogManager.instance.OpenDialogOneButton("設定完了", "設定を保存しました", "はい");
		});
		api.SetOnFailed(OpenFailedDialog);
		api.SendRequest();
	}

	void OpenFailedDialog(TBaseResponse result)
	{
		DialogManager.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめください", "はい");
	}
}
