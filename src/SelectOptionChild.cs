/*
 * Shows one option as a title label and a dropdown filled with that option's labels. On start it
 * writes itself into its OptionValues so the owning screen can read the displayed label. It
 * reports each selection as a 1-based value through the callback the owner sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UIExtention;

public class SelectOptionChild : UIListChild
{
	protected SelectOption.OptionValues _optionValues = null;
    public int selectedValue;
    protected Action _onChange;

    public override void StartRun()
	{
		base.StartRun();
		// The list supplies the item data as akv; without an OptionValues the dropdown stays empty
		// and no listener is attached.
		_optionValues = (SelectOption.OptionValues)akv;
		if ( _optionValues != null ) {
			_optionValues.linkedOptionChild = this;
			_TextDic[@"lbl_option_title"].text = _optionValues.title;

			List<Dropdown.OptionData> optionDataes = new List<Dropdown.OptionData>();
			foreach( string op in _optionValues.optionValues ) {
				optionDataes.Add( new Dropdown.OptionData(op) );
			}

			this._DropdownDic["dropdown_option"].AddOptions( optionDataes );
			this._DropdownDic["dropdown_option"].onValueChanged.AddListener( ChangeOption );
		}
	}

    public string GetSelectValue(){
        // Returns the caption text, which is the label as displayed, and that is what prize labels
        // are compared against.
        return this._DropdownDic["dropdown_option"].captionText.text;
    }


    /// <summary>
    /// Only one callback is kept, so a second call replaces the first.
    /// </summary>
    public void SetOnChange(Action onChange){
        _onChange = onChange;
    }

    public void ChangeOption(int value){
        // The dropdown gives a 0-based index; option values (and the starting 1) are 1-based.
        selectedValue = value + 1;
        _onChange();
    }
}
