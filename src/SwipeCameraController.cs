/*
 * Orbits the main camera around a center point using drag deltas, and zooms with two fingers by
 * scaling the field of view relative to its starting value. OnTouchDrag handles both cases.
 * OnTouchDown and OnTouchUp reset the pinch baseline between gestures, and OnTouchUp also releases
 * the drag lock. When _dragLockTransform is set and the pointer has been held on it for more than
 * 0.25 s, drags move that object across the Field layer instead of moving the camera. Before then,
 * Update drops the lock if the pointer ray stops hitting the object.
 */
using System;
using UnityEngine;
using UIExtention;

/// <summary>
/// UIスワイプによるカメラ操作
/// </summary>
public class SwipeCameraController : MonoBehaviour
{
    /// <summary>
    /// These are degree limits for pitch (x) and yaw (y), in the normalised angles that OnTouchDrag
    /// computes.
    /// </summary>
    [SerializeField]
	protected Vector2 _angleCapacityMax;
	[SerializeField]
	protected Vector2 _angleCapacityMin;
    public Transform _rotateCenter;
    public UITouchEventListener _listner;
    public float _sencivity = 15;
    [NonSerialized]
    public bool _cameraMoveEnded = false;
    /// <summary>
    /// A value of 0 means no baseline yet, so the first two-finger frame adopts the current
    /// distance and produces no zoom.
    /// </summary>
    protected float _currentPinch = 0;
    protected float _fov_min_default = 30;
    /// <summary>
    /// These limits keep the FOV between 0.5 and 1.5 times the starting FOV. A start of 60 gives a
    /// range of 30 to 90.
    /// </summary>
    protected float _fov_min_value = 0.5f;
    protected float _fov_max_value = 1.5f;
    protected float _currentZoomValue = 1f;
    protected Transform _dragLockTransform;
    protected float _dragLockTime;

    protected bool isDragLockPrize
    {
        get { return _dragLockTransform != null && _dragLockTime > 0.25f; }
    }
    
    // Use this for initialization
    public void Start ()
    {
        // The FOV is captured once, and every later zoom multiplies this value.
        _fov_min_default = Camera.main.fieldOfView;
        // A zero drag only aims the camera at the rotation center.
        OnTouchDrag(Vector3.zero);
	}
    	
	// Update is called once per frame
	public void Update ()
    {
        if (_dragLockTransform != null && _listner.isPressed)
        {
            _dragLockTime += Time.deltaTime;

            // During the first 0.25 s the lock is released if the ray on the Prize and Field
            // layers hits something else or hits nothing.
            if(isDragLockPrize == false)
            {
                RaycastHit hit = new RaycastHit();
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                int layerMask = LayerMask.GetMask("Prize", "Field");

                if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                {
                    if (hit.transform != _dragLockTransform)
                    {
                        _dragLockTransform = null;
                        _dragLockTime = 0;
                    }
                }
                else
                {
                    _dragLockTransform = null;
                    _dragLockTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// UIスワイプによる回転
    /// </summary>
    /// <param name="diff"></param>
    public void OnTouchDrag(Vector2 diff)
    {
        if (isDragLockPrize)
        {
            RaycastHit hit = new RaycastHit();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            int layerMask = LayerMask.GetMask("Field");

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                // The held object is placed 0.01 above the Field hit point with a fixed 180° yaw.
                _dragLockTransform.position = hit.point + (Vector3.up * 0.01f);
                _dragLockTransform.rotation = Quaternion.Euler(0, 180, 0);
            }
        }
        else
        {
            int touchCount = Input.touchCount;

            if (touchCount >= 2)
            {
                var touch1 = Input.GetTouch(0);
                var pos1 = touch1.position;
                var pos2 = Input.GetTouch(1).position;
                var currentPinch = Vector3.Distance(pos1, pos2);
                // Example: a baseline of 400, a current distance of 300 and a width of 1000 give a
                // pinch of 0.1, so the zoom value goes from 1 to 1.1 and the view widens as the
                // fingers close.
                if (_currentPinch == 0) _currentPinch = currentPinch;
                var pinch = 1.0f * ((_currentPinch - currentPinch) / Screen.width);
                _currentPinch = currentPinch;
                _currentZoomValue += pinch;
                if (_currentZoomValue > _fov_max_value)
                {
                    _currentZoomValue = _fov_max_value;
                }
                else if (_currentZoomValue < _fov_min_value)
                {
                    _currentZoomValue = _fov_min_value;
                }
                Camera.main.fieldOfView = _fov_min_default * _currentZoomValue;
            }
            else
            {
                Vector3 rotateCenter = Vector3.zero;
                if (_rotateCenter != null) rotateCenter = _rotateCenter.position;
                if (diff.magnitude <= 0)
                {
                    Camera.main.transform.LookAt(rotateCenter);
                    return;
                }

                // The yaw is shifted by 180 into the range -180 to 180, and a pitch above 180
                // wraps to a negative value, so the angles can be compared with the limits.
                Vector3 beforeAngle = Quaternion.LookRotation(Camera.main.transform.position - rotateCenter).eulerAngles;
                beforeAngle.y -= 180;
                if (beforeAngle.x > 180) beforeAngle.x -= 360;
                Vector3 afterAngle = beforeAngle;
                // Example: diff.x 100, width 1000, _sencivity 15 and deltaTime 1/60 give
                // 0.1*180*15/60, which is 4.5° of yaw.
                afterAngle.y += diff.x / Screen.width * 180 * _sencivity * Time.deltaTime;
                afterAngle.x += diff.y / Screen.width * 180 * _sencivity * Time.deltaTime;

                if (afterAngle.x > _angleCapacityMax.x)
                {
                    afterAngle.x = _angleCapacityMax.x;
                }
                else if (afterAngle.x < _angleCapacityMin.x)
                {
                    afterAngle.x = _angleCapacityMin.x;
                }
                if (afterAngle.y > _angleCapacityMax.y)
                {
                    afterAngle.y = _angleCapacityMax.y;
                }
                else if (afterAngle.y < _angleCapacityMin.y)
                {
                    afterAngle.y = _angleCapacityMin.y;
                }

                // Only the clamped change is applied, so the camera stops at a limit instead of
                // passing it.
                Vector3 move = afterAngle - beforeAngle;

                Camera.main.transform.RotateAround(rotateCenter, Vector3.up, move.y);
                Camera.main.transform.RotateAround(rotateCenter, Vector3.left, move.x);
                // LookAt re-aims the camera after the two rotations so it faces the center again.
                Camera.main.transform.LookAt(rotateCenter);
            }
        }
    }

	/// <summary>
	/// イベントリスナーから呼び出し
	/// </summary>
	public void OnTouchDown()
    {
        _currentPinch = 0;
	}
	
	/// <summary>
	/// イベントリスナーから呼び出し
	/// </summary>
	public void OnTouchUp()
    {
        // The flag latches true after the first release that follows a nonzero drag, and nothing
        // here resets it.
        if (_cameraMoveEnded == false)
        {
            if (_listner.dragDiff.magnitude > 0)
            {
                _cameraMoveEnded = true;
            }
        }
        _currentPinch = 0;

        _dragLockTransform = null;
        _dragLockTime = 0;
    }
}
