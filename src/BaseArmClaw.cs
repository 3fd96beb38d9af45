using System;
using System.Collections;
using UnityEngine;
using UnityClassExtentions;

/// <summary>
/// アームのプレハブの根元に付けるスクリプト
/// Runs the claw's motions as coroutines: opening and closing the fingers over time, lowering the
/// claw joint until the descent is cancelled or the claw reaches the bottom of its travel, and
/// raising it back to the top. Each motion calls its callback once when it ends; starting a motion
/// of the same kind replaces the running one (whose callback then never fires).
/// </summary>
public class BaseArmClaw : ExtendMonoBehaviour
{
	/// <summary>爪部分 (無ければ子から探す)</summary>
	public BaseArm _arm;
	/// <summary>アーム本体の位置 (無ければ自身)</summary>
	public Transform _armTransform;

	/// <summary>開閉の速さ (開き具合/秒)</summary>
	public float _openSpeed = 2f;
	/// <summary>上下の速さ (1秒あたりの距離)</summary>
	public float _upDownSpeed = 1.5f;
	/// <summary>一番上からどこまで下がれるか</summary>
	public float _downDistance = 3f;

	/// <summary>
	/// 上下させる関節。MainGameArmManager が自身の _armJoint を設定する。
	/// Its local y of 0 is the top of the travel.
	/// </summary>
	public Transform jointTransform { get; set; }

	/// <summary>下降の中止 (StartDown で false に戻る)</summary>
	public bool isDownCancel = false;

	private Coroutine _openCoroutine;
	private Coroutine _upDownCoroutine;

	public override void AwakeRun()
	{
		base.AwakeRun();

		if (_arm == null)
		{
			_arm = GetComponentInChildren<BaseArm>();
		}
		if (_armTransform == null)
		{
			_armTransform = transform;
		}
	}

	/// <summary>
	/// 爪の開閉を始める
	/// </summary>
	/// <param name="open">true:開く false:閉じる</param>
	/// <param name="onEnd">開き(閉じ)きったときの処理</param>
	public void StartClawOpen(bool open, Action onEnd)
	{
		if (_openCoroutine != null)
		{
			StopCoroutine(_openCoroutine);
		}
		_openCoroutine = StartCoroutine(ClawOpen(open ? 1f : 0f, onEnd));
	}

	/// <summary>
	/// 下降を始める
	/// </summary>
	public void StartDown(Action onEnd)
	{
		isDownCancel = false;
		if (_upDownCoroutine != null)
		{
			StopCoroutine(_upDownCoroutine);
		}
		_upDownCoroutine = StartCoroutine(MoveDown(onEnd));
	}

	/// <summary>
	/// 上昇を始める
	/// </summary>
	public void StartUp(Action onEnd)
	{
		if (_upDownCoroutine != null)
		{
			StopCoroutine(_upDownCoroutine);
		}
		_upDownCoroutine = StartCoroutine(MoveUp(onEnd));
	}

	protected IEnumerator ClawOpen(float target, Action onEnd)
	{
		if (_arm != null)
		{
			while (_arm._openValue != target)
			{
				_arm._openValue = Mathf.MoveTowards(_arm._openValue, target, _openSpeed * Time.deltaTime);
				_arm.ApplyOpenValue();
				yield return null;
			}
		}

		_openCoroutine = null;
		if (onEnd != null)
		{
			onEnd();
		}
	}

	protected IEnumerator MoveDown(Action onEnd)
	{
		Transform joint = UpDownTransform;
		while (!isDownCancel && joint.localPosition.y > -_downDistance)
		{
			Vector3 pos = joint.localPosition;
			pos.y = Mathf.Max(-_downDistance, pos.y - _upDownSpeed * Time.deltaTime);
			joint.localPosition = pos;
			yield return null;
		}

		_upDownCoroutine = null;
		if (onEnd != null)
		{
			onEnd();
		}
	}

	protected IEnumerator MoveUp(Action onEnd)
	{
		Transform joint = UpDownTransform;
		while (joint.localPosition.y < 0f)
		{
			Vector3 pos = joint.localPosition;
			pos.y = Mathf.Min(0f, pos.y + _upDownSpeed * Time.deltaTime);
			joint.localPosition = pos;
			yield return null;
		}

		_upDownCoroutine = null;
		if (onEnd != null)
		{
			onEnd();
		}
	}

	/// <summary>
	/// jointTransform, or the claw itself before the arm manager has set one.
	/// </summary>
	private Transform UpDownTransform
	{
		get { return jointTransform != null ? jointTransform : transform; }
	}
}
