/*
 * Loads a texture for a path or URL and puts it on each target present: the Image, the RawImage
 * and the Material. LoadStart cancels any running load, may tie the new one to a cancel
 * observable, and runs Load as a coroutine. Load takes the texture from a static per-URL cache
 * shared by all instances, or downloads it with WWW, and then calls onFinished whether or not a
 * texture came. CancelLoad and OnDestroy stop the coroutine and drop the subscription without
 * calling onFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// 画像をダウンロードして Image / RawImage / Material に設定する
/// パスはコンテンツサーバーからの相対パスか、http から始まる URL
/// 一度読んだ画像は URL ごとにメモリに持っておく
/// </summary>
public class DownloadImage : MonoBehaviour
{
	/// <summary>
	/// 読み込む画像のパス（SetImagePath で変更）
	/// </summary>
	public string _imagePath;

	/// <summary>
	/// 設定先。未設定ならこのオブジェクトの Image / RawImage に設定する
	/// </summary>
	public Image _image;
	public RawImage _rawImage;
	public Material _material;

	/// <summary>
	/// 読み込んだテクスチャ（URL ごと）
	/// </summary>
	protected static Dictionary<string, Texture2D> _textureCache = new Dictionary<string, Texture2D> ();

	/// <summary>
	/// False from LoadStart until a load yields a texture; stays false after a failed download or
	/// an empty path.
	/// </summary>
	protected bool _isLoadComplete;
	protected Coroutine _loading;
	protected IDisposable _cancelSubscription;

	/// <summary>
	/// 最後の読み込みが成功したか
	/// </summary>
	public bool isLoadComplete {
		get { return _isLoadComplete; }
	}

	public RawImage rawimage {
		get { return _rawImage != null ? _rawImage : GetComponent<RawImage> (); }
	}

	public void SetImagePath (string path)
	{
		_imagePath = path;
	}

	/// <summary>
	/// 読み込みを開始する。終わったら（失敗しても）onFinished を呼ぶ
	/// cancelTrigger に値が来たら中断し、onFinished は呼ばない
	/// </summary>
	public void LoadStart (Action onFinished = null, IObservable<Unit> cancelTrigger = null)
	{
		// A new load replaces one still running.
		CancelLoad ();

		_isLoadComplete = false;

		if (cancelTrigger != null) {
			_cancelSubscription = cancelTrigger.Subscribe (_ => CancelLoad ());
		}

		// On a cache hit Load never yields, so the texture is set and onFinished runs before
		// StartCoroutine returns.
		_loading = StartCoroutine (Load (GetURL (_imagePath), onFinished));
	}

	/// <summary>
	/// 読み込みを中断する
	/// </summary>
	public void CancelLoad ()
	{
		if (_loading != null) {
			StopCoroutine (_loading);
			_loading = null;
		}
		if (_cancelSubscription != null) {
			_cancelSubscription.Dispose ();
			_cancelSubscription = null;
		}
	}

	void OnDestroy ()
	{
		CancelLoad ();
	}

	protected IEnumerator Load (string url, Action onFinished)
	{
		Texture2D texture = null;

		// An empty path gives a null URL: nothing is set, but onFinished is still called.
		if (!string.IsNullOrEmpty (url)) {
			if (!_textureCache.TryGetValue (url, out texture)) {
				WWW www = new WWW (url);
				yield return www;

				if (string.IsNullOrEmpty (www.error)) {
					texture = www.texture;
					// Only successes are cached, so a failed URL is downloaded again on the next
					// load.
					_textureCache [url] = texture;
				} else {
					Debug.LogWarning ("DownloadImage : " + www.error + " => " + url);
				}
				www.Dispose ();
			}
		}

		if (texture != null) {
			SetTexture (texture);
			_isLoadComplete = true;
		}

		_loading = null;
		// The trigger belongs to this load; disposing it keeps a later value from cancelling some
		// later load.
		if (_cancelSubscription != null) {
			_cancelSubscription.Dispose ();
			_cancelSubscription = null;
		}

		if (onFinished != null) {
			onFinished ();
		}
	}

	protected void SetTexture (Texture2D texture)
	{
		Image image = _image != null ? _image : GetComponent<Image> ();
		if (image != null) {
			// A new sprite covering the whole texture with a centred pivot is made on each call,
			// even for a cached texture.
			image.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		}

		RawImage raw = rawimage;
		if (raw != null) {
			raw.texture = texture;
		}

		if (_material != null) {
			_material.mainTexture = texture;
		}
	}

	/// <summary>
	/// http から始まらないパスはコンテンツサーバーのパスとして扱う
	/// </summary>
	protected static string GetURL (string path)
	{
		if (string.IsNullOrEmpty (path)) {
			return null;
		}
		if (path.StartsWith ("http://") || path.StartsWith ("https://")) {
			return path;
		}
		// For example "/img/a.png" becomes "img/a.png" before it is passed to
		// NetworkUtill.GetContentsURL.
		return NetworkUtill.GetContentsURL (path.TrimStart ('/'));
	}
}
