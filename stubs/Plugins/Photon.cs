// Stand-in for Photon PUN 1.x classic: an in-process Photon server (rooms of this process only), callbacks sent by name on later frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's property table: a missing key reads as null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView cachedView;

		public PhotonView photonView
		{
			get
			{
				if (cachedView == null)
				{
					cachedView = GetComponent<PhotonView>();
				}
				return cachedView;
			}
		}
	}
}

public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
}

public enum ClientState
{
	PeerCreated,
	ConnectingToMasterserver,
	ConnectedToMaster,
	JoinedLobby,
	Joining,
	Joined,
	Leaving,
	Disconnecting,
	Disconnected,
}

public enum DisconnectCause
{
	ExceptionOnConnect,
	SecurityExceptionOnConnect,
	Exception,
	InternalReceiveException,
	DisconnectByServerTimeout,
	DisconnectByClientTimeout,
	DisconnectByServerUserLimit,
	DisconnectByServerLogic,
	InvalidAuthentication,
	MaxCcuReached,
	InvalidRegion,
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer,
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonView photonView;
}

public class PhotonStream
{
	public bool isWriting { get; internal set; }
	public bool isReading { get { return !isWriting; } }
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
	public string Name = string.Empty;
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsVisible = true;
	public bool IsOpen = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer
{
	internal Room room;

	internal PhotonPlayer(bool isLocal, int id, string userId)
	{
		IsLocal = isLocal;
		ID = id;
		UserId = userId;
		NickName = string.Empty;
		CustomProperties = new Hashtable();
	}

	public int ID { get; internal set; }
	public string UserId { get; internal set; }
	public string NickName { get; set; }
	public bool IsLocal { get; private set; }
	public Hashtable CustomProperties { get; private set; }
	public bool IsMasterClient { get { return room != null && room.masterClientId == ID; } }

	/// <summary>Merges the values in (a null value removes its key); players in the room are told on a later frame.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (!PhotonNetwork.Merge(CustomProperties, propertiesToSet, expectedValues))
		{
			return;
		}
		if (room != null && room == PhotonNetwork.room)
		{
			var changed = PhotonNetwork.Copy(propertiesToSet);
			PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
		}
	}

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'", ID, NickName);
	}
}

/// <summary>A room as the lobby lists it: only the properties named for the lobby are shown.</summary>
public class RoomInfo
{
	protected RoomInfo()
	{
		CustomProperties = new Hashtable();
	}

	public string Name { get; protected set; }
	public string name { get { return Name; } }
	protected int playerCount;
	public virtual int PlayerCount { get { return playerCount; } }
	public byte MaxPlayers { get; protected set; }
	public bool IsOpen { get; protected set; }
	public bool IsVisible { get; protected set; }
	public Hashtable CustomProperties { get; protected set; }

	internal static RoomInfo ListEntry(Room room)
	{
		var info = new RoomInfo { Name = room.Name, playerCount = room.PlayerCount, MaxPlayers = room.MaxPlayers, IsOpen = room.IsOpen, IsVisible = room.IsVisible };
		foreach (var key in room.lobbyKeys)
		{
			if (room.CustomProperties.ContainsKey(key))
			{
				info.CustomProperties[key] = room.CustomProperties[key];
			}
		}
		return info;
	}
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal string[] lobbyKeys = new string[0];
	internal int masterClientId;
	internal int nextActor = 1;

	internal Room(string roomName, RoomOptions options)
	{
		options = options ?? new RoomOptions();
		Name = roomName;
		MaxPlayers = options.MaxPlayers;
		IsOpen = options.IsOpen;
		IsVisible = options.IsVisible;
		lobbyKeys = options.CustomRoomPropertiesForLobby ?? new string[0];
		PhotonNetwork.Merge(CustomProperties, options.CustomRoomProperties, null);
	}

	public override int PlayerCount { get { return players.Count; } }

	internal void Add(PhotonPlayer player)
	{
		player.ID = nextActor++;
		player.room = this;
		players.Add(player);
		if (players.Count == 1)
		{
			masterClientId = player.ID;
		}
	}

	internal void Remove(PhotonPlayer player)
	{
		players.Remove(player);
		player.room = null;
		if (player.ID == masterClientId)
		{
			masterClientId = players.Count > 0 ? players.Min(p => p.ID) : 0;
		}
	}

	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (!PhotonNetwork.Merge(CustomProperties, propertiesToSet, expectedValues))
		{
			return;
		}
		PhotonNetwork.RoomListChanged();
		if (this == PhotonNetwork.room)
		{
			PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", PhotonNetwork.Copy(propertiesToSet));
		}
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	static int lastViewId;
	int id;

