/*
 * Shows or hides a connecting dialog and a footer indicator through static calls on the single
 * instance. Both start hidden, and a ring object spins every frame while this object updates.
 */
using UnityEngine;
using UnityClassExtentions;

public class ConnectingPanelUI : SingletonMonoBehaviour<ConnectingPanelUI>
{
	public static float _footerConnectingAnimTime { get { return 0.14f; } }
	public GameObject _connectRing;
	public GameObject _dialogConnecting;
	public GameObject _footerConnecting;

	public override void StartRun()
	{
		base.StartRun();
		SetConectingEnable(false);
		SetFooterConectingEnable(false);
	}

	public override void UpdateRun()
	{
		base.UpdateRun();
		if(_connectRing != null)
		{
			// Turns -360 degrees per second about Z. Scaling by deltaTime keeps the speed the same
			// at any frame rate.
			_connectRing.transform.Rotate(0f, 0f, -360*Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Goes through the singleton instance, so it needs that instance and its dialog reference to
	/// exist.
	/// </summary>
	public static void SetConectingEnable(bool enable)
	{
		if(enable)
		{
			instance._dialogConnecting.SetActive(true);
		}
		else
		{
			instance._dialogConnecting.SetActive(false);
		}
	}	
	
	public static void SetFooterConectingEnable(bool enable)
	{
		if(enable)
		{
			instance._footerConnecting.SetActive(true);
		}
		else
		{
			instance._footerConnecting.SetActive(false);
		}
	}
}
