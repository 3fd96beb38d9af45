using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 実行中のリクエスト一件
/// ApiManager.Request が返し、Cancel で中断できる
/// </summary>
public class ApiRequestData
{
	protected string _url;
	protected Action<byte[]> _onSuccess;
	protected Action<string> _onError;
	protected Action _onpre;
	protected Action<float> _onProgress;
	protected Action _onFinished;
	protected byte[] _postData;
	protected Dictionary<string, string> _headers;

	protected MonoBehaviour _runner;
	protected Coroutine _coroutine;
	protected WWW _www;
	protected bool _isCanceled;

	public ApiRequestData (string url, Action<byte[]> onSuccess, Action<string> onError, Action onpre, Action<float> onProgress, Action onFinished, WWWForm postData, byte[] requestBinary, Dictionary<string, string> headers)
	{
		_url = url;
		_onSuccess = onSuccess;
		_onError = onError;
		_onpre = onpre;
		_onProgress = onProgress;
		_onFinished = onFinished;
		_headers = headers;

		// requestBinary wins over postData, so the form is read only when no binary body is given.
		_postData = requestBinary;
		if (_postData == null && postData != null) {
			_postData = postData.data;
			// The form's own headers (its content type) are sent too, without replacing given ones.
			if (_headers == null) {
				_headers = new Dictionary<string, string> ();
			}
			foreach (KeyValuePair<string, string> pair in postData.headers) {
				if (!_headers.ContainsKey (pair.Key)) {
					_headers.Add (pair.Key, pair.Value);
				}
			}
		}
	}

	public void Start (MonoBehaviour runner)
	{
		_runner = runner;
		_coroutine = runner.StartCoroutine (Run ());
	}

	/// <summary>
	/// 通信を中断する。以後コールバックは呼ばれない
	/// </summary>
	public void Cancel ()
	{
		// A second Cancel does nothing.
		if (_isCanceled) {
			return;
		}
		_isCanceled = true;

		if (_coroutine != null && _runner != null) {
			_runner.StopCoroutine (_coroutine);
		}
		_coroutine = null;

		if (_www != null) {
			_www.Dispose ();
			_www = null;
		}
	}

	protected IEnumerator Run ()
	{
		if (_onpre != null) {
			_onpre ();
		}
		// onpre runs synchronously inside StartCoroutine, before Start has stored _coroutine, so a
		// Cancel from onpre cannot stop the coroutine; this check is what ends it.
		if (_isCanceled) {
			yield break;
		}

		if (_postData != null || _headers != null) {
			// Unity's WWW sends a GET when the post data is null.
			_www = new WWW (_url, _postData, _headers);
		} else {
			_www = new WWW (_url);
		}

		while (!_www.isDone) {
			if (_onProgress != null) {
				_onProgress (_www.progress);
			}
			yield return null;
		}
		// Progress always ends at 1, even when the request was done before the first loop check.
		if (_onProgress != null) {
			_onProgress (1f);
		}

		// Clearing _www and _coroutine before the callbacks means a Cancel made from inside them
		// touches nothing, and this WWW is still disposed at the end.
		WWW www = _www;
		_www = null;
		_coroutine = null;

		if (string.IsNullOrEmpty (www.error)) {
			if (_onSuccess != null) {
				_onSuccess (www.bytes);
			}
		} else {
			if (_onError != null) {
				_onError (www.error);
			}
		}

		if (_onFinished != null) {
			_onFinished ();
		}

		www.Dispose ();
	}
}
