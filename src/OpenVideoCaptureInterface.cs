/*
 * Forwards recording, upload, metadata and screen calls from game code to a native backend,
 * choosing the backend again on every call from Application.platform. Android calls go to
 * OpenRecAndroidCaptureInterface. iPhone calls reach OpenRecIPhoneCaptureInterface for most calls
 * from OPENREC_setScore onward, while most of the earlier calls do nothing on iPhone. The class
 * keeps no state and enforces no call order, so any session state lives in the backends. On other
 * platforms, such as the editor, setters do nothing and getters return fixed fallback values, so
 * callers can run off-device without their own platform checks.
 */
using UnityEngine;

public class OpenVideoCaptureInterface
{

    public OpenVideoCaptureInterface()
    {
    }

    #region global method

    /// <summary>
    /// Sets up the Android backend. On iPhone and on every other platform the call has no effect.
    /// </summary>
    public static void InitInterface()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        } 
        else if (Application.platform == RuntimePlatform.Android)
        {
			OpenRecAndroidCaptureInterface.InitInterface();
        }
    }

    /// <summary>
    /// Counterpart of InitInterface, forwarded only on Android.
    /// </summary>
    public static void DisposeInterface()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        } 
        else if (Application.platform == RuntimePlatform.Android)
		{
			OpenRecAndroidCaptureInterface.DisposeInterface();
        }
    }

