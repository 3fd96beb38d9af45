// Stand-in for Photon PUN 1.x classic: rooms, properties, the room list and RPCs live on the Photon server of the stand-in game
// server (its /photon/ endpoints, at CRANE_SERVER_URL), shared by every player on it; callbacks sent by name on later frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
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
	/// <summary>The client id of a player that a test hook put on the server.</summary>
	internal string client;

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
		// Expected values are checked here against this client's own copy, and a mismatch returns
		// without sending anything; PUN instead sends the expected values to the server, which
		// does the compare-and-set.
		if (!PhotonNetwork.Merge(CustomProperties, propertiesToSet, expectedValues))
		{
			return;
		}
		if ((room != null && room == PhotonNetwork.room) || (IsLocal && PhotonNetwork.connectionStateDetailed == ClientState.Joining))
		{
			var changed = PhotonNetwork.Copy(propertiesToSet);
			PhotonNetwork.Call("set", null, "actor", IsLocal ? "me" : ID.ToString(), "props", PhotonNetwork.Encode(changed));
			if (room != null)
			{
				PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
			}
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

	internal static RoomInfo ListEntry(JsonElement room)
	{
		return new RoomInfo
		{
			Name = room.GetProperty("name").GetString(), playerCount = room.GetProperty("count").GetInt32(), MaxPlayers = room.GetProperty("max").GetByte(),
			IsOpen = room.GetProperty("open").GetBoolean(), IsVisible = true, CustomProperties = PhotonNetwork.Decode(room.GetProperty("props")),
		};
	}
}

