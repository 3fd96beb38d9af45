/*
 * Base class for every API call. A subclass supplies the endpoint through GetURL and the body
 * through SetPostData; the caller registers callbacks and then calls SendRequest. Parsing runs
 * through ThreadManager.Run, and the success or failure handling is passed back with
 * RunUnityAction. There, user status is refreshed, UpdateGameData runs and the callbacks fire.
 * Some failure statuses open blocking dialogs instead of reaching the failure callback, and
 * transport errors open a dialog whose retry calls SendRequest again.
 */
using UnityEngine;
using System;

public class ApiRequestBase<T> where T:TBaseResponse
{

	protected Action<T> _onSuccess;
	protected Action<TBaseResponse> _onFailed;
	protected byte[] _postData;


	/// <summary>
	/// These are set only when the success or failure path completes. GetResult relies on this
	/// flag.
	/// </summary>
	protected bool _requestFinished;
	protected bool _requestSuccessed;
	protected T _successResult;
	protected TBaseResponse _failedResult;
	protected virtual bool showCancelButtonIfNetworkError{get{return true;}}
	protected virtual bool showLoadingFooter{get{return true;}}

	/// <summary>
	/// Keeps the handle returned by ApiManager so that Cancel can stop the request.
	/// </summary>
	ApiRequestData request;

	public ApiRequestBase ()
	{
		
	}
	
	/// <summary>
	/// Returns this so the callback can be set in a chain before SendRequest.
	/// </summary>
	public ApiRequestBase<T> SetOnSuccess (Action<T> onSuccess)
	{
		_onSuccess = onSuccess;
		return this;
	}
	
	public bool requestFinished {
		get{ return _requestFinished;}
	}
	
	public void SetOnFailed (Action<TBaseResponse> onFailed)
	{
		_onFailed = onFailed;
	}
	
	public void SetPostData (byte[] postData)
	{
		_postData = postData;
	}
	/// <summary>
	/// Keeps the form's encoded bytes, which SendRequest passes as the binary request body.
	/// </summary>
	public void SetPostData (WWWForm postData)
	{
		_postData = postData.data;
	}
	protected virtual string GetURL ()
	{
		return string.Empty;
	}
	
	public virtual void SendRequest ()
	{
		// NetworkUtill.GetURL turns the relative path from GetURL into the request URL. onpre
		// shows the footer only when the subclass allows it.
		request = ApiManager.Request (NetworkUtill.GetURL (GetURL ()), onpre: () => {
		if(showLoadingFooter){
			ConnectingPanelUI.SetFooterConectingEnable (true);
		}
		}, onSuccess: (result) => {

			// The result handlers go back through RunUnityAction because they call Unity UI and
			// scene APIs.
			ThreadManager.Run (() => {
			
				NetworkUtill.ApiRequestResult<T> (result, (success) => {
	                        
					ThreadManager.RunUnityAction (() => 
					{	

						// User status from every successful response is applied before
						// UpdateGameData and the success callback.
						UserDataManager.instance.UpdateUserData (success.t_user_status);
						if(showLoadingFooter){
							ConnectingPanelUI.SetFooterConectingEnable (false);
						}
						OnRequestSuccess (success);
					
					});
				
				}, (failed) => {
			
					ThreadManager.RunUnityAction (() => {
			
						if(showLoadingFooter){
							ConnectingPanelUI.SetFooterConectingEnable (false);
						}
						// A null failure skips the status dialogs and goes straight to
						// OnRequestFailed.
						if(failed !=null)
						{
							// Statuses 2, 3, 4, 6 and 7 each open a one-button dialog and return,
							// so the failure callback never runs for them. Status 2 opens the
							// store page, 6 reloads ContentsScene, and the others quit the app.
							switch(failed.res_status)
							{

							case 2:

								DialogManager.instance.OpenDialogOneButton ("アップデート","アップデートが必要です\nストアからダウンロードしてください","はい", () =>
								                                            {
									
									Application.OpenURL("market://details?id=com.example.cranegame");
									
								});
								return;

							case 3:
								
								DialogManager.instance.OpenDialogOneButton ("メンテナンス","メンテナンス中です","はい", () =>
								                                            {
									
									Application.Quit();
									
								});
								return;
							case 4:
								
							
								DialogManager.instance.OpenDialogOneButton ("エラー","このアカウントは\nアクセスが制限されています","はい", () =>
								                                            {
									Application.Quit();
								});
								return;
							case 6:
								
								DialogManager.instance.OpenDialogOneButton ("エラー","24時間以内に連続して\nユーザーを作成を作成することはできません","はい", () =>
								                                            {
                                    Application.LoadLevel("ContentsScene");
								});
								return;
							case 7:
								DialogManager.instance.OpenDialogOneButton ("エラー","この端末は既に機種変更されています","はい", () =>
								                                            {
									Application.Quit();
								});
								return;
							default:
								break;
								
							
							}

						}

						OnRequestFailed (failed);

					});
			
				});
	
			});
			
		}, onError: (error) => {
			// A transport error hides both the footer and the connecting panel before the error
			// dialog opens.
			if(showLoadingFooter){
				ConnectingPanelUI.SetFooterConectingEnable (false);
				ConnectingPanelUI.SetConectingEnable (false);
			}
			OnNotResponse (error);
		
		}, onProgress: null, onFinished: () => {
			if(showLoadingFooter){
				ConnectingPanelUI.SetFooterConectingEnable (false);
				ConnectingPanelUI.SetConectingEnable (false);
			}
		}, postData: null,requestBinary:_postData,headers: NetworkUtill.GetHeader());
	}
	
