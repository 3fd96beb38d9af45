using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using OpenRecJson;

/// <summary>
/// OpenRecCaptureController
/// </summary>
public class OpenRecCaptureController : MonoBehaviour
{
    /// <summary>
    /// Integer codes for device support classes; nothing in this class reads them, so their meaning
    /// comes from the caller.
    /// </summary>
    public const int BLACK_LIST_DEVICE = 0;
    public const int WHITE_LIST_DEVICE = 1;
    public const int BOTH_NO = 2;
    /// <summary>
    /// Set by the first instance to reach Awake and cleared in its OnDestroy; GetInstance returns null
    /// before Awake and after OnDestroy.
    /// </summary>
    private static OpenRecCaptureController _instance;

    public GameObject cameraObject;
    private GameObject my_camera;
    private OpenRecAudioRecorder audioRecorder;

    #region Event definition
    private EventHandler<System.EventArgs> _OnStartedEvent;
    public event EventHandler<System.EventArgs> OnStartedEvent
    {
        add { _OnStartedEvent += value; }
        remove { _OnStartedEvent -= value; }
    }

    private EventHandler<System.EventArgs> _OnStoppedEvent;
    public event EventHandler<System.EventArgs> OnStoppedEvent
    {
        add { _OnStoppedEvent += value; }
        remove { _OnStoppedEvent -= value; }
    }
    
    private EventHandler<System.EventArgs> _OnRecxUIShown;
    public event EventHandler<System.EventArgs> OnRecxUIShown
    {
        add { _OnRecxUIShown += value; }
        remove { _OnRecxUIShown -= value; }
    }

    private EventHandler<System.EventArgs> _OnRecxUIHidden;
    public event EventHandler<System.EventArgs> OnRecxUIHidden
    {
        add { _OnRecxUIHidden += value; }
        remove { _OnRecxUIHidden -= value; }
    }

    private EventHandler<System.EventArgs> _OnRecxFaceCameraSettingShown;
    public event EventHandler<System.EventArgs> OnRecxFaceCameraSettingShown
    {
        add { _OnRecxFaceCameraSettingShown += value; }
        remove { _OnRecxFaceCameraSettingShown -= value; }
    }

    private EventHandler<System.EventArgs> _OnRecxFaceCameraSettingHidden;
    public event EventHandler<System.EventArgs> OnRecxFaceCameraSettingHidden
    {
        add { _OnRecxFaceCameraSettingHidden += value; }
        remove { _OnRecxFaceCameraSettingHidden -= value; }
    }

    /// <summary>
    /// This backing delegate is public, so callers can assign or invoke it directly and get around
    /// the add and remove accessors.
    /// </summary>
    public EventHandler<System.EventArgs> _OnVideoWillUpload;
    public event EventHandler<System.EventArgs> OnVideoWillUpload
    {
        add { _OnVideoWillUpload += value; }
        remove { _OnVideoWillUpload -= value; }
    }

    public EventHandler<System.EventArgs> _OnVideoUploadProgress;
    public event EventHandler<System.EventArgs> OnVideoUploadProgress
    {
        add { _OnVideoUploadProgress += value; }
        remove { _OnVideoUploadProgress -= value; }
    }

    public EventHandler<System.EventArgs> _OnVideoFinishedUpload;
    public event EventHandler<System.EventArgs> OnVideoFinishedUpload
    {
        add { _OnVideoFinishedUpload += value; }
        remove { _OnVideoFinishedUpload -= value; }
    }
    #endregion

    public OpenRecAudioRecorder AudioRecorder
    {
        get { return audioRecorder; }
    }
    public static OpenRecCaptureController GetInstance()
    {
       
        return _instance;
    }

    /// <summary>
    /// Static, so the forced upload retry is issued at most once per process even when the
    /// controller is destroyed and created again.
    /// </summary>
    public static bool isAlreadyRetried = false;

