/*
 * Screen-recording settings panel built on the CaptureController singleton. On start it passes the
 * current user's id and name to the controller and shows either the supported or the unsupported
 * block according to the SDK's supported status. It then hooks the record and mic toggles and the
 * two buttons to the controller. Each frame it copies the controller's flags back onto the
 * toggles, and on destroy it removes the toggle listeners it added.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RecordUI : GeneralUI.ContentBody {

	#region field
	UIBtn btnOpenMovieList;
	UIBtn btnPostMovie;

	[SerializeField] private Toggle toggleRecord;
	[SerializeField] private Toggle toggleMike;

	private GameObject goSupported;
	private GameObject goUnsupported;

	private UnityAction<bool> onToggleRecordHandler;
	private UnityAction<bool> onToggleMikeHandler;


	#endregion field

	/// <summary>
	/// Overwriting isOn every frame keeps the toggles in step with the controller. When the value
	/// differs, setting isOn raises onValueChanged, which writes the same flag back to the
	/// controller.
	/// </summary>
	public override void UpdateRun(){
		base.UpdateRun ();
		CaptureController cap = CaptureController.Instance;
		toggleRecord.isOn = cap.IsRecordEnabled;
		toggleMike.isOn = cap.IsMikeEnabled;
	}

	public override void StartRun () {
		base.StartRun ();

		CaptureController.Instance.SetUserInfo (ClassExtentions.SingletonClass<UserDataManager>.instance.user.UserId, ClassExtentions.SingletonClass<UserDataManager>.instance.user.Name);

		this.btnPostMovie = _UIBtnDic ["btn_upload"];
		this.btnOpenMovieList = _UIBtnDic ["btn_upload_movie"];

		this.goSupported = _TransformDic ["recording_obj"].gameObject;
		this.goUnsupported = _TransformDic ["not_support_obj"].gameObject;
		// Only the three listed statuses are handled; for any other value both objects keep their
		// scene state.
		switch(CaptureController.Instance.supportedStatus){
		case RECXSDKSupportedStatus.RECXSDKSupportedStatusSupported:
			goSupported.SetActive (true);
			goUnsupported.SetActive (false);
			break;
		case RECXSDKSupportedStatus.RECXSDKSupportedStatusNotSupported:
		case RECXSDKSupportedStatus.RECXSDKSupportedStatusUnknown:
			goSupported.SetActive (false);
			goUnsupported.SetActive (true);
			break;
		}

		// The lambdas are stored in fields so that OnDestroy can pass the same delegate instances
		// to RemoveListener.
		onToggleRecordHandler = (flag) =>  {
			Debug.Log("SwitchRecord" + flag);
			CaptureController.Instance.IsRecordEnabled = flag;
		};
		toggleRecord.onValueChanged.AddListener(onToggleRecordHandler);
		onToggleMikeHandler = (flag) => {
			Debug.Log("SwitchMike" + flag);
			CaptureController.Instance.IsMikeEnabled = flag;
		};
		toggleMike.onValueChanged.AddListener(onToggleMikeHandler);

		this.btnPostMovie.SetOnClick(() => {
			CaptureController.Instance.ShowVideoView();
		});

		this.btnOpenMovieList.SetOnClick(() => {
			CaptureController.Instance.ShowMyPage();
		});

		Debug.Log ("Androidです");
		Debug.Log (CaptureController.Instance.supportedStatus);
		// Unknown status counts as unsupported here too, so the footer buttons are shown only for
		// the Supported status.
		if(CaptureController.Instance.supportedStatus != RECXSDKSupportedStatus.RECXSDKSupportedStatusSupported){
			Debug.Log ("非対応のため非表示");
			_TransformDic ["_footer_btns"].gameObject.SetActive (false);
		}else{
			_TransformDic ["_footer_btns"].gameObject.SetActive (true);
			Debug.Log ("表示");
		}
		Debug.Log ("End");
	}

	void OnDestroy() {
		if (onToggleRecordHandler != null) {
			toggleRecord.onValueChanged.RemoveListener(onToggleRecordHandler);
		}
		if (onToggleMikeHandler != null) {
			toggleMike.onValueChanged.RemoveListener(onToggleMikeHandler);
		}
	}
}
