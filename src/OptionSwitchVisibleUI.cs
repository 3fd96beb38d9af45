/*
 * Shows or hides one option panel on each switch call, and starts it hidden whatever its state in
 * the scene.
 */
using UnityEngine;

using UnityClassExtentions;

public class OptionSwitchVisibleUI : MonoBehaviour {
    
    public GameObject _optionParameterUI;

    public void Start()
    {
        if (_optionParameterUI.activeSelf) { _optionParameterUI.SetActive(false); }
    }

    public void SwitchVisibleOptionParameter()
    {
        _optionParameterUI.SetActive(!_optionParameterUI.activeSelf);
    }
}
