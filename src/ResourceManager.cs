using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リソース管理クラス
/// </summary>
public class ResourceManager : UnityClassExtentions.SingletonMonoBehaviour<ResourceManager>
{
    public bool isLocalResource = false;
    private Dictionary<string, BundleData> load_bundle_data = new Dictionary<string, BundleData>();
    public Dictionary<string, object> resourcePathList = new Dictionary<string, object>();

    public void SetLoadBundleData(string category, AssetBundle bundle)
    {
        if (load_bundle_data.ContainsKey(category)) unloadBundle(category);

        BundleData data = new BundleData();
        data.bundle = bundle;
        data.isDownloadComplete = true;
        load_bundle_data.Add(category, data);
    }

    public bool HasBundleData(string category)
    {
        return load_bundle_data.ContainsKey(category);
    }

    public int LoadedBundleCnt { get { return load_bundle_data.Count; } }

    public void Destroy()
    {
        clearBundle();
    }

    /// <summary>
    /// ロード中のバンドルの進捗割合を返す
    /// </summary>
    public float LoadBundleValue()
    {
        float value = -1;
        int loadingCount = 0;
        
        if (load_bundle_data.Count < 1) return -1;
            
        foreach(KeyValuePair<string, BundleData> kvp in load_bundle_data)
        {
            BundleData data = kvp.Value;
            if (data.isDownloadComplete || data.isDownloadFailed) continue;

            ++loadingCount;

            if (value < 0) value = 0;

            if(data.www != null) value += data.www.progress;
        }

        return loadingCount > 0 ? value / loadingCount : value;
    }

    /// <summary>
    /// 外側からロードさせる場合はbundleがアンロード前に読み込み完了していないいとダメ
    /// </summary>
    public static Object getStaticResource(string category, string path, bool localResource = false)
    {
        if (UnityClassExtentions.SingletonMonoBehaviour<ResourceManager>.instance != null)
        {
            return UnityClassExtentions.SingletonMonoBehaviour<ResourceManager>.instance.getResource(category, path, localResource);
        }
        else
        {
            GameObject go = Resources.Load(ResourceManager.getLocalAssetsPath(category)) as GameObject;
            if(go != null && go.GetComponent<AssetBundlePrefab>()!=null)
            {
                AssetBundlePrefab assetBundlePrefab = go.GetComponent<AssetBundlePrefab>();
                foreach (Object o in assetBundlePrefab.prefabs)
                {
                    if (path.Equals(o.name))
                    {
                        return o;
                    }
                }
            }

            return null;

        }
    }

    public Object getResource(string category, string path, bool localResource = false, System.Type type = null)
    {
        if (isLocalResource || localResource)
        {
            if (path.Contains(".mat")) {
                path = path.Replace(".mat", string.Empty);
                type = typeof(Material);
            }

            if (path.Contains("/"))
            {
                if (type != null) return Resources.Load(path, type);
                return Resources.Load(path);
            }

            GameObject go = null;
            go = Resources.Load(ResourceManager.getLocalAssetsPath(category)) as GameObject;

            if (go != null && go.GetComponent<AssetBundlePrefab>() != null)
            {
                AssetBundlePrefab assetBundlePrefab = go.GetComponent<AssetBundlePrefab>();
                foreach (Object o in assetBundlePrefab.prefabs)
                {
                    if (o == null) continue;
                    if (path.Equals(o.name))
                    {
                        if(type == typeof(Sprite))
                        {
                            return (Sprite)o;
                        }
                        else if (type != null && type != o.GetType()) continue;

                        return o;
                    }
                }
            }

            return null;
        }
        else
        {
            if (load_bundle_data.ContainsKey(category) && load_bundle_data[category].bundle != null) {
                string assetPath = path;
                if (!assetPath.Contains("/"))
                {
                    Dictionary<string, object> pathList = resourcePathList[category] as Dictionary<string, object>;
                    if (pathList.ContainsKey(path))
                    {
                        assetPath = pathList[path] as string;
                    }
                }
                
                return load_bundle_data[category].bundle.LoadAsset(assetPath);
            }
            return getResource(category, path, true, type);
        }
    }

    /// <summary>
    /// リソース取得
    /// </summary>
    public T getResource<T>(string category, string path, bool localResource = false) where T : UnityEngine.Object
    {
        return getResource(category, path, localResource, typeof(T)) as T;
    }

    /// <summary>
    /// リソースバンドルをロード
    /// </summary>
    public BundleData loadBundle(string categoryName, string url, int level = 0, int version = 1)
    {
        if (load_bundle_data.ContainsKey(categoryName))
        {
            unloadBundle(categoryName);
            return loadBundle(categoryName, url, level, version);
        }
        else
        {
            StartCoroutine(DownloadAndCache(categoryName, url, level, version));
            return getLoadBundleData(categoryName);
        }
    }

    /// <summary>
	/// Unloads the bundle.
	/// </summary>
	public void unloadBundle(string categoryName, bool remove = true)
    {
        Debug.Log(" ResourceManager unloadBundle :" + categoryName);
        if (load_bundle_data.ContainsKey(categoryName))
        {
            if(load_bundle_data[categoryName].bundle != null)
            {
                load_bundle_data[categoryName].bundle.Unload(false);
            }

            if (remove) load_bundle_data.Remove(categoryName);

            Debug.Log(" ResourceManager unloadBundle end :" + categoryName);
        }
    }

