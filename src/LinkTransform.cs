/*
 * Makes this object follow a target Transform in every LateUpdate, including in edit mode. Its
 * goal is the target's position plus _Add, and it can also copy the target's rotation and local
 * scale and can ease toward the goal instead of snapping to it.
 */
using UnityEngine;

/// <summary>
/// 指定Transformにリンクさせる
/// </summary>
[ExecuteInEditMode]
public class LinkTransform : MonoBehaviour
{
    public Transform _transform;
    public Vector3 _Add;
    public bool _RotationLink;
    public bool _ScaleLink;
    public bool _easeEnable;
    public float _easeValue = 1;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void LateUpdate ()
    {
	    if(_transform != null)
        {
            Vector3 add = _Add;

            if (_RotationLink)
            {
                transform.rotation = _transform.rotation;
                // With rotation linked, the offset is rotated along with the target. For example,
                // _Add (0,0,1) on a target yawed 90° becomes roughly (1,0,0).
                add = transform.rotation * add;
            }

            if (_ScaleLink)
            {
                transform.localScale = _transform.localScale;
            }

            Vector3 dis = _transform.position + add - transform.position;
            if (_easeEnable)
            {
                // Each frame closes the fraction _easeValue*deltaTime of the remaining gap. With 1
                // at 60 fps that is about 1/60 of the gap, and a product above 1 overshoots.
                transform.position += dis * (_easeValue * Time.deltaTime);
            }
            else
            {
                transform.position += dis;
            }
        }
    }
}
