/// <summary>
/// Declares four enums for video source, language, face-camera setting and composite mode, each
/// counting up from its first member.
/// </summary>
public enum RECXVideoType
{
    RECXVideoTypeNull,
    RECXVideoTypeOPENREC,
    RECXVideoTypeYoutube,
    RECXVideoTypeNiconico,
}

public enum RECXLanguage
{
    /// <summary>
    /// Explicit 0, so En is 1, Zh_Hant 2 and Ko 3.
    /// </summary>
    RECXLanguageJa = 0,
    RECXLanguageEn,
    RECXLanguageZh_Hant,
    RECXLanguageKo,
}

public enum RECXFaceCameraSettingType
{
    RECXFaceCameraSettingTypeVideo = 0,
    RECXFaceCameraSettingTypeVideoCamera,
    RECXFaceCameraSettingTypeVideoVoice,
    RECXFaceCameraSettingTypeHide,
}

public enum RECXCompositeVideoMode
{
    /// <summary>
    /// Starts at 1, so ServerSynthesis is 3 and 0 names no mode.
    /// </summary>
    RECXCompositeVideoModeRecordVideoAndFaceCamera = 1,
    RECXCompositeVideoModeClientSynthesisVideoAndFaceCamera,
    RECXCompositeVideoModeServerSynthesisVideoAndFaceCamera,
}