    /// <summary>
    /// インゲーム以外のアセットを保持するとメモリを圧迫するのでシーン切り替え時はアンロードすべし
    /// </summary>
    public void clearBundle(int clearLevel = int.MaxValue)
    {
        List<string> clearList = new List<string>();
        foreach(KeyValuePair<string, BundleData> kvp in load_bundle_data)
        {
            BundleData data = kvp.Value;
            if (clearLevel < data.level) continue;
            unloadBundle(kvp.Key, false);
            clearList.Add(kvp.Key);
        }

        foreach(string key in clearList)
        {
            load_bundle_data.Remove(key);
        }
    }

    /// <summary>
    /// 失敗したバンドルデータをクリア
    /// </summary>
    public void clearFailedBundle()
    {
        List<string> clearList = new List<string>();
        foreach (KeyValuePair<string, BundleData> kvp in load_bundle_data)
        {
            BundleData data = kvp.Value;
            if (data.isDownloadFailed)
            {
                unloadBundle(kvp.Key, false);
                clearList.Add(kvp.Key);
            }
        }

        if (clearList.Count > 0)
        {
            foreach(string key in clearList)
            {
                load_bundle_data.Remove(key);
            }
        }
    }

    public BundleData getLoadBundleData(string category)
    {
        if (load_bundle_data.ContainsKey(category))
        {
            return load_bundle_data[category];
        }
        return null;
    }

    #region UrlGetter
    public static string getStreamingAssetsBundleUrl(string categoryName)
    {
        string url = "";

#if UNITY_ANDROID
        url = "jar:file://" + Application.dataPath + "!/assets/" + categoryName + ".unity3d";
#else
        url = "file://" + Application.dataPath + "/../BundlePackage/Windows/" + categoryName + ".unity3d";
#endif
        return url;
    }

    public class BundleData
    {
        public AssetBundle bundle;

        public bool isDownloadComplete { set; get; }

        public bool isDownloadFailed { set; get; }

        public WWW www;

        public int level;

        public string url = string.Empty;
    }

    public static string getLocalAssetsBundleUrl(string categoryName)
    {
        string url = "file://" + getLocalAssetsBundlePath(categoryName);

#if UNITY_ANDROID
        url = "file://" + getLocalAssetsBundlePath(categoryName);
#else
        url = "file://" + getLocalAssetsBundlePath(categoryName);
#endif
        return url;
    }
    public static string getLocalAssetsBundlePath(string categoryName)
    {
        string path = System.IO.Path.Combine(Application.persistentDataPath, "assetCache/" + categoryName + ".unity3d");

        return path;
    }

    /// <summary>
    /// アプリ組み込みアセットのパス
    /// </summary>
    public static string getLocalAssetsPath(string categoryName)
    {
        return "AssetBundlePrefab/"+ categoryName + "_AssetBundlePrefab";
    }

    public static string getDownLoadAssetsPath(string categoryName)
    {
        string url = "http://dev-asset-server.example:10080/asset/download";
        string platfrom = string.Empty;
        platfrom = "/android_v1_0_0";

        return url + platfrom + "/" + categoryName + ".unity3d";
    }
    #endregion

    /// <summary>
    /// 指定したバンドルのローカルキャッシュがあればそちらからロード
    /// なければダウンロードしてキャッシュ
    /// </summary>
    public IEnumerator DownloadAndCache(string categoryName, string url, int level = 0, int version = 1)
    {
        BundleData bundleData = new BundleData();
        load_bundle_data.Add(categoryName, bundleData);

        while (!Caching.ready) yield return null;

        bool isChaceMode = true;
        if (!System.IO.File.Exists(getLocalAssetsBundlePath(categoryName)))
        {
            isChaceMode = false;
        }
        else
        {
            url = getLocalAssetsBundleUrl(categoryName);
        }

        Debug.Log("StartLoadBundle:" + url);
        using (WWW www = new WWW(url))
        {
            bundleData.www = www;
            bundleData.url = url;
            bundleData.level = level;
            bundleData.isDownloadComplete = false;
            bundleData.isDownloadFailed = false;
            yield return www;

            if (www.error != null)
            {
                Debug.Log(" !! ERROR !! :bundle download field:" + www.error);

                bundleData.isDownloadFailed = true;
                bundleData.www = null;

                yield return false;
            }
            else
            {
                AssetBundle bundle = www.assetBundle;
                if (bundle)
                {
                    bundleData.bundle = bundle;
                    bundleData.isDownloadComplete = true;
                    bundleData.www = null;

                    if (!isChaceMode)
                    {
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(getLocalAssetsBundlePath(categoryName)));
                        System.IO.File.WriteAllBytes(getLocalAssetsBundlePath(categoryName), www.bytes);
                    }

                    yield return true;
                }
                else
                {
                    Debug.Log(" !! ERROR !! :bundle download field: bundle = null");

                    load_bundle_data.Remove(categoryName);

                    yield return false;
                }
            }
        }
    }
}
