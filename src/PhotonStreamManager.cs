using UnityEngine;

/// <summary>
/// 部屋の全員にスタンプを送る
/// A stamp is a short text at a point in the machine; every player in the room (the sender too)
/// shows it on their StumpPanelUI, pinned to that point. Outside a room only the sender sees it.
/// </summary>
public class PhotonStreamManager : PhotonObject
{
	/// <summary>スタンプが追従するワールドのオブジェクト (無ければ自身)</summary>
	public Transform _linkTransform;

	/// <summary>
	/// スタンプを送る
	/// </summary>
	/// <param name="text">スタンプの文字</param>
	/// <param name="worldPoint">表示するワールド座標</param>
	public void SendStump(string text, Vector3 worldPoint)
	{
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.RPC(this.photonView, "OnReceiveStump", PhotonTargets.All, false, text, worldPoint);
		}
		else
		{
			OnReceiveStump(text, worldPoint);
		}
	}

	/// <summary>
	/// The point is passed on as an offset from the link object, which UILinkTransform adds back to
	/// the object's position every frame.
	/// </summary>
	[PunRPC]
	void OnReceiveStump(string text, Vector3 worldPoint)
	{
		StumpPanelUI panel = StumpPanelUI.instance;
		if (panel == null)
		{
			return;
		}

		Transform link = _linkTransform != null ? _linkTransform : this.transform;
		panel.AddStump(text, link, worldPoint - link.position);
	}
}
