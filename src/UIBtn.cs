using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityClassExtentions;

/// <summary>
/// ボタン
/// 同じオブジェクトの Button のクリックで SE を鳴らし、登録された処理を呼ぶ
/// 押しっぱなしの状態も持つ
/// </summary>
public class UIBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Button _Button;

	/// <summary>
	/// クリック時に鳴らす SE の ID
	/// </summary>
	public int _seId = global::Sound.SEID.DECIDE;

	protected Action _onClick;

	protected bool _isPressed;

	// Set once the click listener is on the Button; a clone starts without it and adds its own.
	private bool _isListening;

	public Button Button {
		get {
			SetListener ();
			return _Button;
		}
	}

	public bool interactable {
		get { return Button.interactable; }
		set { Button.interactable = value; }
	}

	/// <summary>
	/// 押されている間 true
	/// </summary>
	public bool isPressed {
		get { return _isPressed; }
	}

	void Awake ()
	{
		SetListener ();
	}

	void OnDisable ()
	{
		_isPressed = false;
	}

	/// <summary>
	/// クリック時の処理を登録する（null で解除）
	/// </summary>
	public void SetOnClick (Action onClick)
	{
		SetListener ();
		_onClick = onClick;
	}

	public void SetSEId (int seId)
	{
		_seId = seId;
	}

	protected void SetListener ()
	{
		if (_Button == null) {
			_Button = GetComponent<Button> ();
		}
		if (!_isListening && _Button != null) {
			_Button.onClick.AddListener (OnClick);
			_isListening = true;
		}
	}

	protected void OnClick ()
	{
		// A disabled UIBtn ignores clicks even while its Button stays interactable.
		if (!enabled) {
			return;
		}

		if (SingletonMonoBehaviour<global::Sound.SoundManager>.instance != null) {
			SingletonMonoBehaviour<global::Sound.SoundManager>.instance.PlaySE (_seId);
		}

		if (_onClick != null) {
			_onClick ();
		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// A press on a button that cannot be used now is not counted.
		_isPressed = enabled && (_Button == null || _Button.interactable);
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		_isPressed = false;
	}
}
