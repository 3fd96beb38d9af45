/*
 * Shows a password entry for a category and checks the code with the server. StartRun gets the
 * input field, sets up the はい/いいえ buttons and keeps はい disabled until some text is typed. OnValid
 * sends the category and the typed code. On success it saves the code in PlayerPrefs under the
 * category's code_event_id, closes the dialog and runs the success action. SetCategory must be
 * called before はい is pressed, because the send and the save both read _category.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

// カテゴリのパスワード入力
public class DialogContentCategoryPassword : DialogContentBase
{
	protected InputField		_passwordInput;
	protected MCraneCategory	_category;
	protected Action			_onSuccess;
	protected Action			_onFailed;

	// プレハブのみを取得
	public override GameObject GetPrefab()
	{
		return Resources.Load<GameObject>("UI/DialogContent/dialog_content_category_password");
	}


	// パスワードを返す
	public string input
	{
		get{ return _passwordInput.text; }
	}


	// カテゴリ情報を設定
	public void SetCategory(MCraneCategory category)
	{
		_category   = category;
	}


	// 結果を受け取る
	public void SetReaction(Action onSuccess, Action onFailed)
	{
		_onSuccess  = onSuccess;
		_onFailed   = onFailed;
	}

	// 生成時呼び出し
	public override void StartRun()
	{
		base.StartRun();

		_passwordInput = _TransformDic["bg_password"].GetComponent<InputField>();
		_passwordInput.onValueChanged.AddListener(ValueChanged);
			
		_dialogBase = GetDialogBase();
		_dialogBase.SetTwoButton("はい", OnValid, "いいえ", OnCancel);
		// はい starts disabled. ValueChanged turns it on for any non-empty text, so even a single
		// character makes it pressable.
		_dialogBase.SetPositiveButtonEnable(false);

	}

	public void ValueChanged(string value)
	{
		if(string.IsNullOrEmpty(value)){
			_dialogBase.SetPositiveButtonEnable(false);
		}else{
			_dialogBase.SetPositiveButtonEnable(true);
		}
	}

	/// <summary>
	/// Input that fails IsValidString is ignored and the dialog stays open; on a server failure
	/// SendCategoryOpenWord shows the error and the dialog stays open for another code.
	/// </summary>
	public void OnValid()
	{
		if (NetworkUtill.IsValidString(input)){
			SelectCategoryUI.SendCategoryOpenWord(
				_category, 
				input,
				(ApiSaveCategoryOpenResponce result) => {
					// Keyed by the category's code_event_id, so a later PlayerPrefs read with that
					// key returns the last code the server accepted for it.
					string key = _category.code_event_id;

					PlayerPrefs.SetString( key, input );

					// The dialog closes before the success action runs.
					DialogManager.instance.CloseDialog( _dialogBase );

					if( _onSuccess != null ){
						_onSuccess();
					}

					return;
				},
				(TBaseResponse result) => {

					return;
				}
			);
		}
	}

	public void OnCancel()
	{
		DialogManager.instance.CloseDialog( _dialogBase );
	}
}
