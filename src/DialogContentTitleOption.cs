/*
 * Title-screen options with the dialog's standard buttons hidden and four buttons of its own. Each
 * button closes this dialog first. Password and contact open their screens. Cache clear asks for
 * confirmation first.
 */
using UnityEngine;

public class DialogContentTitleOption : DialogContentBase
{
	// プレハブのみを取得
	public override GameObject GetPrefab()
	{
		return Resources.Load<GameObject>("UI/DialogContent/dialog_content_title_option");
	}

	// 生成時呼び出し
	public override void StartRun()
	{
		base.StartRun();
		_UIBtnDic["btn_password"].SetOnClick(OnPassword);
		_UIBtnDic["btn_contact"].SetOnClick(OnContact);
		_UIBtnDic["btn_cache_clear"].SetOnClick(OnCacheClear);
		_UIBtnDic["btn_close"].SetOnClick(OnClose);

		_dialogBase = GetDialogBase();
		_dialogBase.SetHideButton();

	}
	
	/**
     * ゲームのパスワード
     */
	public void OnPassword()
	{
		DialogManager.instance.CloseDialog (_dialogBase);
		CustomContents.OpenPassword ();
	}
	
	/**
     * お問い合わせの画面へ
     */
	public void OnContact()
	{
		DialogManager.instance.CloseDialog (_dialogBase);
		CustomContents.OpenInformation ();
	}

	/**
     * キャッシュのクリア
     */
	public void OnCacheClear()
	{
		DialogManager.instance.CloseDialog (_dialogBase);
		DialogManager.instance.OpenDialogTwoButton(
			"確認",
			"ダウンロードデータを初期化します。\n本当によろしいですか？",
			"はい", () => {
				// Clears Unity's download cache, then reopens the title screen. Choosing いいえ does
				// nothing beyond closing the confirmation.
				Caching.CleanCache();
				
				CustomContents.OpenTitleScreen();
			},
			"いいえ", null, false
		);
	}
	
	public void OnClose()
	{
		DialogManager.instance.CloseDialog (_dialogBase);
	}
}
