// Stand-in for the OpenRec/RECX recording SDK's native bridges (a device that supports capture but records nothing) and OpenRecJson.
using System;
using UnityEngine;

public enum RECXSDKSupportedStatus
{
	RECXSDKSupportedStatusNotSupported = 0,
	RECXSDKSupportedStatusSupported = 1,
	RECXSDKSupportedStatusUnknown = 2,
}

public enum RECXCaptureViewPosition
{
	RECXCaptureViewPositionLeftTop,
}

/// <summary>Components the SDK puts on the audio listener and its render cameras; they do nothing here.</summary>
public class OpenRecAudioRecorder : MonoBehaviour
{
}

public class OpenRecPreRender : MonoBehaviour
{
}

public class OpenRecPostRender : MonoBehaviour
{
}

/// <summary>
/// The simulated device behind both bridges. Answers come as the native side sends them: by method
/// name to the OpenRecCaptureController's GameObject, on a later frame.
/// </summary>
internal static class RecxDevice
{
	internal static bool recording;
	internal static bool paused;
	internal static bool cameraEnabled;
	internal static bool voiceOverlay;
	internal static int frameRate = 30;
	internal static int bitRate = 10000;
	internal static int skipFirstFrameCount;
	internal static int unposted, posted;

	/// <summary>Sends the callback on a later frame; <paramref name="screen"/> is what the SDK's own screen shows then.</summary>
	internal static void Notify(string method, string argument = null, string screen = null)
	{
		PluginRunner.Post(() =>
		{
			if (screen != null)
			{
				Debug.Log("openrec: " + screen);
			}
			var type = EngineHost.FindType("OpenRecCaptureController");
			var controller = type == null ? null : UnityEngine.Object.FindObjectOfType(type) as Component;
			if (controller == null)
			{
				return;
			}
			if (argument == null)
			{
				controller.gameObject.SendMessage(method, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				controller.gameObject.SendMessage(method, argument, SendMessageOptions.DontRequireReceiver);
			}
		});
	}

	internal static void Start()
	{
		if (recording)
		{
			return;
		}
		recording = true;
		paused = false;
		Notify("RecxRecordingStarted");
	}

	internal static void Stop()
	{
		if (!recording)
		{
			return;
		}
		recording = false;
		paused = false;
		unposted++;
		Notify("RecxRecordingStopped");
	}

	/// <summary>The SDK's other screens (my page, a filtered video list) open and are closed at once.</summary>
	internal static void ShowScreen()
	{
		Notify("recxShown");
		Notify("recxHidden");
	}

	/// <summary>The video view posts each capture stopped since it was last shown (as OPENREC videos) and closes.</summary>
	internal static void ShowVideoView()
	{
		Notify("recxShown");
		for (; unposted > 0; unposted--)
		{
			string id = "video" + (++posted);
			Notify("videoWillUpload", id + ";1", "posting " + id);
			Notify("videoUploadProgressed", id + ";1;0.5", "posting " + id + " 50%");
			Notify("videoUploadProgressed", id + ";1;1", "posting " + id + " 100%");
			Notify("videoFinishedUploading", id + ";1;1", "posted " + id);
		}
		Notify("recxHidden");
	}

	internal static void ShowFaceCameraSetting()
	{
		Notify("recxFaceCameraSettingShown");
		// Closed again with the setting unchanged: 1 camera, 2 voice, 3 hidden.
		Notify("recxFaceCameraSettingHidden", cameraEnabled ? "1" : voiceOverlay ? "2" : "3");
	}
}

public static class OpenRecAndroidCaptureInterface
{
	public static void InitInterface() { }
	public static void DisposeInterface() { }
	public static void OPENREC_startRecording(bool needRecordAudio, bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition, bool needRecordStatus, RECXCaptureViewPosition statusViewPosition)
	{
		RecxDevice.cameraEnabled = needFaceCamera;
		RecxDevice.Start();
	}
	public static void OPENREC_startCapture() { RecxDevice.Start(); }
	public static void OPENREC_stopRecording() { RecxDevice.Stop(); }
	public static void OPENREC_Pause() { RecxDevice.paused = RecxDevice.recording; }
	public static void OPENREC_Resume() { RecxDevice.paused = false; }
	public static bool OPENREC_IsRecording() { return RecxDevice.recording; }
	public static bool OPENREC_IsPaused() { return RecxDevice.paused; }
	public static void OPENREC_applicationWillResignActive() { }
	public static void OPENREC_setOutPutVideoSize(int width, int height) { }
	public static void OPENREC_setGameViewRect(int originX, int originY, int width, int height) { }
	public static int OPENREC_getRecorderInstance() { return 0; }
	public static void OPENREC_showVideoView() { RecxDevice.ShowVideoView(); }
	public static void OPENREC_showMyPage() { RecxDevice.ShowScreen(); }
	public static void OPENREC_showFaceCameraSetting() { RecxDevice.ShowFaceCameraSetting(); }
	public static void OPENREC_showVideoWithJsonFilter(string filter) { RecxDevice.ShowScreen(); }
	public static void OPENREC_WriteBytes(float[] data, double timestamp) { }
	public static void OPENREC_setDeveloperKey(string key) { }
	public static void OPENREC_setSampleRate(int rate) { }
	public static void OPENREC_setMetaInfo(string metaInfo) { }
	public static void OPENREC_setNiconicoInfo(string clientId, string clientSecret) { }
	public static void OPENREC_setMetaTags(string metaTags) { }
	public static void OPENREC_setNickname(string nickname) { }
	/// <summary>
	/// Always reports Supported here, whatever the device; the SDK itself answers per device and
	/// can report Not supported or Unknown.
	/// </summary>
	public static int OPENREC_isSuportted() { return (int)RECXSDKSupportedStatus.RECXSDKSupportedStatusSupported; }
	public static string OPENREC_getVersion() { return "stand-in"; }
	public static void OPENREC_setScore(long score) { }
	public static void OPENREC_setLevel(int level) { }
	public static void OPENREC_setPlayerId(string playerId) { }
	public static void OPENREC_dumpLog() { }
	public static void OPENREC_setSkipFirstFrameCount(int skip) { RecxDevice.skipFirstFrameCount = skip; }
	public static int OPENREC_getSkipFirstFrameCount() { return RecxDevice.skipFirstFrameCount; }
	public static void OPENREC_setMetadata(string displayKey, string displayValue) { }
	public static void OPENREC_setMetadata(string displayKey, string displayValue, int numericValue) { }
	public static void OPENREC_uploadForceRetry() { }
	public static void OPENREC_setFrameRate(int frameRate) { RecxDevice.frameRate = frameRate; }
	public static int OPENREC_getFrameRate() { return RecxDevice.frameRate; }
	public static void OPENREC_setBitRate(int bitRate) { RecxDevice.bitRate = bitRate; }
	public static int OPENREC_getBitRate() { return RecxDevice.bitRate; }
	public static void OPENREC_setVoiceOverlayEnabled(bool enabled) { RecxDevice.voiceOverlay = enabled; }
	public static void OPENREC_setCameraEnabled(bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition) { RecxDevice.cameraEnabled = needFaceCamera; }
	public static void OPENREC_setRecordStatusEnabled(bool needRecordStatus, RECXCaptureViewPosition statusViewPosition) { }
	/// <summary>Takes src's RECXCompositeVideoMode (declared in src, so passed as an Enum).</summary>
	public static void OPENREC_SetCompositeMode(Enum compositeVideoMode) { }
	public static void OPENREC_SetFaceCameraVolume(float volume) { }
	public static void OPENREC_SetGameVolume(float volume) { }
	public static void OPENREC_SetSDKKey(string releaseKey, string debugKey) { }
	public static void OPENREC_SetDebug(bool mode) { }
	public static void OPENREC_SetGameEngineInfo(string gameid, string version) { }
	/// <summary>Takes src's RECXLanguage (declared in src, so passed as an Enum).</summary>
	public static void OPENREC_SetSDKLanguage(Enum language) { }
	public static void OPENREC_RequestPermission() { }
}

public static class OpenRecIPhoneCaptureInterface
{
	public static void OPENREC_startCapture() { RecxDevice.Start(); }
	public static void OPENREC_setScore(long score) { }
	public static void OPENREC_setLevel(int level) { }
	public static void OPENREC_setPlayerId(string playerId) { }
	public static void OPENREC_setSkipFirstFrameCount(int skip) { RecxDevice.skipFirstFrameCount = skip; }
	public static int OPENREC_getSkipFirstFrameCount() { return RecxDevice.skipFirstFrameCount; }
	public static void OPENREC_setMetadata(string displayKey, string displayValue) { }
	public static void OPENREC_setMetadataWithNumericValue(string displayKey, string displayValue, int numericValue) { }
	public static void OPENREC_showVideoWithFilter(string filter) { RecxDevice.ShowScreen(); }
	public static void OPENREC_uploadForceRetry() { }
	public static void OPENREC_setFrameRate(int frameRate) { RecxDevice.frameRate = frameRate; }
	public static int OPENREC_getFrameRate() { return RecxDevice.frameRate; }
	public static void OPENREC_setBitRate(int bitRate) { RecxDevice.bitRate = bitRate; }
	public static int OPENREC_getBitRate() { return RecxDevice.bitRate; }
	public static void OPENREC_setVoiceOverlayEnabled(bool enabled) { RecxDevice.voiceOverlay = enabled; }
	public static void OPENREC_setCameraEnabled(bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition) { RecxDevice.cameraEnabled = needFaceCamera; }
	public static void OPENREC_setRecordStatusEnabled(bool needRecordStatus, RECXCaptureViewPosition statusViewPosition) { }
	public static void OPENREC_SetCompositeMode(Enum compositeVideoMode) { }
	public static void OPENREC_SetFaceCameraVolume(float volume) { }
	public static void OPENREC_SetGameVolume(float volume) { }
	public static void OPENREC_SetSDKKey(string releaseKey, string debugKey) { }
	public static void OPENREC_SetDebug(bool mode) { }
	public static void OPENREC_ResetUser() { }
	public static void OPENREC_SetSDKLanguage(Enum language) { }
}

namespace OpenRecJson
{
	/// <summary>The SDK's own copy of MiniJSON; only Serialize is used.</summary>
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return MiniJSON.Json.Serialize(obj);
		}
	}
}
