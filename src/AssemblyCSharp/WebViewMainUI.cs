/*
 * Shows the app's service terms in a UniWebView and keeps the terms footer's accept button
 * disabled until the page has loaded. StartRun sets up the view once. After that, the load
 * callbacks reach the footer through ContentsManager, and a successful load hides the progress
 * panel image and shows the view.
 */
using UnityEngine;

using GeneralUI;

namespace AssemblyCSharp
{
	public class WebViewMainUI : ContentBody
	{
	    const string ProgressPanelImgName = "ProgressPanel";
	    const int TopOffset = 120;
	    const int LeftOffset = 20;
	    const int BottomOffset = 140;
	    const int RightOffset = 20;
		
	    private UniWebView webView;
		
	    public override void StartRun ()
	    {
	        base.StartRun();
	        SetupWebView();
		}
	
		public override void UpdateRun ()
		{
			base.UpdateRun ();
		}

	    private void SetupWebView()
	    {
	        webView = GetComponent<UniWebView>();
	        // The insets are given in the order top, left, bottom, right, so the view sits 120 in
	        // from the top, 140 from the bottom and 20 from each side.
	        webView.insets = new UniWebViewEdgeInsets(TopOffset, LeftOffset, BottomOffset, RightOffset);

	        // The handlers are attached before LoadHTMLString, so OnLoadBegin can disable the
	        // accept button before loading starts.
	        webView.OnLoadBegin += OnLoadBegin;
	        webView.OnLoadComplete += OnLoadComplete;

	        // The terms are the app's own text (DefConst), not a page on a server.
	        webView.LoadHTMLString(DefConst.String.SERVICE_TERMS, null);
		}

	    private void OnLoadBegin(UniWebView viewWeb, string laoadingUrl)
	    {
	        var termsAndCondFooter = ContentsManager.GetContent<TermsAndCondFooterUI>();
	        termsAndCondFooter.AcceptTermsBtn.interactable = false;
		}

        private void OnLoadComplete(UniWebView viewWeb, bool success, string errorMessage)
        {
            if (success)
            {
                _ImageDic[ProgressPanelImgName].gameObject.SetActive(false);
                var termsFooter = ContentsManager.GetContent<TermsAndCondFooterUI>();
                termsFooter.AcceptTermsBtn.interactable = true;
                webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            }
            else
            {
                // On failure the progress panel stays visible and the accept button stays
                // disabled, as OnLoadBegin left it.
                Debug.LogError("Something wrong in webview loading: " + errorMessage);
            }
        }
	}
}
