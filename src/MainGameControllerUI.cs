/*
 * Turns the on-screen crane buttons into debounced pressed flags that other code polls, and
 * switches the start, sound and peeping widgets of the game screen. StartRun runs the base setup,
 * then wires the buttons. The Set*UI methods move the screen between stand-by, peeping and play.
 * Each frame UpdateRun compares each control button's raw isPressed with a cached value and
 * publishes a change to the public flags only after a short countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using GeneralUI;
using UnityClassExtentions;
using Sound;

public class MainGameControllerUI : ContentBody
{

	public bool isSidePressed;
	public bool isFowordPressed;
	public bool isCatchPressed;

	protected bool isSidePressed_cache;
	protected bool isFowordPressed_cache;
	protected bool isCatchPressed_cache;

	protected float _isSidePressed_cacheTime;
	protected float _isFowordPressed_cacheTime;
	protected float _isCatchPressed_cacheTime;

	protected MainGameTimer _timer;
	/// <summary>
	/// Seconds between seeing a raw button change and publishing it. It is static, so one value
	/// serves every instance.
	/// </summary>
	public static float _defaultPressCacheTime = 0.1f;


	public Button SideBtn { get { return _UIBtnDic ["btn_ctr_side"]._Button; } }

	public Button ForwardBtn { get { return _UIBtnDic ["btn_ctr_foward"]._Button; } }

	public Button CatchBtn { get { return _UIBtnDic ["btn_ctr_catch"]._Button; } }

	public Button SoundBtn { get { return _UIBtnDic ["btn_sound"]._Button; } }

	/// <summary>
	/// Found among child objects on first use and cached. A failed search leaves the field null, so
	/// the search runs again on the next access.
	/// </summary>
	public MainGameTimer Timer
	{
		get
		{
			if (_timer == null)
			{
				_timer = GetComponentInChildren<MainGameTimer> ();
			}
			return _timer;
		}
	}

	public override void StartRun()
	{
		base.StartRun();

		_UIBtnDic ["btn_ctr_foward"].SetSEId (0);
		_UIBtnDic ["btn_ctr_side"].SetSEId (0);
		_UIBtnDic ["btn_ctr_catch"].SetSEId (0);

		_UIBtnDic ["btn_start"].SetOnClick (
			() => 
			{
				SubmitGameStart();
			}
		);
		_UIBtnDic ["btn_sound"].SetOnClick (
			() =>
			{
				ToggleSound();
			}
		);
		// Applies the saved mute setting at startup, so the icon and the listener volume match
		// PlayerPrefs before any tap.
		UpdateAudioIcon();

	}

	void ToggleSound()
	{
		// The mute state follows the stored preference, not whether BGM is playing right now: a
		// muted track may still play, unheard at listener volume zero.
		if (PlayerPrefs.GetInt ("MusicIsMuted") == 0)
		{
			SoundManager.instance.BGMSource.Pause();
			PlayerPrefs.SetInt ("MusicIsMuted", 1);
		}
		else
		{
			SoundManager.instance.BGMSource.UnPause();
			PlayerPrefs.SetInt ("MusicIsMuted", 0);
		}
		UpdateAudioIcon();
	}

	void UpdateAudioIcon()
	{
		// A missing MusicIsMuted key reads as 0, so sound is on by default. Muting sets
		// AudioListener.volume, which silences all audio, not only the BGM source.
		if (PlayerPrefs.GetInt("MusicIsMuted") == 1)
		{
			// The icon is the second Image found on the button and its children.
			_UIBtnDic["btn_sound"].gameObject.GetComponentsInChildren<Image>()[1].overrideSprite = Resources.Load<Sprite>("play/icon/icon_sound_off");
			AudioListener.volume = 0;
		}
		else
		{
			_UIBtnDic["btn_sound"].gameObject.GetComponentsInChildren<Image>()[1].overrideSprite = Resources.Load<Sprite>("play/icon/icon_sound_on");
			AudioListener.volume = 1;
		}
	}

	public void SetStandByUI(bool isStart)
	{
		_TransformDic["img_bg_start"].gameObject.SetActive (true);
		_TransformDic ["_peeping_back"].gameObject.SetActive (false);
		// True shows the start button over the background. False keeps the background but hides
		// the button.
		if (isStart) {
			_TransformDic ["btn_start"].gameObject.SetActive (true);
		} else {
			_TransformDic ["btn_start"].gameObject.SetActive (false);
		}
	}

	public void SetPeepingUI()
	{
		_TransformDic["img_bg_start"].gameObject.SetActive (true);
		_TransformDic ["_peeping_back"].gameObject.SetActive (true);
		_TransformDic ["btn_start"].gameObject.SetActive (false);
	}

	public void SetGameUI()
	{
		_TransformDic["img_bg_start"].gameObject.SetActive (false);
	}

	public void SubmitGameStart()
	{
		MainGameManager mgm = SingletonMonoBehaviour<MainGameManager>.instance;
		// The dialog gets two callbacks: start plays with the chosen currency type through
		// StartOwner, and peeping calls StartROM.
		System.Action<MainGameManager.PlayCurrencyType> start = (playCurrencyType) => {
			SingletonMonoBehaviour<MainGameManager>.instance.StartOwner(playCurrencyType);
		};
		System.Action peeping = () => {
			SingletonMonoBehaviour<MainGameManager>.instance.StartROM();
		};
		mgm.ShowGameStartDialog(start, peeping);
	}

	public override void UpdateRun ()
	{
		base.UpdateRun ();
		// While the countdown runs, raw changes are ignored. When it expires, the cached state
		// becomes the public flag. Example: a tap released 0.05 s after the press is still
		// published as true after about 0.1 s. It turns false about 0.1 s later, because the
		// release is only sampled once the window ends.
		if (_isSidePressed_cacheTime > 0)
		{
			_isSidePressed_cacheTime -= Time.deltaTime;
			// A countdown that lands on exactly 0 also ends the window, so it copies the cache too.
			if (_isSidePressed_cacheTime <= 0)
			{
				isSidePressed = isSidePressed_cache;
			}
		}
		else if (isSidePressed_cache != _UIBtnDic["btn_ctr_side"].isPressed)
		{
			isSidePressed_cache = _UIBtnDic["btn_ctr_side"].isPressed;
			_isSidePressed_cacheTime = _defaultPressCacheTime;
			// Keeps the countdown branch reachable when the default is zero or negative, so the
			// cached state is still published on the next frame.
			if (_isSidePressed_cacheTime < 0)
				_isSidePressed_cacheTime = 0.0001f;
		}

		if (_isFowordPressed_cacheTime > 0)
		{
			_isFowordPressed_cacheTime -= Time.deltaTime;
			if (_isFowordPressed_cacheTime <= 0)
			{
				isFowordPressed = isFowordPressed_cache;
			}
		}
		else if (isFowordPressed_cache != _UIBtnDic["btn_ctr_foward"].isPressed)
		{
			isFowordPressed_cache = _UIBtnDic["btn_ctr_foward"].isPressed;
			_isFowordPressed_cacheTime = _defaultPressCacheTime;
		}

		if (_isCatchPressed_cacheTime > 0)
		{
			_isCatchPressed_cacheTime -= Time.deltaTime;
			if (_isCatchPressed_cacheTime <= 0)
			{
				isCatchPressed = isCatchPressed_cache;
			}
		}
		else if (isCatchPressed_cache != _UIBtnDic["btn_ctr_catch"].isPressed)
		{
			isCatchPressed_cache = _UIBtnDic["btn_ctr_catch"].isPressed;
			_isCatchPressed_cacheTime = _defaultPressCacheTime;
		}


	}

	public void ToggleBtn(Button btn)
	{
		// Flips the current state, so callers must know that state beforehand.
		btn.interactable = !btn.interactable;
	}

	public void SetInteractableBtn(Button btn, bool value)
	{
		btn.interactable = value;
	}

	/// <summary>
	/// Covers only the three movement buttons. The sound and start buttons are left as they are.
	/// </summary>
	public void SetInteractableAllBtn(bool value)
	{
		SetInteractableBtn (SideBtn, value);
		SetInteractableBtn (ForwardBtn, value);
		SetInteractableBtn (CatchBtn, value);
	}

	public void SetPeepingCount(bool visible, int count = 0, int max = 0)
	{
		_TransformDic ["bg_peeping_count"].gameObject.SetActive (visible);
		if (!visible)
		{
			return;
		}
		// Shows count/max after the prefix, for example 2/5. When hidden, the text is left
		// unchanged.
		_TextDic ["lbl_peeping_count"].text = string.Format ("のぞき見中 {0}/{1}", count, max);
	}

	public void SetPuchChangeValue(bool value)
	{
		_UISwitcherDic ["swt_peeping"]._isEnable = value;
		_UISwitcherDic ["swt_peeping"].UpdateBoth ();
	}

	public void SetOnPushChange(System.Action<bool> onChange)
	{
		_UISwitcherDic ["swt_peeping"].SetOnChange (onChange);
	}
}
