/*
 * Boot scene. It requests a push token if none is stored, waits for GameCore to exist, gives the
 * token a bounded wait, then fades into ContentsScene.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// モデルまわりの初期化終わり待ち
/// </summary>
public class InitScene : MonoBehaviour {
	
	void Start () {
		StartCoroutine (Starting());
	}
	
	public IEnumerator Starting(){	

		if (string.IsNullOrEmpty (PushNotificationManager.DeviceToken())){
			//プッシュデバイスID取得
			FindObjectOfType<PushNotificationManager>().GetDeviceToken();
		}

		// Polls once per second with no upper limit, so the scene stays here until
		// GameCore.instance is set.
		yield return new WaitForSeconds(1.0f);
		while (true) {
			if(GameCore.instance != null){
				break;
			}
			yield return new WaitForSeconds(1.0f);
		}

		if(string.IsNullOrEmpty (PushNotificationManager.DeviceToken())){
			var deviceTokenCheck = 0;
			while(string.IsNullOrEmpty (PushNotificationManager.DeviceToken())){
				Debug.Log("wait Device Token....");
				deviceTokenCheck++;
				yield return new WaitForSeconds(1.0f);			
				// The count is checked after each wait. With no token the loop ends after the
				// sixth second (6 > 5), and the scene moves on without one.
				if(deviceTokenCheck>5){
					Debug.Log("Don't Get Device Token....");
					break;
				}
			}
		}
		//フェードタイプ
		FadeManager.instance.SetTipsEnable (false);
		// The scene is loaded inside the fade callback, so the switch happens while the fade is in
		// progress.
		FadeManager.TransitionFade(true, ()=>{
			Application.LoadLevel ("ContentsScene");
			FadeManager.TransitionFade(false);
		});
	}
}
