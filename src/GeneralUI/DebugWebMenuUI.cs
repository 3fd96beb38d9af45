/*
 * Shows a server-hosted debug page inside an embedded web view that fills the content area, inset
 * from each edge by the configurable offsets. StartRun sets the next button to close the menu,
 * hides the sub-header, points the view at the server's debug/index path, sends the same
 * User-Agent as the app's API requests, and starts loading. OnLoadComplete then either reveals the
 * page or logs the error and keeps the view hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using OpenRecProtocol;
using UnityEngine.Networking;
using UnityEngine.Sprites;
using GeneralUI;

namespace GeneralUI
{
	public class DebugWebMenuUI : ContentBody
	{

		public UniWebView _webview;

		public int TopOffset = 0;

		public int LeftOffset = 0;

		public int BottomOffset = 0;

		public int RightOffset = 0;

		/// <summary>
		/// When no view is assigned in the inspector, the first UniWebView found among the children
		/// is used and cached in _webview.
		/// </summary>
		public UniWebView webView{
			get{
				if (_webview == null) {
					_webview = GetComponentInChildren<UniWebView> ();
				}

				return _webview;
			}
		}

		public override void StartRun ()
		{
			base.StartRun ();
			_UIBtnDic ["btn_next"].SetOnClick (CustomContents.CloseDebugWebMenu);
			CustomContents.VisibleSubHeader (string.Empty, false, false, new KeyValuePair<string, System.Action> (), new KeyValuePair<string, System.Action> ());
			webView.url = NetworkUtill.GetServerURL() + "debug/index";
			webView.insets = new UniWebViewEdgeInsets(
				(int)DefConst.DpiPixel (TopOffset),
				(int)DefConst.DpiPixel (LeftOffset),
				(int)DefConst.DpiPixel (BottomOffset),
				(int)DefConst.DpiPixel (RightOffset));

			webView.SetBackgroundColor (Color.clear);
			webView.SetShowSpinnerWhenLoading (false);
			webView.OnLoadComplete += OnLoadComplete;
			var user_agent = NetworkUtill.GetHeader ()["User-Agent"];
			UniWebView.SetUserAgent (user_agent);
			webView.Load();
			webView.loadOnStart = true;
		}


		public override void Close ()
		{
			base.Close ();
		}

		// When the web page has been loaded.
		void OnLoadComplete(UniWebView viewWeb, bool success, string errorMessage)
		{
			if (success == true) {
				// The progress panel is hidden only on success, so after a failure it stays on
				// screen while the view is hidden.
				_TransformDic["ProgressPanel"].gameObject.SetActive(false);
				webView.Show ();
			} else {
				UnityEngine.Debug.LogError(errorMessage);
				webView.Hide();
			}
		}
	}
}
