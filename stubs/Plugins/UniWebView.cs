// Stand-in for UniWebView 2.x: a web view component that fetches the page over HTTP, keeps its text and prints show/hide.
using System;
using System.Net.Http;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
	None,
}

public enum UniWebViewNativeKeyCode
{
	Back = 4,
}

public struct UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

/// <summary>A message a page sends by navigating to uniwebview://path.</summary>
public struct UniWebViewMessage
{
	public string path { get; private set; }
}

public static class UniWebViewHelper
{
	public static int screenWidth { get { return Screen.width; } }
	public static int screenHeight { get { return Screen.height; } }
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);

	public event LoadBeginDelegate OnLoadBegin;
	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event ReceivedKeyCodeDelegate OnReceivedKeyCode;

	static readonly HttpClient http = new HttpClient();
	static string userAgent;

	/// <summary>The page address; Load fetches it.</summary>
	public string url;
	/// <summary>The text of the last page loaded (fetched or given as HTML).</summary>
	public string currentHtml;
	/// <summary>True between Show and Hide.</summary>
	public bool isShowing;
	public bool loadOnStart;
	public UniWebViewEdgeInsets insets;

	public static void SetUserAgent(string value)
	{
		userAgent = value;
	}

	void Start()
	{
		if (loadOnStart)
		{
			Load();
		}
	}

	/// <summary>Fetches url with a GET; OnLoadBegin and then OnLoadComplete come on later frames.</summary>
	public void Load()
	{
		string target = url;
		PluginRunner.Post(() =>
		{
			if (this == null)
			{
				return;
			}
			if (OnLoadBegin != null)
			{
				OnLoadBegin(this, target);
			}
			Uri uri;
			if (!Uri.TryCreate(target, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
			{
				Finish(false, "cannot load url: " + target, null);
				return;
			}
			var request = new HttpRequestMessage(HttpMethod.Get, uri);
			if (!string.IsNullOrEmpty(userAgent))
			{
				request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
			}
			http.SendAsync(request).ContinueWith(t =>
			{
				try
				{
					var response = t.Result;
					string body = response.Content.ReadAsStringAsync().Result;
					bool ok = response.IsSuccessStatusCode;
					string error = ok ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
					PluginRunner.Post(() => Finish(ok, error, body));
				}
				catch (Exception e)
				{
					PluginRunner.Post(() => Finish(false, e.GetBaseException().Message, null));
				}
			});
		});
	}

	/// <summary>Shows the given HTML; OnLoadBegin and then OnLoadComplete come on later frames.</summary>
	public void LoadHTMLString(string htmlString, string baseUrl)
	{
		PluginRunner.Post(() =>
		{
			if (this == null)
			{
				return;
			}
			if (OnLoadBegin != null)
			{
				OnLoadBegin(this, baseUrl);
			}
			PluginRunner.Post(() => Finish(true, null, htmlString));
		});
	}

	void Finish(bool success, string error, string html)
	{
		if (this == null)
		{
			return;
		}
		if (success)
		{
			currentHtml = html;
		}
		if (OnLoadComplete != null)
		{
			OnLoadComplete(this, success, error);
		}
	}

	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		isShowing = true;
		Debug.Log("webview show: " + url);
		if (finishAction != null)
		{
			PluginRunner.Post(finishAction);
		}
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		isShowing = false;
		Debug.Log("webview hide");
		if (finishAction != null)
		{
			PluginRunner.Post(finishAction);
		}
	}

	public void SetBackgroundColor(Color color)
	{
	}

	public void SetShowSpinnerWhenLoading(bool show)
	{
	}

	/// <summary>No script runs in the stand-in.</summary>
	public void AddJavaScript(string javaScript)
	{
	}
}
