/*
 * Runs the crane game scene: it loads the crane, arm, rod and prize assets, restores prize
 * positions from the server, sets difficulty, sound and UI, and then uses the server's record of
 * the current player to start play, offer peeping or leave. StartRun starts Standby, which waits
 * out the footer animation and then starts the SceneInitial coroutine. Play then moves through
 * StartOwner and SendPlayStartRequest to the machine's OnResult event, which saves the board,
 * counts the prizes left and either offers a continue or ends play. Error dialogs end in Exit,
 * which lets only its first call leave the scene. Setup fills the shared state (m_currentCrane,
 * m_currentPrizes, userFreePlayCounter, canPeep, the button locks), which the dialogs and request
 * callbacks then read, while peeping runs over Photon through m_networkManager.
 */
using GeneralUI;
using LitJson;
using Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityClassExtentions;
using System;
using System.Linq;
using OpenRecJson;

/// <summary>
/// A scene singleton whose StartRun drives setup. After that, most work is driven by callbacks: API
/// request callbacks and dialog buttons call back into the methods below, so there is no single
/// linear flow.
/// </summary>
public class MainGameManager : SingletonMonoBehaviour<MainGameManager> {

    #region

    /// <summary>
    /// プレイ終了理由
    /// </summary>
    public enum ExitReason
    {
        /// <summary>
        /// ShowErrorExitDialog turns each reason into an error dialog whose OK button calls Exit.
        /// SendPlayStartRequest produces FreePlayMaxReached, OthersPlaying and ShortPrize from
        /// server error codes, and any other code becomes Default.
        /// </summary>
        Default,            // その他
        ConnectionFail,     // 通信エラー
        PeepingMaxReached,  // のぞき見上限到達
        CCUMaxReached,      // CCU上限到達
        OthersPlaying,      // 他のプレイヤーがプレイ中
        ShortPrize,         // 景品切れ
        FreePlayMaxReached, // 無料プレイ回数上限に到達
        ResourceNotFound,   // アセットが見つからない
    }

    /// <summary>
    /// プレイ通貨の種別
    /// </summary>
    public enum PlayCurrencyType
    {
         /// <summary>
         /// Passed from the start and continue dialogs into SendPlayStartRequest. Only Free changes
         /// local state there: it adds one to userFreePlayCounter when the start succeeds.
         /// </summary>
         Point = 0,    // ポイント
         Ticket,       // チケット
         Free          // 無料チケット
    }
    #endregion


    #region 変数
    /// <summary>
    /// 管理ビューネットワーク
    /// </summary>
    public MainGameNetworkManager m_networkManager;
    #endregion

    #region 変数
    /// <summary>
    /// 操作するマシン
    /// </summary>
    protected MainGameMachine _mainGameMachine;
    /// <summary>
    /// メインゲームマシンコンポーネントを参照
    /// </summary>
    public MainGameMachine mainGameMachine {
        // The machine is looked up among the children on first use and then cached. If no
        // MainGameMachine child exists, the getter returns null and searches again on every
        // access.
        get {
            if (_mainGameMachine == null) {
                _mainGameMachine = GetComponentInChildren<MainGameMachine>();
            }
            return _mainGameMachine;
        }
    }

    /// <summary>
    /// 現在の挑戦回数
    /// </summary>
    protected int currentChallengeCount;

    /// <summary>
    /// 現在のクレーンの情報
    /// </summary>
    public MCrane m_currentCrane;

    /// <summary>
    /// 現在のクレーンの景品情報
    /// 無限クレーン：景品
    /// コンプクレーン、複数クレーン：ガチャ
    /// </summary>
    public MCranePrize m_currentPrize;

    /// <summary>
    /// 現在メインでゲームしているクレーンの景品リスト取得
    /// 条件：無限クレーン
    /// </summary>
    public List<MCranePrize> m_getPrizes;

    /// <summary>
    /// Built by DataSet at each setup. SceneInitial creates one prize object per entry,
    /// GetPrizeCountRemaining returns its size for Normal and Unused cranes, and
    /// SendPlayStartRequest uses its first entry when no active prize was given.
    /// </summary>
    public List<MCranePrize> m_currentPrizes;
    /// <summary>
    /// Guards Retire so that repeated title-button presses call Exit once. SceneInitial and the
    /// start-dialog buttons clear it so the button works again after a dialog closes.
    /// </summary>
    private bool m_btnLock;
    /// <summary>
    /// Shared by the Yes and No buttons of the continue dialog so that only the first press acts.
    /// ShowContinueOrExitDialog clears it each time it opens a new dialog.
    /// </summary>
    private bool m_diagBtnLock;
    #endregion


    #region セットアップ
    /// <summary>
    /// 無料プレイ回数カウンタ
    /// </summary>
	private int userFreePlayCounter;

    /// <summary>
    /// Exit reads this when it loads the next scene: when true, a load_shop preference is saved
    /// before ContentsScene loads. The Yes buttons of the point-shortage dialogs set it.
    /// </summary>
    private bool openPointShop = false;
    /// <summary>
    /// Set by the first Exit, so a second call (a denial that already exits, then the shop choice)
    /// does not fade, upload or load the scene again.
    /// </summary>
    private bool m_isExit = false;
    /// <summary>
    /// True only when a crane is active and not private. It decides whether peeping is offered and
    /// whether StartOwner starts the network owner coroutine, and StartPeeping throws when it is
    /// false.
    /// </summary>
    private bool canPeep = false;

    /// <summary>
    /// 処理を開始する前の準備が完了した時に呼ばれるメソッド
    /// </summary>
    public override void StartRun()
    {
        // Starts the setup chain after the base preparation: Standby runs first and then starts
        // SceneInitial.
        base.StartRun();
        StartCoroutine(Standby());
    }

    /// <summary>
    /// 外部のコンポーネントの初期化チェック
    /// コンポーネント初期化が完了したら本体の初期化を開始する
    /// </summary>
    private IEnumerator Standby() {
        // Turns on the footer connecting indicator before any loading starts.
        ConnectingPanelUI.SetFooterConectingEnable(true);

        float time = 0f;
        // Waits one frame at a time, summing Time.deltaTime, until the footer animation length has
        // passed. A 0.5 second animation at 60 frames per second takes about 30 frames, and a
        // length of 0 or less skips the loop.
        while (time < ConnectingPanelUI._footerConnectingAnimTime) {
            time += Time.deltaTime;
            yield return null;
        }

        // SceneInitial runs as its own coroutine, so Standby ends here and does not wait for it.
        StartCoroutine(SceneInitial());
    }