	/// <summary>
	/// If the server's request_time parses, it resets TimeEx. The result is then stored,
	/// UpdateGameData lets the subclass cache it, and the caller's callback runs last.
	/// </summary>
	protected void OnRequestSuccess (T result)
	{
		DateTime dtDateTime;
		if (DateTime.TryParse (result.request_time, out dtDateTime)) {
			TimeEx.Init (dtDateTime);
		}
		_requestFinished = true;
		_requestSuccessed = true;
		_successResult = result;
		UpdateGameData (result);
		if (_onSuccess != null) {
			_onSuccess (result);
		}	
	}
	
	/// <summary>
	/// This is also reached with null when the user cancels the network error dialog outside
	/// ContentsScene.
	/// </summary>
	protected void OnRequestFailed (TBaseResponse result)
	{
		_requestFinished = true;
		_requestSuccessed = false;
		_failedResult = result;

		if (_onFailed != null) {
			_onFailed (result);
			
		}
	}
	
	protected void OnNotResponse (string error)
	{
		Debug.LogError (error);
		// Subclasses that turn the cancel button off get a retry-only dialog, so the user cannot
		// back out of the request.
		if (showCancelButtonIfNetworkError) {

			var cancelLabel = "キャンセル";
			// In ContentsScene with no previous page visible, the cancel label changes to send the
			// user to the top screen.
			if(Application.loadedLevelName.Contains("ContentsScene") && !CustomContents.GetPrevVisible()){
				cancelLabel="ＴＯＰへ";
			}
			DialogManager.instance.OpenDialogTwoButton ("通信エラー","通信に失敗しました。\n通信環境を確認の上\nリトライを押してください","リトライ", () =>
			                                            {
				
				SendRequest ();
                
			}, cancelLabel, () =>
			                                            {
				// Inside ContentsScene, cancel navigates instead of reporting failure. It opens
				// the title screen if the top is not open. Otherwise it opens the top or the
				// previous page, depending on whether a previous page is visible.
				if(Application.loadedLevelName.Contains("ContentsScene")){
					if(!CustomContents.isOpenTop){
						CustomContents.OpenTitleScreen();
					}else{
						if(!CustomContents.GetPrevVisible()){
							CustomContents.OpenTop();

						}else{
							CustomContents.OpenBackPage();
						}
					}
				}else{
					OnRequestFailed (null);
				}
			}, false);
		}else{
			DialogManager.instance.OpenDialogOneButton ("通信エラー","通信に失敗しました。\n通信環境を確認の上\nリトライを押してください","リトライ", () =>
			                                            {
				
				SendRequest ();
				
			});
		}

	}

	/// <summary>
	/// This hook runs on the Unity thread after a success and before the success callback.
	/// </summary>
	protected virtual void UpdateGameData(T result){

	}

	public void Cancel(){
		if (request != null) {
			request.Cancel ();
		}
	}

	/// <summary>
	/// Returns null until the request finishes. It is also null after a failure unless an earlier
	/// send on this object succeeded, because only the success path sets _successResult.
	/// </summary>
	public T GetResult ()
	{
		if (requestFinished) {
			return _successResult;
		} else {
			return null;
		}
	}
}
