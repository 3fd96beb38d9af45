/*
 * Connects the local player to a Photon room named after a crane and runs one of two loops. The
 * owner loop streams arm and prize state to the other players about 30 times a second and
 * reconnects after a drop. The peeping loop applies that stream and watches for the owner leaving.
 * Both loops go through ConnectStart and then JoinRoom, and the peeping loop reacts through
 * delegate fields that the Photon callbacks and RPC handlers forward to, which
 * StopRunningCoroutine and OnDestroy clear. The master client keeps the room's ownerExist property
 * in step with whether an owner is present.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityClassExtentions;
using AssemblyCSharp;

public class MainGameNetworkManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Fixed-time moment of the next owner sync; OwnerCoroutine moves it forward by about 1/30 s
    /// after each send.
    /// </summary>
    float _nextSyncTime = 0f;

    MainGameManager mainGameManager;

    /// <summary>
    /// Whichever loop coroutine is current; StopRunningCoroutine stops it.
    /// </summary>
    UnityEngine.Coroutine runningMainLoopCoroutine;
    /// <summary>
    /// Set only for the owner loop so StopOwnerCoroutine can stop it.
    /// </summary>
    UnityEngine.Coroutine runninOwnerCoroutine;

    /// <summary>
    /// Hooks set by PeepingCoroutine and invoked by the matching Photon callbacks and RPC handlers
    /// below; while null, the event is only logged or dropped.
    /// </summary>
    System.Action<DisconnectCause> onConnectionFail;
    System.Action<DisconnectCause> onFailedToConnectToPhoton;
    System.Action<PhotonPlayer> onPhotonPlayerConnected;
    System.Action<PhotonPlayer> onPhotonPlayerDisconnected;
    System.Action onSendPlayEndToOthers;
    System.Action<byte[], byte[]> onSynchroData;

    /// <summary>
    /// False whenever Photon is disconnected; otherwise the player's isPeepingUser custom property,
    /// false when unset.
    /// </summary>
    public bool isPeepingUser
    {
        get
        {
            return PhotonNetwork.connected && PhotonUtil.GetCustomProperty(PhotonNetwork.player, "isPeepingUser", false);
        }
    }

    void Awake()
    {
        mainGameManager = GetComponent<MainGameManager>();
    }

    /// <summary>
    /// Stores the user ID on the local player first, then reports success at once if already
    /// connected. Otherwise it starts a connect and yields each frame until a callback has called
    /// onResult, mapping any failure cause through GetExitReason.
    /// </summary>
    IEnumerator ConnectStart(int userID, System.Action<bool, MainGameManager.ExitReason> onResult)
    {
        PhotonUtil.SetCustomProperty(PhotonNetwork.player, "userID", userID);

        if(PhotonNetwork.connected)
        {
            onResult(true, MainGameManager.ExitReason.Default);
            yield break;
        }

        bool end = false;
        PhotonManager.instance.Connect(
            () =>
            {
                end = true;
                onResult(true, MainGameManager.ExitReason.Default);
            },
            (cause) =>
            {
                end = true;
                onResult(false, GetExitReason(cause));
            }
        );

        while(end == false)
            yield return null;
    }

    /// <summary>
    /// Joins the room named after the crane, so crane 42 gives "crane-42". If already in that room
    /// it reports success without rejoining; otherwise it waits frame by frame like ConnectStart.
    /// </summary>
    IEnumerator JoinRoom(int userID, long categoryId, long craneId, System.Action<bool, MainGameManager.ExitReason> onResult)
    {
        string roomName = "crane-" + craneId.ToString();

        if(PhotonNetwork.inRoom && PhotonNetwork.room.name == roomName)
        {
            onResult(true, MainGameManager.ExitReason.Default);
            yield break;
        }

        bool end = false;
        PhotonManager.instance.JoinRoom(roomName,
            () =>
            {
                end = true;
                onResult(true, MainGameManager.ExitReason.Default);
            },
            (cause) =>
            {
                end = true;
                onResult(false, GetExitReason(cause));
            }
        );

        while(end == false)
            yield return null;

    }

    #region OWNER

    /// <summary>
    /// Clears all event hooks so closures from an earlier peeping loop stop reacting, then stops
    /// the current loop coroutine.
    /// </summary>
    void StopRunningCoroutine()
    {
        onConnectionFail = null;
        onFailedToConnectToPhoton = null;
        onPhotonPlayerConnected = null;
        onPhotonPlayerDisconnected = null;
        onSendPlayEndToOthers = null;
        onSynchroData = null;

        if(runningMainLoopCoroutine != null)
        {
            StopCoroutine(runningMainLoopCoroutine);
        }
    }

    /// <summary>
    /// Stops any running loop and starts the owner loop, recording it in both coroutine fields.
    /// </summary>
    public void StartOwnerCoroutine(int userID, long categoryID, long craneID)
    {
        StopRunningCoroutine();
        runninOwnerCoroutine = runningMainLoopCoroutine = StartCoroutine(OwnerCoroutine(userID, categoryID, craneID));
    }

    /// <summary>
    /// Stops only the owner loop and leaves the hooks untouched.
    /// </summary>
    public void StopOwnerCoroutine()
    {
        if(runninOwnerCoroutine != null)
        {
            StopCoroutine(runninOwnerCoroutine);
            runninOwnerCoroutine = null;
        }
    }

    IEnumerator OwnerCoroutine(int userID, long categoryID, long craneID)
    {
        // ownerとしての初期化
        PhotonUtil.SetCustomProperty(PhotonNetwork.player, "isPeepingUser", false);
        // Marks this player as the active owner and not a viewer; isPeepingUser reads the first of
        // these.
        PhotonUtil.SetCustomProperty(PhotonNetwork.player, "isActiveOwner", true);

        // Runs until stopped; each pass handles the current connection state, then waits one
        // frame.
        while(true)
        {
            switch(PhotonNetwork.connectionState)
            {
                case ConnectionState.Connecting:
                break;

                case ConnectionState.Connected:
                    // Sends once fixed time passes the scheduled moment: with 10.0 scheduled and
                    // fixed time 10.02, it sends and schedules 10.0533, so frames in between send
                    // nothing.
                    if(_nextSyncTime < Time.fixedTime)
                    {
                        _nextSyncTime = Time.fixedTime + 0.033333335f;
                        SendSynchroData();
                    }
                break;

                // After a drop the loop waits for the network to be reachable, reconnects and
                // rejoins, and on either failure waits one second and retries the whole pass
                // instead of exiting.
                case ConnectionState.Disconnected:
                    Debug.Log("再接続を開始します");

                    // 通信できそうになるまで待つ
                    while(Application.internetReachability == NetworkReachability.NotReachable)
                        yield return null;

                    bool success = false;
                    MainGameManager.ExitReason reason = MainGameManager.ExitReason.Default;
                    yield return StartCoroutine(ConnectStart(userID, (result, ex_reason) =>
                    {
                        success = result;
                        reason = ex_reason;
                    }));
                    if(false == success)
                    {
                        yield return new WaitForSeconds(1f);
                        continue;
                    }

                    yield return StartCoroutine(JoinRoom(userID, categoryID, craneID, (result, ex_reason) =>
                    {
                        success = result;
                        reason = ex_reason;
                    }));
                    if(false == success)
                    {
                        yield return new WaitForSeconds(1f);
                        continue;
                    }

                    // Once back in the room, the owner publishes its user ID as a room property.
                    PhotonUtil.SetCustomProperty(PhotonNetwork.room, "ownerUserId", userID);
                    break;
            }

            yield return null;
        }
    }


    #endregion

    #region PEEPING

    public void StartPeepingCoroutine(int userID, long categoryID, long craneID, int maxPeepingCount, System.Action<MainGameManager.ExitReason> onNeedExit, System.Action onCanActivateMachine)
    {
        StopRunningCoroutine();
        runningMainLoopCoroutine = StartCoroutine(PeepingCoroutine(userID, categoryID, craneID, maxPeepingCount, onNeedExit, onCanActivateMachine));
    }

    /// <summary>
    /// Installs hooks that write to this coroutine's locals, then connects and joins like the owner
    /// but exits through onNeedExit on failure. It also exits when the room has more viewers than
    /// allowed, then polls each frame until it exits or reports the machine free.
    /// </summary>
    IEnumerator PeepingCoroutine(int userID, long categoryID, long craneID, int maxPeepingCount, System.Action<MainGameManager.ExitReason> onNeedExit, System.Action onOwnerLeft)
    {
        // 覗き魔としての初期化
        PhotonUtil.SetCustomProperty(PhotonNetwork.player, "isPeepingUser", true);
        PhotonUtil.SetCustomProperty(PhotonNetwork.player, "isActiveOwner", false);

        bool callbackExecuted = false;

        PhotonPlayer owner = null;
        bool disconnected = false;
        DisconnectCause disconnectedCause = default(DisconnectCause);
        bool machineFreeCheckRunning = false;
        float lastCheckTime = Time.realtimeSinceStartup;
        bool forceCheckMachineFree = true;

        // Forgets the owner when that player leaves, so the loop looks one up again.
        onPhotonPlayerDisconnected = (player) =>
        {
            if(player == owner)
                owner = null;
        };
        onConnectionFail = onFailedToConnectToPhoton = (cause) =>
        {
            disconnectedCause = cause;
            disconnected = true;
        };
        onSendPlayEndToOthers = () =>
        {
            forceCheckMachineFree = true;
        };
        // Applies each owner sync: arm bytes go to the arm manager, and prize bytes are stored as
        // network poses with fromPhoton true.
        onSynchroData = (arm_data, prize_data) =>
        {
            mainGameManager.mainGameMachine._armManager.InToData(arm_data);
            MainGamePrizeManager.instance.SetPrizePositions(prize_data, true);
        };

        // 通信できそうになるまで待つ
        while(Application.internetReachability == NetworkReachability.NotReachable)
            yield return null;

        bool success = false;
        MainGameManager.ExitReason reason = MainGameManager.ExitReason.Default;

        yield return StartCoroutine(ConnectStart(userID, (result, ex_reason) =>
        {
            success = result;
            reason = ex_reason;
        }));
        if(false == success)
        {
            onNeedExit(reason);
            yield break;
        }

        yield return StartCoroutine(JoinRoom(userID, categoryID, craneID, (result, ex_reason) =>
        {
            success = result;
            reason = ex_reason;
        }));
        if(false == success)
        {
            onNeedExit(reason);
            yield break;
        }

        // 観戦上限チェック
        if(maxPeepingCount < PhotonUtil.GetPeepingPlayerCount(PhotonNetwork.room))
        {
            // A limit of 5 lets a count of 5 stay and makes a count of 6 exit.
            onNeedExit(MainGameManager.ExitReason.PeepingMaxReached);
            yield break;
        }

        while(true)
        {
            // A stored disconnect ends the loop with the mapped exit reason.
            if(disconnected)        // 切断されてるとき
            {
                onNeedExit(GetExitReason(disconnectedCause));
                callbackExecuted = true;
                yield break;
            }

            // Without a known owner, it looks one up. If there is none and no server check is
            // pending, it asks the server whether anyone is playing this crane: at once on the
            // first pass or after a play-end RPC, otherwise once 15 seconds have passed since the
            // last successful check.
            if(owner == null)       // オーナーが切断してるとき
            {
                owner = PhotonUtil.GetOwner(PhotonNetwork.room);

                if(owner == null && machineFreeCheckRunning == false)
                {
                    // 再度プレイ待ちを確認
                    if(forceCheckMachineFree || 15f < Time.realtimeSinceStartup - lastCheckTime)
                    {
                        machineFreeCheckRunning = true;
                        forceCheckMachineFree = false;
                        ApiGetCranePlayer api = new ApiGetCranePlayer();
                        api.SetData(craneID);
                        api.SetOnSuccess((r) =>
                        {
                            lastCheckTime = Time.realtimeSinceStartup;
                            machineFreeCheckRunning = false;

                            // Reports the machine free only if the server lists no player and no
                            // owner appeared meanwhile; otherwise the 15-second wait restarts from
                            // now.
                            if(r.PlayerUserId == 0 && owner == null)
                            {
                                onOwnerLeft();
                                callbackExecuted = true;
                            }
                        });
                        api.SetOnFailed((r) =>
                        {
                            // A failed check ends viewing with the default reason.
                            onNeedExit(MainGameManager.ExitReason.Default);
                            callbackExecuted = true;
                        });
                        api.SendRequest();
                    }
                }
            }

            // The server callbacks set this flag, so their result ends the loop on the next pass.
            if(callbackExecuted)
                yield break;

            // 上記以外のパターンは次フレームへ
            yield return null;
        }
    }

    #endregion

    /// <summary>
    /// Maps the server user-limit and maximum-CCU causes to CCUMaxReached, and every other cause to
    /// ConnectionFail.
    /// </summary>
    MainGameManager.ExitReason GetExitReason(DisconnectCause cause)
    {
        switch(cause)
        {
            case DisconnectCause.DisconnectByServerUserLimit:
            case DisconnectCause.MaxCcuReached:
                return MainGameManager.ExitReason.CCUMaxReached;
        }

        return MainGameManager.ExitReason.ConnectionFail;
    }

    /// <summary>
    /// Photon invokes these message methods by name; each forwards to its hook if one is set, then
    /// logs.
    /// </summary>
    void OnConnectionFail(DisconnectCause cause)
    {
        if(onConnectionFail != null)
            onConnectionFail(cause);

        Debug.Log(string.Format("OnConnectionFail({0})", cause));
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if(onFailedToConnectToPhoton != null)
            onFailedToConnectToPhoton(cause);

        Debug.Log(string.Format("OnFailedToConnectToPhoton({0})", cause));
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if(onPhotonPlayerConnected != null)
            onPhotonPlayerConnected(player);

        Debug.Log(string.Format("OnPhotonPlayerConnected({0})", PhotonUtil.GetCustomProperty(player, "userID", 0)));
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if(onPhotonPlayerDisconnected != null)
            onPhotonPlayerDisconnected(player);

        Debug.Log(string.Format("OnPhotonPlayerDisconnected({0})", PhotonUtil.GetCustomProperty(player, "userID", 0)));
    }

    /// <summary>
    /// Only the master client in a room maintains ownerExist, and it writes the property only when
    /// it differs from the owner lookup, not every frame.
    /// </summary>
    void Update()
    {
        if(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            bool exist = ! (PhotonUtil.GetOwner(PhotonNetwork.room) == null);
            bool now = PhotonUtil.GetCustomProerty(PhotonNetwork.room, "ownerExist", false);
            if(now != exist)
            {
                PhotonUtil.SetCustomProperty(PhotonNetwork.room, "ownerExist", exist);
            }
        }
    }

    /// <summary>
    /// Packs arm state and all prize poses and sends them by RPC to the other players, not to this
    /// one.
    /// </summary>
    void SendSynchroData()
    {
        var arm_data = mainGameManager.mainGameMachine._armManager.ToOutData();
        var prize_data = MainGamePrizeManager.instance.GetPrizePoitions();

        PhotonNetwork.RPC(this.photonView, "OnSynchroData", PhotonTargets.Others, false,
            arm_data,
            prize_data
        );
    }

    /// <summary>
    /// Receives the owner sync; it acts only while a peeping loop has set onSynchroData.
    /// </summary>
    [PunRPC]
    void OnSynchroData(byte[] arm_data, byte[] prize_data)
    {
        if(onSynchroData != null)
            onSynchroData(arm_data, prize_data);
    }

    /// <summary>
    /// Tells the other players a play ended, which makes a viewer's loop recheck the machine on its
    /// next pass.
    /// </summary>
    public void SendPlayEndToOthers()
    {
        PhotonNetwork.RPC(this.photonView, "OnSendPlayEndToOthers", PhotonTargets.Others, false);
    }

    [PunRPC]
    void OnSendPlayEndToOthers()
    {
        if(onSendPlayEndToOthers != null)
            onSendPlayEndToOthers();
    }

    /// <summary>
    /// Drops the hooks so no closure runs after this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        onConnectionFail = null;
        onFailedToConnectToPhoton = null;
        onPhotonPlayerConnected = null;
        onPhotonPlayerDisconnected = null;
        onSendPlayEndToOthers = null;
        onSynchroData = null;
    }
}
