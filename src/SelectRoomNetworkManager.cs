using System;
using System.Collections.Generic;
using UnityClassExtentions;

/// <summary>
/// 台選択画面の通信
/// Merges the server's crane list (who is playing, maintenance) with the Photon lobby's room list
/// (how many are in room "crane-&lt;id&gt;") into each crane's status for the room list.
/// </summary>
public class SelectRoomNetworkManager : SingletonMonoBehaviour<SelectRoomNetworkManager>
{
	/// <summary>
	/// 台の状態
	/// </summary>
	public enum CraneStatus
	{
		Loading,		//読み込み中
		PlayOK,			//プレイできる
		Peeping,		//のぞき見できる
		Full,			//満員
		Maintenance,	//メンテナンス中
	}

	const string RoomNamePrefix = "crane-";

	/// <summary>
	/// crane id → playing, from the latest crane list answer. Kept here because an answer may
	/// bring new MCrane objects while the screen still holds the old ones.
	/// </summary>
	private Dictionary<long, bool> _playingCranes = new Dictionary<long, bool>();

	/// <summary>部屋名 → 人数 (ロビーの部屋一覧、未取得なら null)</summary>
	private Dictionary<string, int> _roomPlayerCounts;

	/// <summary>
	/// Photon の部屋一覧を一度でも取得したか
	/// </summary>
	public bool IsRoomListCached
	{
		get { return _roomPlayerCounts != null; }
	}

	/// <summary>
	/// 台の状態を返す
	/// Maintenance first; then a machine nobody plays is PlayOK; a played private machine is Full;
	/// a played public one is Peeping while the watchers already in its room (everyone but the
	/// player) are fewer than room_user_max, else Full, and Loading until the room list is known.
	/// </summary>
	public CraneStatus GetCraneStatus(MCrane crane)
	{
		if (crane == null)
		{
			return CraneStatus.Loading;
		}

		if (crane.IsMaintenance)
		{
			return CraneStatus.Maintenance;
		}

		bool playing;
		if (!_playingCranes.TryGetValue(crane.CraneId, out playing))
		{
			playing = crane.playing;
		}
		if (!playing)
		{
			return CraneStatus.PlayOK;
		}

		if (crane.IsPrivate)
		{
			return CraneStatus.Full;
		}

		if (!IsRoomListCached)
		{
			return CraneStatus.Loading;
		}

		int playerCount;
		_roomPlayerCounts.TryGetValue(RoomNamePrefix + crane.CraneId.ToString(), out playerCount);
		int peepingCount = Math.Max(0, playerCount - 1);
		if (peepingCount >= int.Parse(crane.room_user_max))
		{
			return CraneStatus.Full;
		}
		return CraneStatus.Peeping;
	}

	/// <summary>
	/// 台一覧 (またはプレイ中の台だけ) をサーバーから取得する
	/// With options the option-filtered list (crane/crane_1_list) is asked for. The list passed to
	/// onSuccess is the answer's cranes, or the cached ones when the answer has only the playing
	/// list. After Cancel, onSuccess is not called.
	/// </summary>
	public CancellationToken UpdateCraneList(long viewId, int[] options, Action<MCrane[]> onSuccess, bool updateOnlyPlayingList)
	{
		CancellationToken token = new CancellationToken(null);

		ApiListByCategory api = new ApiListByCategory();
		if (options != null)
		{
			api.SetData(viewId, options, updateOnlyPlayingList);
		}
		else
		{
			api.SetData(viewId, updateOnlyPlayingList);
		}
		// The room screen shows its own footer indicator; status refreshes run quietly.
		api.SetLoadingVisibility(false);
		api.SetOnSuccess((ApiListByCategoryResponce result) =>
		{
			if (token.IsCanceled)
			{
				return;
			}

			MCrane[] cranes = result.m_crane ?? ApiResponseDB.instance.GetCache<MCrane[]>("m_crane");
			foreach (MCrane crane in cranes)
			{
				_playingCranes[crane.CraneId] = crane.playing;
			}

			if (onSuccess != null)
			{
				onSuccess(cranes);
			}
		});
		api.SendRequest();

		return token;
	}

	/// <summary>
	/// Photon のロビーに入って部屋一覧を取得する
	/// Once in the lobby the list is taken at once and kept up to date by OnReceivedRoomListUpdate.
	/// After Cancel, neither callback is called.
	/// </summary>
	public CancellationToken TryUpdatePhotonRoomList(Action onSuccess, Action<DisconnectCause> onFailed)
	{
		bool canceled = false;
		CancellationToken token = new CancellationToken(() => { canceled = true; });

		PhotonManager.instance.Connect(() =>
		{
			if (canceled)
			{
				return;
			}
			CacheRoomList();
			if (onSuccess != null)
			{
				onSuccess();
			}
		}, (cause) =>
		{
			if (canceled)
			{
				return;
			}
			if (onFailed != null)
			{
				onFailed(cause);
			}
		});

		return token;
	}

	/// <summary>
	/// The lobby connection ends with the scene, as MainGameManager.OnDestroy ends the game's: the
	/// game scene's owner loop joins its room only after it has connected anew.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		PhotonNetwork.Disconnect();
	}

	void OnReceivedRoomListUpdate()
	{
		CacheRoomList();
	}

	void CacheRoomList()
	{
		if (!PhotonNetwork.insideLobby)
		{
			return;
		}

		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (RoomInfo room in PhotonNetwork.GetRoomList())
		{
			counts[room.Name] = room.PlayerCount;
		}
		_roomPlayerCounts = counts;
	}
}