#pragma warning disable
    /// <summary>
    /// All five options pass to the Android backend unchanged. On iPhone and other platforms
    /// nothing is started through this method.
    /// </summary>
    public static void OPENREC_startRecording(bool needRecordAudio, bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition, bool needRecordStatus, RECXCaptureViewPosition statusViewPosition)
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        } 
        else if (Application.platform == RuntimePlatform.Android)
        {
			OpenRecAndroidCaptureInterface.OPENREC_startRecording(needRecordAudio, needFaceCamera, cameraViewPosition, needRecordStatus, statusViewPosition);
        }
    }

    /// <summary>
    /// Android only. Elsewhere the call returns without doing anything.
    /// </summary>
    public static void OPENREC_stopRecording()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_stopRecording();
        }
    }

    /// <summary>
    /// Android only, like OPENREC_Resume below.
    /// </summary>
    public static void OPENREC_Pause()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_Pause();
        }
    }

    /// <summary>
    /// Android only. Calls stay unpaired on other platforms, since neither pause nor resume does
    /// anything there.
    /// </summary>
    public static void OPENREC_Resume()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_Resume();
        }
    }

	/// <summary>
	/// iPhone always reports false and Android asks its backend. Any other platform reports true,
	/// so in the editor callers see a recording in progress.
	/// </summary>
	public static bool OPENREC_IsRecording()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return false;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            return OpenRecAndroidCaptureInterface.OPENREC_IsRecording();
        }

        return true;
    }

    /// <summary>
    /// Same shape as OPENREC_IsRecording. Off-device both answer true at the same time.
    /// </summary>
    public static bool OPENREC_IsPaused()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return false;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            return OpenRecAndroidCaptureInterface.OPENREC_IsPaused();
        }

        return true;
    }

    /// <summary>
    /// Forwarded only on Android. iPhone and other platforms skip it.
    /// </summary>
    public static void OPENREC_applicationWillResignActive()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
			OpenRecAndroidCaptureInterface.OPENREC_applicationWillResignActive();
        }
    }

    /// <summary>
    /// Width and height reach Android as given. No range or zero check is made here.
    /// </summary>
    public static void OPENREC_setOutPutVideoSize(int width, int height)
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setOutPutVideoSize(width, height);
        }
    }

    /// <summary>
    /// The origin and size of the captured area go to Android unchanged. Nothing is sent on iPhone.
    /// </summary>
    public static void OPENREC_setGameViewRect(int originX, int originY, int width, int height)
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        } 
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setGameViewRect(originX, originY, width, height);
        }
    }

    /// <summary>
    /// Returns the backend's int on Android and 0 on iPhone and everywhere else.
    /// </summary>
    public static int OPENREC_getRecorderInstance()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return 0;
        } 
        else if (Application.platform == RuntimePlatform.Android)
        {
            return OpenRecAndroidCaptureInterface.OPENREC_getRecorderInstance();
        }
        return 0;
    }


    /// <summary>
    /// Opens a backend view only on Android.
    /// </summary>
    public static void OPENREC_showVideoView()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_showVideoView();
        }
    }


    /// <summary>
    /// Android only, like the other show calls.
    /// </summary>
    public static void OPENREC_showMyPage()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_showMyPage();
        }
    }

    /// <summary>
    /// Android only.
    /// </summary>
    public static void OPENREC_showFaceCameraSetting()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_showFaceCameraSetting();
        }
    }

    public static void OPENREC_WriteBytes(byte[] data, int dataLen,int sampleRate,int numChannels)
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    /// <summary>
    /// Sample data and its timestamp are passed straight to Android. No branch exists for iPhone.
    /// </summary>
    public static void OPENREC_WriteBytes(float[] data, double timestamp)
    {

        if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_WriteBytes(data, timestamp);
        }
    }

    /// <summary>
    /// Forwarded on Android only.
    /// </summary>
    public static void OPENREC_setDeveloperKey(string key)
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setDeveloperKey(key);
        }
    }

    /// <summary>
    /// setSampleRate
    /// </summary>
    /// <param name="rate">Rate.</param>
    public static void OPENREC_setSampleRate(int rate)
    {

        // No iPhone branch exists, so the rate reaches only the Android backend.
        if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setSampleRate(rate);
        }
    }

    /// <summary>
    /// The string goes to Android unchanged.
    /// </summary>
    public static void OPENREC_setMetaInfo(string metaInfo)
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setMetaInfo(metaInfo);
        }
    }

    /// <summary>
    /// Sets the niconico info.
    /// </summary>
    /// <param name="clientId">Client identifier.</param>
    /// <param name="clientSecret">Client secret.</param>
    public static void OPENREC_setNiconicoInfo(string clientId, string clientSecret)
    {

        // Both values go to Android unchanged. Nothing is sent on iPhone.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setNiconicoInfo(clientId, clientSecret);
        }
    }

    /// <summary>
    /// Android only. The tag string is not parsed here.
    /// </summary>
    public static void OPENREC_setMetaTags(string metaTags)
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setMetaTags(metaTags);
        }
    }

    /// <summary>
    /// Android only.
    /// </summary>
    public static void OPENREC_setNickname(string nickname)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setNickname(nickname);
        }
    }


    public static void OPENREC_getSupportedDevicesList()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
        }
    }

    /// <summary>
    /// Android returns a raw int that is cast directly to RECXSDKSupportedStatus. C# casts do no
    /// checking, so an int with no matching member comes back as an unnamed enum value. iPhone and
    /// other platforms report RECXSDKSupportedStatusNotSupported.
    /// </summary>
    public static RECXSDKSupportedStatus OPENREC_isSupportTheDevice()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return RECXSDKSupportedStatus.RECXSDKSupportedStatusNotSupported;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
           int value = OpenRecAndroidCaptureInterface.OPENREC_isSuportted();
			return (RECXSDKSupportedStatus)value;
        }
        return RECXSDKSupportedStatus.RECXSDKSupportedStatusNotSupported;
    }

    /// <summary>
    /// Off Android the version is an empty string, so callers should not treat empty as an error.
    /// </summary>
    public static string OPENREC_SDKVersion()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return string.Empty;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
			return OpenRecAndroidCaptureInterface.OPENREC_getVersion();
        }

        return string.Empty;
    }

    /////////////////////////////// ここから公開されてるAPI ///////////////////////////////

    public static void OPENREC_setScore(long score)
    {
        // From here on, most calls reach both backends. The score is a long, so values beyond the
        // int range pass through on either platform.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setScore(score);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setScore(score);
        }
    }

    /// <summary>
    /// The same int goes to whichever backend matches the platform.
    /// </summary>
    public static void OPENREC_setLevel(int level)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setLevel(level);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setLevel(level);
        }
    }

    /// <summary>
    /// The id string is forwarded unchanged to either backend.
    /// </summary>
    public static void OPENREC_setPlayerId(string playerId)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setPlayerId(playerId);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setPlayerId(playerId);
        }
    }

    /// <summary>
    /// Android only. The backend method is spelled OPENREC_dumpLog.
    /// </summary>
    public static void OPENREC_DumpLog()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_dumpLog();
        }
    }

    /// <summary>
    /// Sets the skip first frame count.
    /// </summary>
    /// <param name="skip">Skip.</param>
    public static void OPENREC_setSkipFirstFrameCount(int skip)
    {
        // The same count goes to whichever backend matches the platform.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setSkipFirstFrameCount(skip);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setSkipFirstFrameCount(skip);
        }
    }

    /// <summary>
    /// Two-argument form. Both platforms use a method of the same name.
    /// </summary>
    public static void OPENREC_setMetadata(string displayKey, string displayValue)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setMetadata(displayKey, displayValue);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setMetadata(displayKey, displayValue);
        }
    }

    /// <summary>
    /// The three-argument form maps to a differently named iPhone method,
    /// OPENREC_setMetadataWithNumericValue. Android uses an overload of the same name.
    /// </summary>
    public static void OPENREC_setMetadata(string displayKey, string displayValue, int numericValue)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setMetadataWithNumericValue(displayKey, displayValue, numericValue);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setMetadata(displayKey, displayValue, numericValue);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns>The skip first frame count.</returns>
    public static int OPENREC_getSkipFirstFrameCount()
    {
        // Reads from the matching backend. It returns 0 elsewhere, whatever was set.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return OpenRecIPhoneCaptureInterface.OPENREC_getSkipFirstFrameCount();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            return OpenRecAndroidCaptureInterface.OPENREC_getSkipFirstFrameCount();
        }
        return 0;
    }

    /// <summary>
    /// The same filter string goes to OPENREC_showVideoWithFilter on iPhone and to the JSON-named
    /// method on Android.
    /// </summary>
    public static void OPENREC_showVideoWithJsonFilter(string filter)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_showVideoWithFilter(filter);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_showVideoWithJsonFilter(filter);
        }
    }

    /// <summary>
    /// Forwarded to both backends.
    /// </summary>
    public static void OPENREC_uploadForceRetry()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_uploadForceRetry();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_uploadForceRetry();
        }
    }

    /// <summary>
    /// Not stored here, so the getter below cannot read it back off-device.
    /// </summary>
    public static void OPENREC_setFrameRate(int frameRate)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setFrameRate(frameRate);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setFrameRate(frameRate);
        }
    }

    /// <summary>
    /// Off-device this reports 30 without asking any backend. For example, after
    /// OPENREC_setFrameRate(60) in the editor this still returns 30.
    /// </summary>
    public static int OPENREC_getFrameRate()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return OpenRecIPhoneCaptureInterface.OPENREC_getFrameRate();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            return OpenRecAndroidCaptureInterface.OPENREC_getFrameRate();
        }

        return 30;
    }

    /// <summary>
    /// Forwarded unchanged to either backend.
    /// </summary>
    public static void OPENREC_setBitRate(int bitRate)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setBitRate(bitRate);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setBitRate(bitRate);
        }
    }

    /// <summary>
    /// Same logic as OPENREC_getFrameRate, but the off-device fallback is 25000.
    /// </summary>
    public static int OPENREC_getBitRate()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return OpenRecIPhoneCaptureInterface.OPENREC_getBitRate();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            return OpenRecAndroidCaptureInterface.OPENREC_getBitRate();
        }

        return 25000;
    }

    /// <summary>
    /// Forwarded to both backends, unlike OPENREC_startRecording, which reaches only Android.
    /// </summary>
    public static void OPENREC_startCapture()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_startCapture();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_startCapture();
        }
    }

    /// <summary>
    /// The flag is forwarded to either backend.
    /// </summary>
    public static void OPENREC_setVoiceOverlayEnabled(bool enabled)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setVoiceOverlayEnabled(enabled);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_setVoiceOverlayEnabled(enabled);
        }
    }

    /// <summary>
    /// The same flag and position pair that OPENREC_startRecording takes, but this one is also
    /// forwarded on iPhone.
    /// </summary>
    public static void OPENREC_setCameraEnabled(bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setCameraEnabled(needFaceCamera, cameraViewPosition);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
			OpenRecAndroidCaptureInterface.OPENREC_setCameraEnabled(needFaceCamera, cameraViewPosition);
        }
    }

    /// <summary>
    /// Like OPENREC_setCameraEnabled, it reaches both backends.
    /// </summary>
    public static void OPENREC_setRecordStatusEnabled(bool needRecordStatus, RECXCaptureViewPosition statusViewPosition)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_setRecordStatusEnabled(needRecordStatus, statusViewPosition);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
			OpenRecAndroidCaptureInterface.OPENREC_setRecordStatusEnabled(needRecordStatus, statusViewPosition);
        }
    }

    /// <summary>
    /// The enum value passes through unchanged.
    /// </summary>
    public static void OPENREC_SetCompositeMode(RECXCompositeVideoMode compositeVideoMode)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_SetCompositeMode(compositeVideoMode);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_SetCompositeMode(compositeVideoMode);
        }
    }

    /// <summary>
    /// The volume float is not clamped here.
    /// </summary>
    public static void OPENREC_SetFaceCameraVolume(float volume)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_SetFaceCameraVolume(volume);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_SetFaceCameraVolume(volume);
        }
    }

    /// <summary>
    /// As with the face-camera volume, any float value is passed through.
    /// </summary>
    public static void OPENREC_SetGameVolume(float volume)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_SetGameVolume(volume);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_SetGameVolume(volume);
        }
    }

    /// <summary>
    /// Both keys are forwarded together. This class never chooses between them.
    /// </summary>
    public static void OPENREC_SetSDKKey(string releaseKey, string debugKey)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_SetSDKKey(releaseKey, debugKey);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_SetSDKKey(releaseKey, debugKey);
        }
    }

    /// <summary>
    /// Forwarded to both backends.
    /// </summary>
    public static void OPENREC_SetDebug(bool mode)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
           OpenRecIPhoneCaptureInterface.OPENREC_SetDebug(mode);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_SetDebug(mode);
        }
    }

	/// <summary>
	/// Android only. Nothing is sent on iPhone.
	/// </summary>
	public static void OPENREC_SetGameEngineInfo(string gameid, string version)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{

		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			OpenRecAndroidCaptureInterface.OPENREC_SetGameEngineInfo(gameid, version);
		}
	}

    /// <summary>
    /// Reaches only the iPhone backend, whose method is spelled OPENREC_ResetUser.
    /// </summary>
    public static void OPENREC_resetUser()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_ResetUser();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
        }
    }

	/// <summary>
	/// The language enum goes to either backend.
	/// </summary>
	public static void OPENREC_SetSDKLanguage(RECXLanguage language)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecIPhoneCaptureInterface.OPENREC_SetSDKLanguage(language);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_SetSDKLanguage(language);
        }
    }

	/// <summary>
	/// Android only.
	/// </summary>
	public static void OPENREC_RequestPermission()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            OpenRecAndroidCaptureInterface.OPENREC_RequestPermission();
        }
    }

    #endregion global method
}
