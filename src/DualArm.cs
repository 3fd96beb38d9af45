using UnityEngine;

/// <summary>
/// ２本ツメのアーム
/// Each finger turns about its joint's z axis: the left one by +_openAngle and the right one by
/// -_openAngle at full open, from the closed pose the prefab was made in.
/// </summary>
public class DualArm : BaseArm
{
	/// <summary>左ツメの関節</summary>
	public Transform _LJoint;
	/// <summary>右ツメの関節</summary>
	public Transform _RJoint;
	/// <summary>開ききったときの角度</summary>
	public float _openAngle = 30f;

	private Quaternion _LCloseRotation = Quaternion.identity;
	private Quaternion _RCloseRotation = Quaternion.identity;

	public override void AwakeRun()
	{
		base.AwakeRun();

		if (_LJoint != null)
		{
			_LCloseRotation = _LJoint.localRotation;
		}
		if (_RJoint != null)
		{
			_RCloseRotation = _RJoint.localRotation;
		}
	}

	public override void ApplyOpenValue()
	{
		if (_LJoint != null)
		{
			_LJoint.localRotation = _LCloseRotation * Quaternion.Euler(0f, 0f, _openAngle * _openValue);
		}
		if (_RJoint != null)
		{
			_RJoint.localRotation = _RCloseRotation * Quaternion.Euler(0f, 0f, -_openAngle * _openValue);
		}
	}
}
