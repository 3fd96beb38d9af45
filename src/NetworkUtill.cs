using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// 通信まわりの共通処理
/// 接続先 URL、リクエストヘッダー、レスポンスの解析、入力チェック
/// </summary>
public static class NetworkUtill
{
	/// <summary>
	/// 接続先サーバーの設定（環境変数）
	/// </summary>
	const string SERVER_URL_SETTING = "CRANE_SERVER_URL";

	const string DEFAULT_SERVER_URL = "http://127.0.0.1:8080/";

	/// <summary>
	/// ユーザー名の最大文字数
	/// </summary>
	const int USER_NAME_MAX_LENGTH = 8;

	const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

	static string _serverURL;

	/// <summary>
	/// 接続先サーバーのベース URL（末尾は /）
	/// </summary>
	public static string GetServerURL ()
	{
		if (_serverURL == null) {
			string url = Environment.GetEnvironmentVariable (SERVER_URL_SETTING);
			if (string.IsNullOrEmpty (url)) {
				url = DEFAULT_SERVER_URL;
			}
			if (!url.EndsWith ("/")) {
				url += "/";
			}
			_serverURL = url;
		}
		return _serverURL;
	}

	/// <summary>
	/// API の URL（例: "top" → http://host/api/top）
	/// </summary>
	public static string GetURL (string apiPath)
	{
		return GetServerURL () + "api/" + apiPath;
	}

	/// <summary>
	/// コンテンツ（画像・HTML）の URL
	/// </summary>
	public static string GetContentsURL (string path)
	{
		return GetServerURL () + "contents/" + path;
	}

	/// <summary>
	/// アセットバンドル関連ファイルの URL
	/// </summary>
	public static string GetAssetBundleURL (string fileName)
	{
		return GetServerURL () + "assets/" + fileName;
	}

	/// <summary>
	/// API リクエストのヘッダー
	/// 端末は X-Device-Id で識別される
	/// </summary>
	public static Dictionary<string, string> GetHeader ()
	{
		Dictionary<string, string> header = new Dictionary<string, string> ();
		header.Add ("User-Agent", "CraneGame/" + AppVersion.appVersion);
		header.Add ("X-Device-Id", SystemInfo.deviceUniqueIdentifier);
		header.Add ("X-App-Version", AppVersion.appVersion);
		// The push token may not have arrived yet; an empty value is sent then.
		string token = PushNotificationManager.DeviceToken ();
		header.Add ("X-Push-Token", token != null ? token : string.Empty);
		return header;
	}

	/// <summary>
	/// レスポンスを解析して結果を振り分ける
	/// res_status が 0 なら onSuccess、それ以外は onFailed（解析できなければ null を渡す）
	/// </summary>
	public static void ApiRequestResult<T> (byte[] result, Action<T> onSuccess, Action<TBaseResponse> onFailed) where T : TBaseResponse
	{
		T response = null;
		try {
			string json = Encoding.UTF8.GetString (result);
			response = JsonMapper.ToObject<T> (json);
		} catch (Exception e) {
			Debug.LogException (e);
		}

		if (response == null) {
			if (onFailed != null) {
				onFailed (null);
			}
			return;
		}

		if (response.res_status == 0) {
			if (onSuccess != null) {
				onSuccess (response);
			}
		} else {
			if (onFailed != null) {
				onFailed (response);
			}
		}
	}

	/// <summary>
	/// ユーザー名チェック
	/// 1 ～ 8 文字の文字か数字で、NG ワードを含まないこと
	/// </summary>
	public static bool IsValidUserName (string name)
	{
		if (string.IsNullOrEmpty (name) || name.Length > USER_NAME_MAX_LENGTH) {
			return false;
		}

		if (!name.All (c => char.IsLetterOrDigit (c))) {
			return false;
		}

		// Matched against the NG word list cached by the start-up request, ignoring case.
		MNgWord[] ngWords = ApiResponseDB.instance.GetMNgWord ();
		if (ngWords != null) {
			foreach (MNgWord ngWord in ngWords) {
				if (ngWord == null || string.IsNullOrEmpty (ngWord.ng_word)) {
					continue;
				}
				if (name.IndexOf (ngWord.ng_word, StringComparison.OrdinalIgnoreCase) >= 0) {
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// コード入力チェック
	/// 半角英数字のみで 1 文字以上
	/// </summary>
	public static bool IsValidString (string str)
	{
		if (string.IsNullOrEmpty (str)) {
			return false;
		}

		return str.All (c => (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'));
	}

	/// <summary>
	/// 現在（サーバー時刻）が期間内かどうか
	/// 日付は "yyyy-MM-dd HH:mm:ss"、空や読めない日付は期限なし
	/// </summary>
	public static bool isInTerm (string startDate, string endDate)
	{
		DateTime now = TimeEx.NowDateTime ();

		DateTime date;
		if (TryParseDate (startDate, out date) && now < date) {
			return false;
		}
		if (TryParseDate (endDate, out date) && now > date) {
			return false;
		}
		return true;
	}

	static bool TryParseDate (string str, out DateTime date)
	{
		return DateTime.TryParseExact (str, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
	}
}
