using UnityEngine;

/// <summary>
/// UI を描画するカメラに付ける。UILinkTransform などがワールド座標を UI 座標に変換するときに
/// _current を使う。
/// </summary>
public class UICameraSingleton : MonoBehaviour
{
	/// <summary>現在の UI カメラ (無ければ null)</summary>
	public static Camera _current;

	void Awake()
	{
		_current = GetComponent<Camera>();
	}

	/// <summary>
	/// Clears the reference only when it still points at this camera, so a newer UI camera is kept.
	/// </summary>
	void OnDestroy()
	{
		if (_current == GetComponent<Camera>())
		{
			_current = null;
		}
	}
}
