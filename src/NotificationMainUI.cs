/*
 * Shows one notice in detail. StartRun fills the header texts and icons from the context data and
 * tells the server the notice was read. OnTransitionFinish then builds a UniWebView over the body
 * area. The web view's top inset is the summed height of the header pieces above it, and the page
 * HTML comes from a server template filled with the context's body. The progress panel stays
 * visible until the page loads, and Close hides the web view.
 */
using GeneralUI;
using UnityEngine;
using UnityEngine.UI;

using System.Text;
using System;
using System.Linq;
using OpenRecJson;

using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;



public class NotificationMainUI : ContentBody {
	/// <summary>
	/// Key of the loading indicator image in _ImageDic; the image is hidden once the page loads.
	/// </summary>
	private const string ProgressPanelImgName = "ProgressPanel";
	const int TopOffset    = 339;
	const int LeftOffset   = 0;
	/// <summary>
	/// Fixed bottom inset in layout units, converted to device pixels together with the other
	/// insets.
	/// </summary>
	const int BottomOffset = 83;
	const int RightOffset  = 0;

	UniWebView webView;

	public override void StartRun()
	{
		base.StartRun();



		LoadNotification();
	}


	public override void OnTransitionFinish()
	{
		base.OnTransitionFinish();
		
		SetupWebView();
	}

	public override void Close()
	{
		base.Close();
		
		SetVisibleWebView(false);
	}

	void LoadNotification()
	{
		
			_TextDic["notification_date_txt"].text = this.GetContextData<string>("date");
		_TextDic["notification_title"].text = this.GetContextData<string>("title");
		_ImageDic["notification_category"].overrideSprite =
			this.GetContextData<Sprite>("category");
		// Without the new flag, the image's sprite is cleared and its color made fully
		// transparent, so it draws nothing.
		if (this.GetContextData<bool>("new"))
		{
			var spriteNew = Resources.Load<Sprite>("common/icon/icon_new");
			_ImageDic["notification_new"].overrideSprite = spriteNew;
		}
		else
		{
			_ImageDic["notification_new"].sprite = null;
			_ImageDic["notification_new"].color = new Color(0, 0, 0, 0);
		}

		// The read request is sent with no success handler, so its result is not used here.
		var id = _context["id"];
		var readRequest = new ApiInfomationRead();
		readRequest.SetData(1, id.ToString());
		readRequest.SendRequest();
	}

	/// <summary>
	/// Adds the heights of the header background, page title, notification block and spacer in that
	/// order. It stops at the first piece that is missing, inactive or zero height and returns the
	/// sum so far: heights 120, 60 and 150 with an inactive spacer give 330.
	/// </summary>
	float GetTopOffset()
	{
		float heightOffset = 0;

		var headerUI = ContentsManager.GetContent<HeaderUI>();
		if (headerUI == null)
		{
			return heightOffset;
		}

		// header_bg
		var height = CalcImageHeight(headerUI._TransformDic["img_bg_header"].gameObject);
		if (height == 0)
		{
			return heightOffset;
		}

		heightOffset += height;

		var subheaderUI = ContentsManager.GetContent<SubHeaderUI>();
		if (subheaderUI == null)
		{
			return heightOffset;
		}

		// page_title
		height = CalcImageHeight(subheaderUI._ImageDic["bg_page_title"].gameObject);
		if (height == 0)
		{
			return heightOffset;
		}
		heightOffset += height;

		// notification
		height = CalcImageHeight(_TransformDic["notification"].gameObject);
		if (height == 0)
		{
			return heightOffset;
		}
		heightOffset += height;

		// spacer
		height = CalcImageHeight(_TransformDic["spacer"].gameObject);
		if (height == 0)
		{
			return heightOffset;
		}
		heightOffset += height;

		return heightOffset;
	}

	/// <summary>
	/// Returns 0 for a null or inactive object or one without a RectTransform. Otherwise it returns
	/// sizeDelta.y, which equals the height only when the element's vertical anchors coincide.
	/// </summary>
	float CalcImageHeight(GameObject obj)
	{
		if (obj == null || !obj.activeInHierarchy)
		{
			return 0;
		}

		var rtf = obj.GetComponent<RectTransform>();
		if (rtf == null)
		{
			return 0;
		}

		return rtf.sizeDelta.y;
	}

	void SetupWebView()
	{
		// Runs once the transition has finished and expects a UniWebView component among the
		// children.
		webView = GetComponentInChildren<UniWebView>();
		webView.OnReceivedKeyCode += OnReceiveKeyCode;
		
		webView.insets = new UniWebViewEdgeInsets(
			(int)DefConst.DpiPixelY(GetTopOffset()),
			(int)DefConst.DpiPixel(LeftOffset),
			(int)DefConst.DpiPixelY(BottomOffset),
			(int)DefConst.DpiPixel(RightOffset));

		// Transparent background and no spinner: the progress panel serves as the loading
		// indicator until OnLoadComplete.
		webView.SetBackgroundColor(Color.clear);
		webView.SetShowSpinnerWhenLoading(false);

		webView.OnLoadComplete += OnLoadComplete;

		// Get the base template from the server
		ApiManager.GetRequest(NetworkUtill.GetContentsURL("information/template.html"),
			(result) =>
			{
				// The template is read as UTF-8, and its {domain} and {template_body} placeholders
				// are replaced, the latter with the context's body string.
				var body = Encoding.UTF8.GetString(result);

				// Replace the {} fields with the information from the server
				body = body.Replace("{domain}","http://contents.example/").Replace("{template_body}",this.GetContextData<string>("body"));
				Debug.Log(body);
				
				webView.LoadHTMLString(body, string.Empty);
			},
			(error) =>
			{
				// A failed download only logs an error; the web view gets no content and the
				// progress panel stays shown.
				Debug.LogError(error);
			});
	}

	void OnReceiveKeyCode(UniWebView webView, int keyCode)
	{
		// Android back key
		if (keyCode == 4)
		{
			Debug.Log("Back key press detected...");
			CustomContents.OpenBackPage();
		}
		else
		{
			Debug.Log("Uknown key pressed...");
		}
	}

	/**
	* Callback method for the UniWebView load completion
	*/
	void OnLoadComplete(UniWebView viewWeb, bool success, string errorMessage)
	{
		Debug.Log("url.OnLoadComplete");

		if (success)
		{
			// Close the bouncing icon
			_ImageDic[ProgressPanelImgName].gameObject.SetActive(false);
			// Show the webview
			webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
		}
		else
		{
			Debug.LogError("Something wrong in webview loading: " + errorMessage);
			// Hide the webview and leave the bouncing icon as indicator for a connection error
			webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
		}
	}

	/**
	* Auxiliary method to toggle the uniwebview's visibility
	*/
	public void SetVisibleWebView(bool visible)
	{
		// webView is set only by SetupWebView, so this does nothing if the content closes before
		// its transition finished.
		if (webView != null)
		{
			if (visible)
			{
				webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
			}
			else
			{
				webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
			}
		}
	}
}
