/*
 * Runs the device-change screen. It shows the user's name and the password saved on this device,
 * and can issue a new password through ApiCreatePassword, storing it in PlayerPrefs under
 * save_password. After a confirmation dialog it sends the entered nickname and password through
 * ApiChangeDevice. A successful change clears the saved password and reloads InitScene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GeneralUI;

public class PasswordUI : GeneralUI.ContentBody {


    #region method

    public override void StartRun()
    {
		base.StartRun();

		//生成されたパスワードを表示する
		_TextDic ["lbl_confirm_title_name"].text = UserDataManager.instance.user.Name;

		// A missing key comes back as null, and the IsNullOrEmpty check below turns that into a
		// dash.
		string password = PlayerPrefs.GetString ("save_password", null);
		if (!string.IsNullOrEmpty (password)) {
			_TextDic ["lbl_confirm_title_password"].text = password;
		} else {
			_TextDic ["lbl_confirm_title_password"].text = "-";
		}

		CustomContents.VisibleSubHeader("機種変更",false,true,new KeyValuePair<string, System.Action>(),new KeyValuePair<string, System.Action>());

		// This checks the name member, not the Name used above. An empty value hides the confirm
		// panel, whose visibility PushBtnRegist later reads.
		if (string.IsNullOrEmpty(UserDataManager.instance.user.name)) {
			_TransformDic ["_password_confirm"].gameObject.SetActive (false);
		}

    }

	/// <summary>
	/// /[_FormBtn_Regist]
	/// </summary>
	public void PushBtnRegist(){
		Debug.Log ("PushBtnRegist");

		string message = string.Empty;

		// Panel visibility chooses the message. Only the first two messages contain {0}, so Format
		// inserts the name there and leaves the third unchanged.
		if (_TransformDic ["_password_confirm"].gameObject.GetActive ()) {

			if (UserDataManager.instance.user.user_pt > 0) {
				message = "現在使用中のアカウント【{0}】には未使用Ptがあります。機種変更を行うとこちらのポイントは使用できなくなります。\n本当によろしいですか？";
			} else {
				message = "現在使用中のアカウント【{0}】は今後ご利用いただけなくなります。\n本当によろしいですか？";
			}

		} else {
			message = "現在使用中のアカウントは今後ご利用いただけなくなります。\n本当によろしいですか？";
		}
	
		message = string.Format (message,UserDataManager.instance.user.Name);

		DialogManager.instance.OpenDialogTwoButton ("機種変更 登録確認", message, "同意して\n機種変更する",()=>{
		
		
			ApiChangeDevice api = new ApiChangeDevice();

			api.SetOnSuccess((TBaseResponse result)=>{
				
				DialogManager.instance.OpenDialogOneButton("引継ぎ成功","引継ぎが完了しました。再起動します。","ＯＫ",()=>{
                    //端末に保存した情報を削除する
                    PlayerPrefs.DeleteKey("save_password");
                   //再起動
                    PlayerPrefs.Save();

                    // The saved password is deleted and flushed first, so the restarted screen
                    // shows a dash.
                    CustomContents.OpenTitleScreen();
                    Application.LoadLevel("InitScene");
                });
			});

			api.SetOnFailed((TBaseResponse result)=>{
				DialogManager.instance.OpenDialogOneButton("引継ぎ失敗","引継ぎに失敗しました。\nニックネームとパスワードをご確認ください。","ＯＫ");
			});

			// The credentials come from the input labels' text, not from the saved password.
			api.SetData(_TextDic ["lbl_input_name"].text,_TextDic ["lbl_input_password"].text);
			api.SendRequest();

		},"キャンセル",null,false);
			
		

	}

	/// <summary>
	/// [_FormBtn_Reissue]
	/// </summary>
	public void PushBtnReissue(){
		Debug.Log ("PushBtnReissue");

        var api = new ApiCreatePassword();

        api.SetOnSuccess((ApiCreatePasswordResponce result)=>{
            // Shown at once and saved, so StartRun can show it again after a restart.
            _TextDic["lbl_confirm_title_password"].text = result.password;

            //デバイス情報に保存する
            PlayerPrefs.SetString("save_password", result.password);
            PlayerPrefs.Save();
        });

        api.SetOnFailed((TBaseResponse result)=>{
        });

        api.SendRequest();

	}
    #endregion method
}
