/*
 * Shows one named option as an editable row and writes it back to GlobalOptions.
 * SetParameterKeyValue fills the row from a key and a boxed value, and picks String, Integer or
 * Float from the value's exact runtime type. The input field and slider handlers then update the
 * cached value for that type, and SaveOption stores it under the same key with the matching
 * generic type. UpdateBoth runs every frame in play and edit mode through the base class, and
 * swaps the visible editor whenever _paramType changes.
 */
using UnityClassExtentions;

using UnityEngine;
using UnityEngine.UI;

public enum DebugOptionType
{
    String,

    Integer,

    Float,
}

[ExecuteInEditMode]
public class DebugOptionParameter : ExtendMonoBehaviour {

    public string _paramName;

    public DebugOptionType _paramType;

    /// <summary>
    /// Holds the type last applied to the editors' visibility. It starts at String, the enum's
    /// first value, so UpdateBoth never calls SetVisibleValue for a row whose type is String from
    /// the start.
    /// </summary>
    protected DebugOptionType _paramTypeCache;

    public Transform _valueInputFieldParent;

    public Transform _valueSliderParent;

    public Text _parameterNameText;

    public InputField _valueInputField;

    public Slider _valueSlider;

    public Text _valueSliderText;

    public string _stringValue;
    public int _intValue;
    public float _floatValue;

    public override void UpdateBoth()
    {
        if(_paramTypeCache != _paramType)
        {
            SetVisibleValue(_paramType);

            _paramTypeCache = _paramType;
        }
    }

    /// <summary>
    /// Integer and Float share the slider; only String uses the input field.
    /// </summary>
    public void SetVisibleValue(DebugOptionType type)
    {
        if(type == DebugOptionType.String)
        {
            _valueInputFieldParent.gameObject.SetActive(true);

            _valueSliderParent.gameObject.SetActive(false);
        }
        else
        {
            _valueInputFieldParent.gameObject.SetActive(false);

            _valueSliderParent.gameObject.SetActive(true);
        }

    }

    public void SetParameterKeyValue(string key, object value)
    {
        _paramName = key;

        _parameterNameText.text = _paramName;

        // Types are compared exactly, so a double, long or bool matches no branch and only the
        // name changes; a null value throws here.
        if(value.GetType() == typeof(string))
        {
            _paramType = DebugOptionType.String;

            _stringValue = (string)value;

            _valueInputField.text = _stringValue;
        }
        else if(value.GetType() == typeof(int))
        {
            _paramType = DebugOptionType.Integer;

            _intValue = (int) value;

            _valueSlider.value = _intValue;

            _valueSliderText.text = _intValue.ToString();
        }
        else if(value.GetType() == typeof(float))
        {
            _paramType = DebugOptionType.Float;

            _floatValue = (float)value;

            _valueSlider.value = _floatValue;

            _valueSliderText.text = _floatValue.ToString();
        }

    }

    public void ChangeValueInputField(string value)
    {
        _stringValue = value;
    }

    public void ChangeValueSlider()
    {
        float value = _valueSlider.value;
        
        if(_paramType == DebugOptionType.Integer)
        {
            // The cast truncates toward zero, so a slider at 2.7 stores and shows 2.
            _intValue = (int) value;
            _valueSliderText.text = _intValue.ToString();
        }
        else
        {
            _floatValue = value;
            _valueSliderText.text = _floatValue.ToString();
        }
        
    }

    public void SaveOption()
    {
        // AddOption also runs any change callback already stored for the key.
        switch(_paramType)
        {
            case DebugOptionType.String:

                GlobalOptions.AddOption<string>(_paramName, _stringValue);
                break;

            case DebugOptionType.Integer:

                GlobalOptions.AddOption<int>(_paramName, _intValue);

                break;

            case DebugOptionType.Float:

                GlobalOptions.AddOption<float>(_paramName, _floatValue);
                break;

        }
    }
}
