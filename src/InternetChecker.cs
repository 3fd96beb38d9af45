using System;
using System.Collections;
using UnityEngine;
using UnityClassExtentions;

/// <summary>
/// インターネット接続の確認
/// サーバーのベース URL に実際にリクエストして、応答があれば接続ありとする
/// </summary>
public class InternetChecker : SingletonMonoBehaviour<InternetChecker>
{
	// The probe in flight; checks started while it runs wait for it instead of sending another.
	static WWW _checking;

	/// <summary>
	/// StartCoroutine で回す。結果を onResult に渡す
	/// </summary>
	public IEnumerator CheckConnectionToInternet (Action<bool> onResult)
	{
		if (_checking == null) {
			_checking = new WWW (NetworkUtill.GetServerURL ());
		}
		WWW www = _checking;

		while (!www.isDone) {
			yield return null;
		}

		if (_checking == www) {
			_checking = null;
		}

		if (onResult != null) {
			onResult (string.IsNullOrEmpty (www.error));
		}
	}
}
