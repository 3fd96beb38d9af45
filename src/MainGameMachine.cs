/*
 * Runs a crane machine as a per-frame state machine held in _step. UpdateRun reads the
 * controller's debounced flags to move the arm sideways, forward and down. It starts arm motions
 * and waits on isArmOpened, isArmUpDowning and isArmReturning before each next step. The prize
 * hole reports prizes through OnGetPrize, and the Result step raises OnResult with a status and
 * that play's prizes. A timer reaching zero diverts play into a separate time-up sequence.
 * PowerOnAndReset must run first, because it fetches the controller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GeneralUI;
using UnityClassExtentions;

using Sound;

public class MainGameMachine : UnityClassExtentions.ExtendMonoBehaviour
{
	private const string prizeJson = "sample.json";

	[HideInInspector]
	public Step _step;

	public MainGameControllerUI _controller;

	[SerializeField]
	public MainGameArmManager _armManager;
	[SerializeField]
	public AssemblyCSharp.MainGamePrizeManager _prizeManager;
	[SerializeField]
	public MainGamePrizeHole _prizeHole;
	public bool isPrizeGet;
	public bool onContinue;
	private MCrane m_currentCrane;
	private GameObject[] prizeGameObjects;

	public enum ResultStatus
	{
		Default,
		GotAllPrize,
		GotPrize,
		Failure,
		FailureByTimeUp
	}

	public event Action<ResultStatus, MCranePrize []> OnResult;
	private List<MCranePrize> gotPrizeInOnePlay = new List<MCranePrize>();

	public ApiPlayEnd.Status endStatus
	{
		get;
		private set;
	}

	/// <summary>
	/// 景品をKinematicにする
	/// </summary>
	public void SetIsKinematic(bool isKinematic)
	{
		Debug.Log("Set all prizes IsKinematic to " + isKinematic);
		// Prizes are searched again on every call, so newly spawned ones are included, and each
		// needs a Rigidbody. Zeroing velocities and calling Sleep leave the pile at rest.
		prizeGameObjects = FindObjectsOfType<PrizeObject>().Select(p => p.gameObject).ToArray();

		foreach (var go in prizeGameObjects)
		{
			var rigidbody = go.GetComponent<Rigidbody>();
			rigidbody.isKinematic = isKinematic;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.velocity = Vector3.zero;
			rigidbody.Sleep();
		}
	}

	/// <summary>
	/// ジョーイスティックの受付中にする
	/// </summary>
	public void PowerOnAndReset(bool isStart = true)
	{
		Debug.Log("PowerOnAndReset: " + isStart);
		// Caches the controller that every later step uses.
		_controller = ContentsManager.GetContent<MainGameControllerUI> ();
		_controller.SetStandByUI (isStart);
		_step = Step.StandBy;
	}

	/// <summary>
	/// ゲームスタート
	/// </summary>
	public void ActivateMachine()
	{
		SetIsKinematic(false);
		_controller.SetGameUI();
		// InsertPoint lasts one frame, because the next UpdateRun moves it to SideMove.
		_step = Step.InsertPoint;
		isPrizeGet = false;
		_prizeHole.SetOnPrizeGet(OnGetPrize);
	}

	/// <summary>
	/// のぞき見開始
	/// </summary>
	public void PeepingMachine()
	{
		SetIsKinematic(true);
		_controller.SetPeepingUI ();
		// Peeping has no case in UpdateRun and is exempt from the time-up check, so the machine
		// idles while prizes are frozen.
		_step = Step.Peeping;
		_prizeHole.SetOnPrizeGet(OnGetPrize);
	}

	public void StartSimulate(MainGameSimulator.SimulationData data)
	{
		if (!MainGameSimulator.isSimulating)
		{
			// Clears the prize callback so simulated drops are not recorded. It needs a
			// MainGameSimulator on the same object.
			_prizeHole.SetOnPrizeGet(null);
			MainGameSimulator sim = GetComponent<MainGameSimulator>();
			sim.StartSimulate(this, data);
		}
	}

	public void StartGame()
	{
		_step = Step.SideMove;
		gotPrizeInOnePlay.Clear();
		_controller.SetInteractableAllBtn (false);
		// Only the side button is left usable. UpdateRun later toggles side off and forward on,
		// then forward off, then catch on and off, so it relies on this starting state.
		_controller.SetInteractableBtn (_controller.SideBtn, true);
		m_currentCrane = GlobalOptions.GetOption<MCrane>("activeCrane");
		onContinue = false;
	}

	public void TimeUp()
	{
		// While a continue is pending, only the timer is reset and the arm is left alone.
		if (onContinue)
		{
			if (ContentsManager.GetContent<MainGameControllerUI> () != null)
			{
				MainGameTimer timer = ContentsManager.GetContent<MainGameControllerUI> ().Timer;
				timer.ResetTimer ();
			}
			return;
		}

		_controller.SetGameUI();
		_step = Step.TimeUpArm;
		if (ContentsManager.GetContent<MainGameControllerUI> () != null)
		{
			MainGameTimer timer = ContentsManager.GetContent<MainGameControllerUI> ().Timer;
			timer.ResetTimer ();
		}
	}

	[System.Serializable]
	public enum Step
	{
		PowerOff,
		StandBy,
		InsertPoint,

		SideMove,
		SideMoving,

		FowardMove,
		FowardMoving,

		CatchOpen,
		CatchMove,
		CatchMoving,
		CatchClose,

		ReturnArm_Up,
		ReturnArm,

		DropOpen,
		DropClose,
		Result,
		Peeping,

		TimeUpArm,
		TimeUpCatchOpen,
		TimeUpCatchClose,
		TimeUpReturnArm_Up,
		TimeUpReturnArm,
		// The simulator menu's name for the step a machine is left in before it is powered on.
		OPEN = PowerOff,
	}

	public override void UpdateRun()
	{
		base.UpdateRun ();
		if (!MainGameTutorialUI.isTutorial && !MainGameSimulator.isSimulating)
		{
			// Time-up is checked only outside the tutorial and simulation, and not while idle,
			// peeping or already in the time-up sequence. The return skips this frame's step.
			if (
				_step != Step.PowerOff
				&& _step != Step.StandBy
				&& _step != Step.Peeping
				&& _step != Step.TimeUpArm
				&& _step != Step.TimeUpCatchOpen
				&& _step != Step.TimeUpCatchClose
			    && _step != Step.TimeUpReturnArm_Up
				&& _step != Step.TimeUpReturnArm
				&& _controller != null
			    && _controller.Timer.currentTimeLeft <= 0)
			{
				TimeUp();
				return;
			}
		}

		switch (_step)
		{
			case Step.PowerOff:
				break;
			case Step.StandBy:
				break;
			case Step.InsertPoint:
				_step = Step.SideMove;
				break;
			case Step.SideMove:
				if (_controller.isSidePressed)
				{
					_step = Step.SideMoving;
				}
				break;
			case Step.SideMoving:
				if (!_controller.isSidePressed)
				{
					_step = Step.FowardMove;
					_controller.ToggleBtn(_controller.SideBtn);
					_controller.ToggleBtn(_controller.ForwardBtn);
				}
				// The arm moves by deltaTime on every frame the button is held, including the
				// frame the release is seen.
				_armManager.AddArmMoveX(Time.deltaTime);
				break;
			case Step.FowardMove:
				if (_controller.isFowordPressed)
				{
					_step = Step.FowardMoving;
				}
				break;
			case Step.FowardMoving:
				if (!_controller.isFowordPressed)
				{
					_controller.ToggleBtn(_controller.ForwardBtn);
					_armManager.StartArmOpen();
					_step = Step.CatchOpen;
				}
				_armManager.AddArmMoveZ(Time.deltaTime);
				break;
			case Step.CatchOpen:
				if (_armManager.isArmOpened)
				{
					_step = Step.CatchMove;
					_controller.ToggleBtn(_controller.CatchBtn);
				}
				break;
			case Step.CatchMove:
				if (_controller.isCatchPressed)
				{
					_armManager.StartArmDown();
					_step = Step.CatchMoving;
				}
				break;
			case Step.CatchMoving:
				// Releasing catch stops the descent early. Either way, the claw closes once
				// vertical motion has stopped.
				if (!_controller.isCatchPressed)
				{
					_armManager.ArmDownCancel();
					_armManager.ToOutData();
				}

				if (!_armManager.isArmUpDowning)
				{
					_controller.ToggleBtn(_controller.CatchBtn);
					_armManager.StartArmClose();
					_step = Step.CatchClose;
				}
				break;
			case Step.CatchClose:
				if (!_armManager.isArmOpened)
				{
					// Gravity is on for the lift and the return, and off again before the drop.
					_armManager.SetArmGravity(true);
					_armManager.StartArmUp();
					_step = Step.ReturnArm_Up;
				}
				break;
			case Step.ReturnArm_Up:
				if (!_armManager.isArmUpDowning)
				{
					_armManager.StartReturnArm();
					_step = Step.ReturnArm;
				}
				break;
			case Step.ReturnArm:
				if (!_armManager.isArmReturning)
				{
					_armManager.SetArmGravity(false);
					_armManager.StartArmOpen();
					_step = Step.DropOpen;
				}
				break;
			case Step.DropOpen:
				if (_armManager.isArmOpened)
				{
					_armManager.StartArmClose();
					_step = Step.DropClose;
				}
				break;
			case Step.DropClose:
				if (!_armManager.isArmOpened)
				{
					if (!isPrizeGet && !MainGameTutorialUI.isTutorial)
					{
						SingletonMonoBehaviour<SoundManager>.instance.PlayVoice(3);
					}
					
					_step = Step.Result;
				}
				break;
			case Step.Result:
				// This runs on every frame spent here. In simulation or the tutorial, or for a
				// peeping user, the step stays Result, so these lines repeat.
				_controller.SetInteractableAllBtn (false);
				MainGameTimer timer = ContentsManager.GetContent<MainGameControllerUI> ().Timer;
				timer.ResetTimer ();
				endStatus = ApiPlayEnd.Status.Retire;
				if (!MainGameSimulator.isSimulating && !MainGameTutorialUI.isTutorial && !SingletonMonoBehaviour<MainGameManager>.instance.m_networkManager.isPeepingUser)
				{
					if (isPrizeGet)
					{
						Debug.Log("MainGameManager.instance.m_currentPrizes: " + SingletonMonoBehaviour<MainGameManager>.instance.m_currentPrizes.Count);
						Debug.Log("MainGameManager.instance.m_getPrizes: " + SingletonMonoBehaviour<MainGameManager>.instance.m_getPrizes.Count);

						// Winning every prize ends the game: 3 current prizes and 3 won gives
						// GotAllPrize and StandBy. Otherwise the machine is reactivated before
						// OnResult fires.
						if (SingletonMonoBehaviour<MainGameManager>.instance.m_currentPrizes.Count <= SingletonMonoBehaviour<MainGameManager>.instance.m_getPrizes.Count)
						{
							_step = Step.StandBy;
							if (OnResult != null)
							{
								OnResult(ResultStatus.GotAllPrize, gotPrizeInOnePlay.ToArray());
							}
							//ゲームが終わる
						}
						else
						{
							ActivateMachine();
							if (OnResult != null)
							{
								OnResult(ResultStatus.GotPrize, gotPrizeInOnePlay.ToArray());
							}
							ContinueGame();
						}
					}
					else
					{
						ActivateMachine();
						if (OnResult != null)
						{
							OnResult(ResultStatus.Failure, gotPrizeInOnePlay.ToArray());
						}
						ContinueGame();
					}
				}

				break;
			case Step.TimeUpArm:
				// Opens the arm only if it is closed. It then closes, lifts and returns the arm
				// like the normal catch, without a descent.
				_controller.SetInteractableAllBtn (false);
				if (!_armManager.isArmOpened)
				{
					_armManager.StartArmOpen();
				}
				_step = Step.TimeUpCatchOpen;
				break;
			case Step.TimeUpCatchOpen:
				if (_armManager.isArmOpened)
				{
					_armManager.StartArmClose();
					_step = Step.TimeUpCatchClose;
				}
				break;
			case Step.TimeUpCatchClose:
				if (!_armManager.isArmOpened)
				{
					_armManager.SetArmGravity(true);
					_armManager.StartArmUp();
					_step = Step.TimeUpReturnArm_Up;
				}
				break;
			case Step.TimeUpReturnArm_Up:
				if (!_armManager.isArmUpDowning)
				{
					_armManager.StartReturnArm();
					_step = Step.TimeUpReturnArm;
				}
				break;
			case Step.TimeUpReturnArm:
				if (!_armManager.isArmReturning)
				{
					// Ends in PowerOff with the buttons re-enabled, and reports FailureByTimeUp.
					endStatus = ApiPlayEnd.Status.TimeUp;
					_armManager.SetArmGravity(false);
					_step = Step.PowerOff;
					_controller.SetGameUI();
					if (OnResult != null)
					{
						OnResult(ResultStatus.FailureByTimeUp, gotPrizeInOnePlay.ToArray());
					}
					ContinueGame ();
					_controller.SetInteractableAllBtn (true);
				}
				break;
		}
	}

	public void ContinueGame()
	{
		if (onContinue)
		{
			return;
		}
		// Set only once per play, because StartGame clears it.
		onContinue = true;
		Debug.Log("ContinueGame");
	}


	private void OnGetPrize(PrizeObject prize)
	{
		isPrizeGet = true;
		Debug.Log("prizeId : " + prize.m_MCranePrize.prize_id);
		// The manager's running list is what Result compares with m_currentPrizes. The per-play
		// list is what OnResult reports.
		SingletonMonoBehaviour<MainGameManager>.instance.m_getPrizes.Add(prize.m_MCranePrize);
		gotPrizeInOnePlay.Add(prize.m_MCranePrize);
		ContentsManager.GetContent<MainGameHeaderUI>().SetGetCount(SingletonMonoBehaviour<MainGameManager>.instance.m_getPrizes.Count());
		Debug.Log("GetCount : " + SingletonMonoBehaviour<MainGameManager>.instance.m_getPrizes.Count());
	}
}
