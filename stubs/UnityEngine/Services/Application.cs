// Stand-in for UnityEngine.Application, SystemInfo, Screen, SleepTimeout and their enums (headless Android-like device).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return Folder("data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string version { get { return "1.0.0"; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get { return EngineHost.activeScene; } }
        public static int loadedLevel { get { return EngineHost.SceneIndex(EngineHost.activeScene); } }

        static string Folder(string name)
        {
            var dir = Path.Combine(EngineHost.DataPath, name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        /// <summary>
        /// This stub only logs the URL, where Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("open url: " + url); }
        public static void Quit()
        {
            if (EngineHost.QuitRequested) return;
            Debug.Log("application quit");
            EngineHost.SendToAll("OnApplicationQuit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return EngineHost.DeviceId; } }
        public static string deviceModel { get { return "Headless"; } }
        public static string operatingSystem { get { return "Linux"; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 640 by 1136 in this stub, where Unity reports the actual
        /// display.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
