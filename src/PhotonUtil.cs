using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Photon のカスタムプロパティと、部屋のオーナー・のぞき見ユーザーを調べる処理
/// Player keys: "userID", "isPeepingUser", "isActiveOwner"; room keys: "ownerUserId",
/// "ownerExist" (see PhotonConst). Room queries look at the players of the room this client is in,
/// the only room whose players PUN lets a client see.
/// </summary>
public static class PhotonUtil
{
	/// <summary>
	/// プレイヤーのカスタムプロパティを取得する。無い・型が違う場合は defaultValue。
	/// </summary>
	public static T GetCustomProperty<T>(PhotonPlayer player, string key, T defaultValue)
	{
		if (player == null)
		{
			return defaultValue;
		}
		return GetValue(player.CustomProperties, key, defaultValue);
	}

	/// <summary>
	/// 部屋のカスタムプロパティを取得する。無い・型が違う場合は defaultValue。
	/// </summary>
	public static T GetCustomProerty<T>(Room room, string key, T defaultValue)
	{
		if (room == null)
		{
			return defaultValue;
		}
		return GetValue(room.CustomProperties, key, defaultValue);
	}

	/// <summary>
	/// プレイヤーのカスタムプロパティを設定する (部屋の他のプレイヤーにも届く)
	/// </summary>
	public static void SetCustomProperty<T>(PhotonPlayer player, string key, T value)
	{
		if (player == null)
		{
			return;
		}
		Hashtable properties = new Hashtable();
		properties[key] = value;
		player.SetCustomProperties(properties);
	}

	/// <summary>
	/// 部屋のカスタムプロパティを設定する
	/// </summary>
	public static void SetCustomProperty<T>(Room room, string key, T value)
	{
		if (room == null)
		{
			return;
		}
		Hashtable properties = new Hashtable();
		properties[key] = value;
		room.SetCustomProperties(properties);
	}

	/// <summary>
	/// 部屋でプレイ中のオーナー (isActiveOwner が true のプレイヤー)。居なければ null。
	/// </summary>
	public static PhotonPlayer GetOwner(Room room)
	{
		if (room == null)
		{
			return null;
		}
		return PhotonNetwork.playerList.FirstOrDefault(p => GetCustomProperty(p, PhotonConst.isActiveOwner, false));
	}

	/// <summary>
	/// 部屋でのぞき見しているプレイヤーの数 (自分も含む)
	/// </summary>
	public static int GetPeepingPlayerCount(Room room)
	{
		if (room == null)
		{
			return 0;
		}
		return PhotonNetwork.playerList.Count(p => GetCustomProperty(p, PhotonConst.isPeepingUser, false));
	}

	/// <summary>
	/// player がその部屋のオーナーかどうか
	/// </summary>
	public static bool IsOwner(PhotonPlayer player, Room room)
	{
		return player != null && GetOwner(room) == player;
	}

	static T GetValue<T>(Hashtable properties, string key, T defaultValue)
	{
		object value = properties[key];
		if (value is T)
		{
			return (T)value;
		}
		return defaultValue;
	}
}
