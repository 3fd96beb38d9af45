using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Photon への接続と部屋への入室を、結果をコールバックで返す形にまとめたもの
/// Connecting means reaching the lobby (autoJoinLobby), so the room list is also available. Calls
/// made while an attempt is running wait for that attempt. When no scene holds an instance, one is
/// made on first use and kept across scenes.
/// </summary>
public class PhotonManager : MonoBehaviour
{
	private static PhotonManager _instance;

	public static PhotonManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<PhotonManager>();
				if (_instance == null)
				{
					_instance = new GameObject("PhotonManager").AddComponent<PhotonManager>();
					DontDestroyOnLoad(_instance.gameObject);
				}
			}
			return _instance;
		}
	}

	private List<Action> _onConnected = new List<Action>();
	private List<Action<DisconnectCause>> _onConnectFailed = new List<Action<DisconnectCause>>();
	private Action _onJoined;
	private Action<DisconnectCause> _onJoinFailed;

	/// <summary>
	/// Photon に接続する (ロビーに入った時点で接続完了)
	/// </summary>
	public void Connect(Action onConnected, Action<DisconnectCause> onFailed)
	{
		if (PhotonNetwork.insideLobby || PhotonNetwork.inRoom)
		{
			if (onConnected != null)
			{
				onConnected();
			}
			return;
		}

		_onConnected.Add(onConnected);
		_onConnectFailed.Add(onFailed);

		// While connecting, or on the master server on the way into the lobby, the running attempt
		// finishes the call; while disconnecting, OnDisconnectedFromPhoton starts a new one.
		if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
			StartConnect();
		}
	}

	/// <summary>
	/// 部屋に入る (無ければ作る)
	/// </summary>
	public void JoinRoom(string roomName, Action onJoined, Action<DisconnectCause> onFailed)
	{
		if (PhotonNetwork.inRoom && PhotonNetwork.room.name == roomName)
		{
			if (onJoined != null)
			{
				onJoined();
			}
			return;
		}

		if (!PhotonNetwork.JoinOrCreateRoom(roomName, new RoomOptions(), TypedLobby.Default))
		{
			if (onFailed != null)
			{
				onFailed(DisconnectCause.DisconnectByServerLogic);
			}
			return;
		}

		_onJoined = onJoined;
		_onJoinFailed = onFailed;
	}

	void OnJoinedLobby()
	{
		Action[] callbacks = _onConnected.ToArray();
		ClearConnectCallbacks();
		foreach (Action callback in callbacks)
		{
			if (callback != null)
			{
				callback();
			}
		}
	}

	void OnDisconnectedFromPhoton()
	{
		if (_onConnected.Count > 0)
		{
			StartConnect();
		}
	}

	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		FailConnect(cause);
	}

	/// <summary>
	/// A connection lost mid-way fails whatever is waiting: a connect and a room join.
	/// </summary>
	void OnConnectionFail(DisconnectCause cause)
	{
		FailConnect(cause);
		FailJoin(cause);
	}

	void OnJoinedRoom()
	{
		Action callback = _onJoined;
		_onJoined = null;
		_onJoinFailed = null;
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Join refusals (full, closed and so on) have no disconnect cause; they report
	/// DisconnectByServerLogic.
	/// </summary>
	void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		Debug.Log(string.Format("OnPhotonJoinRoomFailed({0})", codeAndMsg != null && codeAndMsg.Length > 1 ? codeAndMsg[1] : null));
		FailJoin(DisconnectCause.DisconnectByServerLogic);
	}

	void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		Debug.Log(string.Format("OnPhotonCreateRoomFailed({0})", codeAndMsg != null && codeAndMsg.Length > 1 ? codeAndMsg[1] : null));
		FailJoin(DisconnectCause.DisconnectByServerLogic);
	}

	void StartConnect()
	{
		PhotonNetwork.autoJoinLobby = true;
		PhotonNetwork.ConnectUsingSettings(AppVersion.appVersion);
	}

	void FailConnect(DisconnectCause cause)
	{
		Action<DisconnectCause>[] callbacks = _onConnectFailed.ToArray();
		ClearConnectCallbacks();
		foreach (Action<DisconnectCause> callback in callbacks)
		{
			if (callback != null)
			{
				callback(cause);
			}
		}
	}

	void FailJoin(DisconnectCause cause)
	{
		Action<DisconnectCause> callback = _onJoinFailed;
		_onJoined = null;
		_onJoinFailed = null;
		if (callback != null)
		{
			callback(cause);
		}
	}

	void ClearConnectCallbacks()
	{
		_onConnected.Clear();
		_onConnectFailed.Clear();
	}
}
