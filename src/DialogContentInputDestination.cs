/*
 * Collects a delivery address and enables the dialog's positive button only when it is complete.
 * StartRun caches the fields and caps the phone at 11 and the zip at 7 characters. It then fills
 * the city dropdown from cached master data or by a request, and restores the values kept in the
 * static LastInputData. Leaving the phone or zip field turns its labels red when the value is too
 * short. UpdateRun disables the positive button while any field is empty or either label is red.
 * OnDisable copies the current entries back into LastInputData, so the next instance shows them
 * again.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;

public class DialogContentInputDestination : UIParts
{
	protected DialogBase _dialogBase;
	protected InputField _input_name;
	protected InputField _input_tel;
	protected InputField _input_zip;
	protected Dropdown _drop_city;
	protected InputField _input_town;
	protected InputField _input_other;
	private bool _showing_guideline;

	/// <summary>
	/// Static, so it outlives each dialog instance. It is written by OnDisable and read by StartRun
	/// and by the city-list callback.
	/// </summary>
	public static TUserAddress LastInputData { get; set; }

	// ダイアログを取得
	public DialogBase GetDialogBase()
	{
		return GetComponentInParent<DialogBase>();
	}

	// 生成時呼び出し
	public override void StartRun()
	{
		base.StartRun();

		_dialogBase = GetDialogBase();
		_showing_guideline = false;
		
		TUserStatus user  = UserDataManager.instance.user;

		// Input フィールドを取得
		_input_name  = _TransformDic["bg_name"].GetComponent<InputField>();
		_input_tel   = _TransformDic["bg_pon"].GetComponent<InputField>();
		_input_zip   = _TransformDic["bg_zip"].GetComponent<InputField>();
		_input_town  = _TransformDic["bg_town"].GetComponent<InputField>();
		_input_other = _TransformDic["bg_other"].GetComponent<InputField>();
		
		// Dropdown ボックスを取得
		_drop_city   = _DropdownDic["dropdown_city"];
		
		// 個人情報の取り扱い
		_UIBtnDic["btn_personal_info"].SetOnClick(OpenPersonalInfomation);

		// 文字は数字は 11 桁まで
		_input_tel.onValueChanged.AddListener((string args) => {
			// Assigning the cut text fires this listener again with 11 characters, which passes
			// the check.
			if (args.Length > 11)
			{
				_input_tel.text = args.Substring(0, 11);
			}
		});

		// 文字は数字は 7 桁まで
		_input_zip.onValueChanged.AddListener((string args) => {
			if (args.Length > 7)
			{
				_input_zip.text = args.Substring(0, 7);
			}
		});

		// Dropdown ボックスのデータを作る
		this.PopulateLocationDropdown();

		if(LastInputData != null)
		{
			_input_name.text = LastInputData.Name;
			_input_tel.text = LastInputData.tel;
			_input_zip.text = LastInputData.zipcode;
			_input_town.text = LastInputData.Town;
			_input_other.text = LastInputData.Other;
			
			MCity mCity = ApiResponseDB.instance.GetCityByName(LastInputData.City);
			if (mCity != null)
			{
				// Subtracts one from CityID to get the option index, so CityID 13 selects index
				// 12.
				_drop_city.value = mCity.CityID -1;
			}
		}


		_input_tel.onEndEdit.AddListener((string a)=>{
			ValidateInput(_input_tel);
			});
		_input_zip.onEndEdit.AddListener((string a)=>{
			ValidateInput(_input_zip);
			});			
	}

	private void ValidateInput(InputField input){
		// Branches on the GameObject name: "bg_pon" is the phone field, and any other field is
		// checked as the zip.
		if(input.name == "bg_pon"){
			if(input.text.Length > 0)
			{
				// A phone of 1–9 characters turns the labels red and refocuses the field; 10 or 11
				// characters turns them black. An empty field leaves the colors as they were.
				if(input.text.Length < 10){
					_TextDic["lbl_pon"].color = Color.red;
					_TextDic["lbl_pon_hint"].color = Color.red;
					input.ActivateInputField();
				}else{
					_TextDic["lbl_pon"].color = Color.black;
					_TextDic["lbl_pon_hint"].color = Color.black;
				}
			}
		}else{
			if(input.text.Length > 0)
			{			
				// A zip under 7 characters, for example "123456", turns the labels red and
				// refocuses the field.
				if(input.text.Length < 7){
					_TextDic["lbl_zip"].color = Color.red;
					_TextDic["lbl_zip_hint"].color = Color.red;
					input.ActivateInputField();
				}else{
					_TextDic["lbl_zip"].color = Color.black;
					_TextDic["lbl_zip_hint"].color = Color.black;
				}
			}
		}
	}

	// 派生メソッド
	public override void UpdateRun()
	{
		base.UpdateRun();
		
		if (_dialogBase == null) return;

		// The red label color works as the validity flag, so a short phone or zip blocks the
		// button even when every field has text.
		if (string.IsNullOrEmpty(_input_name.text) ||
			string.IsNullOrEmpty(_input_tel.text) ||
			string.IsNullOrEmpty(_input_zip.text) || 
			string.IsNullOrEmpty(_input_town.text) ||
			string.IsNullOrEmpty(_input_other.text)||
			_TextDic["lbl_zip"].color == Color.red ||
			_TextDic["lbl_pon"].color == Color.red) {
			_dialogBase.SetPositiveButtonEnable(false);
		} else {
			_dialogBase.SetPositiveButtonEnable(true);
		}
	}

	public void OnDisable()
	{
		LastInputData = new TUserAddress();
		LastInputData.name = _input_name.text;
		LastInputData.tel = _input_tel.text;
		LastInputData.zipcode = _input_zip.text;
		LastInputData.town = _input_town.text;
		LastInputData.other = _input_other.text;
		// Stores the city by its caption text, the city name, so GetCityByName can map it back to
		// an index on the next open.
		LastInputData.city = _drop_city.captionText.text;
	}

	private void PopulateLocationDropdown(){	
		// Load city 
		MCity[] m_city_list = null;
		if (ClassExtentions.SingletonClass<ApiResponseDB>.instance != null)
			m_city_list = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetCityList ();
		
		// No cached list, so it requests one. The dropdown stays empty until the success callback
		// re-reads the cache and adds the names.
		if(m_city_list == null){
			var apiGetCityList = new ApiGetCityList ();
			apiGetCityList.SetOnSuccess (
				(ApiGetCityListResponce result) => {
					if (ClassExtentions.SingletonClass<ApiResponseDB>.instance != null) {
						m_city_list = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetCityList ();
					}
					
					_drop_city.AddOptions (
						m_city_list.ToList ().Select (
							(MCity city) => {
								return city.name;
							}).ToList ());
					// The saved city could not be looked up before the list came; it is set now.
					MCity mCity = LastInputData == null ? null : ApiResponseDB.instance.GetCityByName(LastInputData.City);
					if (mCity != null) {
						_drop_city.value = mCity.CityID -1;
					}
				})
				.SetOnFailed (
					(TBaseResponse result) => {
					});
			apiGetCityList.SendRequest ();
		}else{
			_drop_city.AddOptions (
				m_city_list.ToList ().Select (
					(MCity city) => {
						return city.name;
					}).ToList ());
		}
		
		var api = new ApiInfomationList ();
	}

	public void OpenPersonalInfomation(){
		// Blocks a second open while the guideline dialog (or the error dialog of its help request)
		// is showing; the flag clears only when that dialog closes.
		if (_showing_guideline)
			return;

		GameObject blocker = DialogManager.instance.OpenPrivateBlocker ();
		if (blocker == null)
			return;
		    
		_showing_guideline = true;
		this.OnViewInfoGuideLine(blocker);
	}

	public void OnViewInfoGuideLine(GameObject blocker)
	{
		// Both help tables must be cached. If either is missing, it requests them and re-enters
		// with the same blocker on success. On failure it shows an error whose はい clears the flag
		// and destroys the blocker.
		var mHelpList = ApiResponseDB.instance.GetCache<MHelp[]>("m_help_list");
		var mHelpCategoryList = ApiResponseDB.instance.GetCache<MHelpCategory[]>("m_help_category_list");

		if( mHelpList == null || mHelpCategoryList == null ){
			ApiGetHelpList api = new ApiGetHelpList();

			api.SetOnSuccess( (ApiGetHelpListResponce result) => {
				OnViewInfoGuideLine(blocker);
				return;
			} );
			api.SetOnFailed( (TBaseResponse error) => {
				DialogManager.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめください",
					"はい", () => {
					_showing_guideline = false;
					Destroy( blocker );
				});
				return;
			} );
			api.SendRequest();
			
		}else{
			// ID = 600001個人情報の取り扱い
			MHelp help = mHelpList.Where( (MHelp mh) => {
				return mh.help_id.Equals( "600001" );
			} ).SingleOrDefault();

			
			// Strips "<br />" tags from the description before showing it. Closing the dialog
			// clears the flag and removes the blocker.
			DialogManager.instance.OpenDialogOneButton(help.title, help.description.Replace("<br />", string.Empty), "はい", () => {
				_showing_guideline = false;
				Destroy( blocker );
			});
		}
	}
}
