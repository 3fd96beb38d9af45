using UnityEngine;
using UnityClassExtentions;

/// <summary>
/// 景品オブジェクト
/// Sits on every prize prefab. It carries the prize's server data and ids, the poses a spectator
/// interpolates between (MainGamePrizeManager drives the interpolation in FixedUpdate), and a
/// replay mode in which the prize follows recorded poses with physics off.
/// </summary>
public class PrizeObject : ExtendMonoBehaviour
{
	/// <summary>サーバーの景品データ (テスト用の景品では null)</summary>
	public MCranePrize m_MCranePrize;
	/// <summary>景品の種類 (プレハブのインデックス)</summary>
	public int prize_id;
	/// <summary>記録データで個体を見分けるキー</summary>
	public int unique_key;

	/// <summary>
	/// 掴む目安になる点。プレハブに無ければ景品自身。
	/// </summary>
	public Transform anchorPoint;

	//補間の開始と終了 (ワールド座標)
	public Vector3 startPosition;
	public Quaternion startRotation = Quaternion.identity;
	public Vector3 endPosition;
	public Quaternion endRotation = Quaternion.identity;

	//Photonで受け取った最新の姿勢 (親からのローカル座標)
	private Vector3 _deserializedPosition;
	private Quaternion _deserializedRotation = Quaternion.identity;
	private bool _deserializedValueReceived = false;

	//リプレイ用の姿勢 (ワールド座標)
	public Vector3 _ReplayPosition;
	public Quaternion _ReplayRotation = Quaternion.identity;

	protected bool _isReplayMode = false;

	private Rigidbody _rigidbody;

	/// <summary>
	/// 景品の Rigidbody
	/// </summary>
	public new Rigidbody rigidbody
	{
		get
		{
			if (_rigidbody == null)
			{
				_rigidbody = GetComponent<Rigidbody>();
			}
			return _rigidbody;
		}
	}

	/// <summary>
	/// Local position received over Photon; the first value received makes StartLerping head for
	/// it instead of staying put.
	/// </summary>
	public Vector3 deserializedPosition
	{
		get { return _deserializedPosition; }
		set
		{
			_deserializedPosition = value;
			_deserializedValueReceived = true;
		}
	}

	/// <summary>
	/// Local rotation received over Photon.
	/// </summary>
	public Quaternion deserializedRotation
	{
		get { return _deserializedRotation; }
		set { _deserializedRotation = value; }
	}

	public override void AwakeRun()
	{
		base.AwakeRun();

		if (anchorPoint == null)
		{
			anchorPoint = transform;
		}
	}

	/// <summary>
	/// 子も含めた全てのコライダーの有効・無効を切り替える
	/// </summary>
	public void SetAllColliderEnable(bool isEnable)
	{
		foreach (Collider col in GetComponentsInChildren<Collider>(true))
		{
			col.enabled = isEnable;
		}
	}

	/// <summary>
	/// 補間の開始。現在の姿勢から最後に受け取った姿勢へ向かう。
	/// Received poses are local to the parent, so they are turned into world space here; until a
	/// pose has arrived the prize stays where it is.
	/// </summary>
	public void StartLerping()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;

		if (!_deserializedValueReceived)
		{
			endPosition = startPosition;
			endRotation = startRotation;
			return;
		}

		Transform parent = transform.parent;
		if (parent != null)
		{
			endPosition = parent.TransformPoint(_deserializedPosition);
			endRotation = parent.rotation * _deserializedRotation;
		}
		else
		{
			endPosition = _deserializedPosition;
			endRotation = _deserializedRotation;
		}
	}

	/// <summary>
	/// リプレイモードの切り替え
	/// On, the prize stops simulating and follows _ReplayPosition/_ReplayRotation, which start at
	/// its current pose so nothing jumps before recorded data arrives. Off, physics takes over
	/// again from where the replay left it.
	/// </summary>
	public void SetReplayMode(bool isReplay)
	{
		_isReplayMode = isReplay;

		if (isReplay)
		{
			_ReplayPosition = transform.position;
			_ReplayRotation = transform.rotation;
		}

		if (rigidbody != null)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.isKinematic = isReplay;
		}
	}

	public void FixedUpdate()
	{
		if (!_isReplayMode)
		{
			return;
		}

		transform.position = _ReplayPosition;
		transform.rotation = _ReplayRotation;
	}
}
