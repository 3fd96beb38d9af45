/*
 * Keeps a UI object over a world Transform by projecting the target position plus _Add to the
 * screen through the main camera and back into world space through the UI camera.
 */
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
		// The fallback camera is read only in Awake. If none is found, LateUpdate never moves the
		// object.
		if (_uiCamera == null) _uiCamera = UICameraSingleton._current;
	}
	
	void LateUpdate()
	{
		if (_transform != null)
		{
			if (_uiCamera != null)
			{
                Vector3 screenPos = Camera.main.WorldToScreenPoint(_transform.position + _Add);

				Vector3 uiPos = _uiCamera.ScreenToWorldPoint(screenPos);
                // The parent's z keeps the object in its canvas plane, and the object must have a
                // parent.
                uiPos.z = transform.parent.transform.position.z;
				transform.position = uiPos;
			}
		}
	}
}
