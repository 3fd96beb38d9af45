/*
 * Contact screen. It shows the support text with its placeholder replaced by the support mail
 * address, and lets the user open a mail prefilled with device and account details.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GeneralUI;

public class InformationUI : GeneralUI.ContentBody {
	public InformationUI(){
	}

	public override void StartRun(){
		base.StartRun ();
		// The first button builds the mail, and the second opens the help selection screen.
		_UIBtnDic ["btn_information"].SetOnClick (OpenMail);
		_UIBtnDic ["btn_help"].SetOnClick (CustomContents.OpenSelectHelp);
		_TextDic ["lbl_terms"].text = @"全てのお問い合わせは、ご相談窓口のメールアドレスから「神の手」サポートセンターにご連絡ください。
「神の手」に関するお問い合わせは、メールでのみお受けしております。
また、サポートからの返信はお問い合わせを送信されたメールアドレス宛に送られます。

■お問い合わせの前に
お問い合わせ時は下記の情報を掲載してください。
１、ユーザー名：
２、ユーザーID：（自動入力されます）
３、お持ちの端末名（例：iPhone5）：
４、OSのバージョン（例：iOS7）：
５、通信環境（3G、WiFi、LTEなど）：
６、発生日時・症状・発生場所の詳細、スクリーンショットなど（不具合の場合）：

※発生日時・症状・発生場所はわかる範囲で記載してください。
※不具合の内容によっては照会に時間がかかる場合があります。

■利用規約について
サポートへの問い合わせを行う際は、利用規約に同意してください。

■対応言語について
本サポートでは日本語のみに対応しております。日本語以外の言語では対応できません。
また、機械的な翻訳など問い合わせ内容が不明瞭な場合もサポート対象外になることがあります。

■ご相談窓口
問い合わせ・バグ報告:
【問い合わせ先メールアドレス】

■メール受信設定について
迷惑メール受信拒否設定やドメイン指定設定等をしている場合、サポートからのメールを受信することができません。
サポートからのメール【問い合わせ先メールアドレス】が受信できるよう、指定を解除してください。

サポート窓口から数日お待ちいただいても返信が届かない場合は、サポートからのメールが受け取れていない可能性がございます。
メール受信設定をご確認くださいますよう、お願いいたします。
".Replace("【問い合わせ先メールアドレス】","support@crane-game.example");

		CustomContents.VisibleSubHeader ("お問い合わせ", false, true);
	}

	/// <summary>
	/// Builds a mailto URI. Subject and body are percent-encoded with Uri.EscapeDataString, so
	/// Japanese text, newlines and '&amp;' cannot break the query string; a space, for example,
	/// becomes %20.
	/// </summary>
	public void OpenMail(){
		string to = "support@crane-game.example";
		string subject = "お問い合わせ";
		string model = SystemInfo.deviceModel;
		// Before the first server answer the user's fields are empty; the mail carries what is known.
		TUserStatus user = UserDataManager.instance.user;
		// Items 1 to 4 are filled from the user record and SystemInfo, while items 5 and 6 are
		// left blank for the user to complete.
		string body =string.Format(
@"1.ユーザー名：{0}
2.ユーザーID：{1}
3.お持ちの端末名（例：iPhone5）：{2}
4.OSのバージョン（例：iOS7）：{3}
5.通信環境（3G、WiFi、LTEなど）：
6.発生日時・症状・発生場所の詳細、スクリーンショットなど（不具合の場合）：",user.Name,user.UserId, model, SystemInfo.operatingSystem);

		string url = "mailto:" + to + "?subject=" + System.Uri.EscapeDataString(subject) + "&body=" + System.Uri.EscapeDataString(body);
		Debug.Log(url);
		Application.OpenURL(url);
	}
}
