using UnityEngine;

/// <summary>
/// LinkTransform 2D対応、UI表示ようのモノ
/// </summary>
[ExecuteInEditMode]
public class UILinkTransform : MonoBehaviour
{
	public Camera _uiCamera;
	public Transform _transform;
	public Vector3 _Add;

	// Use this for initialization
	
	void Awake()
	{
		if (_uiCamera == null) _uiCamera = UICameraSingleton._current;
	}
	
	void LateUpdate()
	{
		if (_transform != null)
		{
			Vector3 add = _Add;
			if (_uiCamera != null)
			{
                Vector3 screenPos = Camera.main.WorldToScreenPoint(_transform.position + _Add);

				Vector3 dis = _uiCamera.ScreenToWorldPoint(screenPos);
                dis.z = transform.parent.transform.position.z;
				transform.position = dis;
			}
		}
	}
}