/// <summary>This client's copy of the room it is in, as the server's join answer and later events tell it.</summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterClientId;

	internal Room(string roomName, JsonElement joined)
	{
		Name = roomName;
		MaxPlayers = joined.GetProperty("max").GetByte();
		IsOpen = joined.GetProperty("open").GetBoolean();
		IsVisible = joined.GetProperty("visible").GetBoolean();
		CustomProperties = PhotonNetwork.Decode(joined.GetProperty("props"));
		masterClientId = joined.GetProperty("master").GetInt32();
		foreach (var p in joined.GetProperty("players").EnumerateArray())
		{
			players.Add(PhotonNetwork.Remote(p, this));
		}
	}

	public override int PlayerCount { get { return players.Count; } }

	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		// Expected values are checked here against the local copy, as for players, rather than by
		// the server as in PUN.
		if (!PhotonNetwork.Merge(CustomProperties, propertiesToSet, expectedValues))
		{
			return;
		}
		if (this == PhotonNetwork.room)
		{
			PhotonNetwork.Call("set", null, "actor", "0", "props", PhotonNetwork.Encode(propertiesToSet));
			PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", PhotonNetwork.Copy(propertiesToSet));
		}
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	int id;

	/// <summary>The lowest id no live view holds, so the same scene numbers its views alike in every player, as the editor numbers scene views.</summary>
	public int viewID
	{
		get
		{
			// PUN keeps a scene view's id as saved with the scene and gives runtime views ids from
			// a block of 1000 per player. In this stub, the first read (in Awake at the latest)
			// takes the lowest free id. Ids therefore follow the order in which views wake, and
			// views made at runtime get small ids too.
			if (id == 0)
			{
				var taken = UnityEngine.Object.FindObjectsOfType(typeof(PhotonView)).Select(v => ((PhotonView)v).id).ToList();
				for (id = 1; taken.Contains(id); id++)
				{
				}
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
			// A scene view's owner here is the master client, or the local player outside a room.
			// PUN looks up player id 0, which no player has, and so gives null.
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
	static RoomInfo[] roomList = new RoomInfo[0];
	static string roomListJson;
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

	/// <summary>Reaches the server on a later frame: OnConnectedToPhoton and the master server (and the lobby), or OnFailedToConnectToPhoton.</summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		// gameVersion is ignored, so clients of any version meet on the same server; PUN keeps
		// players of different versions apart.
		if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed: already connected or connecting (" + state + ")");
			return false;
		}
		state = ClientState.ConnectingToMasterserver;
		Call("poll", answer =>
		{
			if (state != ClientState.ConnectingToMasterserver)
			{
				return;
			}
			Broadcast("OnConnectedToPhoton", null);
			ToMaster();
		}, () =>
		{
			if (state == ClientState.ConnectingToMasterserver)
			{
				state = ClientState.Disconnected;
				Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
			}
		});
		return true;
	}

	public static bool ConnectToBestCloudServer(string gameVersion)
	{
		// No regions are pinged; this connects exactly as ConnectUsingSettings does.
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
		EnterLobby();
		return true;
	}

	/// <summary>The rooms listed in the lobby (visible ones), as the server last told them; empty outside the lobby.</summary>
	public static RoomInfo[] GetRoomList()
	{
		return insideLobby ? roomList : new RoomInfo[0];
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		// typedLobby is ignored in every join call, so all rooms are listed in the one lobby.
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
	/// Runs the [PunRPC] method on the view's GameObject: here at once for All (and MasterClient when this
	/// player is the master), and through the server, on the view of the same id, for the room's other players
	/// (or the master).
	/// </summary>
	public static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
	{
		if (view == null)
		{
			Debug.LogError("RPC " + methodName + " has no PhotonView");
			return;
		}
		// Outside a room the call is dropped silently, even for local targets; PUN logs a warning
		// here.
		if (!inRoom)
		{
			return;
		}
		parameters = parameters ?? new object[0];
		bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
			|| target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && isMasterClient);
		if (target != PhotonTargets.MasterClient || !isMasterClient)
		{
			// encrypt is ignored, and buffered targets go out as plain "others" with no buffering.
			// Players who join later never get these calls, unlike PUN's server-side RPC buffer.
			Call("rpc", null, "view", view.viewID.ToString(), "method", methodName, "to", target == PhotonTargets.MasterClient ? "master" : "others",
				"args", JsonSerializer.Serialize(parameters.Select(Encode).ToArray()));
		}
		if (!local)
		{
			return;
		}
		var info = new PhotonMessageInfo { sender = localPlayer, photonView = view };
		Action deliver = () => DeliverRpc(view, methodName, parameters, info);
		// ViaServer targets run locally on a later frame, not when the server echoes the call back
		// as in PUN.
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
				// Only the first method of that name marked PunRPC is tried, with no match on
				// parameter types; a wrong argument list shows up as the ArgumentException that
				// Invoke logs. A view with no such method does nothing, where PUN logs an error.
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

	/// <summary>Joins the lobby once the server has told the room list.</summary>
	static void EnterLobby()
	{
		Call("poll", answer =>
		{
			if (state != ClientState.ConnectedToMaster)
			{
				return;
			}
			state = ClientState.JoinedLobby;
			Broadcast("OnJoinedLobby", null);
			Broadcast("OnReceivedRoomListUpdate", null);
		});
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
		options = options ?? new RoomOptions();
		Call("join", answer =>
		{
			if (state != ClientState.Joining)
			{
				return;
			}
			JsonElement code;
			if (answer.TryGetProperty("code", out code))
			{
				state = before;
				Broadcast(join ? "OnPhotonJoinRoomFailed" : "OnPhotonCreateRoomFailed", new object[] { (short)code.GetInt32(), answer.GetProperty("message").GetString() });
				return;
			}
			localPlayer.ID = answer.GetProperty("actor").GetInt32();
			currentRoom = new Room(roomName, answer);
			state = ClientState.Joined;
			if (answer.GetProperty("created").GetBoolean())
			{
				Broadcast("OnCreatedRoom", null);
			}
			Broadcast("OnJoinedRoom", null);
		}, "room", roomName, "join", join ? "1" : "0", "create", create ? "1" : "0", "max", options.MaxPlayers.ToString(), "open", options.IsOpen ? "1" : "0",
			"visible", options.IsVisible ? "1" : "0", "lobby", string.Join(",", options.CustomRoomPropertiesForLobby ?? new string[0]),
			"props", Encode(options.CustomRoomProperties), "me", Encode(localPlayer.CustomProperties), "user", localPlayer.UserId);
		return true;
	}

	/// <summary>Takes the local player out of its room, here and on the server.</summary>
	static void LeaveCurrentRoom()
	{
		var r = currentRoom;
		currentRoom = null;
		if (r == null)
		{
			return;
		}
		localPlayer.room = null;
		localPlayer.ID = -1;
		Call("leave", null);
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

	// ---- the server: calls go out in order from one worker thread, answers come back on the engine's thread ----

	static readonly string clientId = Guid.NewGuid().ToString("N");
	static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
	static readonly BlockingCollection<KeyValuePair<string[], Action<JsonElement>>> outbox = new BlockingCollection<KeyValuePair<string[], Action<JsonElement>>>();
	static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
	static System.Threading.Thread worker;

	/// <summary>
	/// Posts op with the fields (name, value, ...) to the server; on a later frame the events and room list of the answer
	/// are applied, then onAnswer runs. A server that cannot be reached fails a connect (onFailed) or drops the connection.
	/// </summary>
	internal static void Call(string op, Action<JsonElement> onAnswer, params string[] fields)
	{
		Call(op, onAnswer, () => Drop(DisconnectCause.DisconnectByServerTimeout), fields);
	}

	static void Call(string op, Action<JsonElement> onAnswer, Action onFailed, params string[] fields)
	{
		PluginRunner.Ensure();
		if (worker == null)
		{
			PluginRunner.Tick += () =>
			{
				Action received;
				while (inbox.TryDequeue(out received))
				{
					received();
				}
			};
			worker = new System.Threading.Thread(Work) { IsBackground = true, Name = "Photon" };
			worker.Start();
		}
		outbox.Add(new KeyValuePair<string[], Action<JsonElement>>(new[] { op }.Concat(fields).ToArray(), answer =>
		{
			if (answer.ValueKind != JsonValueKind.Object)
			{
				onFailed();
				return;
			}
			Receive(answer);
			if (onAnswer != null)
			{
				onAnswer(answer);
			}
		}));
	}

	/// <summary>Sends what is queued; with nothing to send for 50 ms, asks for the events while connected.</summary>
	static void Work()
	{
		while (true)
		{
			KeyValuePair<string[], Action<JsonElement>> call;
			if (!outbox.TryTake(out call, 50))
			{
				if (!connected)
				{
					continue;
				}
				call = new KeyValuePair<string[], Action<JsonElement>>(new[] { "poll" }, answer =>
				{
					if (answer.ValueKind == JsonValueKind.Object)
					{
						Receive(answer);
					}
				});
			}
			var answered = Post(clientId, call.Key);
			inbox.Enqueue(() => call.Value(answered));
		}
	}

	/// <summary>The answer of /photon/op (fields: op, then name, value, ...), or an undefined element when the server cannot be reached.</summary>
	static JsonElement Post(string client, string[] fields)
	{
		var url = Environment.GetEnvironmentVariable("CRANE_SERVER_URL");
		url = (string.IsNullOrEmpty(url) ? "http://127.0.0.1:8080" : url.TrimEnd('/')) + "/photon/" + fields[0];
		var form = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("client", client) };
		for (int i = 1; i + 1 < fields.Length; i += 2)
		{
			form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
		}
		try
		{
			var response = http.PostAsync(url, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
			return JsonDocument.Parse(response.Content.ReadAsStringAsync().Result).RootElement;
		}
		catch (Exception)
		{
			return default(JsonElement);
		}
	}

	/// <summary>Takes in the room list and, for the room this player is in, the other players' joins, leaves, properties and RPCs.</summary>
	static void Receive(JsonElement answer)
	{
		var list = answer.GetProperty("rooms");
		if (list.GetRawText() != roomListJson)
		{
			roomListJson = list.GetRawText();
			roomList = list.EnumerateArray().Select(RoomInfo.ListEntry).ToArray();
			if (insideLobby)
			{
				Broadcast("OnReceivedRoomListUpdate", null);
			}
		}
		foreach (var e in answer.GetProperty("events").EnumerateArray())
		{
			if (!inRoom || e.GetProperty("room").GetString() != currentRoom.Name)
			{
				continue;
			}
			int actor = e.GetProperty("actor").GetInt32();
			var who = currentRoom.players.FirstOrDefault(p => p.ID == actor);
			switch (e.GetProperty("kind").GetString())
			{
				case "join":
					who = Remote(e, currentRoom);
					currentRoom.players.Add(who);
					Broadcast("OnPhotonPlayerConnected", who);
					break;
				case "leave":
					currentRoom.players.Remove(who);
					currentRoom.masterClientId = e.GetProperty("master").GetInt32();
					if (who != null)
					{
						who.room = null;
						Broadcast("OnPhotonPlayerDisconnected", who);
					}
					break;
				case "props":
					var changed = Decode(e.GetProperty("props"));
					if (actor == 0)
					{
						Merge(currentRoom.CustomProperties, changed, null);
						Broadcast("OnPhotonCustomRoomPropertiesChanged", changed);
					}
					else if (who != null)
					{
						Merge(who.CustomProperties, changed, null);
						Broadcast("OnPhotonPlayerPropertiesChanged", new object[] { who, changed });
					}
					break;
				case "rpc":
					int viewId = e.GetProperty("view").GetInt32();
					var view = UnityEngine.Object.FindObjectsOfType(typeof(PhotonView)).Cast<PhotonView>().FirstOrDefault(v => v.viewID == viewId);
					var args = e.GetProperty("args").EnumerateArray().Select(a => Decode(a.GetString())).ToArray();
					DeliverRpc(view, e.GetProperty("method").GetString(), args, new PhotonMessageInfo { sender = who, photonView = view });
					break;
			}
		}
	}

	/// <summary>A player of the room as the server tells it (the local player when the actor is ours).</summary>
	internal static PhotonPlayer Remote(JsonElement p, Room r)
	{
		int actor = p.GetProperty("actor").GetInt32();
		var player = actor == localPlayer.ID ? localPlayer : new PhotonPlayer(false, actor, p.GetProperty("user").GetString());
		if (player != localPlayer)
		{
			Merge(player.CustomProperties, Decode(p.GetProperty("props")), null);
		}
		player.room = r;
		return player;
	}

	// Values travel as a type letter and text: n(ull), b(ool), i(nt), l(ong), f(loat), d(ouble), s(tring), y (bytes, base64), v (Vector3).

	internal static string Encode(Hashtable values)
	{
		// Keys travel as their text, so a non-string key arrives on other clients as a string.
		// Photon keeps each key's type.
		return JsonSerializer.Serialize((values ?? new Hashtable()).ToDictionary(e => e.Key.ToString(), e => Encode(e.Value)));
	}

	static string Encode(object v)
	{
		var c = CultureInfo.InvariantCulture;
		if (v is Vector3)
		{
			var p = (Vector3)v;
			return "v" + string.Join(",", new[] { p.x, p.y, p.z }.Select(x => x.ToString("R", c)));
		}
		// Only the listed types can be sent. Other arrays, nested Hashtables and the other types
		// Photon can serialize throw an ArgumentException here.
		return v == null ? "n" : v is bool ? ((bool)v ? "b1" : "b0") : v is int ? "i" + ((int)v).ToString(c) : v is long ? "l" + ((long)v).ToString(c)
			: v is float ? "f" + ((float)v).ToString("R", c) : v is double ? "d" + ((double)v).ToString("R", c) : v is string ? "s" + v
			: v is byte[] ? "y" + Convert.ToBase64String((byte[])v) : Fail(v);
	}

	static string Fail(object v)
	{
		throw new ArgumentException("the Photon stand-in cannot send a " + v.GetType().Name);
	}

	internal static Hashtable Decode(JsonElement values)
	{
		var table = new Hashtable();
		foreach (var p in values.EnumerateObject())
		{
			table[p.Name] = Decode(p.Value.GetString());
		}
		return table;
	}

	static object Decode(string s)
	{
		var c = CultureInfo.InvariantCulture;
		var t = s.Substring(1);
		switch (s[0])
		{
			case 'b': return t == "1";
			case 'i': return int.Parse(t, c);
			case 'l': return long.Parse(t, c);
			case 'f': return float.Parse(t, c);
			case 'd': return double.Parse(t, c);
			case 's': return t;
			case 'y': return Convert.FromBase64String(t);
			case 'v':
				var p = t.Split(',').Select(x => float.Parse(x, c)).ToArray();
				return new Vector3(p[0], p[1], p[2]);
		}
		return null;
	}

	// ---- test hooks of the stand-in ----

	internal static PhotonPlayer AddRemote(string roomName, string userId, Hashtable props)
	{
		var client = Guid.NewGuid().ToString("N");
		var answer = Post(client, new[] { "join", "room", roomName, "join", "1", "create", "1", "open", "1", "visible", "1", "props", "{}", "me", Encode(props), "user", userId });
		var remote = new PhotonPlayer(false, answer.GetProperty("actor").GetInt32(), userId) { client = client };
		Merge(remote.CustomProperties, props, null);
		return remote;
	}

	internal static void RemoveRemote(PhotonPlayer remote)
	{
		Post(remote.client, new[] { "leave" });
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

/// <summary>Hooks of the stand-in (not PUN API) for tests: other players on the server, each its own client there.</summary>
public static class PhotonStandIn
{
	/// <summary>Puts another player in the room on the server (made if missing); the local player, if inside, gets OnPhotonPlayerConnected.</summary>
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
