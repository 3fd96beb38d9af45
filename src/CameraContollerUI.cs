/*
 * Binds a slider and a text label to a SwipeCameraController's _sencivity value. Start copies the
 * current value into both, and OnSliderChangeValue writes each slider change back.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraContollerUI : MonoBehaviour {
    public Text _sencivityValue;
    public Slider _sencivitySlider;
    public SwipeCameraController _swipeCameraController;

    // Use this for initialization
    void Start () {
        _sencivitySlider.value = _swipeCameraController._sencivity;
        _sencivityValue.text = _sencivitySlider.value.ToString();
    }
    
    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Reads the slider directly, so the method takes no parameter.
    /// </summary>
    public void OnSliderChangeValue()
    {
        float value = _sencivitySlider.value;
        _sencivityValue.text = value.ToString();
        _swipeCameraController._sencivity = value;
    }
}