	public int viewID
	{
		get
		{
			if (id == 0)
			{
				id = ++lastViewId;
			}
			return id;
		}
		set { id = value; }
	}

	/// <summary>0 for a scene object, which belongs to the master client (or to us outside a room).</summary>
	public int ownerId;

	public PhotonPlayer owner
	{
		get
		{
			if (ownerId == 0)
			{
				return PhotonNetwork.inRoom ? PhotonNetwork.masterClient : PhotonNetwork.player;
			}
			return PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ownerId);
		}
	}

	public bool isMine { get { return owner == PhotonNetwork.player; } }

	void Awake()
	{
		var unused = viewID;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, false, parameters);
	}
}

public static class PhotonNetwork
{
	static ClientState state = ClientState.PeerCreated;
	static Room currentRoom;
	static bool roomListDirty;
	static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	static readonly PhotonPlayer localPlayer = new PhotonPlayer(true, -1, SystemInfo.deviceUniqueIdentifier);

	/// <summary>As in PUN: after connecting (or leaving a room) the lobby is joined by itself.</summary>
	public static bool autoJoinLobby = true;

	public static ClientState connectionStateDetailed { get { return state; } }

	public static bool connected
	{
		get
		{
			return state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby || state == ClientState.Joining
				|| state == ClientState.Joined || state == ClientState.Leaving;
		}
	}

	public static ConnectionState connectionState
	{
		get
		{
			if (connected)
			{
				return ConnectionState.Connected;
			}
			if (state == ClientState.ConnectingToMasterserver)
			{
				return ConnectionState.Connecting;
			}
			return state == ClientState.Disconnecting ? ConnectionState.Disconnecting : ConnectionState.Disconnected;
		}
	}

	public static bool insideLobby { get { return state == ClientState.JoinedLobby; } }
	public static bool inRoom { get { return state == ClientState.Joined; } }
	public static Room room { get { return inRoom ? currentRoom : null; } }
	public static PhotonPlayer player { get { return localPlayer; } }
	public static bool isMasterClient { get { return inRoom && localPlayer.IsMasterClient; } }

	public static string playerName
	{
		get { return localPlayer.NickName; }
		set { localPlayer.NickName = value; }
	}

	public static PhotonPlayer masterClient
	{
		get { return inRoom ? currentRoom.players.FirstOrDefault(p => p.ID == currentRoom.masterClientId) : null; }
	}