    /// <summary>
    /// メインゲームシーンの初期化処理
    /// </summary>
    protected IEnumerator SceneInitial()
    {
        Debug.Log("SceneInitial");
        // Clears any title-button lock from an earlier press, so Retire works again during the new
        // setup.
        m_btnLock = false;

        //UnityObject data
        m_currentCrane = GlobalOptions.GetOption<MCrane>("activeCrane");
        // The crane and prize come from global options and either may be null. A null crane
        // selects the local test path throughout setup: the default machine bundle, one test prize
        // and the tutorial overlay.
        m_currentPrize = GlobalOptions.GetOption<MCranePrize>("activePrize");
        Debug.LogError(m_currentPrize);

        // Must run before the asset loading below. It builds m_currentPrizes, which both prize
        // loops iterate, and for a real crane it overwrites the crane's bundle category with
        // crane_default, which the check below then takes.
        DataSet();

        // The crane and prize steps share these three names, and a name is replaced only when a
        // record has a non-empty value. A prize with an empty field therefore inherits the value
        // from the crane or from the prize before it.
        string l_bundle_category_name = string.Empty;
        string l_bundle_name = string.Empty;
        string l_texture_name = string.Empty;

        // クレーンのアセットを取得
        if (m_currentCrane != null) {
            if (string.IsNullOrEmpty(m_currentCrane.bundle_category_name) == false) {
                l_bundle_category_name = m_currentCrane.bundle_category_name;
            }
        } else {
            l_bundle_category_name = "crane_default";
        }
        {
            // A bundle that ResourceManager already knows is used as it is. Otherwise the bundle
            // is registered, a download phase starts, and the coroutine yields every frame until
            // the completion callback sets the flag; the loop has no time limit.
            bool l_craneAssetLoaded = ResourceManager.instance.getLoadBundleData(l_bundle_category_name) != null;
            if (!l_craneAssetLoaded) {
                AssetsBundleManager.RegisterBundleDownload(l_bundle_category_name);

                bool l_loadEnd = false;
                AssetsBundleManager.instance.StartDownloadPhase(() => {
                    l_loadEnd = true;
                });
                while (!l_loadEnd) {
                    yield return true;
                }
            }
        }
        // The machine prefab is required: without it setup stops with a resource error dialog,
        // which ends in Exit.
        GameObject l_cranePrefab = (GameObject)ResourceManager.getStaticResource(l_bundle_category_name, "machine");
        if (l_cranePrefab == null) {
            ShowErrorExitDialog(ExitReason.ResourceNotFound);
            yield break;
        }
        GameObject l_craneMachine = Instantiate(l_cranePrefab);
        // Passing false keeps the prefab's local position, rotation and scale, so it is placed
        // relative to the machine object instead of keeping its world placement.
        l_craneMachine.transform.SetParent(mainGameMachine.transform, false);

        // The prize hole is searched only inside the newly created machine, and the result is null
        // if that prefab has none.
        mainGameMachine._prizeHole = l_craneMachine.GetComponentInChildren<MainGamePrizeHole>();
        //１台に複数アームをとりつける場合は、アームをアイテムとして設置するほうが良い。
        // アームのアセットを取得
        GameObject armPrefab = (GameObject)ResourceManager.getStaticResource(l_bundle_category_name, "arm");
        // The arm is required too. The rod below is optional and only logs when it is missing or
        // cannot be built.
        if (armPrefab == null) {
            Debug.LogError("MainGameManager.SceneInitial: no asset arm model");
            ShowErrorExitDialog(ExitReason.ResourceNotFound);
            yield break;
        }
        // CreateArmModel reports failure through its return value, and a false return is handled
        // the same way as a missing prefab.
        if (!mainGameMachine._armManager.CreateArmModel(armPrefab)) {
            Debug.LogError("MainGameManager.SceneInitial: create arm failed");
            ShowErrorExitDialog(ExitReason.ResourceNotFound);
            yield break;
        }
        // ロッドのアセットを取得
        GameObject rodPrefab = (GameObject)ResourceManager.getStaticResource(l_bundle_category_name, "rod");
        if (rodPrefab == null) {
            Debug.LogWarning("MainGameManager.SceneInitial: no asset rod model");
        }
        else if (!mainGameMachine._armManager.CreateRodModel(rodPrefab)) {
            Debug.LogError("MainGameManager.SceneInitial: create rod failed");
        }

        // 景品のアセットを取得
        foreach (MCranePrize l_setPrize in m_currentPrizes) {
            // This first pass only makes sure every prize bundle is present. Missing bundles are
            // downloaded one after another, and each download must call back before the next prize
            // is checked.
            if (string.IsNullOrEmpty(l_setPrize.bundle_category_name) == false) {
                l_bundle_category_name = l_setPrize.bundle_category_name;
            }
            if (string.IsNullOrEmpty(l_setPrize.bundle_name) == false) {
                l_bundle_name = l_setPrize.bundle_name;
            }
            
            if (ResourceManager.instance.getLoadBundleData(l_bundle_category_name) == null) {
                AssetsBundleManager.RegisterBundleDownload(l_bundle_category_name);

                bool l_loadEnd = false;
                AssetsBundleManager.instance.StartDownloadPhase(() => {
                    l_loadEnd = true;
                });
                while (!l_loadEnd) yield return true;
            }
        }

        // This second pass creates the prize objects once all bundles are present. The texture
        // name carries over like the other names, so a prize without its own texture reuses the
        // previous prize's texture path.
        foreach (MCranePrize l_setPrize in m_currentPrizes) {
            if (string.IsNullOrEmpty(l_setPrize.bundle_category_name) == false) {
                l_bundle_category_name = l_setPrize.bundle_category_name;
            }
            if (string.IsNullOrEmpty(l_setPrize.bundle_name) == false) {
                l_bundle_name = l_setPrize.bundle_name;
            }
            if (string.IsNullOrEmpty(l_setPrize.prize_texture) == false) {
                l_texture_name = l_setPrize.prize_texture;
            }

            GameObject prizePrefab = (GameObject)ResourceManager.getStaticResource(l_bundle_category_name, l_bundle_name);
            // For the bundle name prize_c0001, the bundle prefab is replaced with one loaded from
            // Resources at a fixed path.
            if (l_bundle_name == "prize_c0001") {
                prizePrefab = (GameObject)Resources.Load("AssetBundleResource/Model/Prize/test_prizes/c0001/prize_c0001");
            }
            // A missing prefab, or a failed CreatePrizeObject below, ends setup with the resource
            // error dialog.
            if (prizePrefab == null) {
                Debug.LogWarning(string.Format("MainGameManager.SceneInitial: no asset prize object ({0}:{1})", l_bundle_category_name, l_bundle_name));
                ShowErrorExitDialog(ExitReason.ResourceNotFound);
                yield break;
            }

            PrizeObject prize = mainGameMachine._prizeManager.CreatePrizeObject(prizePrefab,l_setPrize);
            if (prize == null) {
                Debug.LogError(string.Format("MainGameManager.SceneInitial: create prize failed ({0}:{1})", l_bundle_category_name, l_bundle_name));
                ShowErrorExitDialog(ExitReason.ResourceNotFound);
                yield break;
            }

            // Only a direct child named model is searched. Its first renderer, including inactive
            // ones, gets the downloaded texture, and prizes without such a child keep their prefab
            // material.
            Transform model = prize.transform.FindChild("model");
            if (model != null) {
                Renderer rnd = model.GetComponentInChildren<Renderer>(true);
                if (rnd != null) {
                    // Starts a separate coroutine for each prize without waiting for it, so
                    // textures may arrive after the game has started.
                    DownloadImageStart(l_texture_name,rnd);
                }
            }
        }

        // Only a real crane has saved positions. Success applies them and calls SetPrize(true),
        // failure falls back to ResetPrizePosition, and in both cases the flag lets setup
        // continue.
        if (m_currentCrane != null) {
            bool PrizeloadFinised = false;
            //景品位置データ取得
            ResetPrizeFromServerData(() => {
                PrizeloadFinised = true;
                mainGameMachine._prizeManager.SetPrize(true);

            }, () => {
                mainGameMachine._prizeManager.ResetPrizePosition();
                PrizeloadFinised = true;
            });
            // Waits frame by frame for either callback, so the code below runs after the positions
            // are applied.
            while (!PrizeloadFinised) {
                yield return null;
            }
        } else {
            // Without a crane nothing is fetched, and the coroutine only yields one frame.
            yield return true;
        }



        // クレーンの難易度設定に従って各パラメーター調整
        if (m_currentCrane != null) {
            // プッシュ開始距離
            if (!string.IsNullOrEmpty(m_currentCrane.difficulty_param_1))
            {
                // Server values are integers in hundredths, so a difficulty_param_1 of 150 gives
                // 1.5. The field is static and keeps its value after this scene. int.Parse throws
                // on a value that is not an integer, which stops this coroutine.
                MainGameControllerUI._defaultPressCacheTime = int.Parse(m_currentCrane.difficulty_param_1) / 100f;
            }
            
            // アームの重力加速度
            if (!string.IsNullOrEmpty(m_currentCrane.difficulty_param_2))
            {
                // Uses the same hundredths scale: a difficulty_param_2 of 980 passes 9.8. An empty
                // value leaves the arm manager's current gravity.
                mainGameMachine._armManager.SetArmGravity((int.Parse(m_currentCrane.difficulty_param_2) / 100f));
            }
        } else {
            // Without a crane the value 70 is passed as it is, not divided by 100.
            mainGameMachine._armManager.SetArmGravity(70f);
        }
        // Sends a request for the push-notification list. Its callback sets the controller toggle
        // later, after the cached check below has already set it once.
        UpdateCranePushList();

        // MainGameUIの生成
        if(m_currentCrane != null && m_currentCrane.CraneType == (int)MCrane.CraneTypeId.Progressive)
        {
            // Progressive cranes get the multi-prize controller, with the header count starting at
            // 0. Every other type, and the no-crane case, gets the single controller.
            CustomContents.OpenMultiGameController();
            ContentsManager.GetContent<MainGameHeaderUI>().SetGetCount(0);
        }
        else
        {
            CustomContents.OpenGameController();
        }

        // The header and controller contents opened just above are called through ContentsManager
        // here and below without null checks.
        ContentsManager.GetContent<MainGameHeaderUI>().UpdateHeaderStatus();
        // Pre-sets the toggle from a push list cached by an earlier API response. This check can
        // only turn the toggle on, and the answer from UpdateCranePushList sets the final value.
        string[] crane_push_list = ApiResponseDB.instance.GetCache<string[]>("m_crane_push_list");
        if (crane_push_list != null && crane_push_list.Length > 0 && m_currentCrane != null) {
            Debug.Log("m_currentCrane.crane_id:" + m_currentCrane.crane_id);
            for (int i = 0; i < crane_push_list.Length; i++) {
                if (crane_push_list[i].Equals(m_currentCrane.crane_id)) {
                    ContentsManager.GetContent<MainGameControllerUI>().SetPuchChangeValue(true);
                    break;
                }
            }
        } else {
            Debug.Log("crane_push_list :" + (crane_push_list != null));
            Debug.Log("m_currentCrane :" + (m_currentCrane != null));
        }
        // From here on, a change of the toggle calls OnPushChange, which sends the register or
        // cancel request.
        ContentsManager.GetContent<MainGameControllerUI>().SetOnPushChange(OnPushChange);

        // Simulation modes 1 and 2 open the simulator overlay, and a missing crane opens the
        // tutorial. Both fade in and stop here, so networking, the OnResult handler, BGM, the
        // player check and the banner are not set up in those modes.
        if (GlobalOptions.GetOption<int>("simulate", 0) == 1 || GlobalOptions.GetOption<int>("simulate",0) == 2) {
            ContentsManager.instance.ChangeContent("overlay", "content_game_simulator", null, ContentTransitionType.LeftToRight);
            FadeManager.TransitionFade(false);
            yield break;
        } else if (m_currentCrane == null) {
            // The tutorial path clears the header content before it shows the tutorial overlay.
            ContentsManager.instance.ReplaceContent("header", null);
            ContentsManager.instance.ReplaceContent("overlay", "content_game_tutorial");
            FadeManager.TransitionFade(false);
            yield break;
        }

        // マルチプレイ用コントローラーを取得
        m_networkManager = GetComponent<MainGameNetworkManager>();

        // のぞき見可否を判定
        canPeep = m_currentCrane != null && m_currentCrane.IsPrivate == false;

        // プレイ中ユーザーを表示
        SetPeepingInfoStandBy();

        // シーンの初期値設定
        mainGameMachine.PowerOnAndReset(true);

        // Subscribed once per setup, and OnDestroy removes it. Each round's result reaches
        // OnResult through this event.
        mainGameMachine.OnResult += OnResult;

        //BGM系
        string bgm = string.Empty;
        // Falls back to clip index 8 when no asset data is cached or when no clip name equals the
        // configured BGM name.
        int bgmIndex = 8;
        MCraneAssets mAsset = ApiResponseDB.instance.GetCache<MCraneAssets>("m_crane_assets");
        if (mAsset != null && mAsset.bgm != null) {
            Debug.Log("bgm =" + mAsset.bgm);
            bgm = mAsset.bgm;
            // Compares the exact clip name against each clip in the BGM list and takes the first
            // match.
            for (int i = 0; i < SoundManager.instance._bgmList._clip.Length; i++) {
                AudioClip ac = SoundManager.instance._bgmList._clip[i];
                if (ac.name.Equals(bgm)) {
                    bgmIndex = i;
                    break;
                }
            }
        } else {
            Debug.Log("mAsset != null ?" + (mAsset != null));
            Debug.Log("bgm=" + ((mAsset != null ? mAsset.bgm : null) != null));
        }

        // When the mute preference is set, the track still starts and is then paused. The chosen
        // clip is then in the source but silent, and the volume below is set in both cases.
        if (PlayerPrefs.GetInt("MusicIsMuted") == 0) {
            Debug.Log("bgmIndex=" + bgmIndex);
            SoundManager.instance.PlayBGM(bgmIndex);
        }else{

            SoundManager.instance.PlayBGM(bgmIndex);
            SoundManager.instance.BGMSource.Pause();
        }
        SoundManager.instance.BGMSource.volume = 0.78f;

        #region GET USER DATA
        // ユーザデータ取得
        var apiCraneIndex = new ApiCraneIndex();
        // The success callback only fills userFreePlayCounter with this crane's play count. If the
        // list has no entry for this crane, the counter keeps its current value. m_currentCrane is
        // set here because the no-crane path returned earlier.
        apiCraneIndex.SetOnSuccess(result => {
            if (result.t_user_free_crane_play != null) {
                // 無料プレイの回数を取得する
                var c = result.t_user_free_crane_play.FirstOrDefault(t => t.CraneId == m_currentCrane.CraneId);
                if (c != null) {
                    userFreePlayCounter = c.PlayCount;
                }
            } else {
                userFreePlayCounter = 0;
            }
        });
        apiCraneIndex.SetOnFailed(result => {
            // -1 marks a failed fetch. The check after the request ends setup with a connection
            // error, so later free-play comparisons never see -1.
            userFreePlayCounter = -1;
            Debug.LogException(
                new System.Exception("Free crane play data could not be retrieved...")
                );
        });
        apiCraneIndex.SendRequest();
        // Polls requestFinished every frame before the counter is read.
        while (!apiCraneIndex.requestFinished) {
            yield return true;
        }
        if (userFreePlayCounter == -1)
        {
            ShowErrorExitDialog(ExitReason.ConnectionFail);
            yield break;
        }
        #endregion
        // Asks the server who holds this crane, to decide between starting, resuming, peeping and
        // leaving.
        if (m_currentCrane != null)
        {
            ApiGetCranePlayer apiGetCranePlayer = new ApiGetCranePlayer();
            apiGetCranePlayer.SetData(m_currentCrane.CraneId);
            apiGetCranePlayer.SendRequest();

            while (!apiGetCranePlayer.requestFinished)
            {
                yield return true;
            }

            if (apiGetCranePlayer.GetResult() != null)
            {
             
                // PlayerUserId 0 means nobody holds the machine, so the scene only enters
                // watch-only mode. An ID equal to the current user is treated as this user's own
                // session, and any other ID is another player.
                if (apiGetCranePlayer.GetResult().PlayerUserId == 0) {
                    // 誰もやってなければそのまま始める
                    StartROM();
                } else if (apiGetCranePlayer.GetResult().PlayerUserId == UserDataManager.instance.user.UserId) {
                    // 前プレイヤーが自分だった場合
                    ShowGameStartDialog(
                        (playCurrencyType) => {
                            StartOwner(playCurrencyType);
                        },
                        () => {
                            // Declining the user's own session first reports play end to the
                            // server and then exits. If that report fails, the error dialog exits
                            // instead.
                            SendPlayEndRequest(
                                () =>
                                {
                                    Exit();
                                },
                                () =>
                                {
                                ShowErrorExitDialog();
                                }
                            );
                        }
                    );
                } else {
                    // 他の人がやってたらエラー
                    if (canPeep) {
                        // Peeping is offered only on cranes that are not private. Otherwise
                        // another player's session ends setup with the OthersPlaying error.
                        ShowStartPeepingDialog(
                            () => {
                                StartPeeping();
                            },
                            () => {
                                Exit();
                            }
                        );
                    } else {
                        ShowErrorExitDialog(ExitReason.OthersPlaying);
                    }
                }
            } else
            {
                // Only a null player result stops setup here. The branches above open their
                // dialogs and continue, so the banner and fade-in below run while those dialogs
                // wait for input.
                ShowErrorExitDialog();
                yield break;
            }

        }
        
        // Reached only with a real crane, whose ID the banner request needs.
        SetAdvertisementBanner();

        // Fades the scene in last, after the assets and the first dialogs are set up.
        FadeManager.TransitionFade(false);
    }
    #endregion

