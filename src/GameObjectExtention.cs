using UnityEngine;

/// <summary>
/// GameObject の拡張メソッド
/// </summary>
public static class GameObjectExtention
{
	/// <summary>
	/// 自分自身のアクティブ状態（activeSelf）
	/// </summary>
	public static bool GetActive (this GameObject obj)
	{
		return obj.activeSelf;
	}
}
