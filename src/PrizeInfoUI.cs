/*
 * Shows a prize category's detail page in an embedded web view. StartRun reads the caller's
 * context data: the next-button action, its label and the category id. It shows either the next
 * button or the no-item button depending on the category's prize count, disables the header menu
 * button and starts the BGM. OnTransitionFinish builds the page URL from the category id and sizes
 * the view below the header. It injects a small JavaScript bridge and loads the page only after a
 * request to the same URL succeeds. Messages from the bridge pause or resume the BGM, and the back
 * key, OnDestroy and the handlers keep the BGM from staying paused.
 */
using UnityEngine;
using GeneralUI;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;

public class PrizeInfoUI : ContentBody
{
	public UniWebView _webview;
	/// <summary>
	/// Looks up the first UniWebView among the children only while the field is unset; if none
	/// exists it stays null and the search repeats on each access.
	/// </summary>
	public UniWebView webView {
		get {
			if (_webview == null) {
				_webview = GetComponentInChildren<UniWebView> ();
			}
			return _webview;
		}
	}

	/// <summary>
	/// Inspector values converted with DefConst.DpiPixel or DpiPixelY when the insets are built;
	/// the top inset is taken from GetTopOffset rather than TopOffset.
	/// </summary>
	public int TopOffset;
	public int LeftOffset;
	public int BottomOffset;
	public int RightOffset;

	public override void StartRun ()
	{
		base.StartRun ();
		var content = GeneralUI.ContentsManager.GetContent<HeaderUI> ();
		var btn = content._UIBtnDic ["btn_menu"];
		// The header menu button stays disabled until the page has loaded or failed to, then
		// ToggleMenuButton enables it again one second later.
		btn.Button.interactable = false;

		// These keys must have been set as context data by whoever opened this content.
		Action onBtn = GetContextData<Action> ("onButton");
		string text = GetContextData<string> ("btnText");
		_UIBtnDic ["btn_next"].SetOnClick (onBtn);
		_TextDic ["lbl_next"].text = text;

		int count = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetPrizeCountByCategoryId(GetContextData<long>("category_id"));
		Debug.Log ("PrizeCount:" + count);
		// Exactly one of the two buttons is visible: a count above zero shows the next button,
		// zero or less shows the no-item button.
		_UIBtnDic["btn_next"].gameObject.SetActive( count > 0 );
		_UIBtnDic["btn_noitem"].gameObject.SetActive( count <= 0 );

		CustomContents.VisibleSubHeader("景品詳細", true);

		// Plays BGM track 8 and sets the source volume to 0.6.
		UnityClassExtentions.SingletonMonoBehaviour<Sound.SoundManager>.instance.PlayBGM (8);
		UnityClassExtentions.SingletonMonoBehaviour<Sound.SoundManager>.instance.BGMSource.volume = 0.6f;
	}

	public override void OnTransitionFinish ()
	{
		base.OnTransitionFinish ();

		// 表示ターン景品カテゴリ取得
		var category_id = GetContextData<long>("category_id");
		// 各カテゴリ景品説明ページ取得
		webView.url = NetworkUtill.GetContentsURL ("prize_detail/"+string.Format("{0}",category_id)+".html");
		Debug.Log ("webview:" + webView.url);
		// オフセット値を算出
		webView.insets = new UniWebViewEdgeInsets ((int)DefConst.DpiPixelY (GetTopOffset ()), (int)DefConst.DpiPixel (LeftOffset), (int)DefConst.DpiPixelY (BottomOffset), (int)DefConst.DpiPixel (RightOffset));
		webView.SetBackgroundColor (Color.clear);
		webView.SetShowSpinnerWhenLoading (false);
		// JavaScriptとの連携定義を行う処理
		webView.AddJavaScript ("\n" +
			"var unity = {\n" +
			"	pauseBGM: function () {\n" +
			"		location.href = 'uniwebview://pausebgm';\n" +
			"	},\n" +
			"	unpauseBGM: function () {\n" +
			"		location.href = 'uniwebview://unpausebgm';\n" +
			"	}\n" +
			"};\n"
		);
		// The handlers are added each time this method runs.
		webView.OnReceivedKeyCode += OnReceiveKeyCode;
		webView.OnReceivedMessage += OnReceivedMessage;
		webView.OnLoadComplete += OnLoadComplete;
			
		// The URL is first fetched through ApiManager as a reachability check. The web view loads
		// the page only on success, so a failed fetch shows the dialog and leaves the view empty,
		// with the menu button enabled again.
		ApiManager.Request (webView.url,(result)=>{
			webView.Load();
		},(error)=>{
			StartCoroutine (ToggleMenuButton ());
			UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton(
				"通信エラー",
				"通信に失敗しました\n"+"通信環境をお確かめください",
				"はい",()=>{
			}
			);
		},null,null, null);
	}


	public override void Close ()
	{
		base.Close ();
		SetVisibleWebView (false);
	}

