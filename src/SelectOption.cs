/*
 * Builds a prize-option screen for one crane category. StartRun reads the category from context,
 * collects the distinct labels of each titled option from the cached prize table, and adds one
 * dropdown child per option to the list. Each child links itself back into its OptionValues, and
 * OnStartBtn later reads the displayed label through that link to compare it with each prize's
 * labels. ChangeButton runs on every dropdown change and shows either the start or the no-item
 * button, based on the selected 1-based indexes. OnStartBtn records each matching prize as an
 * active prize and opens the room screen only if at least one crane matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectOption : GeneralUI.ContentBody {

	/// <summary>
	/// Holds one option's heading, its distinct labels in first-seen order, and the dropdown child
	/// that displays them; the child fills linkedOptionChild when it starts.
	/// </summary>
	public class OptionValues
	{
		public string title		       = null;
		public SelectOptionChild linkedOptionChild = null;
		public List<string> optionValues = new List<string>();
	}


	public MCraneCategory	 _category		= null;
	public MCranePrize[]	 _prizes	    = null;
	public UIExtention.UIList _optionList    = null;
	public GameObject        _optionPrefab   = null;
	/// <summary>
	/// Has one entry per option with a non-empty title, kept in option order 1 to 5.
	/// </summary>
	protected List<OptionValues> optionValues = new List<OptionValues>();

    /// <summary>
    /// Filled after the option fields are added; the array order is the order of the selected
    /// values sent to the prize count and the room screen.
    /// </summary>
    public SelectOptionChild[] selectOptionChild;


    public override bool isReplaseChange()
	{
		return true;
	} 

	/// <summary>
	/// Starts the run.
	/// </summary>
	public override void StartRun()
	{
		base.StartRun();
		_category = GetContextData<MCraneCategory>("category");
		if(_category != null) {
			MCraneCategory craneCategory = null;
			// The context category only supplies the id; the option titles come from the category
			// record looked up here, and that lookup happens only when the prize table has rows.
			_prizes				  = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetCache<MCranePrize[]>(@"m_crane_prize");
            if ( _prizes.Length > 0 ){
				craneCategory				  = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetCraneCategory( _category.CraneCategoryId );
			}
			if ( craneCategory != null && _prizes.Length >= 1 ){
				OptionValues option1 = new OptionValues();
				option1.title = craneCategory.option_title1 ;
				// Only options with a title are added, so their position in optionValues can
				// differ from their label number when a title is empty; OnStartBtn counts them.
				if( !string.IsNullOrEmpty(option1.title) ) {
                   // Distinct keeps the first occurrence of each label, so the labels red, blue,
                   // red give a dropdown of red, blue.
                   option1.optionValues  = _prizes.Select(p => p.option_label1).Distinct().ToList();
					optionValues.Add(option1);
				}

				OptionValues option2 = new OptionValues();
				option2.title = craneCategory.option_title2 ;
				if( !string.IsNullOrEmpty(option2.title) ) {
					option2.optionValues = _prizes.Select(p => p.option_label2).Distinct().ToList();
				   	optionValues.Add(option2);
				}

				OptionValues option3 = new OptionValues();
				option3.title = craneCategory.option_title3 ;
				if( !string.IsNullOrEmpty(option3.title) ) {
					option3.optionValues = _prizes.Select(p => p.option_label3).Distinct().ToList();
					optionValues.Add(option3);
				}

				OptionValues option4 = new OptionValues();
				option4.title = craneCategory.option_title4 ;
				if( !string.IsNullOrEmpty(option4.title) ) {
					option4.optionValues = _prizes.Select(p => p.option_label4).Distinct().ToList();
				    optionValues.Add(option4);
				}

				OptionValues option5 = new OptionValues();
				option5.title = craneCategory.option_title5 ;
				if( !string.IsNullOrEmpty(option5.title) ) {
					option5.optionValues = _prizes.Select(p => p.option_label5).Distinct().ToList();
					optionValues.Add(option5);
				}

				// Each field becomes a list child that receives its OptionValues as item data.
				foreach(OptionValues o in optionValues ) {
					this.AddOptionField(o);
				}


			}
		}

		// SetDefautButton
		this._UIBtnDic[@"btn_start"].SetOnClick(OnStartBtn);
		CustomContents.VisibleSubHeader(@"景品詳細",true,true);

        selectOptionChild = GetComponentsInChildren<SelectOptionChild>();

        foreach(SelectOptionChild soc in selectOptionChild){
            // Every child starts at 1, the 1-based form of the dropdown's first index, so an
            // untouched option counts as its first label.
            soc.selectedValue = 1;
            // Any dropdown change re-runs ChangeButton.
            soc.SetOnChange(() => {
                ChangeButton();
            });
        }
    }

	/// <summary>
	/// Raises the start button event.
	/// </summary>
	public void OnStartBtn()
	{
		// A prize is kept only if, for every option the category has a title for, its label equals
		// the text currently shown in that option's dropdown.
		List<MCrane> CraneList = new List<MCrane>();
		foreach( MCranePrize prize in _prizes ) {
			// Only titled options have a dropdown, so each titled option's dropdown is the next one
			// in optionValues (at); prizes with an empty label for a checked option never match.
			int at = 0;
			if ( !string.IsNullOrEmpty( _category.option_title1 ) && optionValues.Count > at && ( string.IsNullOrEmpty( prize.option_label1 ) || !prize.option_label1.Equals( optionValues[at++].linkedOptionChild.GetSelectValue() ) ) ) {
				continue;
			}

			if ( !string.IsNullOrEmpty( _category.option_title2 ) && optionValues.Count > at && ( string.IsNullOrEmpty( prize.option_label2 ) || !prize.option_label2.Equals( optionValues[at++].linkedOptionChild.GetSelectValue() ) ) ) {
				continue;
			}

			if ( !string.IsNullOrEmpty( _category.option_title3 ) && optionValues.Count > at && ( string.IsNullOrEmpty( prize.option_label3 ) || !prize.option_label3.Equals( optionValues[at++].linkedOptionChild.GetSelectValue() ) ) ) {
				continue;
			}

			if ( !string.IsNullOrEmpty( _category.option_title4 ) && optionValues.Count > at && ( string.IsNullOrEmpty( prize.option_label4 ) || !prize.option_label4.Equals( optionValues[at++].linkedOptionChild.GetSelectValue() ) ) ) {
				continue;
			}

			if ( !string.IsNullOrEmpty( _category.option_title5 ) && optionValues.Count > at && ( string.IsNullOrEmpty( prize.option_label5 ) || !prize.option_label5.Equals( optionValues[at++].linkedOptionChild.GetSelectValue() ) ) ) {
				continue;
			}

			// A prize can map to several crane rows, and all of them count toward opening the
			// room.
			var crane = ApiResponseDB.instance.GetCache<MCrane[]>(@"m_crane").Where( mc => mc.CraneId == prize.CraneId );
			foreach( MCrane c in crane ) {
				CraneList.Add( c );
			}

			// Every matching prize is stored under the same key whether or not a crane row was
			// found for it.
			GlobalOptions.AddOption( @"activePrize", prize, null );
			UnityEngine.Debug.Log( @"AddOption_ActivePrize PrizeId:" + prize.PrizeId );
		}
		// The room screen gets the 1-based selected indexes, not the label strings.
		if(CraneList.Count > 0){
			CustomContents.OpenSelectRoom( _category.CraneCategoryId, selectOptionChild.Select( v => v.selectedValue ).ToArray() );
        } else {
			UnityEngine.Debug.LogError(@"SelectOption.OnStartBtn : error not matching prize");
		}
	}

	public void AddOptionField(OptionValues optionValue)
	{
		this._optionList.AddItem<SelectOptionChild>(this._optionPrefab,optionValue);
	}

    public void ChangeButton(){
        // The count is looked up from the selected indexes; at zero or below only the no-item
        // button shows, otherwise only the start button.
        int prize = ApiResponseDB.instance.GetPrizeCountByOption(_category.CraneCategoryId,selectOptionChild.Select(v => v.selectedValue).ToArray());
        _UIBtnDic["btn_start"].gameObject.SetActive(prize > 0);
        _UIBtnDic["btn_noitem"].gameObject.SetActive(prize <= 0);
    }
}
