/*
 * Debug panel for the main game. It points an anchor marker at a prize, spawns test prizes, shows
 * the prize count and frame rate, and ties a slider to the controller's press cache time.
 */
using UnityEngine;
using GeneralUI;
using UnityClassExtentions;
using AssemblyCSharp;

public class MainGameDebugUI : GeneralUI.ContentBody {
	
	protected PrizeObject _currentPrize;
	protected int _frameCount = 0;
	protected float _prevTime = 0;
	public MainGameDebugUI(){
		
	}

	public override void StartRun(){
		base.StartRun ();
		_currentPrize = FindObjectOfType<PrizeObject> ();
		if (_currentPrize != null) {
			_ImageDic ["img_anchor_pointer"].GetComponent<UILinkTransform> ()._transform = _currentPrize.anchorPoint.transform;
		}
		_UIBtnDic ["btn_add_prize"].SetOnClick (CopyPrizeRandom);
		_SliderDic ["sld_controll_sensitivity"].onValueChanged.AddListener (ControllSensivity);
		// The slider works in hundredths of a second, so 0.15 s shows as 15. The explicit call
		// below refreshes the label even if setting the value raised no change event.
		_SliderDic ["sld_controll_sensitivity"].value = MainGameControllerUI._defaultPressCacheTime * 100;
		ControllSensivity (_SliderDic ["sld_controll_sensitivity"].value);
		UpdatePrizeCount ();
	}


	public override void UpdateRun(){
		base.UpdateRun ();
		_frameCount++;
		// The rate is measured over at least one real second: 61 frames in 1.02 s shows 59.80.
		// realtimeSinceStartup ignores timeScale, and the first reading is measured from startup
		// because _prevTime starts at 0.
		var diffTime = Time.realtimeSinceStartup - _prevTime;
		if (diffTime >= 1f) {
			_TextDic ["lbl_fps"].text = "fps:" + (_frameCount / diffTime).ToString ("0.00");
			_frameCount = 0;
			_prevTime = Time.realtimeSinceStartup;
		}
	}

	public void CopyPrizeRandom(){
		// The integer overload excludes the maximum, so the index is 1 to 3; 2, for example, gives
		// test_prizes/can02/prize_can02.
		var paramIndex = Random.Range(1,4);
		CopyPrize ("test_prizes/can0" + paramIndex.ToString () + "/prize_can0" + paramIndex.ToString ());
	}

	public void CopyPrize(string prefabPath){
		var prefab = Resources.Load<GameObject>("AssetBundleResource/Model/Prize/"+prefabPath);
		
		var mainGamePrizeManager = MainGameManager.instance.mainGameMachine._prizeManager;
		var prize = mainGamePrizeManager.CreatePrizeObject(prefab);
		if (prize != null) {
			// Each created prize is placed at the same fixed spot. The count below is refreshed
			// whether or not creation succeeded.
			prize.transform.position = new Vector3 (-2, 0, 2);
		}
		UpdatePrizeCount ();
	}

	public void UpdatePrizeCount(){
		// Counts the active PrizeObject components in the loaded scenes, since FindObjectsOfType
		// skips inactive ones.
		var prizes = FindObjectsOfType<PrizeObject> ();
		_TextDic ["lbl_prize_count"].text = "景品数：" + prizes.Length;
	}

	public void SetGravityScore(float score){
		_TextDic ["lbl_gravity_value"].text = score.ToString ();
	}

	public void ControllSensivity(float value){
		// Converts slider hundredths back to seconds, so 25 gives 0.25 and the label reads
		// "0.25秒".
		MainGameControllerUI._defaultPressCacheTime = value / 100;
		_TextDic ["lbl_controll_sensitivity_value"].text = "反応速度:"+ MainGameControllerUI._defaultPressCacheTime.ToString ("F2")+"秒";
	}

}
