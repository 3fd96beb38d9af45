using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityClassExtentions;

/// <summary>
/// ON / OFF で表示を切り替えるスイッチ
/// _isEnable の値に合わせて _on と _off の表示を切り替える
/// </summary>
public class UISwitcher : ExtendMonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// 現在の状態。コードから書き換えても通知はしない
	/// </summary>
	public bool _isEnable;

	/// <summary>
	/// ON の時に表示するオブジェクト
	/// </summary>
	public GameObject _on;

	/// <summary>
	/// OFF の時に表示するオブジェクト
	/// </summary>
	public GameObject _off;

	protected Action<bool, UISwitcher> _onToggle;
	protected Action<bool> _onChange;

	/// <summary>
	/// タップで切り替わった時の処理（新しい状態と自分を渡す）
	/// </summary>
	public void SetOnToggle (Action<bool, UISwitcher> onToggle)
	{
		_onToggle = onToggle;
	}

	/// <summary>
	/// タップで切り替わった時の処理（新しい状態を渡す）
	/// </summary>
	public void SetOnChange (Action<bool> onChange)
	{
		_onChange = onChange;
	}

	/// <summary>
	/// 表示を状態に合わせる（毎フレームと、状態を変えた直後に呼ぶ）
	/// </summary>
	public override void UpdateBoth ()
	{
		base.UpdateBoth ();

		if (_on != null && _on.activeSelf != _isEnable) {
			_on.SetActive (_isEnable);
		}
		if (_off != null && _off.activeSelf == _isEnable) {
			_off.SetActive (!_isEnable);
		}
	}

	/// <summary>
	/// A switcher is switched by a tap only once a handler is set; without one it only shows the
	/// state the code gives it (page dots, filter tabs, status lamps).
	/// </summary>
	public void OnPointerClick (PointerEventData eventData)
	{
		if (_onToggle == null && _onChange == null) {
			return;
		}

		_isEnable = !_isEnable;
		UpdateBoth ();

		if (_onToggle != null) {
			_onToggle (_isEnable, this);
		}
		if (_onChange != null) {
			_onChange (_isEnable);
		}
	}
}
