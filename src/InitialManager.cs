/*
 * Startup sequence run as a coroutine on the singleton. It shows the connecting panel, waits
 * briefly for a push token, downloads the initial asset bundles and installs the sound-effect
 * list. It then calls the NG-word API, whose success routes the user to one of three callbacks by
 * tutorial progress. _isInited is static, so every caller sees the result of the last run that
 * reached the end.
 */
using UnityEngine;
using System.Collections;

public class InitialManager:UnityClassExtentions.SingletonMonoBehaviour<InitialManager> {

	protected static bool _isInited = false;
	bool connected = true;

	public static bool isInited{
		get{ return _isInited; }
	}

	public void StartInitial(System.Action onExistUser,System.Action onRegisterUser ,System.Action onTutorialUser) {
		StartCoroutine (Initial (onExistUser,onRegisterUser, onTutorialUser));
	}

	public IEnumerator Initial(System.Action onExistUser,System.Action onRegisterUser ,System.Action onTutorialUser) {
		yield return true;

		ConnectingPanelUI.SetConectingEnable (true);

		if(string.IsNullOrEmpty (PushNotificationManager.DeviceToken())){
			//プッシュデバイスID取得
			FindObjectOfType<PushNotificationManager>().GetDeviceToken();

			// A bounded wait: the loop gives up after the sixth second without a token.
			float tokenWaitingTime = 0;
			while (string.IsNullOrEmpty (PushNotificationManager.DeviceToken())) {
				Debug.Log("InitialManager.Initial : waiting deviceToken ...");
				yield return new WaitForSeconds (1);
				tokenWaitingTime++;
				if(tokenWaitingTime > 5){
					break;
				}
			}
		}

		yield return true;

		bool bundleDownloadFinish = false;
		// The booking call comes before StartDownloadPhase. Its completion callback sets a local
		// flag that the loop below checks once per frame.
		AssetsBundleManager.BookInitBundleDownload();
		AssetsBundleManager.instance.StartDownloadPhase (()=>{
			Debug.Log("Finished AssetsBundleDownload loadedCount = "+ResourceManager.instance.LoadedBundleCnt);
			bundleDownloadFinish = true;
		});
		while(!bundleDownloadFinish){
			yield return true;
		}

		// Read from the bundles, so this must come after the download wait.
		var seList = ResourceManager.getStaticResource("sound","se_list");
		Sound.SoundManager.instance.SetSEList((GameObject)seList);

		yield return true;

		//スタート
		var startApi = new ApiGetNgWord ();
		startApi.SetOnSuccess ((ApiGetNgWordResponse result) => {	
			// Routing by TutorialScene: 0 goes to registration, 1 to 98 to the tutorial, and any
			// other value, such as 99 or a negative number, to the existing-user path after the
			// crane index check.
			if(UserDataManager.instance.user.TutorialScene ==0 ){
				onRegisterUser();
			}else if(UserDataManager.instance.user.TutorialScene >0 && UserDataManager.instance.user.TutorialScene <99){
				onTutorialUser();
			}else{
				SelectCategoryUI.CheckCraneIndex(()=>{
					onExistUser();
				});
			}
		});
		// 失敗
		startApi.SetOnFailed ((TBaseResponse result) => {
			// Status 6 shows an authentication dialog and returns to the title screen. Any other
			// failure shows a network dialog whose button quits the application.
			if(result.res_status == 6){
				DialogManager.instance.OpenDialogOneButton("認証エラー", "24時間以内に連続でアカウントを\n作成することはできません。\n機種変更の場合は設定ボタンから\n登録を行ってください。", "はい", ()=>{
					CustomContents.OpenTitleScreen();
					FadeManager.TransitionFade(false);
				});
				return;
			}

			DialogManager.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめください"
			, "はい", () => {
				Application.Quit ();
			});
		});
		// リクエスト開始
		startApi.SendRequest ();

		//通信完了を待つ
		while(!startApi.requestFinished){
			//internetConnection check
			StartCoroutine(InternetChecker.instance.CheckConnectionToInternet((result) => {
				if (result == true) {
					Debug.Log("Internet connection established...");
					if (!connected) {
						connected = true;
					}
				} else {
					Debug.Log("Connection lost... reconnecting to the internet...");
					connected = false;
				}
			}));
			yield return true;
		}

		// Initialization counts as done only when the API produced a result. The connecting panel
		// is hidden either way.
		if (startApi.GetResult () != null) {
			_isInited = true;
		}else{
			_isInited = false;
		}

		ConnectingPanelUI.SetConectingEnable (false);
	}
}
