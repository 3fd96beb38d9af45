using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HTTP 通信の実行
/// WWW をコルーチンで回し、結果をコールバックで返す
/// </summary>
public static class ApiManager
{
	/// <summary>
	/// コルーチンを回すための見えないオブジェクト
	/// </summary>
	class ApiManagerRunner : MonoBehaviour
	{
	}

	static ApiManagerRunner _runner;

	static MonoBehaviour runner {
		get {
			// Made on first use and kept across scene loads, so a request survives a scene change.
			if (_runner == null) {
				GameObject go = new GameObject ("ApiManager");
				UnityEngine.Object.DontDestroyOnLoad (go);
				_runner = go.AddComponent<ApiManagerRunner> ();
			}
			return _runner;
		}
	}

	/// <summary>
	/// リクエストを開始する
	/// requestBinary があればそれを、無ければ postData を POST する。どちらも無ければ GET
	/// onpre → (onProgress) → onSuccess / onError → onFinished の順に呼ぶ
	/// </summary>
	public static ApiRequestData Request (string url, Action<byte[]> onSuccess = null, Action<string> onError = null, Action onpre = null, Action<float> onProgress = null, Action onFinished = null, WWWForm postData = null, byte[] requestBinary = null, Dictionary<string, string> headers = null)
	{
		ApiRequestData data = new ApiRequestData (url, onSuccess, onError, onpre, onProgress, onFinished, postData, requestBinary, headers);
		data.Start (runner);
		return data;
	}

	/// <summary>
	/// GET でファイルを取得する
	/// </summary>
	public static void GetRequest (string url, Action<byte[]> onSuccess, Action<string> onError)
	{
		Request (url, onSuccess, onError);
	}
}
