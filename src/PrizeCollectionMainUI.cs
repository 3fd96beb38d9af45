/// <summary>
/// Displays a single crane prize as a 3D figure on the collection screen. StartRun reads the prize
/// from the context data, starts the DisplayFigure coroutine and switches to the collection music.
/// DisplayFigure rebuilds a CollectionRoot object, downloads the prize's asset bundle if it is not
/// loaded yet and instantiates the figure under the root. It also wires the reset-view button to
/// restore the figure's rotation and zoom. Close destroys CollectionRoot, so the figure leaves with
/// the screen.
/// </summary>
public class PrizeCollectionMainUI : GeneralUI.ContentBody
{
    UnityEngine.UI.RawImage objectTexture;
    FigureController _figureController;
    float cameraFOV;

    public override void StartRun()
    {
        base.StartRun();
        
        objectTexture = UnityEngine.GameObject.Find("collection_figure_texture").
                        GetComponent<UnityEngine.UI.RawImage>();

        // The FigureController must be on this same GameObject; DisplayFigure uses it for zoom.
        _figureController = GetComponent<FigureController>();

        var prize = GetContextData<MCranePrize>("crane_prize");
        StartCoroutine(DisplayFigure(prize));

        Sound.SoundManager.instance.PlayBGM((int)Sound.SoundManager.BgmIndex.Collection);
        // Lowers the BGM source volume to 0.6 right after the collection track starts.
        Sound.SoundManager.instance.BGMSource.volume = 0.6f;
    }

    public override void Close()
    {
        base.Close();

        var rootObject = UnityEngine.GameObject.Find("CollectionRoot");
        if (rootObject != null)
        {
            UnityEngine.Object.Destroy(rootObject);
        }
    }

    public System.Collections.IEnumerator DisplayFigure(MCranePrize prize)
    {
        // With no prize, nothing is built and any earlier CollectionRoot stays.
        if (prize == null)
        {
            yield break;
        }

        // remove old object
        {
            // Destroys a root left by an earlier display; Destroy takes effect at the end of the
            // frame.
            var collection = UnityEngine.GameObject.Find("CollectionRoot");
            if (collection != null)
            {
                Destroy(collection);
            }
        }

        // root
        var root = new UnityEngine.GameObject("CollectionRoot");
        root.transform.position = UnityEngine.Vector3.zero;

        string prizeAssetCategory = "prize_test_prizes";
        string prizeAssetName = "prize_c0001";

        // The passed prize object itself is rewritten. The category is fixed, bundle_name takes
        // prize_model, and prize_texture is wrapped into a path, so "a1" becomes
        // "prize_texture/a1.png".
        prize.bundle_category_name = "prize_test_prizes";
        prize.bundle_name = prize.prize_model;
        prize.prize_texture = string.Format("prize_texture/{0}.png", prize.prize_texture);

        // Because the category was just set, only the asset name can fall back to its default,
        // which happens when prize_model is empty.
        if (!string.IsNullOrEmpty(prize.bundle_category_name))
        {
            prizeAssetCategory = prize.bundle_category_name;
        }
        if (!string.IsNullOrEmpty(prize.bundle_name))
        {
            prizeAssetName = prize.bundle_name;
        }
        // When the bundle is not loaded, it is registered and downloaded, and the coroutine yields
        // each frame until the download phase reports completion.
        var prizeAssetLoaded = (ResourceManager.instance.getLoadBundleData(prizeAssetCategory) != null);
        if (!prizeAssetLoaded)
        {
            AssetsBundleManager.RegisterBundleDownload(prizeAssetCategory);
            bool loadEnd = false;
            AssetsBundleManager.instance.StartDownloadPhase(() =>
            {
                loadEnd = true;
            });
            while (!loadEnd) yield return true;
        }

        // Waits one more frame before reading the prefab from the bundle.
        yield return true;
        var prizePrefab = (UnityEngine.GameObject)ResourceManager.getStaticResource(prizeAssetCategory, prizeAssetName);

        // *** TEST用 ***
        string path = "AssetBundleResource/Model/Prize/test_prizes/";
        // For these asset names, the prefab is replaced by one loaded from Resources;
        // prize20020001 loads the same prefab as prize_c0001_kokeshi.
        if (prizeAssetName == "prize_c0001")
            prizePrefab = (UnityEngine.GameObject)UnityEngine.Resources.Load(path+"c0001/prize_c0001");
        else if (prizeAssetName == "prize_c0001_kokeshi")
            prizePrefab = (UnityEngine.GameObject)UnityEngine.Resources.Load(path + "c0001/prize_c0001_kokeshi");
        else if (prizeAssetName == "prize20020001")
            prizePrefab = (UnityEngine.GameObject)UnityEngine.Resources.Load(path + "c0001/prize_c0001_kokeshi");
        else if (prizeAssetName == "prize_can04")
            prizePrefab = (UnityEngine.GameObject)UnityEngine.Resources.Load(path + "can04/prize_can04");
        else if (prizeAssetName == "prize_can05")
            prizePrefab = (UnityEngine.GameObject)UnityEngine.Resources.Load(path + "can05/prize_can05");
        else if (prizeAssetName == "prize_can06")
            prizePrefab = (UnityEngine.GameObject)UnityEngine.Resources.Load(path + "can06/prize_can06");
        // *** TEST用 ***

        if (prizePrefab == null)
        {
            // Without a prefab the coroutine stops, leaving an empty CollectionRoot.
            UnityEngine.Debug.LogWarning("PrizeCollectionMainUI.DisplayFigure: no asset prize object ("
                                            + prizeAssetCategory + ":" + prizeAssetName + ")");
            yield break;
        }
        var figure = UnityEngine.Object.Instantiate(prizePrefab) as UnityEngine.GameObject;
        figure.name = "FigureObject";
        figure.transform.position = UnityEngine.Vector3.zero;
        figure.transform.parent = root.transform;
        // The prefab must have a Rigidbody; making it kinematic keeps physics from moving the
        // figure while it is viewed.
        figure.GetComponent<UnityEngine.Rigidbody>().isKinematic = true;

        _figureController.SetZoomScale(10.0f);

        // The reset handler holds this figure: it turns the figure 180° about the up axis and
        // restores zoom 10.
        _UIBtnDic["collection_reset_view"].SetOnClick(() =>
        {
            figure.transform.rotation = UnityEngine.Quaternion.identity;
            figure.transform.Rotate(UnityEngine.Vector3.up, 180.0f);
            _figureController.SetZoomScale(10.0f);
        });
    }
}