    #region スコア入力
    /// <summary>
    /// プレイ結果を受け取りサーバーに設置状態を保存する
    /// </summary>
    /// <param name="status">プレイ結果のステータス</param>
    /// <param name="gotPrize">ゲットした景品</param>
    private void OnResult(MainGameMachine.ResultStatus status, MCranePrize[] gotPrize)
    {
        // gotPrize must not be null, because its length is read here and again in SendSaveRequest.
        UnityEngine.Debug.LogFormat("OnResult({0}, {1})", status, gotPrize.Length);
        // The board is saved first, and the later steps run only in the save's success callback,
        // so a continue or an end of play always follows a stored board. A failed save shows a
        // dialog that exits.
        SendSaveRequest(() =>
        {
            // All four result kinds take the same path. The only difference comes later, when a
            // play-end report fails.
            switch (status)
            {
                case MainGameMachine.ResultStatus.GotAllPrize:
                case MainGameMachine.ResultStatus.GotPrize:
                case MainGameMachine.ResultStatus.Failure:
                case MainGameMachine.ResultStatus.FailureByTimeUp:
                    GetPrizeCountRemaining(gotPrize, (count) =>
                    {
                        UnityEngine.Debug.Log("残り景品数:" + count.ToString());
                        // When no prizes are left, play ends at once: the play-end report is sent
                        // and the scene exits, or an error dialog opens if the report fails.
                        if (count == 0)
                        {
                            SendPlayEndRequest(
                                () =>
                                {
                                    Exit();
                                },
                                () =>
                                {
                                    ShowErrorExitDialog();
                                }
                            );
                        }
                        else
                        {
                            // Otherwise the player chooses. Continuing sends a new play-start
                            // request with the chosen currency and restarts the machine on
                            // success, and leaving sends the play-end report.
                            ShowContinueOrExitDialog(
                                (playCurrencyType) =>
                                {
                                    SendPlayStartRequest(
                                        () =>
                                        {
                                            mainGameMachine.StartGame();
                                        },
                                        (reason) =>
                                        {
                                            ShowErrorExitDialog(reason);
                                        },
                                        playCurrencyType);
                                },
                                () =>
                                {
                                    SendPlayEndRequest(
                                        () =>
                                        {
                                            Exit();
                                        },
                                        () =>
                                        {
                                            // After a time-up result, a failed play-end report
                                            // still exits directly. Other results show the error
                                            // dialog, whose OK then exits.
                                            if(status == MainGameMachine.ResultStatus.FailureByTimeUp)
                                            {
                                                Exit();
                                            }
                                            else
                                            {
                                                ShowErrorExitDialog();
                                            }
                                        }
                                    );
                                }
                            );
                        }
                    }, () =>
                    {
                        ShowErrorExitDialog();
                    });
                    break;

                // Any other status skips all handling, so no dialog opens after the save.
                default:
                    // どちらでもないばあい(発生しない)
                    break;
            }
        }, () =>
        {
            // A failed save or prize request ends the play without a play-end report, because the
            // OK button only calls Exit.
            SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                "景品の取得に失敗しました\n" +
                "退出します",
                 "OK",
                 () =>
                 {
                     Exit();
                 });
        }, gotPrize);
    }

    /// <summary>
    /// プレイ結果をpostする
    /// </summary>
    private void SendSaveRequest(System.Action onSuccess, System.Action onFailure, MCranePrize[] gotPrize)
    {
        // The prize layout is serialized before the branch, so both requests carry the same
        // current board.
        string prizeStr = mainGameMachine._prizeManager.SerializePrizePosition();
        // A round that won anything goes to ApiPrizeGet with the won prize IDs, the crane's point
        // cost, ticket ID and five difficulty parameters. A round with no win only saves the
        // layout through ApiSavePrizeLocation. For example, winning two prizes sends their two
        // PrizeIds.
        if(0 < gotPrize.Length)
        {
            var prize = new ApiPrizeGet();
            string bonus_lottery_rate = string.Empty;
            // The bonus lottery rate is sent only when the active prize's crane type is Unused;
            // otherwise an empty string is sent.
            if (m_currentPrize.CraneType == (int)MCrane.CraneTypeId.Unused)
            {
                bonus_lottery_rate = m_currentPrize.bonus_lottery_rate;
            }
            prize.SetData(m_currentCrane.CraneId,
                prizeStr,
                gotPrize.Select(p => p.PrizeId).ToArray(),
                m_currentCrane.point,
                m_currentCrane.ticket_id,
                bonus_lottery_rate,
                m_currentCrane.difficulty_param_1,
                m_currentCrane.difficulty_param_2,
                m_currentCrane.difficulty_param_3,
                m_currentCrane.difficulty_param_4,
                m_currentCrane.difficulty_param_5);
            prize.SetOnSuccess((r) =>
            {
                onSuccess();
            });
            prize.SetOnFailed((r) =>
            {
                onFailure();
            });
            prize.SendRequest();
        }
        else
        {
            var save = new ApiSavePrizeLocation();
            save.SetData(m_currentCrane.CraneId, prizeStr);
            save.SetOnSuccess((r) =>
            {
                onSuccess();
            });
            save.SetOnFailed((r) =>
            {
                onFailure();
            });
            save.SendRequest();
        }
    }

    /// <summary>
    /// 残りの景品数をギットする
    /// </summary>
    /// <param name="gotPrizeList">ゲットした景品リスト</param>
    /// <param name="onSuccess">全景品取得成功時処理</param>
    /// <param name="onFailure">景品数取得失敗時処理</param>
    private void GetPrizeCountRemaining(MCranePrize[] gotPrizeList,System.Action<int> onSuccess, System.Action onFailure)
    {
        //無限クレーンの場合
        if (m_currentCrane.CraneType == (int)MCrane.CraneTypeId.Normal || m_currentCrane.CraneType == (int)MCrane.CraneTypeId.Unused)
        {
            // ゲット済みなら0、ゲット待ちの景品リストをアップデート　
            if (gotPrizeList != null && 0 < gotPrizeList.Length)
            {
                // Normal and Unused cranes answer without a request. Any won prize counts as
                // nothing left, which makes OnResult end the play.
                onSuccess(0);            
            }
            else
            {
                // With no win, the count is the size of the local prize list. Five entries give 5,
                // so OnResult offers a continue unless the list is empty.
                onSuccess(m_currentPrizes.Count);
            }
            return;
        }
        // Other crane types ask the server. The connecting indicator shows while the request runs
        // and is hidden in both callbacks.
        ConnectingPanelUI.SetConectingEnable(true);

        var detail = new ApiCraneDetail();
        detail.SetData(m_currentCrane.CraneId);
        detail.SetOnSuccess((r) =>
        {
            ConnectingPanelUI.SetConectingEnable(false);
            // Counts the server prize rows whose stock flag is 1: flags 1, 0, 1 give 2. A result
            // of 0 ends play in OnResult.
            int count = r.m_crane_3_prize.Count(p => p.InStockFlag == 1);
            onSuccess(count);
        });
        detail.SetOnFailed((r) =>
        {
            ConnectingPanelUI.SetConectingEnable(false);
            onFailure();
        });
        detail.SendRequest();
    }
    #endregion

    #region タグ操作
    /// <summary>
    /// ゲームを終了する
    /// ※リモートプレイが終了した時にも使用する
    /// </summary>
    public void Exit()
    {
        if (m_isExit) {
            return;
        }
        // The flag is set before any dialog or fade starts, so a call made while the upload dialog
        // is open is also ignored.
        m_isExit = true;
        //　終了時に次回リロード時の情報を保持する
        if (0 < m_getPrizes.Count) {
            // When prizes were won, they are stored in a global option together with a room index
            // of 0, and a history action is registered that opens the prize screen.
            GlobalOptions.AddOption("getPrizes", m_getPrizes.ToArray());
            GlobalOptions.AddOption("PrevRoomIndex", 0);
            CustomContents.SetLastPageActionHistory(() =>
            {
                CustomContents.OpenGetPrize();
            });
        }

        // The fade and the scene load run inside this callback, so an upload dialog, if one is
        // shown, must be answered before the scene changes.
        OpenUploadMovieDialogIfRecorded(() =>
        {
            // シーン切り替え開始
            FadeManager.TransitionFade(true, () => {
                // Both branches load ContentsScene. The shop branch first stores load_shop in
                // PlayerPrefs.
                if (openPointShop) {
                    PlayerPrefs.SetString("load_shop", "true");
                    Application.LoadLevel("ContentsScene");
                } else {
                    Application.LoadLevel("ContentsScene");
                }
                FadeManager.TransitionFade(false);
            });
        });
    }

    /// <summary>
    /// 録画が実行されていたら、アップロードダイアログを出す
    /// </summary>
    /// <param name="onEnd">ダイアログを閉じた時に呼ばれる関数</param>
    void OpenUploadMovieDialogIfRecorded(System.Action onEnd)
    {
        // 録画中かつ一個も景品をゲットできてない時、録画&投稿ダイアログ表示
        if (CaptureController.Instance.IsRecording && SingletonMonoBehaviour<MainGameManager>.instance.m_getPrizes.Count == 0)
        {
            // The upload dialog appears only while recording runs and nothing was won, and
            // recording is stopped first. Both dialog choices call onEnd, the first after showing
            // the video view, so Exit continues whichever choice is made.
            CaptureController.Instance.StopRecording();
            CaptureController.Instance.OpenCaptureDialog(() =>
            {
                CaptureController.Instance.ShowVideoView();
                onEnd();
            }, () =>
            {
                onEnd();
            });
        }
        else
        {
            onEnd();
        }
    }
    #endregion

    #region ゲームスタート
    /// <summary>
    /// ゲームスタート時処理
    /// </summary>
    public void StartOwner(PlayCurrencyType playCurrencyType)
    {
        //ここで挑戦回数をリセット
        currentChallengeCount = 0;
        // 景品の位置を保存していた物に戻す
        ResetPrizeFromServerData( () =>
        {
            // Positions are reloaded from the server before the start request, so the board
            // matches the saved layout. Because the challenge count was just reset, the first
            // request carries 1. If the reload fails, no start request is sent and the error
            // dialog exits.
            SendPlayStartRequest(
                () =>
                {
                    // 操作するマシンを有効化してゲームを開始する
                    mainGameMachine.ActivateMachine();
                    //のぞき見対策用のデータセットを初期化
                    InitRoomData();

                    // タイマーをリセットして開始
                    var timer = ContentsManager.GetContent<MainGameControllerUI>().Timer;
                    // The timer restarts from its current unixTime with the crane's time limit.
                    // SendPlayStartRequest has already done the same in its success callback, just
                    // before this block runs.
                    timer.SetTimer(timer.unixTime, m_currentCrane.LimitSec);

                    // Only cranes that allow peeping start the network owner coroutine, which gets
                    // the user, category and crane IDs.
                    if (canPeep)
                    {
                        m_networkManager.StartOwnerCoroutine(UserDataManager.instance.user.UserId, m_currentCrane.CraneCategoryId, m_currentCrane.CraneId);
                    }
                    mainGameMachine.StartGame();

                    // Recording starts only when CaptureController has it enabled. The video gets
                    // a title with the crane's display ID and is tagged with the user's ID and
                    // name.
                    if (CaptureController.Instance.IsRecordEnabled)
                    {
                        Debug.Log("録画を開始します");
                        // 録画する
                        var title = string.Format("【神の手】プレイ　台番号{0}", m_currentCrane.crane_display_id);
                        Debug.Log(title);
                        CaptureController.Instance.SetVideoInfo(title, UserDataManager.instance.user.UserId, UserDataManager.instance.user.Name);
                        CaptureController.Instance.StartRecording();
                    }
                    else
                    {
                        Debug.Log("録画設定OFFのため録画を開始しませんでした");
                    }
                    
                    // The header switches to the in-play message after the machine has started.
                    SetPeepingInfoPlaying();
                },(reason) =>
                {
                    // Only an OthersPlaying failure on a crane that allows peeping offers peeping.
                    // Every other reason, including OthersPlaying on a private crane, goes to the
                    // error dialog that exits.
                    if (reason == ExitReason.OthersPlaying && canPeep)
                    {
                        SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton(string.Empty,
                        "他のユーザーが既にプレイしています\n" +
                        "のぞき見をしますか？",
                        "はい",
                        () =>
                        {
                            StartPeeping();
                        },
                        "退室",
                        () =>
                        {
                            Exit();
                        }, false);
                    }
                    else
                    {
                        ShowErrorExitDialog(reason);
                    }
                }, playCurrencyType);
        }, () =>
        {
            ShowErrorExitDialog();
        });
    }

    /// <summary>
    /// Watch-only mode: powers the machine on and resets it without calling ActivateMachine, and
    /// shows the standby header message. It is used when nobody holds the crane and when a peeper
    /// declines a free machine.
    /// </summary>
    public void StartROM()
    {
        // シーンの初期値設定
        mainGameMachine.PowerOnAndReset(true);
        SetPeepingInfoStandBy();
    }

    private void StartPeeping()
    {
        // 万が一のぞき見できない台がここにきたらエラー
        if (canPeep == false)
        {
            // Callers check canPeep before calling, so reaching this line on a private crane
            // throws instead of joining.
            throw new System.Exception("この台はのぞき見できません");
        }

        // のぞき見状態にセットする
        mainGameMachine.PeepingMachine();
        SetPeepingInfoPlaying();

        // room_user_max is parsed on each call and passed to the peeping coroutine. The error
        // callback receives an ExitReason and shows the matching exit dialog.
        m_networkManager.StartPeepingCoroutine(UserDataManager.instance.user.UserId, m_currentCrane.CraneCategoryId, m_currentCrane.CraneId, int.Parse(m_currentCrane.room_user_max),
            (reason) => {
                ShowErrorExitDialog(reason);
        }, () => {
            // Runs when the machine becomes free. The header returns to standby, and the user can
            // take over through the normal start dialog, where declining exits, or answer no and
            // go back to watch-only mode.
            SetPeepingInfoStandBy();
            // ゲーム再開始
            SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton(string.Empty,
                "台が空きました。プレイしますか？",
                "はい",
                () => {
                    // プレイする
                    ShowGameStartDialog((playCurrencyType) => {
                        StartOwner(playCurrencyType);
                    }, () => {
                        // キャンセルしたら退室
                        Exit();
                    });

                }, "いいえ",
                () =>
                {
                    // ROMに戻る
                    StartROM();

                }, false);
        });
    }
    #endregion

    #region 毎時処理
    /// <summary>
    /// 毎フレーム行われる処理
    /// </summary>
    public override void UpdateRun()
    {
        // Runs every frame and returns early until the controller UI content exists, which
        // SceneInitial opens.
        base.UpdateRun();

        var content = ContentsManager.GetContent<MainGameControllerUI>();
        if (content == null)
        {
            return;
        }
        
        // のぞき見人数が更新されているので更新
        if (m_networkManager != null && PhotonNetwork.inRoom) {
            // The count is shown only to a peeper or to the Photon room owner, and only while at
            // least one peeper is present. In every other case the display is hidden each frame.
            if (m_networkManager.isPeepingUser || PhotonUtil.IsOwner(PhotonNetwork.player, PhotonNetwork.room)) {
                int peepingPlayerCount = PhotonUtil.GetPeepingPlayerCount(PhotonNetwork.room);
                if(0 < peepingPlayerCount)
                {
                    // room_user_max is parsed on every frame that shows a count and serves as the
                    // upper bound, for example 3 peepers out of 10.
                    content.SetPeepingCount(true, peepingPlayerCount, int.Parse(m_currentCrane.room_user_max));
                    return;
                }
            }
        }
        content.SetPeepingCount(false, 0, 0);
    }
    #endregion

    #region 内部処理


    /// <summary>
    /// サーバーに保存してある景品の位置情報を再取得し、生成している景品のpositionに設定する
    /// </summary>
    ///------------------------------------------------------------------------
    private void ResetPrizeFromServerData(System.Action onFinish,System.Action onField) {
        //get settings
        ApiGetPrizeLocation api = new ApiGetPrizeLocation();
        // m_currentCrane must be set; both callers run only with a real crane.
        api.SetData(m_currentCrane.CraneId);
        api.SetOnSuccess(result =>{
            // Prize bodies are set kinematic before positions are written, and this method does
            // not set them back.
            mainGameMachine.SetIsKinematic(true);
            // An empty or missing saved layout falls back to the default positions and still calls
            // onFinish, so callers see the same outcome in both cases.
            if (result == null || string.IsNullOrEmpty(result.prize_location)) {
                mainGameMachine._prizeManager.ResetPrizePosition();
            } else {
                mainGameMachine._prizeManager.DeserializePrizePosition(result.prize_location);
            }
            if (onFinish != null) {
                onFinish();
            }
        });
        api.SetOnFailed(result =>
        {
            // Failure calls only onField and changes no positions. Either callback may be null.
            if(onField != null)
            {
                onField();
            }
        });
        api.SendRequest();
    }





    /// <summary>
    /// ゲーム開始の確認画面を出す
    /// </summary>
    public void ShowGameStartDialog(System.Action<PlayCurrencyType> OnAgree, System.Action OnDenial)
    {
        // Each decision below reads m_currentCrane, userFreePlayCounter and the user's points and
        // tickets as they are when the dialog opens.
        int usePoint = 0;
        int freePlayMax = 0;
        bool showTicket = false;
        bool payTicket = false;

        if (m_currentCrane != null)
        {
            // point is a string, and int.Parse throws if it is not an integer.
            usePoint = int.Parse(m_currentCrane.point);
            freePlayMax = m_currentCrane.FreePlayMax;

            if (m_currentCrane.TicketId != 0)
            {
                showTicket = true;
            }
        }

        // A ticket is charged only when the crane has a ticket ID and no free plays are
        // configured.
        if (freePlayMax <= 0)
        {
            if (showTicket)
            {
                payTicket = true;
            }
        }

        // Even then, payment falls back to the point path when the user has no ticket of that ID
        // or an amount below 1.
        TUserTicket haveTicketData = null;
        if (payTicket)
        {
            // 必要なチケット情報を取得
            haveTicketData = UserDataManager.instance.GetUserTicket(m_currentCrane.TicketId);
            // ユーザーがチケットを持っていない場合
            if (haveTicketData == null || 1 > haveTicketData.Amount)
            {
                payTicket = false;
            }
        }


        // The point path also covers free cranes and cranes whose ticket the user cannot pay with.
        if (!payTicket)
        {
            // 無料クレーンの場合
            if (usePoint == 0)
            {
                // A zero-cost crane with a ticket ID that was not paid by ticket is refused. A
                // ticket crane with free plays configured also ends up here.
                if (showTicket)
                {
                    // チケット未所持
                    SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("チケット不足",
                        string.Format("チケットが足りません", haveTicketData == null ? "チケット" : haveTicketData.GetMTicket().name),
                        "はい",
                        () =>
                        {
                            m_btnLock = false;
                            OnDenial();
                        }
                    );
                    return;
                }
                else
                {
                    // Free plays are refused once the counter reaches the crane's maximum. With
                    // FreePlayMax 3, a counter of 3 is refused and 2 is allowed, and with
                    // FreePlayMax 0 every free play is refused.
                    if (userFreePlayCounter >= freePlayMax)
                    {
                        // 無料プレイ回数上限
                        SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("無料プレイ回数上限",
                            "無料プレイ回数上限に達しました\n回数は4時にリセットされます",
                            "はい",
                            () =>
                            {
                                m_btnLock = false;
                                OnDenial();
                            }
                        );
                        return;
                    }
                }
            }
            else
            {
                // ポイントの足りない時
                if (usePoint > UserDataManager.instance.user.Point)
                {
                    // With too few points the user can go to the shop, which exits with the shop
                    // flag set, or decline, which only calls OnDenial.
                    SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton("Pt残高不足",
                    "Pt購入画面に移動しますか？",
                    "はい",
                    () =>
                    {
                        m_btnLock = false;
                        // The shop flag has to be set before Exit, because Exit reads it when it
                        // loads the next scene, and a denial that exits calls Exit itself.
                        openPointShop = true;
                        OnDenial();
                        Exit();
                    },
                    "いいえ",
                    () =>
                    {
                        OnDenial();
                    }, false);
                    return;
                }
            }

            string ticketTitle = "Pt使用確認";
            string ticketMsg = string.Format("{0}Pt使用してプレイしますか？", usePoint);
            // A zero cost only changes the dialog text. Confirming passes Free when the cost is
            // zero and Point otherwise.
            if (usePoint == 0)
            {
                // Logs the free plays left: a maximum of 3 with 1 used gives 2.
                Debug.Log(string.Format("Free games remaining: {0}", freePlayMax - userFreePlayCounter));
                ticketTitle = "無料プレイ可能";
                ticketMsg = string.Format("無料プレイしますか？");
            }


            // The confirm dialog's buttons clear the title-button lock before they hand control
            // back.
            SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton(ticketTitle,
                ticketMsg,
                "はい",
                () =>
                {
                    m_btnLock = false;
                    OnAgree(usePoint == 0 ? PlayCurrencyType.Free : PlayCurrencyType.Point);
                },
                "いいえ",
                () =>
                {
                    m_btnLock = false;
                    OnDenial();
                }, false);
            return;
        }
        else
        {

            // The ticket confirmation shows the ticket's name and the amount held. Yes hands
            // Ticket to OnAgree and then refreshes only the header's ticket count.
            SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton("チケット使用確認",
                        string.Format("{0}を\n１枚消費してプレイしますか？\n\n<color=red>所持数：{1}枚</color>",
                                            haveTicketData.GetMTicket().name,
                                            haveTicketData.amount
                                            ),
                        "はい",
                        () =>
                        {
                            m_btnLock = false;
                            OnAgree(PlayCurrencyType.Ticket);
                            // ヘッダーのみチケット数を更新する        
                            ContentsManager.GetContent<MainGameHeaderUI>().UpdateTicketCountPostConsumption();
                        },
                        "いいえ",
                        () =>
                        {
                            m_btnLock = false;
                            OnDenial();
                        }, false);
        }
    }


    /// <summary>
    /// エラー処理の後に退出をする
    /// 理由に応じたダイアログを表示する
    /// </summary>
    private void ShowErrorExitDialog(ExitReason reason = ExitReason.Default)
    {
        // Every case, including Default, opens a one-button dialog whose OK calls Exit.
        // PeepingMaxReached and CCUMaxReached share the same text.
        switch(reason)
        {
            // プレイ中の人がいる場合
            case ExitReason.OthersPlaying:
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                "他のユーザーがプレイ中のため\n" +
                "ゲームを開始できません\n" +
                "退出します",
                 "OK",
                 () =>
                 {
                     Exit();
                 });
                break;

            // 通信エラーの場合
            case ExitReason.ConnectionFail:
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                "通信エラーが発生しました\n" +
                "退出します",
                 "OK",
                 () =>
                 {
                     Exit();
                 });
                break;
            // CCU上限到達
            case ExitReason.CCUMaxReached:
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                "満員です。またあとできてね。",
                 "OK",
                 () =>
                 {
                     Exit();
                 });
                break;

            // のぞき見上限到達
            case ExitReason.PeepingMaxReached:
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                "満員です。またあとできてね。",
                 "OK",
                 () =>
                 {
                     Exit();
                 });
                break;

            // リソースエラー
            case ExitReason.ResourceNotFound:
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                "リソースが見つかりません\n" +
                "退出します",
                 "OK",
                 () =>
                 {
                     Exit();
                 });
                break;

            // 景品切れ
            case ExitReason.ShortPrize:
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                "景品の在庫がありません\n" +
                "退出します",
                 "OK",
                 () =>
                 {
                     Exit();
                 });
                break;

            // 無料プレイ回数上限
            case ExitReason.FreePlayMaxReached:
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                    "無料プレイ回数上限に達しました\n" +
                    "回数は4時にリセットされます",
                     "OK",
                     () =>
                     {
                         Exit();
                     });
                break;


            ///その他
            default:
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("エラー",
                "エラーが発生しました\n" +
                "退出します",
                 "OK",
                 () =>
                 {
                     Exit();
                 });
                break;
        }
       
    }

    /// <summary>
    /// のぞき見を開始するかの確認ダイアログを出す
    /// </summary>
    private void ShowStartPeepingDialog(System.Action onYes, System.Action onNo)
    {
        // A thin wrapper over a two-button dialog; SceneInitial passes StartPeeping and Exit.
        SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton(string.Empty,
                "プレイが開始されました。\n" +
                "のぞき見をしますか？",
                "はい",
                () =>
                {
                    onYes();
                },
                "退室",
                () =>
                {
                    onNo();
                }, false);
    }


    /// <summary>
    /// 続ける（OR終了する）確認のダイアログを出す
    /// </summary>
    /// <param name="onContinue">続ける</param>
    /// <param name="onExit">終了する</param>
    private void ShowContinueOrExitDialog(System.Action<PlayCurrencyType> onContinue, System.Action onExit)
    {
        // Makes the same payment choice as ShowGameStartDialog but offers continuing through a
        // countdown dialog. Its refusal dialogs call onExit, which in OnResult sends the play-end
        // report before leaving.
        int usePoint = 0;
        int freePlayMax = 0;
        bool showTicket = false;
        bool useTicket = false;
        // Cleared for each new dialog, so the lock from the previous continue does not block this
        // one.
        m_diagBtnLock = false;

        if (m_currentCrane != null)
        {
            usePoint = int.Parse(m_currentCrane.point);
            freePlayMax = m_currentCrane.FreePlayMax;
            if (m_currentCrane.TicketId != 0)
            {
                showTicket = true;
            }
        }

        // A ticket is used only when the crane has a ticket ID, no free plays are configured and
        // the user holds at least one.
        if (freePlayMax <= 0)
        {
            if (showTicket)
            {
                useTicket = true;
            }
        }

        TUserTicket ticketData = null;
        if (useTicket)
        {
            // 必要なチケット情報を取得
            ticketData = UserDataManager.instance.GetUserTicket(m_currentCrane.TicketId);
            // ユーザーがチケットを持っていない場合
            if (ticketData == null || 1 > ticketData.Amount)
            {
                useTicket = false;
            }
        }

        DialogContentContinueCountdown count;
        if (!useTicket)
        {
            // ポイントも持ってなくて、チケットも使えない
            if (usePoint == 0)
            {
                // 無料プレイでチケットのある台はチケット切れ
                if (showTicket)
                {
                    // A zero-cost ticket crane that the user cannot pay for ends the session
                    // through onExit.
                    SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("チケット不足",
                    "チケットが足りません",
                    "はい",
                    () =>
                    {
                        onExit();
                    });
                    return;
                }
                else
                {
                    // When free plays are used up, for example FreePlayMax 3 with a counter of 3,
                    // the shop question is shown. Both answers call onExit, and Yes also sets the
                    // shop flag, which Exit reads when it loads the next scene.
                    if (userFreePlayCounter >= freePlayMax)
                    {
                        // 無料プレイ回数上限
                        SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton("Pt残高不足",
                        "Pt購入画面に移動しますか？",
                        "はい",
                        () =>
                        {
                            openPointShop = true;
                            onExit();
                            return;
                        },
                        "いいえ",
                        () =>
                        {
                            onExit();
                        }, false);
                        return;
                    }
                }

                // ポイントの足りない時
                if (usePoint > UserDataManager.instance.user.Point && 0 < m_getPrizes.Count)
                {
                    SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("Pt残高不足",
                    "Ptがたりないため、\n" +
                    "獲得景品の確認に移ります。",
                    "はい",
                     () =>
                     {
                         onExit();
                     });
                    return;
                }
            }
            else
            {
                // ポイントの足りない時
                if (usePoint > UserDataManager.instance.user.Point)
                {
                    // Points short ends the play whether or not prizes were won; no paid continue is
                    // offered.
                    SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("通信エラー",
                    "Ptがたりないため、\n" +
                    "獲得景品の確認に移ります。",
                    "はい",
                     () =>
                     {
                         onExit();
                     });
                    return;
                }
            }

            // 無料クレーンか、ポイント使って連続プレイする時
            count = DialogContentBase.CreateDialog<DialogContentContinueCountdown>(string.Empty);
            // The dialog base is fetched from the countdown content, so the buttons can close that
            // same dialog.
            DialogBase dialog = count.GetDialogBase();

            // ゲーム終了する時
            count.SetOnCompleteAction(() =>
            {
                onExit();
            });
            // If the countdown completes without a choice, onExit runs, the same as pressing No.
            count.SetCountDown(m_currentCrane.CraneType);//最初のディレイをタイプによって分ける
            // The content shows free or point usage with the point cost, for example POINT with
            // 100.
            count.SetDialogContent((usePoint == 0 ? UsageType.FREE : UsageType.POINT), usePoint);
            dialog.SetTwoButton("連続プレイ確認", string.Empty,
                    "はい",
                    () =>
                    {
                        // The first press wins: once either button sets the lock, later presses of
                        // Yes or No return without acting.
                        if(m_diagBtnLock)
                        {
                            return;
                        }
                        m_diagBtnLock = true;
                        // onContinue runs before the dialog is closed.
                        onContinue(usePoint == 0 ? PlayCurrencyType.Free : PlayCurrencyType.Point);

                        SingletonMonoBehaviour<DialogManager>.instance.CloseDialog(dialog);
                    },
                "いいえ",
                    () =>
                    {
                        if (m_diagBtnLock)
                        {
                            return;
                        }
                        m_diagBtnLock = true;
                        onExit();
                        SingletonMonoBehaviour<DialogManager>.instance.CloseDialog(dialog);
                    }
                );
        }
        else
        {
            // 連続プレイをチケットで行う
            count = DialogContentBase.CreateDialog<DialogContentContinueCountdown>(string.Empty);
            // In the ticket branch the countdown is started explicitly, and the content shows one
            // normal ticket.
            count.SetOnCompleteAction(onExit);
            DialogBase dialog = count.GetDialogBase();
            count.StartCountDown();

            count.SetDialogContent(UsageType.NORMAL_TICKET, 1);

            dialog.SetTwoButton("チケット使用確認", string.Empty,
                    "はい",
                    () =>
                    {
                        if(m_diagBtnLock)
                        {
                            return;
                        }
                        m_diagBtnLock = true;
                        // Yes continues with Ticket, closes the dialog and then refreshes only the
                        // header's ticket count.
                        onContinue(PlayCurrencyType.Ticket);

                        SingletonMonoBehaviour<DialogManager>.instance.CloseDialog(dialog);
                        // ヘッダーのみチケット数を更新する        
                        ContentsManager.GetContent<MainGameHeaderUI>().UpdateTicketCountPostConsumption();


                    },
                "いいえ",
                    () =>
                    {
                        if (m_diagBtnLock)
                        {
                            return;
                        }
                        m_diagBtnLock = true;
                        onExit();
                        
                        SingletonMonoBehaviour<DialogManager>.instance.CloseDialog(dialog);
                    }
                );
        }
    }

    /// <summary>
    /// プレイスタート通知のポストを行う
    /// </summary>
    public void SendPlayStartRequest(System.Action onSuccess, System.Action<ExitReason> onFailure, PlayCurrencyType playCurrencyType)
    {

        if (m_currentPrize == null)
        {
            // Without an active prize, the first entry of m_currentPrizes is used, and an empty
            // list throws here.
            m_currentPrize = m_currentPrizes[0];
        }
        if (m_currentCrane != null && m_currentPrize != null)
        {
            // The next challenge number is computed now but stored only on success. A failed
            // request leaves the count unchanged, so a retry sends the same number: starting from
            // 0, the first request sends 1.
            int nextChallengeCount = currentChallengeCount + 1;
            var request = new ApiPlayStart();
            // For Unused-type prizes the prize ID is set to 0 on m_currentPrize itself, so later
            // requests keep sending 0.
            if (m_currentPrize.CraneType == (int)MCrane.CraneTypeId.Unused)
            {
                m_currentPrize.prize_id = "0";
            }
            request.SetStartData(m_currentCrane.CraneId, m_currentPrize.PrizeId, nextChallengeCount);
            request.SetOnSuccess((result) =>
            {
                CustomContents.UpdateHeaderStatus();
                // Only after success do the challenge count and, for Free plays,
                // userFreePlayCounter move forward, for example from 1 to 2.
                currentChallengeCount = nextChallengeCount;

                if (playCurrencyType == PlayCurrencyType.Free)
                {
                    userFreePlayCounter++;
                }

                // タイマーをリセットして開始
                var timer = ContentsManager.GetContent<MainGameControllerUI>().Timer;
                // The timer restart and wait voice happen before onSuccess, so the caller starts
                // the machine with a fresh timer.
                timer.SetTimer(timer.unixTime, m_currentCrane.LimitSec);
                SoundManager.instance.PlayVoice(SoundManager.VoiceType.WAIT);

                // The exit button is disabled only when a success callback was given, and only
                // after that callback has run.
                if (onSuccess != null)
                {
                    onSuccess();

                    // タイトルボタンを押せなくする
                    ContentsManager.GetContent<MainGameHeaderUI>().DisableExitButton();
                }
            });
            request.SetOnFailed((result) =>
            {

                if (onFailure != null)
                {
                    int code = 0;
                    // err_cd is parsed with TryParse, so a missing or non-numeric code becomes 0
                    // and goes through the same switch. Codes not listed become Default.
                    int.TryParse(result.err_cd, out code);
                    switch (code)
                    {
                        //無料最大数
                        case (int)PlayStartErrorCancelType.FREE_MAX:
                            onFailure(ExitReason.FreePlayMaxReached);
                            break;
                        //誰かプレイしてる
                        case (int)PlayStartErrorCancelType.ANYONE_PLAYING:
                            onFailure(ExitReason.OthersPlaying);
                            break;
                        // 景品詰め間違い
                        case (int)PlayStartErrorCancelType.SHORT_PRIZE_COUNT:
                            onFailure(ExitReason.ShortPrize);
                            break;
                        default:
                            onFailure(ExitReason.Default);
                            break;
                    }
                }
            });
            request.SendRequest();
        }
        else
        {
            // Without a crane or prize, no request is sent, an error is logged and onSuccess runs
            // directly.
            Debug.LogError("なんでここ来た");
            if (onSuccess != null)
            {
                onSuccess();
            }
        }
    }

    /// <summary>
    /// プレイ終了通知のポストを行う
    /// </summary>
    private void SendPlayEndRequest(System.Action onSuccess, System.Action onFailure)
    {
        // Sends the end report and, without waiting for the answer, tells peers the play ended,
        // stops the owner coroutine, leaves the Photon room and sends a push request for this
        // crane.
        var request = new ApiPlayEnd();
        ApiPlayEnd.Status status = mainGameMachine.endStatus;
        // An end status of NoInput is reported as Retire, and every other status is sent
        // unchanged.
        if (status == ApiPlayEnd.Status.NoInput) {
            status = ApiPlayEnd.Status.Retire;
        }//途中退場であってそれ以外じゃない場合はリタイヤとする
        // m_currentCrane must be set; both callers reach here only with a real crane.
        request.SetEndData(m_currentCrane.CraneId, status);
        request.SetOnSuccess((result) => {
            Debug.Log("SetOnSucess");
            if (onSuccess != null) {
                onSuccess();
            }

        });
        // onFailure is called without a null check, unlike onSuccess, so callers must pass one.
        request.SetOnFailed((result) => {
            onFailure();
        });
        request.SendRequest();

        // m_networkManager is assigned only on SceneInitial's real-crane path, so this code relies
        // on that step having run.
        m_networkManager.SendPlayEndToOthers();
        m_networkManager.StopOwnerCoroutine();
        PhotonNetwork.LeaveRoom();

        // 対象クレーンにチェックしてる人数を計る
        var reqSendPus = new ApiSendPush();
        // This push request has no callbacks, so its outcome is not checked.
        reqSendPus.SetData(m_currentCrane.CraneId);
        reqSendPus.SendRequest();

    }

    #endregion

    #region 不定期通信
    /// <summary>
    /// タイトルボタンが押された場合の処理
    /// </summary>
    public void Retire()
    {
        if (m_btnLock)
        {
            return;
        }
        m_btnLock = true;
        Exit();
    }

    /// <summary>
    /// のぞき見をするかを決める
    /// 待機中
    /// </summary>
    private void SetPeepingInfoStandBy()
    {
        // Without a crane there is no display ID to show, so nothing changes.
        if(m_currentCrane == null)
        {
            return;
        }

        var content = ContentsManager.GetContent<MainGameHeaderUI>();
        if (content != null)
        {
            content.SetPeepingInfo(false, string.Format("台番号{0}はプレイ可能です", m_currentCrane.crane_display_id));
        }
        Debug.Log("SetPeepingInfoStandBy");
    }

    /// <summary>
    /// のぞき見をするかを決める
    /// プレイ中
    /// </summary>
    private void SetPeepingInfoPlaying()
    {
        // Unlike the standby version, this needs m_currentCrane to be set. It is called only after
        // play or peeping has started.
        var content = ContentsManager.GetContent<MainGameHeaderUI>();
        if (content != null)
        {
            content.SetPeepingInfo(true, string.Format("台番号{0}はプレイ中です", m_currentCrane.crane_display_id));
        }
    }

    /// <summary>
    /// 押しっこ通知の設定
    /// </summary>
    public void UpdateCranePushList()
    {
        // Fetches the push list from the server and sets the controller toggle to whether the
        // current crane's ID is in it. It is called during setup and after each successful
        // register or cancel.
        var request = new ApiGetCranePushList();
        request.SetOnSuccess((result) =>
        {
            bool isEditable = false;
            string[] crane_push_list = result.crane_push_list;
            if (crane_push_list != null && crane_push_list.Length > 0 && m_currentCrane != null)
            {
                Debug.Log("m_currentCrane.crane_id:" + m_currentCrane.crane_id);
                for (int i = 0; i < crane_push_list.Length; i++)
                {
                    if (crane_push_list[i].Equals(m_currentCrane.crane_id))
                    {
                        isEditable = true;
                        break;
                    }
                }
            }
            else {
                Debug.Log("crane_push_list :" + crane_push_list != null);
                Debug.Log("m_currentCrane :" + m_currentCrane != null);
            }
            // No failure callback is set, so a failed request leaves the toggle as it was.
            ContentsManager.GetContent<MainGameControllerUI>().SetPuchChangeValue(isEditable);
        });
        request.SendRequest();
    }

    /// <summary>
    /// Called by the controller toggle. It counts this crane's ID in the cached push list, then
    /// registers or cancels through the API. If a request fails, the toggle flips back and an error
    /// dialog opens.
    /// </summary>
    public void OnPushChange(bool value)
    {
        Debug.Log("OnPushChange");
        // A null cached list counts as no registrations; a list holding two other crane IDs gives
        // a count of 0.
        string[] pushList = ApiResponseDB.instance.GetCache<string[]>("m_crane_push_list");
        int count = 0;
        if(pushList != null)
        {
            for (int i = 0; i < pushList.Length; i++)
            {
                string crane_id = pushList[i];
                if (crane_id.Equals(m_currentCrane.crane_id))
                {
                    count++;
                }
            }
        }
        
        if (value)
        {
            // Turning on a crane that is already registered only shows a notice and turns the
            // toggle back on.
            if (0 < count)
            {
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("注意",
                            "すでに通知登録されている台です",
                     "はい", () =>
                     {
                         ContentsManager.GetContent<MainGameControllerUI>().SetPuchChangeValue(true);
                     });
                return;
            }
            else if (pushList != null && pushList.Length > 2) {
                // With three or more entries, Length > 2 holds, so a further registration is
                // refused and the toggle is turned back off.
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("注意",
                            "通知登録は3台までです",
                     "はい", () =>
                     {
                         ContentsManager.GetContent<MainGameControllerUI>().SetPuchChangeValue(!value);
                     });
                return;
            }


            // On success of the register request, the list is fetched from the server again, and
            // that answer sets the toggle.
            var request = new ApiSaveCranePush();
            request.SetData(m_currentCrane.CraneId);
            request.SetOnSuccess((result) => {
                UpdateCranePushList();
            });
            request.SetOnFailed((result) => {
                ContentsManager.GetContent<MainGameControllerUI>().SetPuchChangeValue(!value);
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("通信エラー",
                "通信に失敗しました\n" +
                "通信環境をお確かめください",
                 "はい", null);
            });
            request.SendRequest();
        }
        else
        {
            // Turning off sends a cancel without checking the cached list.
            var request = new ApiCancelCranePush();
            request.SetData(m_currentCrane.CraneId);
            request.SetOnSuccess((result) => {
                UpdateCranePushList();
            });
            request.SetOnFailed((result) => {
                ContentsManager.GetContent<MainGameControllerUI>().SetPuchChangeValue(!value);
                SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("通信エラー",
                "通信に失敗しました\n" +
                "通信環境をお確かめください",
                 "はい", null);
            });
            request.SendRequest();
        }


    }

    #endregion


    /// <summary>
    /// データセットを行う
    /// </summary>
    private void DataSet()
    {

        {
            // Both lists are created anew on each call, so prizes won during an earlier setup are
            // dropped.
            m_currentPrizes = new List<MCranePrize>();
            m_getPrizes = new List<MCranePrize>();
        }

        // 景品情報取得テスト用
        if (GlobalOptions.GetOption<int>("simulate",0) == 2)
        {
            // Simulation mode 2 builds 30 test prizes from these fixed poses. The pos and rot
            // lists must each keep 30 entries to match the loop bound below, or indexing throws.
            List<Vector3> pos = new List<Vector3>();
            pos.Add(new Vector3(-0.97111f, -2.26993f, -0.50912f));
            pos.Add(new Vector3(-3.10882f, -2.27f, 2.53915f));
            pos.Add(new Vector3(-2.58878f, -2.27f, 1.01153f));
            pos.Add(new Vector3(-0.66763f, -2.26243f, -2.84734f));
            pos.Add(new Vector3(1.31918f, -2.27006f, 3.10471f));
            pos.Add(new Vector3(2.63548f, -2.26812f, 1.30636f));
            pos.Add(new Vector3(0.47403f, -2.27005f, 0.95007f));
            pos.Add(new Vector3(-0.87921f, -2.07199f, 3.08872f));
            pos.Add(new Vector3(-3.11943f, -2.27003f, -3.11754f));
            pos.Add(new Vector3(-2.79879f, -2.2698f, -1.34784f));
            pos.Add(new Vector3(-1.74632f, -0.39122f, 2.03737f));
            pos.Add(new Vector3(0.08392f, -0.67349f, 2.44111f));
            pos.Add(new Vector3(1.96964f, -0.77118f, 0.76452f));
            pos.Add(new Vector3(3.17091f, -2.14428f, 3.24726f));
            pos.Add(new Vector3(-1.66178f, -0.75681f, 0.28685f));
            pos.Add(new Vector3(-3.30902f, -0.38544f, 2.83424f));
            pos.Add(new Vector3(-0.68467f, -0.63128f, -2.79544f));
            pos.Add(new Vector3(0.27618f, -0.77011f, 0.30582f));
            pos.Add(new Vector3(-2.82247f, -0.77054f, -2.69496f));
            pos.Add(new Vector3(-3.24602f, -0.77022f, 0.33157f));
            pos.Add(new Vector3(-3.09971f, 0.72842f, -2.30193f));
            pos.Add(new Vector3(1.33623f, 0.60593f, 2.69029f));
            pos.Add(new Vector3(-3.17671f, 0.91869f, 0.34284f));
            pos.Add(new Vector3(-0.72634f, 1.0851f, 2.5587f));
            pos.Add(new Vector3(0.71576f, 0.79751f, 0.91239f));
            pos.Add(new Vector3(3.06698f, -0.5207f, 2.66681f));
            pos.Add(new Vector3(2.55955f, 0.74139f, 0.66201f));
            pos.Add(new Vector3(-2.4453f, 1.13575f, 2.81086f));
            pos.Add(new Vector3(-1.43984f, 0.38792f, -1.276f));
            pos.Add(new Vector3(-0.99467f, 0.99022f, 0.59409f));

            List<Vector3> rot = new List<Vector3>();
            rot.Add(new Vector3(359.9732f, 2.0067f, 90.02446f));
            rot.Add(new Vector3(-1e-05f, 359.9335f, 89.99998f));
            rot.Add(new Vector3(89.97202f, 268.8395f, 0));
            rot.Add(new Vector3(89.37944f, 313.9602f, 358.7566f));
            rot.Add(new Vector3(89.98021f, 359.2929f, 0));
            rot.Add(new Vector3(270.1282f, 158.6582f, 258.9317f));
            rot.Add(new Vector3(359.9734f, 1.46877f, 270.0208f));
            rot.Add(new Vector3(341.1928f, 270.5778f, 269.7303f));
            rot.Add(new Vector3(270.028f, 266.0779f, 0));
            rot.Add(new Vector3(270f, 0.00006f, 0));
            rot.Add(new Vector3(87.89568f, 348.0827f, 173.0335f));
            rot.Add(new Vector3(82.17441f, 267.8833f, 91.02249f));
            rot.Add(new Vector3(89.49525f, 286.4861f, 120.9872f));
            rot.Add(new Vector3(0.02908f, 179.8171f, 0.07169f));
            rot.Add(new Vector3(88.91989f, 358.3572f, 183.2797f));
            rot.Add(new Vector3(86.1891f, 356.226f, 176.3264f));
            rot.Add(new Vector3(282.2704f, 170.6533f, 273.1389f));
            rot.Add(new Vector3(90f, 75.14102f, 0));
            rot.Add(new Vector3(89.90512f, 169.0478f, 0));
            rot.Add(new Vector3(89.97202f, 177.2381f, 0));
            rot.Add(new Vector3(0.05445f, 256.5367f, 90.06769f));
            rot.Add(new Vector3(3.10473f, 0.27431f, 225.7774f));
            rot.Add(new Vector3(347.2842f, 359.9272f, 270.6666f));
            rot.Add(new Vector3(7.66377f, 96.96337f, 269.5061f));
            rot.Add(new Vector3(359.9346f, 8.1498f, 265.5613f));
            rot.Add(new Vector3(359.9269f, 3.4568f, 269.829f));
            rot.Add(new Vector3(0.81199f, 359.0352f, 265.6695f));
            rot.Add(new Vector3(358.1226f, 7.95475f, 269.5015f));
            rot.Add(new Vector3(9.787f, 355.1588f, 3.3464f));
            rot.Add(new Vector3(3.41167f, 93.16535f, 261.7601f));

            for (int i = 0; i < 30; ++i)
            {
                MCranePrize tPrize = new MCranePrize();
                tPrize.bundle_category_name = "prize_test_prizes";
                // Bundles go by tens: indices 0 to 9 use prize_can04, 10 to 19 use prize_can05 and
                // 20 to 29 use prize_can06.
                if(i < 10)
                {
                    tPrize.bundle_name = "prize_can04";
                }
                else if(i < 20)
                {
                    tPrize.bundle_name = "prize_can05";
                }
                else
                {
                    tPrize.bundle_name = "prize_can06";
                }
                
                // Texture numbers: indices 0 to 3 get 001 to 004, indices 4 and 5 repeat 004, and
                // from index 6 the number is the index minus 1, so 6 gives 005 and 29 gives 028.
                if (i <= 3)
                {
                    tPrize.prize_texture = string.Format("prize_texture/prize_texture1-{0:000}.png", i + 1);
                }
                if (3 < i && i <= 5)
                {
                    tPrize.prize_texture = string.Format("prize_texture/prize_texture1-{0:000}.png", 4);
                }
                else if (5 < i)
                {
                    tPrize.prize_texture = string.Format("prize_texture/prize_texture1-{0:000}.png", i - 1);
                }
                tPrize._pos = pos[i];
                tPrize._rot = rot[i];
                m_currentPrizes.Add(tPrize);
            }
            // Simulation mode 2 returns here, so none of the crane-based branches below run.
            return;
        }

        // ローカルテスト用
        if (m_currentCrane == null) {
            // With no crane, a single local test prize is used.
            MCranePrize tPrize = new MCranePrize();
            tPrize.bundle_category_name = "prize_test_prizes";
            tPrize.bundle_name = "prize_c0001_kokeshi";
            tPrize.prize_texture = "prize_texture/prizefbx200100010001.png";
            tPrize._pos = new Vector3(-2f, -1f, 1f);
            tPrize._rot = new Vector3(0f, 180f, 0f);
            m_currentPrizes.Add(tPrize);
        }
        // サーバーから持ってくる景品として使われるテスト用のデータの場合
        else {
            // For a real crane, the bundle category is replaced with crane_default, which
            // SceneInitial then uses to load the machine, arm and rod.
            m_currentCrane.bundle_category_name = "crane_default";
            //景品リストを作る
            if(m_currentCrane.CraneType != (int)MCrane.CraneTypeId.Progressive)
            {
                //テストコードでリロード前のy座標がなくレイアウトが崩れる為修正
                MCranePrize[] cranePrizes = ApiResponseDB.instance.GetCache<MCranePrize[]>("m_crane_prize");
                // Non-progressive cranes take the first cached m_crane_prize entry, overwrite its
                // bundle, texture and pose with fixed test values, and use it as the only prize.
                // The cache must hold at least one entry.
                MCranePrize tPrize = cranePrizes[0];
                tPrize.bundle_category_name = "prize_test_prizes";
                tPrize.bundle_name = "prize_c0001_kokeshi";
                tPrize.prize_texture = "prize_texture/prizefbx200100010001.png";
                tPrize._pos = new Vector3(-2f, -1f, 1f);
                tPrize._rot = new Vector3(0f, 180f, 0f);
                m_currentPrizes.Add(tPrize);
            }
            else
            {
                MCranePrize[] targetPrizes = ApiResponseDB.instance.GetCache<MCranePrize[]>("m_crane_prize");
                // Progressive cranes use every cached prize of the Progressive type, with the pose
                // taken from each record's Position and Rotation.
                var result = targetPrizes.Where(mcp => mcp.CraneType == (int)MCrane.CraneTypeId.Progressive).ToArray();
                for (int i = 0; i < result.Length; i ++)
                {
                    result[i].bundle_category_name = "prize_test_prizes";
                    result[i]._pos = result[i].Position;
                    result[i]._rot = result[i].Rotation;
                    result[i].bundle_name = "prize_can04";
                    // The stored texture name is turned into a path: a prize_texture of abc
                    // becomes prize_texture/abc.png.
                    result[i].prize_texture = string.Format("prize_texture/{0}.png", result[i].prize_texture);
                }
                // This replaces the list created at the top of the method.
                m_currentPrizes = result.ToList();
            }
        }
    }

    /// <summary>
    /// 広告オブジェクトのあるところには表示する
    /// </summary>
    private void SetAdvertisementBanner()
    {
        // The scene must contain an active object named Box1 with a MeshRenderer. The downloader
        // is added to it and draws into its first material.
        GameObject billboardInstance = GameObject.Find("Box1");
        DownloadImage imgDownloader = billboardInstance.AddComponent<DownloadImage>();
        imgDownloader._material = billboardInstance.GetComponent<MeshRenderer>().materials[0];

        var detail = new ApiCraneDetail();
        detail.SetData(m_currentCrane.CraneId);
        // The background path comes from the assets in the crane detail. On failure only a log
        // line is written.
        detail.SetOnSuccess((result) =>
        {
            imgDownloader.SetImagePath(result.m_crane_assets.background);
            Debug.Log("Load BackGround:" + result.m_crane_assets.background);
            // The completion callback only logs, and only when isLoadComplete is true.
            imgDownloader.LoadStart(() =>
            {
                if (imgDownloader.isLoadComplete)
                {
                    Debug.Log("Ad banner was successfully loaded...");
                }
            });
        });
        detail.SetOnFailed((result) =>
        {
            Debug.Log("Ad banner could not be loaded...");
        });
        detail.SendRequest();
    }

    /// <summary>
    /// 絵柄の取得
    /// </summary>
    void DownloadImageStart(string fileName,Renderer rnd)
    {
        // Each call starts an independent coroutine, and nothing here tracks or stops them.
        StartCoroutine(StartDownloadImage(fileName, rnd));
    }

    IEnumerator StartDownloadImage(string fileName, Renderer rnd)
    {
        // NetworkUtill.GetContentsURL builds the URL from the file name.
        var url = NetworkUtill.GetContentsURL(fileName);
        WWW www = new WWW(url);

        // The using block disposes the WWW object when the coroutine ends, including on the early
        // yield breaks.
        using (www)
        {
            yield return www;

            // A download error or an empty body is logged and leaves the renderer's material
            // untouched.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("PlayerDownloadIcon Error:" + www.error + " => " + www.url);
                yield break;
            }

            if (1 > www.bytes.Length)
            {
                Debug.LogError("data is 0 => " + www.url);
                yield break;
            }

            // A new material is copied from the shared one, given the texture, and set as the
            // shared material of this renderer only. Other renderers that use the original
            // material keep their texture.
            Material mat = new Material(rnd.sharedMaterial);
            mat.mainTexture = www.texture;
            rnd.sharedMaterial = mat;
        }
    }


    
    protected override void OnDestroy()
    {
        // Stops recording only when nothing was won, by the same rule as
        // OpenUploadMovieDialogIfRecorded. If prizes were won, recording is not stopped here.
        base.OnDestroy();

        // 録画中かつ一個も景品をゲットできてない時、録画停止
        if (CaptureController.Instance.IsRecording && m_getPrizes.Count == 0)
        {
            CaptureController.Instance.StopRecording();
        }

        // Removing the handler does nothing when it was never added, as on the simulation and
        // tutorial paths.
        mainGameMachine.OnResult -= OnResult;

        // Disconnects from Photon whenever the manager is destroyed, whether or not a room was
        // joined.
        PhotonNetwork.Disconnect();
    }

    #region PUNTEST


    /// <summary>
    /// ルーム情報を初期化する
    /// </summary>
    protected void InitRoomData() {
        // Called on each successful start in StartOwner. A null list is replaced with an empty one
        // and an existing list is emptied, so m_getPrizes only holds prizes won since the last
        // StartOwner.
        if(m_getPrizes == null) {
            m_getPrizes = new List<MCranePrize>();
            return;
        }
        m_getPrizes.Clear();
    }



    #endregion
}
