/*
 * Debug control that binds one slider to the arm manager's gravity value and shows it with two
 * decimals. StartRun loads the current value, and SetValue pushes slider changes back.
 */
using UnityEngine;
using GeneralUI;

public class DebugArmGravitySet : UIParts {
	
	private MainGameArmManager _armManager;
	public DebugArmGravitySet()
	{
		
	}
	public override void StartRun()
	{
		base.StartRun ();
		_armManager = FindObjectOfType<MainGameArmManager> ();
		if (_armManager != null) {
			_SliderDic["Slider"].value = _armManager.GetArmGravity();
			_TextDic ["value"].text = "アーム摩擦力:" + _SliderDic["Slider"].value.ToString ("F2");
		}
	}
	/// <summary>
	/// The manager is searched again if StartRun found none. While none exists, the value is
	/// dropped and neither the slider nor the label changes.
	/// </summary>
	public void SetValue(float value){
		if(_armManager == null ){
			_armManager = FindObjectOfType<MainGameArmManager> ();
		}
		if (_armManager != null) {
			_armManager.SetArmGravity (value);
			_SliderDic["Slider"].value = value;
			_TextDic ["value"].text = "アーム摩擦力:" + _SliderDic["Slider"].value.ToString ("F2");
		}
	}
}