	public static PhotonPlayer[] playerList { get { return inRoom ? currentRoom.players.ToArray() : new[] { localPlayer }; } }
	public static PhotonPlayer[] otherPlayers { get { return inRoom ? currentRoom.players.Where(p => p != localPlayer).ToArray() : new PhotonPlayer[0]; } }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed: already connected or connecting (" + state + ")");
			return false;
		}
		state = ClientState.ConnectingToMasterserver;
		PluginRunner.Post(() =>
		{
			if (state != ClientState.ConnectingToMasterserver)
			{
				return;
			}
			Broadcast("OnConnectedToPhoton", null);
			ToMaster();
		});
		return true;
	}

	public static bool ConnectToBestCloudServer(string gameVersion)
	{
		return ConnectUsingSettings(gameVersion);
	}

	public static void Disconnect()
	{
		if (state == ClientState.PeerCreated || state == ClientState.Disconnected)
		{
			return;
		}
		bool wasInRoom = state == ClientState.Joined || state == ClientState.Leaving;
		LeaveCurrentRoom();
		state = ClientState.Disconnecting;
		PluginRunner.Post(() =>
		{
			state = ClientState.Disconnected;
			if (wasInRoom)
			{
				Broadcast("OnLeftRoom", null);
			}
			Broadcast("OnDisconnectedFromPhoton", null);
		});
	}

	public static bool JoinLobby()
	{
		if (state != ClientState.ConnectedToMaster)
		{
			Debug.LogWarning("JoinLobby() failed: not on the master server (" + state + ")");
			return false;
		}
		PluginRunner.Post(() =>
		{
			if (state == ClientState.ConnectedToMaster)
			{
				EnterLobby();
			}
		});
		return true;
	}

	/// <summary>The rooms listed in the lobby (visible ones), as they stand now; empty outside the lobby.</summary>
	public static RoomInfo[] GetRoomList()
	{
		if (!insideLobby)
		{
			return new RoomInfo[0];
		}
		return rooms.Values.Where(r => r.IsVisible).Select(RoomInfo.ListEntry).ToArray();
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return StartJoin("CreateRoom", roomName ?? Guid.NewGuid().ToString(), roomOptions, false, true);
	}

	public static bool JoinRoom(string roomName)
	{
		return StartJoin("JoinRoom", roomName, null, true, false);
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return StartJoin("JoinOrCreateRoom", roomName, roomOptions, true, true);
	}

	public static bool LeaveRoom()
	{
		if (!inRoom)
		{
			Debug.LogWarning("LeaveRoom() failed: not in a room");
			return false;
		}
		LeaveCurrentRoom();
		state = ClientState.Leaving;
		PluginRunner.Post(() =>
		{
			if (state != ClientState.Leaving)
			{
				return;
			}
			state = ClientState.ConnectedToMaster;
			Broadcast("OnLeftRoom", null);
			PluginRunner.Post(() =>
			{
				if (state == ClientState.ConnectedToMaster)
				{
					ToMaster();
				}
			});
		});
		return true;
	}

	/// <summary>
	/// Runs the [PunRPC] method on the view's GameObject for the players of this process: the one
	/// local player receives All (and MasterClient when it is the master); Others reach nobody.
	/// </summary>
	public static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
	{
		if (view == null)
		{
			Debug.LogError("RPC " + methodName + " has no PhotonView");
			return;
		}
		if (!inRoom)
		{
			return;
		}
		bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
			|| target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && isMasterClient);
		if (!local)
		{
			return;
		}
		var info = new PhotonMessageInfo { sender = localPlayer, photonView = view };
		Action deliver = () => DeliverRpc(view, methodName, parameters ?? new object[0], info);
		if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer)
		{
			PluginRunner.Post(deliver);
		}
		else
		{
			deliver();
		}
	}

	static void DeliverRpc(PhotonView view, string methodName, object[] args, PhotonMessageInfo info)
	{
		if (view == null)
		{
			return;
		}
		foreach (var behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			for (var type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
			{
				var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true));
				if (method == null)
				{
					continue;
				}
				var ps = method.GetParameters();
				var call = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)
					? args.Concat(new object[] { info }).ToArray() : args;
				Invoke(behaviour, method, call);
				break;
			}
		}
	}

	// ---- the in-process server ----

	static void ToMaster()
	{
		state = ClientState.ConnectedToMaster;
		if (autoJoinLobby)
		{
			EnterLobby();
		}
		else
		{
			Broadcast("OnConnectedToMaster", null);
		}
	}

	static void EnterLobby()
	{
		state = ClientState.JoinedLobby;
		roomListDirty = false;
		Broadcast("OnJoinedLobby", null);
		Broadcast("OnReceivedRoomListUpdate", null);
	}

	static bool StartJoin(string what, string roomName, RoomOptions options, bool join, bool create)
	{
		if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby)
		{
			Debug.LogError(what + "() failed: not connected to the master server (" + state + ")");
			return false;
		}
		var before = state;
		state = ClientState.Joining;
		PluginRunner.Post(() =>
		{
			if (state != ClientState.Joining)
			{
				return;
			}
			Room target;
			rooms.TryGetValue(roomName, out target);
			short code = 0;
			string message = null;
			if (target == null && !create)
			{
				code = 32758;
				message = "Game does not exist";
			}
			else if (target != null && !join)
			{
				code = 32766;
				message = "A game with the specified id already exist.";
			}
			else if (target != null && !target.IsOpen)
			{
				code = 32764;
				message = "Game closed";
			}
			else if (target != null && target.MaxPlayers > 0 && target.PlayerCount >= target.MaxPlayers)
			{
				code = 32765;
				message = "Game full";
			}
			if (message != null)
			{
				state = before;
				Broadcast(join ? "OnPhotonJoinRoomFailed" : "OnPhotonCreateRoomFailed", new object[] { code, message });
				return;
			}
			bool created = target == null;
			if (created)
			{
				target = rooms[roomName] = new Room(roomName, options);
			}
			target.Add(localPlayer);
			currentRoom = target;
			state = ClientState.Joined;
			RoomListChanged();
			if (created)
			{
				Broadcast("OnCreatedRoom", null);
			}
			Broadcast("OnJoinedRoom", null);
		});
		return true;
	}

	/// <summary>Takes the local player out of its room; the room goes when empty.</summary>
	static void LeaveCurrentRoom()
	{
		var r = currentRoom;
		currentRoom = null;
		if (r == null)
		{
			return;
		}
		r.Remove(localPlayer);
		localPlayer.ID = -1;
		if (r.PlayerCount == 0)
		{
			rooms.Remove(r.Name);
		}
		RoomListChanged();
	}

	internal static void RoomListChanged()
	{
		if (roomListDirty)
		{
			return;
		}
		roomListDirty = true;
		PluginRunner.Post(() =>
		{
			if (roomListDirty && insideLobby)
			{
				Broadcast("OnReceivedRoomListUpdate", null);
			}
			roomListDirty = false;
		});
	}

	internal static bool Merge(Hashtable target, Hashtable values, Hashtable expected)
	{
		if (expected != null && expected.Any(e => !Equals(target[e.Key], e.Value)))
		{
			return false;
		}
		if (values != null)
		{
			foreach (var e in values)
			{
				if (e.Value == null)
				{
					target.Remove(e.Key);
				}
				else
				{
					target[e.Key] = e.Value;
				}
			}
		}
		return true;
	}

	internal static Hashtable Copy(Hashtable values)
	{
		var copy = new Hashtable();
		if (values != null)
		{
			foreach (var e in values)
			{
				copy[e.Key] = e.Value;
			}
		}
		return copy;
	}

	/// <summary>Sends a callback on a later frame to every MonoBehaviour of the active objects.</summary>
	internal static void Send(string methodName, object argument)
	{
		PluginRunner.Post(() => Broadcast(methodName, argument));
	}

	internal static void Broadcast(string methodName, object argument)
	{
		foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)))
		{
			if (behaviour == null)
			{
				continue;
			}
			for (var type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
			{
				var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
				if (method != null)
				{
					Invoke(behaviour, method, method.GetParameters().Length == 0 ? new object[0] : new[] { argument });
					break;
				}
			}
		}
	}

	static void Invoke(UnityEngine.MonoBehaviour behaviour, MethodInfo method, object[] args)
	{
		try
		{
			var result = method.Invoke(behaviour, args);
			if (result is IEnumerator)
			{
				behaviour.StartCoroutine((IEnumerator)result);
			}
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
		catch (ArgumentException e)
		{
			Debug.LogException(e);
		}
	}

	// ---- test hooks of the stand-in ----

	internal static PhotonPlayer AddRemote(string roomName, string userId, Hashtable props)
	{
		Room r;
		if (!rooms.TryGetValue(roomName, out r))
		{
			r = rooms[roomName] = new Room(roomName, null);
		}
		var remote = new PhotonPlayer(false, 0, userId);
		Merge(remote.CustomProperties, props, null);
		r.Add(remote);
		RoomListChanged();
		if (r == room)
		{
			Send("OnPhotonPlayerConnected", remote);
		}
		return remote;
	}

	internal static void RemoveRemote(PhotonPlayer remote)
	{
		var r = remote.room;
		if (r == null)
		{
			return;
		}
		r.Remove(remote);
		if (r.PlayerCount == 0)
		{
			rooms.Remove(r.Name);
		}
		RoomListChanged();
		if (r == room)
		{
			Send("OnPhotonPlayerDisconnected", remote);
		}
	}

	internal static void Drop(DisconnectCause cause)
	{
		if (!connected)
		{
			return;
		}
		LeaveCurrentRoom();
		state = ClientState.Disconnected;
		PluginRunner.Post(() =>
		{
			Broadcast("OnConnectionFail", cause);
			Broadcast("OnDisconnectedFromPhoton", null);
		});
	}
}

/// <summary>Hooks of the stand-in (not PUN API) for tests: other players of the in-process server.</summary>
public static class PhotonStandIn
{
	/// <summary>Puts a simulated remote player in the room (made if missing); the local player, if inside, gets OnPhotonPlayerConnected.</summary>
	public static PhotonPlayer AddRemotePlayer(string roomName, string userId, Hashtable props)
	{
		return PhotonNetwork.AddRemote(roomName, userId, props);
	}

	public static void RemoveRemotePlayer(PhotonPlayer remote)
	{
		PhotonNetwork.RemoveRemote(remote);
	}

	/// <summary>Drops the connection as a network loss would: OnConnectionFail(cause), then OnDisconnectedFromPhoton.</summary>
	public static void DropConnection(DisconnectCause cause)
	{
		PhotonNetwork.Drop(cause);
	}
}
