using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityClassExtentions;

/// <summary>
/// 画面遷移用のフェード
/// 画面全体を覆う画像のアルファを変え、覆っている間は Tips を表示できる
/// 常駐する GameCore の下に置くので、シーンを切り替えてもフェードは続く
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	/// <summary>
	/// 画面全体を覆う画像
	/// </summary>
	public Image _fadeImage;

	/// <summary>
	/// Tips 表示のルート
	/// </summary>
	public GameObject _tips;

	public Text _tipsText;

	/// <summary>
	/// Tips 画像（無くてもよい）
	/// </summary>
	public DownloadImage _tipsImage;

	/// <summary>
	/// フェードにかける秒数
	/// </summary>
	public float _fadeTime = 0.3f;

	protected bool _isTipsEnable;

	protected Coroutine _fade;

	public override void AwakeRun ()
	{
		base.AwakeRun ();

		SetAlpha (0f);
		_fadeImage.gameObject.SetActive (false);
		if (_tips != null) {
			_tips.SetActive (false);
		}
	}

	/// <summary>
	/// フェードアウト（true: 画面を覆う）／フェードイン（false: 画面を戻す）
	/// 終わったら onComplete を呼ぶ
	/// </summary>
	public static void TransitionFade (bool fadeOut, Action onComplete = null)
	{
		if (instance == null) {
			// Without a fader the step is taken at once.
			if (onComplete != null) {
				onComplete ();
			}
			return;
		}

		instance.StartFade (fadeOut, onComplete);
	}

	/// <summary>
	/// 次に画面を覆う時に Tips を出すかどうか
	/// </summary>
	public void SetTipsEnable (bool enable)
	{
		_isTipsEnable = enable;
	}

	protected void StartFade (bool fadeOut, Action onComplete)
	{
		// A new fade takes over from wherever the running one has got to.
		if (_fade != null) {
			StopCoroutine (_fade);
			_fade = null;
		}
		_fade = StartCoroutine (Fade (fadeOut, onComplete));
	}

	protected IEnumerator Fade (bool fadeOut, Action onComplete)
	{
		_fadeImage.gameObject.SetActive (true);
		if (fadeOut) {
			ShowTips ();
		}

		float from = _fadeImage.color.a;
		float to = fadeOut ? 1f : 0f;
		float time = 0f;

		while (time < _fadeTime) {
			SetAlpha (Mathf.Lerp (from, to, time / _fadeTime));
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		SetAlpha (to);

		if (!fadeOut) {
			_fadeImage.gameObject.SetActive (false);
			if (_tips != null) {
				_tips.SetActive (false);
			}
		}

		// Cleared before the callback, which often starts the next fade.
		_fade = null;

		if (onComplete != null) {
			onComplete ();
		}
	}

	protected void SetAlpha (float alpha)
	{
		Color color = _fadeImage.color;
		color.a = alpha;
		_fadeImage.color = color;
	}

	/// <summary>
	/// Tips マスタからランダムに一つ選んで表示する
	/// </summary>
	protected void ShowTips ()
	{
		if (_tips == null) {
			return;
		}

		MTips[] tips = ApiResponseDB.instance.GetMTips ();
		if (!_isTipsEnable || tips == null || tips.Length == 0) {
			_tips.SetActive (false);
			return;
		}

		MTips tip = tips [UnityEngine.Random.Range (0, tips.Length)];

		_tips.SetActive (true);
		if (_tipsText != null) {
			_tipsText.text = tip.content;
		}
		if (_tipsImage != null && !string.IsNullOrEmpty (tip.img_url)) {
			_tipsImage.SetImagePath (tip.img_url);
			_tipsImage.LoadStart ();
		}
	}
}