	/// <summary>
	/// Adds up the heights of the header background, then the sub-header title, news and background
	/// images, and stops at the first piece that is missing or zero tall. For example, a header of
	/// 100, a title of 60 and a hidden news bar give 160, and the background after it is not
	/// counted.
	/// </summary>
	float GetTopOffset(){
		float offset = 0f;
		var header = ContentsManager.GetContent<HeaderUI> ();
		
		// top offset
		if (header == null) {
			return offset;
		}
		
		var obj = header._TransformDic ["img_bg_header"].gameObject;
		float h = CalcImageHeight (obj);
		if (h == 0) {
			return offset;
		}
		
		offset += h;

		var subheader = ContentsManager.GetContent<SubHeaderUI> ();
		if (subheader == null) {
			return offset;
		}
		
		// 表題
		obj = subheader._ImageDic ["bg_page_title"].gameObject;
		h = CalcImageHeight (obj);
		if (h == 0) {
			return offset;
		}
		offset += h;

		// 重要なお知らせ
		obj = subheader._ImageDic ["bg_news"].gameObject;
		h = CalcImageHeight (obj);
		if (h == 0) {
			return offset;
		}
		offset += h;

		obj = subheader._ImageDic ["background"].gameObject;
		h = CalcImageHeight (obj);
		if (h == 0) {
			return offset;
		}
		offset += h;
		return offset;
	}

	/// <summary>
	/// Returns sizeDelta.y, which is the real height only when the object's anchors do not stretch
	/// vertically.
	/// </summary>
	float CalcImageHeight(GameObject obj)
	{
		if (obj == null) {
			return 0f;
		}
		// An inactive object counts as zero, so a hidden bar does not push the page down.
		if (!obj.activeInHierarchy) {
			return 0f;
		}
		var trans = obj.GetComponent<RectTransform> ();
		if (trans == null) {
			return 0f;
		}
		return trans.sizeDelta.y;
	}


	// キーコードが入力された時の処理
	void OnReceiveKeyCode (UniWebView webView, int keyCode)
	{
		// The page may have paused the BGM, so it is resumed before going back.
		if (keyCode ==  (int)UniWebViewNativeKeyCode.Back) {
			Debug.Log ("Back key press detected...");
			UnityClassExtentions.SingletonMonoBehaviour<Sound.SoundManager>.instance.BGMSource.UnPause();
			CustomContents.OpenBackPage ();
		} else {
			Debug.Log ("Uknown key pressed...");
		}
	}
		
	/// <summary>
	/// ブラウザビューのロード
	/// </summary>
	/// <param name="viewWeb">View web.</param>
	/// <param name="success">If set to <c>true</c> success.</param>
	/// <param name="errorMessage">Error message.</param>
	void OnLoadComplete (UniWebView viewWeb, bool success, string errorMessage)
	{
		// Both branches re-enable the menu button after the delay; only a successful load hides
		// the progress panel and shows the view.
		if (success) {
			_TransformDic ["ProgressPanel"].gameObject.SetActive(false);
			webView.Show (false,UniWebViewTransitionEdge.None,0.4f);
			StartCoroutine (ToggleMenuButton ());
		} else {
			Debug.LogError (errorMessage);
			webView.Hide (false, UniWebViewTransitionEdge.None, 0.4f);
			StartCoroutine (ToggleMenuButton ());
		}
	}

	/// <summary>
	/// Waits one second before making the header menu button clickable again.
	/// </summary>
	IEnumerator ToggleMenuButton(){
		yield return new WaitForSeconds(1f);
		var header = ContentsManager.GetContent<HeaderUI>();
		header._UIBtnDic ["btn_menu"].Button.interactable = true;
	}

	/// <summary>
	/// Javascriptからuniwebview://に渡された時の処理
	/// </summary>
	/// <param name="webView">Web view.</param>
	/// <param name="message">Message.</param>
	void OnReceivedMessage (UniWebView webView, UniWebViewMessage message)
	{
		var sound = UnityClassExtentions.SingletonMonoBehaviour<Sound.SoundManager>.instance.BGMSource;
		// Only the two bridge paths are acted on; any other message path is ignored.
		switch (message.path) {
			// BGM一時停止
		case "pausebgm":
			sound.Pause();
			break;
			// BGM再開
		case "unpausebgm":
			sound.UnPause();
			break;
		}

	}

	/// <summary>
	/// Shows or hides the view with a 0.6 second fade; does nothing when no web view was found.
	/// </summary>
	public void SetVisibleWebView (bool visible)
	{
		if (webView != null) {
			if(visible)
				webView.Show (true,UniWebViewTransitionEdge.None,0.6f);
			else
				webView.Hide (true, UniWebViewTransitionEdge.None, 0.6f);
		}
	}

	void OnDestroy ()
	{
		// Removes the message handler and resumes the BGM so that a pause requested by the page
		// does not outlive this screen.
		webView.OnReceivedMessage -= OnReceivedMessage;
		UnityClassExtentions.SingletonMonoBehaviour<Sound.SoundManager>.instance.BGMSource.UnPause ();
	}

}
