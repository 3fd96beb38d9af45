/*
 * Runs a simulator menu with three panels. The start panel has sliders for three random error
 * amounts, a run count and a reset flag. The simulating panel shows while the machine runs, and
 * the result panel shows when it finishes. The slider handlers keep the protected fields in step
 * with the sliders. StartSimulate copies those fields into a SimulationData and passes it to the
 * shared machine. The data's finish callback then brings control back to FinishSimulate, which
 * fills the result labels.
 */
using GeneralUI;
using UnityEngine;
using UnityEngine.UI;

public class MainGameSimulatorMenuUI : ContentBody {

    /// <summary>
    /// Written only by the slider handlers and read by StartSimulate, so the values the machine
    /// gets are whatever the sliders last reported.
    /// </summary>
    protected float _currentXError;
    protected float _currentZError;
    protected float _currentYError;
    protected int _currentCount;
    protected bool _currentIsReset;

    public override void StartRun()
    {
        base.StartRun();
        this._TransformDic ["_simulating_back"].gameObject.SetActive (false);
        _TransformDic ["_start_back"].gameObject.SetActive (true);
        _TransformDic ["_result_back"].gameObject.SetActive (false);

        _SliderDic ["sld_xerror"].onValueChanged.AddListener (XChange);
        _SliderDic ["sld_zerror"].onValueChanged.AddListener (ZChange);
        _SliderDic ["sld_yerror"].onValueChanged.AddListener (YChange);
        _SliderDic ["sld_count"].onValueChanged.AddListener (CountChange);
        _SliderDic ["sld_reset"].onValueChanged.AddListener (IsResetChange);

        // Adding a listener does not fire it for the current value, so each handler is called once
        // here; without this the fields keep their defaults until the user moves a slider.
        XChange (_SliderDic ["sld_xerror"].value);
        ZChange (_SliderDic ["sld_zerror"].value);
        YChange (_SliderDic ["sld_yerror"].value);
        CountChange (_SliderDic ["sld_count"].value);
        IsResetChange (_SliderDic ["sld_reset"].value);

        _UIBtnDic ["btn_start"].SetOnClick (StartSimulate);
        _UIBtnDic ["btn_result_end"].SetOnClick (() => {
            ReturnMenu();
        });
        _UIBtnDic ["btn_end"].SetOnClick (() => {
            Application.LoadLevel ("ContentsScene");
        });
        // The current mode is read before the fade, and inside the fade callback it is flipped
        // between 1 and 2; any other value, such as the default 0, leaves the option unchanged
        // before the scene reloads.
        _UIBtnDic ["btn_change"].SetOnClick (() => {
            int mode = GlobalOptions.GetOption<int> ("simulate", 0);
            FadeManager.TransitionFade (true, () => {
                if(mode == 2)
                    GlobalOptions.AddOption<int>("simulate",1);
                else if(mode == 1)
                    GlobalOptions.AddOption<int>("simulate",2);
                Application.LoadLevel ("NetworkGameScene_rebuild");
            });
        });
    }

    public void XChange(float value) 
    {
        // Scales the slider value by 2/100: 50 gives 1.00 and 100 gives 2.00; the label shows two
        // decimals.
        _currentXError = 2f * (value / 100f);
        _TextDic ["lbl_xerror_value"].text = "ヨコ誤差:"+_currentXError.ToString("F2");
    }
    public void ZChange(float value) 
    {
        _currentZError = 2f * (value / 100f);
        _TextDic ["lbl_zerror_value"].text = "オク誤差:"+_currentZError.ToString("F2");
    }
    public void YChange(float value) 
    {
        _currentYError = 2f * (value / 100f);
        _TextDic ["lbl_yerror_value"].text = "ツカム誤差:"+_currentYError.ToString("F2");
    }
    public void CountChange(float value)
    {
        // The cast truncates, so a fractional value such as 7.9 counts as 7 runs.
        _currentCount = (int)value;
        _TextDic ["lbl_count_value"].text = "シミュレーション回数:"+_currentCount.ToString();
    }
    public void IsResetChange(float value)
    {
        // Treats the slider as an on/off switch: only values strictly above 50 turn reset on, so
        // exactly 50 means off.
        _currentIsReset = value > 50;
    }

    public void StartSimulate()
    {
        var data = new MainGameSimulator.SimulationData ();
        data.simulationCount = _currentCount;
        data.xRandomError = _currentXError;
        data.zRandomError = _currentZError;
        data.yRandomError = _currentYError;
        data.isReset = _currentIsReset;
        data.SetOnFinish (FinishSimulate);

        _TransformDic ["_simulating_back"].gameObject.SetActive (true);
        _TransformDic ["_start_back"].gameObject.SetActive (false);
        _TransformDic["_result_back"].gameObject.SetActive (false);
        // A machine still in its OPEN step is powered on and reset first; in any other step the
        // simulation starts straight away.
        if (MainGameManager.instance.mainGameMachine._step == MainGameMachine.Step.OPEN) {
            MainGameManager.instance.mainGameMachine.PowerOnAndReset ();
        }
        MainGameManager.instance.mainGameMachine.StartSimulate (data);
    }

    public void FinishSimulate(MainGameSimulator.SimulationResult result){
        // Resets the machine after the run and before the results are shown.
        MainGameManager.instance.mainGameMachine.PowerOnAndReset ();
        _TransformDic ["_simulating_back"].gameObject.SetActive (false);
        _TransformDic ["_start_back"].gameObject.SetActive (false);
        _TransformDic["_result_back"].gameObject.SetActive (true);
        _TextDic ["lbl_result_try_count"].text = "試行回数:"+result.data.simulationCount.ToString();
        _TextDic ["lbl_result_get_count"].text = "景品獲得回数:"+result.getCount.ToString();
        // Both counts are cast to float so the division keeps its fraction; the cast back to int
        // truncates, so 2 of 3 gives 0.666 and shows 66%.
        float rate = (float)result.getCount / (float)result.data.simulationCount;
        _TextDic ["lbl_result_get_pt"].text = "("+((int)(rate*100)).ToString()+"%)";
        _TextDic ["lbl_result_arm"].text = "アーム摩擦力:"+MainGameManager.instance.mainGameMachine._armManager.GetArmGravity().ToString("F2");
        _TextDic ["lbl_result_gosa"].text = "ヨコ,オク,ツカム誤差:\n("+result.data.xRandomError.ToString("F2")+","+result.data.zRandomError.ToString("F2")+","+result.data.yRandomError.ToString("F2")+")";
    }

    /// <summary>
    /// Shows only the start panel again; the cached slider values are kept for the next run.
    /// </summary>
    public void ReturnMenu(){
        _TransformDic ["_simulating_back"].gameObject.SetActive (false);
        _TransformDic ["_start_back"].gameObject.SetActive (true);
        _TransformDic["_result_back"].gameObject.SetActive (false);
    }
}