    /// <summary>
    /// Runs only once a developer key has been set, so it is called both from Awake and from
    /// SetDeveloperKey; whichever comes second triggers the retry.
    /// </summary>
    private void executeForceRetry()
    {
        lock (_locker)
        {
            // The lock keeps the check and set of isAlreadyRetried together, so two callers cannot
            // both trigger the native retry.
            if (!isAlreadyRetried && keySeted)
            {
                isAlreadyRetried = true;
                Debug.Log("OPENREC retry upload force.");
                OpenVideoCaptureInterface.OPENREC_uploadForceRetry();
            }
        }
    }

    /// <summary>
    /// Order matters: the retry attempt and the DontDestroyOnLoad step both run before the
    /// duplicate check, so a second copy still reaches executeForceRetry before it is destroyed.
    /// </summary>
    void Awake()
    {
        // This situation may occur when application state switched app to app (android)
        executeForceRetry();

        // The static flag stops repeated DontDestroyOnLoad calls; OnDestroy resets it so a later
        // instance can persist again.
        if (!IsHaveUsed)
        {
            IsHaveUsed = true;
            DontDestroyOnLoad(gameObject);
        }

        // A second controller from a reloaded scene destroys itself and keeps the first one, whose
        // native interface is already initialised.
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            audioRecorder = null;
            _instance = this;

            // Ensuring we only subscribe to the event once for this instance of the current scene.
            if (_instance != null)
            {
                // Removing before adding keeps OnStarted from being subscribed twice.
                _instance.OnStartedEvent -= OnStarted;
                _instance.OnStartedEvent += OnStarted;
            }
            // Native interface setup comes before the engine info call, which goes through that
            // interface.
            OpenVideoCaptureInterface.InitInterface();
            OpenVideoCaptureInterface.OPENREC_SetGameEngineInfo("Unity", Application.unityVersion);
        }
    }

    /// <summary>
    /// inited is static and is cleared in OnDestroy, so this platform setup runs once per surviving
    /// controller and not on every scene.
    /// </summary>
    void Start()
    {
        if (!inited)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                AudioConfiguration audioSettings = AudioSettings.GetConfiguration();
                // On iOS the audio output is reset to 44100 Hz; Android instead reports whatever
                // rate Unity already uses to the native side.
                audioSettings.sampleRate = 44100;
                AudioSettings.Reset(audioSettings);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                OpenVideoCaptureInterface.OPENREC_setSampleRate(AudioSettings.outputSampleRate);
                AddDetector();
            }
            inited = true;
        }

    }

    /// <summary>
    /// levelSwitched is set by OnLevelWasLoaded and cleared inside AddDetector, so the detector
    /// runs once per loaded Android scene.
    /// </summary>
    void Update()
    {
        if (levelSwitched && Application.platform == RuntimePlatform.Android)
        {
            AddDetector();
        }
    }

    private static bool IsHaveUsed = false;
    /// <summary>
    /// Only "Pre" and "Post" are accepted; any other type does nothing. The name lookup keeps one
    /// camera of each type across scene loads.
    /// </summary>
    private void InitializeRenderCamera(String type)
    {
        if (type.Equals("Pre") || type.Equals("Post"))
        {
            if (GameObject.Find("openrec" + type + "Camera") == null)
            {
                GameObject renderTextureCameraObj = new GameObject();
                Camera renderTextureCamera = renderTextureCameraObj.AddComponent<Camera>();
                renderTextureCamera.name = "openrec" + type + "Camera";
                // The camera clears nothing and culls every layer, so it draws no content and only
                // hosts the pre or post render hook.
                renderTextureCamera.clearFlags = CameraClearFlags.Nothing;
                renderTextureCamera.cullingMask = 0;
                if (type.Equals("Pre"))
                {
                    // Lowest depth renders first and highest depth renders last, so the two hooks
                    // bracket every other camera in the frame.
                    renderTextureCamera.depth = float.MinValue;
                    renderTextureCamera.gameObject.AddComponent<OpenRecPreRender>();
                }
                else
                {
                    renderTextureCamera.depth = float.MaxValue;
                    renderTextureCamera.gameObject.AddComponent<OpenRecPostRender>();
                }

                renderTextureCameraObj.SetActive(true);
                DontDestroyOnLoad(renderTextureCameraObj);
            }
        }
    }

    private bool levelSwitched = false;
    /// <summary>
    /// Attaches the audio recorder to the first enabled AudioListener found; if none exists it adds
    /// one to the first camera and runs again.
    /// </summary>
    void AddDetector()
    {
        // In-Game-View
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenRecDebug.Log("call AddDetector scence name:" + Application.loadedLevelName);
            levelSwitched = false;

            InitializeRenderCamera("Pre");
            InitializeRenderCamera("Post");

            bool audioListenerExist = false;
            OpenRecAudioRecorder recorder = null;
            UnityEngine.Object[] objs = FindObjectsOfType(typeof(GameObject));
            foreach (UnityEngine.Object o in objs)
            {
                GameObject go = (GameObject)o;

                AudioListener a = go.GetComponent<AudioListener>();
                if (a != null && a.enabled)
                {
                    audioListenerExist = true;
                    // On iOS the old recorder is destroyed immediately; on Android it is only
                    // disabled, and the old component stays on its object.
                    if (audioRecorder != null)                      
                    {                  
                        audioRecorder.enabled = false;
                        OpenRecDebug.Log("have audioRecorder");
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            DestroyImmediate(audioRecorder);
                            audioRecorder = null;
                        }
                    }
                    else 
                    {
                        OpenRecDebug.Log("give a new audioRecorder");
                    }
                    // The listener is disabled while the recorder is added and then enabled again,
                    // so the new component starts after the listener restarts.
                    a.enabled = false;
                    recorder = go.AddComponent<OpenRecAudioRecorder>();
                    a.enabled = true;

                    audioRecorder = recorder;

                    OpenRecDebug.Log("audioRecorder.gameobject.name:" + audioRecorder.name);

                    AudioSource audioSource = go.GetComponent<AudioSource>();
                    if (audioSource != null)
                    {
                    }
                    break;
                }
            }

            // Camera.allCameras[0] throws when the scene has no enabled camera. The recursive call
            // finds the listener added here, which ends the recursion.
            if (!audioListenerExist)
            {
                OpenRecDebug.Log("addAudioListener");
                var cameras = Camera.allCameras;
                cameras[0].gameObject.AddComponent<AudioListener>();
                AddDetector();
            }

        }

    }

    /// <summary>
    /// Clears the static state so the next controller starts fresh, and releases the native
    /// interface. A duplicate that destroyed itself in Awake leaves the surviving controller alone.
    /// </summary>
    void OnDestroy()
    {
        if (_instance != this)
        {
            return;
        }
        _instance.OnStartedEvent -= OnStarted;
        _instance = null;

        IsHaveUsed = false;
        levelSwitched = false;
        inited = false;

        OpenVideoCaptureInterface.DisposeInterface();
    }

    /// <summary>
    /// Acts only when the app is pausing. iOS tells the native side it is resigning active; Android
    /// stops the recording completely.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (OpenVideoCaptureInterface.OPENREC_IsRecording())
                {
                    OpenVideoCaptureInterface.OPENREC_applicationWillResignActive();
                }
                    
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                if (OpenVideoCaptureInterface.OPENREC_IsRecording())
                {
                    OpenVideoCaptureInterface.OPENREC_stopRecording();
                }
            }
        }
    }

    private void OnStarted(object sender, System.EventArgs args)
    {
        if (audioRecorder != null)
        {
            OpenRecDebug.Log("OnStarted audioRecorder name:" + audioRecorder.name);
        }
    }

    public static bool inited = false;
    private void OnLevelWasLoaded(int level)
    {
        levelSwitched = true;
    }

    /// <summary>
    /// Capture frame rate property.
    /// </summary>
    /// <value>The capture frame rate property corresponds to the framerate option in the capture settings.
    /// By default, the frameRate is 30 (30fps).</value>
    public int FrameRate
    {
        get
        {
            return GetFrameRate();
        }
        set
        {
            SetFrameRate(value);
        }
    }

    /// <summary>
    /// Display bit rate property.Average bits per second during the specified time interval.
    /// It corresponds to the bitrate option in the capture settings.
    /// By default, the bitRate is 10000[Kbps]=10Mbps, that setting is the suitable bitRate for Youtube live streaming.
    /// </summary>
    /// <value>The bit rate.</value>
    public int BitRate
    {
        get
        {
            return GetBitRate();
        }
        set
        {
            SetBitRate(value);
        }
    }

    /// <summary>
    /// Skip first frame count when capturing video in order to skip to summary the blank image.
    /// </summary>
    /// <value>The skip count.</value>
    public int SkipFirstFrameCount
    {
        get
        {
            return GetSkipFirstFrameCount();
        }
        set
        {
            SetSkipFirstFrameCount(value);
        }
    }

    /// <summary>
    /// Starts the recording.
    /// <ul>
    /// <li>If false is set for needRecordAudio, the recorded video will have no audio track.</li>
    /// <li>If false is set for needFaceCamera, the face camera will not be activated.</li>
    /// <li>If false is set for needRecordStatus, the recorded video will not include the status (elapsed time, etc.).</li>
    /// </ul>
    /// </summary>
    /// <param name="needRecordAudio">If set to <c>true</c> need record audio.</param>
    /// <param name="needFaceCamera">If set to <c>true</c> need face camera.</param>
    public void StartRecording(bool needRecordAudio, bool needFaceCamera,RECXCaptureViewPosition cameraViewPosition,bool needRecordStatus,RECXCaptureViewPosition statusViewPosition)
    {
        // On Windows player and editor builds the recording calls do nothing, and the query
        // methods return false.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            //none
        }
        else
        {
            OpenVideoCaptureInterface.OPENREC_startRecording(needRecordAudio, needFaceCamera, cameraViewPosition, needRecordStatus, statusViewPosition);
        }
    }

    /// <summary>
    /// Stops the recording.
    /// </summary>
    public void StopRecording()
    {
        // Unlike the other calls, this one reaches native code only on Android and iOS, so other
        // platforms such as macOS do nothing.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            //none
        }
        else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenVideoCaptureInterface.OPENREC_stopRecording();
        }

    }

    /// <summary>
    /// Determines whether this instance is recording.
    /// </summary>
    /// <returns><c>true</c> if this instance is recording; otherwise, <c>false</c>.</returns>
    public bool IsRecording()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            //none
            return false;
        }
        else
        {
            if (OpenVideoCaptureInterface.OPENREC_IsRecording())
            {
                return true;
            }
            else { return false; }
        }
    }

    /// <summary>
    /// Determines whether the recording is paused.
    /// </summary>
    /// <returns><c>true</c> if this instance is recording paused; otherwise, <c>false</c>.</returns>
    [Obsolete("This method is deprecated. please use the method of IsPause().")]
    public bool IsRecordingPaused()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            //none
            return false;
        }
        else
        {
            if (OpenVideoCaptureInterface.OPENREC_IsPaused())
            {
                return true;
            }
            else { return false; }
        }
    }

    public void Pause()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            //none
        }
        else
        {
            OpenVideoCaptureInterface.OPENREC_Pause();
        }
    }

    public void Resum()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            //none
        }
        else
        {
            OpenVideoCaptureInterface.OPENREC_Resume();
        }  
    }

    /// <summary>
    /// Sets the original size of the video.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    /// <remarks>This setting is only valid for iOS</remarks>
    public void SetOutPutVideoSize(int width, int height)
    {
        OpenVideoCaptureInterface.OPENREC_setOutPutVideoSize(width, height);
    }

    /// <summary>
    /// Sets the rect of the area to capture as the video.
    /// </summary>
    /// <param name="originX">Origin x.</param>
    /// <param name="originY">Origin y.</param>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    /// <remarks>This setting is only valid for iOS</remarks>
    public void SetGameViewRect(int originX, int originY, int width, int height)
    {
        OpenVideoCaptureInterface.OPENREC_setGameViewRect(originX, originY, width, height);
    }

    /// <summary>
    /// Shows the video view.
    /// </summary>
    public void ShowVideoView()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            //none
        }
        else
        {
            OpenVideoCaptureInterface.OPENREC_showVideoView();
        }
    }

    /// <summary>
    /// Shows the OPENREC  my page.
    /// </summary>
    public void ShowMyPage()
    {
        OpenVideoCaptureInterface.OPENREC_showMyPage();
    }

    /// <summary>
    /// Shows the face camera setting.
    /// </summary>
    public void ShowFaceCameraSetting()
    {
        OpenVideoCaptureInterface.OPENREC_showFaceCameraSetting();
    }

    private bool keySeted = false;
    private readonly object _locker = new object();


    /// <summary>
    /// Sets the secret key issued for the your game project when you register the game (project) in the Developer Portal. 
    /// If nothing is set it will record as a guest user's video.
    /// </summary>
    /// <param name="key">Key.</param>
    public void SetDeveloperKey(string key)
    {
        if (keySeted)
        {
            return;
        }
        
        OpenVideoCaptureInterface.OPENREC_setDeveloperKey(key);

        keySeted = true;

        // Runs after keySeted is set to true, because the retry is skipped while no key has been
        // set.
        executeForceRetry();
    }

    /// <summary>
    /// Sets the meta information of a video to be displayed in the "meta" field of the Live API.
    /// </summary>
    /// <param name="metaInfo">Meta info.</param>
    public void SetMetaInfo(string metaInfo)
    {
        OpenVideoCaptureInterface.OPENREC_setMetaInfo(metaInfo);
    }

    /// <summary>
    /// In order to upload video to Niconico live, you need to set the information acquired from "rsapi.nicovideo.jp".
    /// </summary>
    /// <param name="clientId">Client id.</param>
    /// <param name="clientSecret">Client secret.</param>
    public void SetNiconicoInfo(string clientId, string clientSecret)
    {
        OpenVideoCaptureInterface.OPENREC_setNiconicoInfo(clientId, clientSecret);
    }

    /// <summary>
    /// Sets the meta tags field of the Live API.
    /// </summary>
    /// <param name="metaTags">Meta tags.</param>
    public void SetMetaTags(string metaTags)
    {
        OpenVideoCaptureInterface.OPENREC_setMetaTags(metaTags);
    }

    /// <summary>
    /// Sets the nickname of a general user.
    /// When uploading videos, this parameter will be set in the title section.
    /// </summary>
    /// <param name="nickname">Nickname</param>
    public void SetNickname(string nickname)
    {
        OpenVideoCaptureInterface.OPENREC_setNickname(nickname);
    }

    public RECXSDKSupportedStatus IsSupportTheDevice()
    {
        return OpenVideoCaptureInterface.OPENREC_isSupportTheDevice();
    }

    public void GetSupportedDevicesList()
    {
        OpenVideoCaptureInterface.OPENREC_getSupportedDevicesList();
    }

    /// <summary>
    /// get the version of SDK.
    /// </summary>
    public string SDKVersion()
    {
        return OpenVideoCaptureInterface.OPENREC_SDKVersion();
    }

    /// <summary>
    /// Set score
    /// </summary>
    public void SetScore(long score)
    {
        OpenVideoCaptureInterface.OPENREC_setScore(score);
    }

    /// <summary>
    /// Set level
    /// </summary>
    public void SetLevel(int level)
    {
        OpenVideoCaptureInterface.OPENREC_setLevel(level);
    }

    /// <summary>
    /// Set playerId
    /// </summary>
    public void SetPlayerId(string playerId)
    {
        OpenVideoCaptureInterface.OPENREC_setPlayerId(playerId);
    }

    /// <summary>
    /// Set metadata
    /// </summary>
    /// <param name="displayKey">Display key.</param>
    /// <param name="displayValue">Display value.</param>
    public void SetMetadata(string displayKey, string displayValue)
    {
        OpenVideoCaptureInterface.OPENREC_setMetadata(displayKey, displayValue);
    }

    /// <summary>
    /// Set metadata
    /// </summary>
    /// <param name="displayKey">Display key.</param>
    /// <param name="displayValue">Display value.</param>
    /// <param name="numericValue">Numeric value.</param>
    public void SetMetadata(string displayKey, string displayValue, int numericValue)
    {
        OpenVideoCaptureInterface.OPENREC_setMetadata(displayKey, displayValue, numericValue);
    }

    /// <summary>
    /// Shows the video(recorded roll) view with filter.
    /// </summary>
    /// <param name="filter">Filter.</param>
    public void ShowVideoWithFilter(Dictionary<string, object> filter)
    {
        // The filter dictionary goes to native code as a JSON string.
        OpenVideoCaptureInterface.OPENREC_showVideoWithJsonFilter(OpenRecJson.Json.Serialize(filter));
    }

    /// <summary>
    /// Dump current log of the SDK.
    /// </summary>
    public void DumpLog()
    {
        OpenVideoCaptureInterface.OPENREC_DumpLog();
    }

    /// <summary>
    /// Sets the capture frame rate parameter corresponds to the framerate option in the capture settings.
    /// By default, the frameRate is 30 (30fps).
    /// </summary>
    /// <param name="frameRate">The framerate option in the capture settings.</param>
    public void SetFrameRate(int frameRate)
    {
        OpenVideoCaptureInterface.OPENREC_setFrameRate(frameRate);
    }

    /// <summary>
    /// Gets the capture frame rate parameter corresponds to the framerate option in the capture settings.
    /// </summary>
    /// <returns>The capture frame rate parameter corresponds to the framerate option in the capture settings.</returns>
    public int GetFrameRate()
    {
        return OpenVideoCaptureInterface.OPENREC_getFrameRate();
    }

    /// <summary>
    /// Sets the display bit rate is the average bits per second during the specified time interval.
    /// It corresponds to the bitrate option in the capture settings.
    /// By default, the bitRate is 10000[Kbps]=10Mbps, that setting is the suitable bitRate for Youtube live streaming.
    /// </summary>
    /// <param name="bitRate">Bit rate.</param>
    public void SetBitRate(int bitRate)
    {
        OpenVideoCaptureInterface.OPENREC_setBitRate(bitRate);
    }

    /// <summary>
    /// Gets the bit rate.
    /// </summary>
    /// <returns>The bit rate.</returns>
    public int GetBitRate()
    {
        return OpenVideoCaptureInterface.OPENREC_getBitRate();
    }

    /// <summary>
    /// Starts capturing with the current capture setting.
    /// </summary>
    public void StartCapture()
    {
        OpenVideoCaptureInterface.OPENREC_startCapture();
    }

    /// <summary>
    /// Stops capturing.
    /// </summary>
    [Obsolete("This method is deprecated. please use the method of StopRecording().")]
    public void StopCapture()
    {
        StopRecording();
    }

    /// <summary>
    /// Sets the voice overlay enabled on the video when capturing is enabled.
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> enabled.</param>
    public void SetVoiceOverlayEnabled(bool enabled)
    {
        OpenVideoCaptureInterface.OPENREC_setVoiceOverlayEnabled(enabled);
    }

    /// <summary>
    /// Determines if sets the camera enabled.
    /// If false is set for needFaceCamera, the face camera will not be activated.
    /// </summary>
    /// <param name="needFaceCamera">If set to <c>true</c> need face camera.</param>
    /// <param name="cameraViewPosition">Camera view position.</param>
    public void SetCameraEnabled(bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition)
    {
        OpenVideoCaptureInterface.OPENREC_setCameraEnabled(needFaceCamera, cameraViewPosition);
    }

    /// <summary>
    /// Determines if sets the record status enabled.
    /// If false is set for needRecordStatus, the recorded video will not include the status (elapsed time, etc.).
    /// </summary>
    /// <param name="needRecordStatus">If set to <c>true</c> need record status.</param>
    /// <param name="statusViewPosition">Status view position.</param>
    public void SetRecordStatusEnabled(bool needRecordStatus, RECXCaptureViewPosition statusViewPosition)
    {
        OpenVideoCaptureInterface.OPENREC_setRecordStatusEnabled(needRecordStatus, statusViewPosition);
    }

    /// <summary>
    /// Sets the skip first frame count when capturing video in order to skip to summary the blank image.
    /// If the skipped frames are collectively selected as the thumbnail, a black image will be set.
    /// </summary>
    /// <param name="skip">Skip count.</param>
    public void SetSkipFirstFrameCount(int skip)
    {
        OpenVideoCaptureInterface.OPENREC_setSkipFirstFrameCount(skip);
    }

    /// <summary>
    /// Gets the skip first frame count when capturing video in order to skip to summary the blank image.
    /// </summary>
    /// <returns>The skip count.</returns>
    public int GetSkipFirstFrameCount()
    {
        return OpenVideoCaptureInterface.OPENREC_getSkipFirstFrameCount();
    }

    /// <summary>
    /// Sets the composite mode.
    /// </summary>
    public void SetCompositeMode(RECXCompositeVideoMode compositeVideoMode)
    {
        OpenVideoCaptureInterface.OPENREC_SetCompositeMode(compositeVideoMode);
    }

    /// <summary>
    /// Sets the volume for the camera voice.
    /// If you want mute camera voice you can set 0 to the volume.
    /// In iOS, the default value of camera voice is 1.0 and the upper limit of volume is 1.0.
    /// </summary>
    public void SetFaceCameraVolume(float volume)
    {
        OpenVideoCaptureInterface.OPENREC_SetFaceCameraVolume(volume);
    }

    /// <summary>
    /// Sets the volume of the game voice.
    /// If you want mute the game voice you can mute the AudioListener instead.
    /// In iOS, the default value of volume is 1.0, but the upper limit of volume is 4.0.
    /// </summary>
    public void SetGameVolume(float volume)
    {
        OpenVideoCaptureInterface.OPENREC_SetGameVolume(volume);
    }

    [Obsolete("This method is deprecated. please use the method of SetDeveloperKey().")]
    public void SetSDKKey(string releaseKey, string debugKey)
    {
        OpenVideoCaptureInterface.OPENREC_SetSDKKey(releaseKey, debugKey);
    }

    [Obsolete("Not used in this SDK.")]
    public void SetDebug(bool mode = true)
    {
        OpenVideoCaptureInterface.OPENREC_SetDebug(mode);
    }

    /// <summary>
    /// Sets the game engine info of Unity such tag as the version of SDK
    /// in order to manage the device to play the game properly.
    /// This setting is needed to show devices supported in the Developer Portal.
    /// </summary>
    /// <param name="gameid">Game engine id. (fixed value)</param>
    /// <param name="version">Game engine version.</param>
    public void SetGameEngineInfo(string gameid, string version)
    {
        OpenVideoCaptureInterface.OPENREC_SetGameEngineInfo(gameid, version);
    }

    [Obsolete("This method is deprecated. please use the method of RequestPermission().")]
    public void ResetUser()
    {
        OpenVideoCaptureInterface.OPENREC_resetUser();    
    }

    /// <summary>
    /// Requests the permission from the OPENREC user to make the record button invisible from the in-game screen.
    /// This method displays a permission dialog for authorizing developers to make the record button invisible.
    /// Please tell the OPENREC user the purpose of the invisibility before starting the capture in the demo.
    /// </summary>
    public void RequestPermission()
    {
        OpenVideoCaptureInterface.OPENREC_RequestPermission();
    }

    [Obsolete("This method is deprecated. please use the method of AddDetector().")]
    public void SwitchCamera()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //nothing to do
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AddDetector();
        }
    }

    public void SetSDKLanguage(RECXLanguage language)
    {
        OpenVideoCaptureInterface.OPENREC_SetSDKLanguage(language);
    }


    /// <summary>
    /// Called from the native side by method name, so renaming these callback methods breaks event
    /// delivery.
    /// </summary>
    public void RecxRecordingStarted()
    {
        if (_OnStartedEvent != null) { _OnStartedEvent(this, new System.EventArgs()); }
    }

    public void RecxRecordingStopped() 
    {
        if (_OnStoppedEvent != null) { _OnStoppedEvent(this, new System.EventArgs()); }
    }

    public void recxShown() 
    {
        if (_OnRecxUIShown != null) { _OnRecxUIShown(this, new System.EventArgs()); }
    }
    public void recxHidden() 
    {
        if (_OnRecxUIHidden != null) { _OnRecxUIHidden(this, new System.EventArgs()); }
    }

    public void recxFaceCameraSettingShown() 
    {
        if (_OnRecxFaceCameraSettingShown != null) { _OnRecxFaceCameraSettingShown(this, new System.EventArgs()); }
    }

    public void recxFaceCameraSettingHidden(string recordFaceCameraType) 
    {
        // The native side sends the setting type as a decimal string; Convert.ToInt32 throws on
        // text that is not a number.
        int type = Convert.ToInt32(recordFaceCameraType);
        RecxFaceCameraSettingHiddenEventArgs e = new RecxFaceCameraSettingHiddenEventArgs();
        e.recordFaceCameraSettingType = (RECXFaceCameraSettingType)type;
        if (_OnRecxFaceCameraSettingHidden != null) { _OnRecxFaceCameraSettingHidden(this, e); }
    }

    /// <summary>
    /// The payload is "videoID;videoType". A wrong field count or a blank field drops the event
    /// without raising it.
    /// </summary>
    public void videoWillUpload(string videoIDAndVideoType)
    {
        string[] strValues = videoIDAndVideoType.Split(';');

        if (strValues.Length != 2) { return; }

        foreach (string s in strValues) { if (s.Trim() == string.Empty) { return; } }

        string videoID = strValues[0];
        int videoType = Convert.ToInt32(strValues[1]);

        VideoWillUploadEventArgs e = new VideoWillUploadEventArgs();
        e.videoID = videoID;
        e.videoType = (RECXVideoType)videoType;
        if (_OnVideoWillUpload != null) { _OnVideoWillUpload(this, e); }
    }

    /// <summary>
    /// The payload is "videoID;videoType;progress", the progress with a dot decimal point such as
    /// "0.5", read the same whatever the device's culture.
    /// </summary>
    public void videoUploadProgressed(string videoIDAndVideoTypeAndProgress) 
    {
        string[] strValues = videoIDAndVideoTypeAndProgress.Split(';');

        if (strValues.Length != 3) { return; }
        
        foreach (string s in strValues) { if (s.Trim() == string.Empty) { return; } }

        string videoID = strValues[0];
        int videoType = Convert.ToInt32(strValues[1]);
        float progress = float.Parse(strValues[2], System.Globalization.CultureInfo.InvariantCulture);

        VideoUploadProgressEventArgs e = new VideoUploadProgressEventArgs();
        e.videoID = videoID;
        e.videoType = (RECXVideoType)videoType;
        e.progress = progress;
        if (_OnVideoUploadProgress != null) { _OnVideoUploadProgress(this, e); }
    }

    public void videoFinishedUploading(string videoIDAndVideoTypeAndSuccess) 
    {
        string[] strValues = videoIDAndVideoTypeAndSuccess.Split(';');

        if (strValues.Length != 3) { return; }

        foreach (string s in strValues) { if (s.Trim() == string.Empty) { return; } }

        string videoID = strValues[0];
        int videoType = Convert.ToInt32(strValues[1]);
        // Any value of 1 or more means success; 0 or a negative value means failure, for example
        // "abc;1;0" gives success false.
        bool success = (Convert.ToInt32(strValues[2]) <= 0 ? false : true);

        VideoFinishedUploadEventArgs e = new VideoFinishedUploadEventArgs();
        e.videoID = videoID;
        e.videoType = (RECXVideoType)videoType;
        e.success = success;
        if (_OnVideoFinishedUpload != null) { _OnVideoFinishedUpload(this, e); }
    }
}
