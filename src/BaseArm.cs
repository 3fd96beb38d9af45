using UnityEngine;
using UnityClassExtentions;

/// <summary>
/// アームの爪部分の基底クラス
/// Holds the claw's open amount and the gravity setting that decides how firmly it holds a prize.
/// BaseArmClaw animates _openValue; each claw shape poses its fingers from it in ApplyOpenValue.
/// </summary>
public class BaseArm : ExtendMonoBehaviour
{
	/// <summary>爪の開き具合 (0:閉じている 〜 1:開ききっている)</summary>
	public float _openValue = 0f;
	/// <summary>重力をかけるかどうか (掴んで持ち上げている間だけ true)</summary>
	public bool _useGravity = false;
	/// <summary>爪の重心</summary>
	public Transform _gravity;

	/// <summary>
	/// Arm gravity from the crane's difficulty (difficulty_param_2 / 100). The stand-in physics
	/// applies no forces, so the value is kept for the debug screens and the simulator.
	/// </summary>
	protected float _gravityValue = 0f;

	public override void AwakeRun()
	{
		base.AwakeRun();

		if (_gravity == null)
		{
			_gravity = transform;
		}
	}

	public void SetGravityVelue(float value)
	{
		_gravityValue = value;
	}

	public float GetGravityVelue()
	{
		return _gravityValue;
	}

	/// <summary>
	/// _openValue に合わせて爪の姿勢を変える
	/// </summary>
	public virtual void ApplyOpenValue()
	{
	}
}
