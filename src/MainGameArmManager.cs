/*
 * Drives a crane-game arm. Player input builds up a movement force that fades over time, and that
 * force moves an arm point within a box set by a start transform and a limit transform, while the
 * lanes and rod stretch to follow the claw. Each UpdateRun refreshes the cached child rigidbodies,
 * colliders and joints, then does one of three things. It moves the arm locally with physics on,
 * or interpolates toward a received snapshot with physics off, or resets the arm when a snapshot
 * arrived but interpolation is declined. ToOutData and InToData turn the arm, claw, lane and rod
 * state into bytes and back. The claw open, down, up and return sequences set busy flags that
 * completion callbacks clear.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityClassExtentions;
using Sound;

public class MainGameArmManager : ExtendMonoBehaviour
{
	[HideInInspector]
	public Vector3								_currentArmPosition;		//移動限界の計算をするための現在位置
	[HideInInspector]
	public Vector3								_maxArmPosition;			//移動限界の位置を格納するクラス変数
	private Vector3								_armStartPosition;			//開始時のクレーンの位置
	private	Vector3								_currentArmPower;			//アーム移動処理に使う動く力
	public float								_armMoveSpeed;				//アーム移動スピード
	public Transform							_armStart;					//アームの開始地点
	public Transform							_armMax;					//アームの移動限界位置
	public Transform							_armPoint;					//アームのポイント
	public Transform							_armJoint;					//アームのジョイント
	public Transform							_LaneX;						//移動をする際の補助になるレーンX
	public Transform							_LaneZ;						//移動をする際の補助になるレーンZ
	public Transform							_Rod;						//移動をする際の補助になるロッド
	public BaseArmClaw							_arm;						//各アーム自身の継承スクリプト変数
	public bool									isArmOpened;				//アームが開いてるかどうか
	public bool									isArmUpDowning;				//アームが上下してるかどうか
	public bool									isArmReturning;				//アームが初期位置にリターンしてるかどうか
	protected bool								playingMoveSE;				//移動の音が流れているか

	/// <summary>
	/// Found by exact child name in GetRigidbodyAndCollider and null until it has run.
	/// </summary>
	private Transform m_arm_point_Transform;
	private Transform m_claw_joint_Transform;

	/// <summary>
	/// Interpolation length in seconds of Time.time, so 0.015 s elapsed gives a factor of 0.5.
	/// </summary>
	private float m_timeTakenDuringLerp = 0.03f;
	/// <summary>
	/// True from StartLerping until the factor reaches 1; while set, UpdateLerping makes UpdateRun
	/// skip local movement.
	/// </summary>
	private bool m_nowLerping = false;
	private float m_timeStartedLerping;

	/// <summary>
	/// Live transform values captured when an interpolation starts.
	/// </summary>
	private Vector3 m_Start_pos = Vector3.zero;
	private Vector3 m_Start_joint_pos = Vector3.zero;
	private float m_Start_open = 0.0f;
	private Quaternion m_Start_l_rot = Quaternion.identity;
	private Quaternion m_Start_r_rot = Quaternion.identity;
	private Vector3 m_Start_lane_x_pos = Vector3.zero;
	private Vector3 m_Start_lane_z_pos = Vector3.zero;
	private Vector3 m_Start_rod_pos = Vector3.zero;
	private float m_Start_rod_scale_y = 0.0f;

	/// <summary>
	/// Targets copied from the last decoded snapshot when an interpolation starts.
	/// </summary>
	private Vector3 m_End_pos = Vector3.zero;
	private Vector3 m_End_joint_pos = Vector3.zero;
	private float m_End_open = 0.0f;
	private Quaternion m_End_l_rot = Quaternion.identity;
	private Quaternion m_End_r_rot = Quaternion.identity;
	private Vector3 m_End_lane_x_pos = Vector3.zero;
	private Vector3 m_End_lane_z_pos = Vector3.zero;
	private Vector3 m_End_rod_pos = Vector3.zero;
	private float m_End_rod_scale_y = 0.0f;

	/// <summary>
	/// Last snapshot decoded by InToData; only StartLerping reads these.
	/// </summary>
	private Vector3 m_Deserialized_pos = Vector3.zero;
	private Vector3 m_Deserialized_joint_pos = Vector3.zero;
	private float m_Deserialized_open = 0.0f;
	private Quaternion m_Deserialized_l_rot = Quaternion.identity;
	private Quaternion m_Deserialized_r_rot = Quaternion.identity;
	private Vector3 m_Deserialized_lane_x_pos = Vector3.zero;
	private Vector3 m_Deserialized_lane_z_pos = Vector3.zero;
	private Vector3 m_Deserialized_rod_pos = Vector3.zero;
	private float m_Deserialized_rod_scale_y = 0.0f;

	/// <summary>
	/// Refreshed every frame by GetRigidbodyAndCollider and switched by SetPhysics.
	/// </summary>
	private Rigidbody m_arm_point_Rigidbody;
	private Rigidbody m_body_Rigidbody;
	private Rigidbody m_arm_L_Rigidbody;
	private Rigidbody m_arm_R_Rigidbody;
	private BoxCollider[] m_BoxColliders;
	private SphereCollider[] m_SphereColliders;
	private FixedJoint[] m_FixedJoints;
	private SpringJoint[] m_SpringJoints;
	private HingeJoint[] m_HingeJoints;

	/// <summary>
	/// Set by InToData and cleared only by the reset branch of UpdateRun.
	/// </summary>
	private bool m_deserializedValueReceived = false;

	/// <summary>
	/// Prefab last passed to CreateArmModel, reused to rebuild the claw when a snapshot resets the
	/// arm.
	/// </summary>
	private GameObject lastSetArmPrefab;

	//Start()
	public override void StartRun ()
	{
		//アームの開始地点からの移動限界を計算して格納する
		_armStartPosition = _armStart.position;
		// The limit is stored as an offset from the start, so _currentArmPosition runs from zero
		// toward it; the clamps in UpdateRun expect its x to be zero or less and its z zero or
		// more.
		_maxArmPosition = _armMax.position - _armStart.position;
	}

	/// <summary>
	/// Update Rigidbody and Collider
	/// </summary>
	public void GetRigidbodyAndCollider()
	{
		// A name that is not found leaves the earlier cached value in place, and if several
		// children share a name the last one found wins.
		Transform[] comps = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform trans in comps)
		{
			if (trans.name == "arm_point")
			{
				this.m_arm_point_Transform = trans;
				this.m_arm_point_Rigidbody = trans.GetComponent<Rigidbody>();
			}
			if (trans.name == "claw_joint")
			{
				this.m_claw_joint_Transform = trans;
			}
			if (trans.name == "body")
			{
				this.m_body_Rigidbody = trans.GetComponent<Rigidbody>();
			}
			if (trans.name == "arm_L")
			{
				this.m_arm_L_Rigidbody = trans.GetComponent<Rigidbody>();
			}
			if (trans.name == "arm_R")
			{
				this.m_arm_R_Rigidbody = trans.GetComponent<Rigidbody>();
			}
		}
		// These arrays are fetched again on every call, so SetPhysics also reaches the parts of a
		// newly created claw model.
		this.m_BoxColliders = gameObject.GetComponentsInChildren<BoxCollider>();
		this.m_SphereColliders = gameObject.GetComponentsInChildren<SphereCollider>();
		this.m_FixedJoints = gameObject.GetComponentsInChildren<FixedJoint>();
		this.m_SpringJoints = gameObject.GetComponentsInChildren<SpringJoint>();
		this.m_HingeJoints = gameObject.GetComponentsInChildren<HingeJoint>();
 	}
	
	//Update()
	public override void UpdateRun () 
	{
		base.UpdateRun();

		//プレハブの取得更新
		GetRigidbodyAndCollider();
		
		// While interpolating toward a received snapshot, local movement, sound and lane updates
		// are all skipped.
		if (UpdateLerping())
		{
			return;
		}

		// Reached when a snapshot arrived but UpdateLerping declined it (simulating, no network
		// manager, or not isPeepingUser). The arm is hidden, returned to its start and rebuilt,
		// and the flag is cleared so the next frame moves normally.
		if (this.m_deserializedValueReceived)
		{
			//アームの座標を戻す
			SetPhysics(false);
			_armPoint.gameObject.SetActive(false);
			this.m_arm_point_Transform.gameObject.SetActive(false);
			this._currentArmPosition = Vector3.zero;
			this._armPoint.position = this._armStartPosition;
			// Places the inner arm_point child 4 along x and -4 along z from the arm point's local
			// position.
			this.m_arm_point_Transform.localPosition = this._armPoint.localPosition + new Vector3(4f, 0f, -4f);
			this._arm.StopAllCoroutines();
			// Destroys and recreates the claw, so the cached components must be fetched again
			// before they are used.
			CreateArmModel(this.lastSetArmPrefab);
			//プレハブの取得更新
			GetRigidbodyAndCollider();
			this._arm.jointTransform.localPosition = new Vector3(0f, 0f, 0f);
			this.m_deserializedValueReceived = false;
			return;
		}
		
		// The normal path turns back on the objects and physics that the reset or interpolation
		// paths switched off.
		_armPoint.gameObject.SetActive(true);
		this.m_arm_point_Transform.gameObject.SetActive(true);
		SetPhysics(true);

		// The move sound starts when the force exceeds 0.01 and is stopped once the force falls
		// below that.
		if (_currentArmPower.magnitude > 0.01f)
		{
			//SE再生
			if( !SoundManager.instance.isPlaySE(SE_INFO.ARM_MOVE) )
			{
				SoundManager.instance.PlaySE( SE_INFO.ARM_MOVE , false , true );
				this.playingMoveSE = true;
			}
		}
		else
		{
			if (this.playingMoveSE)
			{
				SoundManager.instance.StopSE( SE_INFO.ARM_MOVE );
			}
		}
		
		//XとZ軸移動
		_currentArmPosition += _currentArmPower;
		
		//X軸移動限界
		if (_currentArmPosition.x < _maxArmPosition.x)
		{
			// x stays between _maxArmPosition.x and 0; with a limit of -5, a value of -5.3 becomes
			// -5 and 0.2 becomes 0.
			_currentArmPosition.x = _maxArmPosition.x;
		}
		else if (_currentArmPosition.x > 0)
		{
			_currentArmPosition.x = 0;
		}
		
		//Z軸移動限界
		if (_currentArmPosition.z > _maxArmPosition.z)
		{
			// z stays between 0 and _maxArmPosition.z; with a limit of 7, a value of 7.1 becomes 7
			// and -0.4 becomes 0.
			_currentArmPosition.z = _maxArmPosition.z;
		}
		else if (_currentArmPosition.z < 0)
		{
			_currentArmPosition.z = 0;
		}
		
		//ArmのPositionを変更
		_armPoint.position = _armStartPosition + _currentArmPosition;

		//移動すればするほど老化して減速するようにする
		_currentArmPower -= (_currentArmPower * 10f) * Time.smoothDeltaTime;
		
		// Above, the force loses 10 × smoothDeltaTime of itself each frame (about 17% at 60 fps),
		// so it fades without input. The lane and rod updates below need a claw.
		if (_arm == null)
		{
			return;
		}
		
		//アームの引っ張りにレーンの長さを追加する
		if (_LaneX != null)
		{
			// Lane X takes the claw's z offset from this object and lane Z its x offset, so each
			// lane slides along one axis to meet the claw.
			Vector3 laneAdder = (_arm._armTransform.position - this.transform.position);
			_LaneX.localPosition = new Vector3(_LaneX.localPosition.x, _LaneX.localPosition.y, laneAdder.z);
		}
		
		//アームの引っ張りにレーンの長さを追加する
		if (_LaneZ != null)
		{
			Vector3 laneAdder = (_arm._armTransform.position - this.transform.position);
			_LaneZ.localPosition = new Vector3(laneAdder.x, _LaneZ.localPosition.y, _LaneZ.localPosition.z);
		}

		//アームの引っ張りにロッドの長さを追加する
		if (_Rod != null)
		{
			//スケールで表現してローカルポジションを結果に合わせて変更する
			Vector3 laneAdder = (_arm._armTransform.position - this.transform.position);
			Vector3 rodScale = _Rod.localScale;
			// The rod's y scale becomes the height from the claw joint up to the rod, and its
			// local y drops by a tenth of that; for example, scale 5 gives local y 1.5 − 0.5 =
			// 1.0.
			Vector3 armPointVec = _Rod.position - _arm.jointTransform.position;
			rodScale.y = armPointVec.y;
			_Rod.localScale = rodScale;
			_Rod.localPosition = new Vector3(laneAdder.x, 1.5f - (rodScale.y * 0.1f), laneAdder.z);
		}
	}
	
	/// <summary>
	/// Returns true when UpdateRun must skip its own movement. That requires not simulating, a
	/// network manager, isPeepingUser and a received snapshot. Because the flag stays set, a
	/// finished interpolation is followed by another one toward the latest decoded snapshot.
	/// </summary>
	public bool UpdateLerping()
	{
		if (MainGameSimulator.isSimulating)
		{
			return false;
		}
		if (MainGameManager.instance.m_networkManager == null)
		{
			return false;
		}
		if (!MainGameManager.instance.m_networkManager.isPeepingUser)
		{
			return false;
		}
		if (!this.m_deserializedValueReceived)
		{
			return false;
		}
		
		if (this.m_nowLerping)
		{
			return true;
		}
		//始める

		StartLerping();
		
		return true;
	}

	/// <summary>
	/// Interpolation advances in the physics step, not in UpdateRun.
	/// </summary>
	public void FixedUpdate()
	{
		FixedUpdateLerping();
	}
	
	public void FixedUpdateLerping()
	{
		if (!this.m_nowLerping)
		{
			return;
		}
		
		// Physics is turned off on every step so the rigidbodies don't act against the transforms
		// written directly below.
		SetPhysics(false);

		float timeSinceStarted = Time.time - this.m_timeStartedLerping;
		// Lerp clamps its factor, so values past 1 hold the target; for example, 0.02 s elapsed
		// gives about 0.67.
		float percentageComplete = timeSinceStarted / this.m_timeTakenDuringLerp;

		this.m_arm_point_Transform.localPosition = Vector3.Lerp(this.m_Start_pos, this.m_End_pos, percentageComplete);
		this.m_claw_joint_Transform.localPosition = Vector3.Lerp(this.m_Start_joint_pos, this.m_End_joint_pos, percentageComplete);
		// The casts below require the claw's _arm to be a DualArm.
		_arm._arm._openValue = Mathf.Lerp(this.m_Start_open, this.m_End_open, percentageComplete);
		((DualArm)_arm._arm)._LJoint.transform.localRotation = Quaternion.Lerp(this.m_Start_l_rot, this.m_End_l_rot, percentageComplete);
		((DualArm)_arm._arm)._RJoint.transform.localRotation = Quaternion.Lerp(this.m_Start_r_rot, this.m_End_r_rot, percentageComplete);
		this._LaneX.localPosition = Vector3.Lerp(this.m_Start_lane_x_pos, this.m_End_lane_x_pos, percentageComplete);
		this._LaneZ.localPosition = Vector3.Lerp(this.m_Start_lane_z_pos, this.m_End_lane_z_pos, percentageComplete);
		this._Rod.localPosition = Vector3.Lerp(this.m_Start_rod_pos, this.m_End_rod_pos, percentageComplete);
		Vector3 rodScale = _Rod.localScale;
		rodScale.y = Mathf.Lerp(this.m_Start_rod_scale_y, this.m_End_rod_scale_y, percentageComplete);
		_Rod.localScale = rodScale;
		
		if (percentageComplete < 1f)
		{	
			return;
		}
		
		// Cleared only once the factor reaches 1, so the last step lands exactly on the target.
		this.m_nowLerping = false;
	}
	
	/// <summary>
	/// true makes the rigidbodies dynamic and enables colliders and joint preprocessing; false
	/// makes them kinematic, zeroes their velocities and disables both. The arrays must already be
	/// filled by GetRigidbodyAndCollider.
	/// </summary>
	private void SetPhysics(bool a_val)
	{
		if (a_val)
		{
			if (this.m_arm_point_Rigidbody != null)
			{
				this.m_arm_point_Rigidbody.isKinematic = false;
 			}
			if (this.m_body_Rigidbody != null)
			{
				this.m_body_Rigidbody.isKinematic = false;
			}
			if (this.m_arm_L_Rigidbody != null)
			{
				this.m_arm_L_Rigidbody.isKinematic = false;
			}
			if (this.m_arm_R_Rigidbody != null)
			{
				this.m_arm_R_Rigidbody.isKinematic = false;
			}
			foreach (BoxCollider bc in this.m_BoxColliders)
			{
				bc.enabled = true;
			}
			foreach (SphereCollider sc in this.m_SphereColliders)
			{
				sc.enabled = true;
			}
			foreach (FixedJoint fj in this.m_FixedJoints)
			{
				fj.enablePreprocessing = true;
			}
			foreach (SpringJoint sj in this.m_SpringJoints)
			{
				sj.enablePreprocessing = true;
			}
			foreach (HingeJoint hj in this.m_HingeJoints)
			{
				hj.enablePreprocessing = true;
			}
		}
		else
		{
			if (this.m_arm_point_Rigidbody != null)
			{
				this.m_arm_point_Rigidbody.isKinematic = true;
				this.m_arm_point_Rigidbody.velocity = Vector3.zero;
				this.m_arm_point_Rigidbody.angularVelocity = Vector3.zero;
 			}
			if (this.m_body_Rigidbody != null)
			{
				this.m_body_Rigidbody.isKinematic = true;
				this.m_body_Rigidbody.velocity = Vector3.zero;
				this.m_body_Rigidbody.angularVelocity = Vector3.zero;
			}
			if (this.m_arm_L_Rigidbody != null)
			{
				this.m_arm_L_Rigidbody.isKinematic = true;
				this.m_arm_L_Rigidbody.velocity = Vector3.zero;
				this.m_arm_L_Rigidbody.angularVelocity = Vector3.zero;
			}
			if (this.m_arm_R_Rigidbody != null)
			{
				this.m_arm_R_Rigidbody.isKinematic = true;
				this.m_arm_R_Rigidbody.velocity = Vector3.zero;
				this.m_arm_R_Rigidbody.angularVelocity = Vector3.zero;
			}
			foreach (BoxCollider bc in this.m_BoxColliders)
			{
				bc.enabled = false;
			}
			foreach (SphereCollider sc in this.m_SphereColliders)
			{
				sc.enabled = false;
			}
			foreach (FixedJoint fj in this.m_FixedJoints)
			{
				fj.enablePreprocessing = false;
			}
			foreach (SpringJoint sj in this.m_SpringJoints)
			{
				sj.enablePreprocessing = false;
			}
			foreach (HingeJoint hj in this.m_HingeJoints)
			{
				hj.enablePreprocessing = false;
			}
		}
	}
	
	/// <summary>
	/// Input is scaled by _armMoveSpeed, x is inverted, and the force is clamped to ±_armMoveSpeed.
	/// With speed 2 and value 0.8, one call subtracts 1.6 and a second call lands on -2 rather than
	/// -3.2.
	/// </summary>
	public void AddArmMoveX(float value)
	{
		_currentArmPower.x += (_armMoveSpeed * value * -1);
		
		if (_currentArmPower.x > _armMoveSpeed)
		{
			_currentArmPower.x = _armMoveSpeed;
		}
		else if (_currentArmPower.x < _armMoveSpeed * -1)
		{
			_currentArmPower.x = _armMoveSpeed * -1;
		}
	}
	
	/// <summary>
	/// Same as AddArmMoveX but without the sign flip.
	/// </summary>
	public void AddArmMoveZ(float value)
	{
		_currentArmPower.z += (_armMoveSpeed * value);
		
		if (_currentArmPower.z > _armMoveSpeed)
		{
			_currentArmPower.z = _armMoveSpeed;
		}
		else if (_currentArmPower.z < _armMoveSpeed * -1)
		{
			_currentArmPower.z = _armMoveSpeed * -1;
		}
	}
	
	/// <summary>
	/// The flag is set to the opposite state now and flipped by the claw's completion callback, so
	/// callers can poll it to learn when the motion is done.
	/// </summary>
	public void StartArmOpen()
	{
		isArmOpened = false;
		_arm.StartClawOpen(true, () => { isArmOpened = true; });
	}
	
	public void StartArmClose()
	{
		isArmOpened = true;
		_arm.StartClawOpen(false, () => { isArmOpened = false; });
	}
	
	public void StartArmDown()
	{
		isArmUpDowning = true;
		_arm.StartDown(() => { isArmUpDowning = false; });
	}
	
	/// <summary>
	/// Clears the busy flag at once instead of waiting for the StartDown callback, and sets
	/// isDownCancel on the claw.
	/// </summary>
	public void ArmDownCancel()
	{
		isArmUpDowning = false;
		_arm.isDownCancel = true;
	}
	public void StartArmUp()
	{
		isArmUpDowning = true;
		_arm.StartUp(() => { isArmUpDowning = false; });
	}
	
	public void StartReturnArm()
	{
		isArmReturning = true;
		StartCoroutine( ReturnArm( () => { isArmReturning = false; } ) );
	}
	
	/// <summary>
	/// Feeds negative input every frame until the arm point is within 0.001 of _armStart. After the
	/// flip in AddArmMoveX, x gets a positive force toward its 0 bound, and z gets a negative force
	/// toward 0.
	/// </summary>
	protected IEnumerator ReturnArm(System.Action onFinish)
	{
		while (( this._armPoint.position - this._armStart.position ).magnitude > 0.001f)
		{
			this.AddArmMoveX( Time.smoothDeltaTime * -0.5f );
			this.AddArmMoveZ( Time.smoothDeltaTime * -0.5f );
			
			yield return true;
		}
		
		if ( onFinish != null )
		{
			onFinish();
		}
	}
	
	public void SetArmGravity(bool value)
	{
		if (_arm._arm != null)
		{
			_arm._arm._useGravity = value;
		}
	}
	
	/// <summary>
	/// Hands the value to the claw's SetGravityVelue and logs it; does nothing when the claw has no
	/// _arm.
	/// </summary>
	public void SetArmGravity(float value)
	{
		if (_arm._arm != null)
		{
			_arm._arm.SetGravityVelue(value);
			Debug.Log("***Current arm gravity is: " + value + "***"); //DEBUG LOG
		}
	}
	
	/// <summary>
	/// Returns 0 when the claw has no _arm.
	/// </summary>
	public float GetArmGravity()
	{
		if (_arm._arm != null)
		{
			return _arm._arm.GetGravityVelue();
		}
		
		return 0f;
	}
	
	/// <summary>
	/// Returns false and keeps the current claw when the prefab is null or has no BaseArmClaw.
	/// Otherwise it destroys the old claw at once, parents a new one under _armJoint at zero local
	/// position and unit scale, and remembers the prefab for resets.
	/// </summary>
	public bool CreateArmModel(GameObject prefab)
	{
		if (prefab == null)
		{
			return false;
		}
		
		if (prefab.GetComponent<BaseArmClaw>() == null)
		{
			return false;
		}
		
		if (_arm != null)
		{
			DestroyImmediate(_arm.gameObject);
		}
		
		//アームのモデルを作成する
		GameObject createdPrefab = Object.Instantiate(prefab);
		BaseArmClaw newArm = createdPrefab.GetComponent<BaseArmClaw>();
		newArm.transform.SetParent(this._armJoint, false);
		newArm.transform.localScale = Vector3.one;
		newArm.transform.localPosition = new Vector3(0, 0, 0);
		newArm.jointTransform = _armJoint;
		
		_arm = newArm;
		this.lastSetArmPrefab = prefab;
		
		return true;
	}
	
	/// <summary>
	/// Each call adds another rod instance under this object and points _Rod, _LaneX and _LaneZ at
	/// the newest one; an earlier rod is not destroyed.
	/// </summary>
	public bool CreateRodModel(GameObject prefab)
	{
		if (prefab == null)
		{
			return false;
		}
		
		if (prefab.GetComponent<MainGameArmRod>() == null)
		{
			return false;
		}
		
		//ロッドのモデルを作成する
		GameObject createdPrefab = Object.Instantiate(prefab);
		MainGameArmRod newRod = createdPrefab.GetComponent<MainGameArmRod>();
		newRod.transform.SetParent(this.transform, false);
		newRod.transform.localScale = Vector3.one;
		newRod.transform.localPosition = new Vector3(0, 0, 0);
		this._Rod = newRod._Rod.transform;
		this._LaneX = newRod._xLane.transform;
		this._LaneZ = newRod._zLane.transform;
		
		return true;
	}
	
	/// <summary>
	/// Collects local positions, openness, claw joint Euler angles, and lane and rod state into
	/// ArmPosition and writes them with ArmPosition.Write. This requires a DualArm claw and lanes
	/// already set; a MemoryStream still returns its bytes through ToArray after Close.
	/// </summary>
	public byte[] ToOutData()
	{
		ArmPosition armPos = new ArmPosition();
		armPos.m_arm_pos_x = this.m_arm_point_Transform.localPosition.x;
		armPos.m_arm_pos_y = this.m_arm_point_Transform.localPosition.y;
		armPos.m_arm_pos_z = this.m_arm_point_Transform.localPosition.z;

		armPos.m_joint_pos_x = this.m_claw_joint_Transform.localPosition.x;
		armPos.m_joint_pos_y = this.m_claw_joint_Transform.localPosition.y;
		armPos.m_joint_pos_z = this.m_claw_joint_Transform.localPosition.z;

		armPos.m_open = this._arm._arm._openValue;

		DualArm dualArm = (DualArm)this._arm._arm;
		armPos.m_l_rot_x = dualArm._LJoint.transform.localEulerAngles.x;
		armPos.m_l_rot_y = dualArm._LJoint.transform.localEulerAngles.y;
		armPos.m_l_rot_z = dualArm._LJoint.transform.localEulerAngles.z;

		armPos.m_r_rot_x = dualArm._RJoint.transform.localEulerAngles.x;
		armPos.m_r_rot_y = dualArm._RJoint.transform.localEulerAngles.y;
		armPos.m_r_rot_z = dualArm._RJoint.transform.localEulerAngles.z;

		armPos.m_lane_x_pos_x = this._LaneX.localPosition.x;
		armPos.m_lane_x_pos_y = this._LaneX.localPosition.y;
		armPos.m_lane_x_pos_z = this._LaneX.localPosition.z;

		armPos.m_lane_z_pos_x = this._LaneZ.localPosition.x;
		armPos.m_lane_z_pos_y = this._LaneZ.localPosition.y;
		armPos.m_lane_z_pos_z = this._LaneZ.localPosition.z;

		armPos.m_rod_pos_x = this._Rod.localPosition.x;
		armPos.m_rod_pos_y = this._Rod.localPosition.y;
		armPos.m_rod_pos_z = this._Rod.localPosition.z;
		armPos.m_rod_scale_y = this._Rod.localScale.y;
		
		MemoryStream mStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(mStream);
		ArmPosition.Write(binaryWriter, armPos);
		
		mStream.Close();
		return mStream.ToArray();
	}
	
	/// <summary>
	/// Only decodes and stores the snapshot; the arm is untouched until the next UpdateRun chooses
	/// between interpolating and resetting. The Euler angles are turned back into quaternions so
	/// Quaternion.Lerp can blend them.
	/// </summary>
	public void InToData(byte[] a_BinaryArmPosition)
	{
		this.m_deserializedValueReceived = true;
		
		MemoryStream mStream = new MemoryStream(a_BinaryArmPosition);
		BinaryReader binaryReader = new BinaryReader(mStream);
		ArmPosition armPos;
		ArmPosition.Read(binaryReader, out armPos);
		
		this.m_Deserialized_pos = new Vector3(armPos.m_arm_pos_x, armPos.m_arm_pos_y, armPos.m_arm_pos_z);
		this.m_Deserialized_joint_pos = new Vector3(armPos.m_joint_pos_x, armPos.m_joint_pos_y, armPos.m_joint_pos_z);
		this.m_Deserialized_open = armPos.m_open;
		this.m_Deserialized_l_rot = Quaternion.Euler(new Vector3(armPos.m_l_rot_x, armPos.m_l_rot_y, armPos.m_l_rot_z));
		this.m_Deserialized_r_rot = Quaternion.Euler(new Vector3(armPos.m_r_rot_x, armPos.m_r_rot_y, armPos.m_r_rot_z));
		this.m_Deserialized_lane_x_pos = new Vector3(armPos.m_lane_x_pos_x, armPos.m_lane_x_pos_y, armPos.m_lane_x_pos_z);
		this.m_Deserialized_lane_z_pos = new Vector3(armPos.m_lane_z_pos_x, armPos.m_lane_z_pos_y, armPos.m_lane_z_pos_z);
		this.m_Deserialized_rod_pos = new Vector3(armPos.m_rod_pos_x, armPos.m_rod_pos_y, armPos.m_rod_pos_z);
		this.m_Deserialized_rod_scale_y = armPos.m_rod_scale_y;
	}

	/// <summary>
	/// Takes the live state as the start and the last decoded snapshot as the end, and records
	/// Time.time as the start of the interpolation.
	/// </summary>
	private void StartLerping()
	{
		this.m_nowLerping = true;
		this.m_timeStartedLerping = Time.time;

		m_Start_pos = this.m_arm_point_Transform.localPosition;
		m_Start_joint_pos = this.m_claw_joint_Transform.localPosition;
		m_Start_open = this._arm._arm._openValue;
		m_Start_l_rot = ((DualArm)this._arm._arm)._LJoint.transform.localRotation;
		m_Start_r_rot = ((DualArm)this._arm._arm)._RJoint.transform.localRotation;
		m_Start_lane_x_pos = this._LaneX.localPosition;
		m_Start_lane_z_pos = this._LaneZ.localPosition;
		m_Start_rod_pos = this._Rod.localPosition;
		m_Start_rod_scale_y = this._Rod.localScale.y;

		m_End_pos = m_Deserialized_pos;
		m_End_joint_pos = m_Deserialized_joint_pos;
		m_End_open = m_Deserialized_open;
		m_End_l_rot = m_Deserialized_l_rot;
		m_End_r_rot = m_Deserialized_r_rot;
		m_End_lane_x_pos = m_Deserialized_lane_x_pos;
		m_End_lane_z_pos = m_Deserialized_lane_z_pos;
		m_End_rod_pos = m_Deserialized_rod_pos;
		m_End_rod_scale_y = m_Deserialized_rod_scale_y;
	}
}
