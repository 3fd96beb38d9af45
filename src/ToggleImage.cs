/*
 * Hides offGraphic while the Toggle on the same object is on and shows it while off, applying the
 * current state once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleImage : MonoBehaviour
{
	public Graphic offGraphic;
	
	private void Start()
	{
		var toggle = GetComponent<Toggle>();
		toggle.onValueChanged.AddListener(value => OnValueChanged(value) );
		OnValueChanged(toggle.isOn);
	}
	
	private void OnValueChanged(bool value)
	{
		if (offGraphic != null) {
			offGraphic.enabled = !value;
		}
	}
}
