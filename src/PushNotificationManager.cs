/*
 * Keeps the push device token in a static field and in PlayerPrefs, so a token from an earlier run
 * can still be read before the callback fires again.
 */
using UnityEngine;

public class PushNotificationManager : SydaBex.RemotePushNotificationPlugin
{
    private const string tokenKey = "dTokenCache";
    private static string _deviceToken = string.Empty;

    public override void OnGetDeviceToken(string deviceToken)
    {
        Debug.Log("PushNotificationManager.OnGetDeviceToken : " + deviceToken);
        _deviceToken = deviceToken;
        PlayerPrefs.SetString(tokenKey, deviceToken);
        PlayerPrefs.Save();
    }

    public static string DeviceToken()
    {
        // Falls back to the stored value only while the field is empty. If nothing was stored, the
        // null default passed here is returned.
        if (string.IsNullOrEmpty(_deviceToken)) {
            _deviceToken = PlayerPrefs.GetString(tokenKey, null);
        }
        return _deviceToken;
    }
}
