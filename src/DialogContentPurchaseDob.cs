/*
 * Turns the checkboxes under purchase_dob_checkbox_list into a single choice and enables the
 * positive button only while one is checked. GetMoneyLimit maps the chosen box's name to a limit:
 * "child" 5000, "teenager" 20000, "adult" 0. It returns -1 when nothing is chosen or no name
 * matches. GetSelectedIndex returns the chosen box's position among the checkboxes, or -1.
 */
using System;
using System.Linq;
using UnityEngine;

public class DialogContentPurchaseDob : UIParts
{
    private UISwitcher[] checkBoxes;
    private UIBtn dialogOk;

    public override void StartRun()
    {
        base.StartRun();

        checkBoxes = _TransformDic["purchase_dob_checkbox_list"].GetComponentsInChildren<UISwitcher>();
        dialogOk = gameObject.transform.parent.GetComponent<DialogBase>()._UIBtnDic["btn_positive"];

        checkBoxes.ToList().ForEach(checkBox =>
        {
            checkBox.SetOnToggle((bool val,UISwitcher box) => {
                                     if (box._isEnable)
                                     {
                                         // Checking one box unchecks every other box, so at most
                                         // one stays on.
                                         checkBoxes.ToList().Where(i => (i != box)).ToList().ForEach(e => { e._isEnable = false; });

                                         if (!dialogOk.interactable)
                                         {
                                             dialogOk.interactable = true;
                                         }
                                     }

                                     // Unchecking the only checked box leaves none, which disables
                                     // the positive button again.
                                     if (checkBoxes.ToList().Where(i => i._isEnable).ToList().Count == 0)
                                     {
                                         dialogOk.interactable = false;
                                     }
                                 });
        });
    }

    public int GetMoneyLimit()
    {
        var selected = checkBoxes.ToList().Where(i => i._isEnable).ToList(); 

        if(selected != null  &&  selected.Count == 1)
        {
            string[] candidateNames = {"child", "teenager", "adult"};
            // Matches by substring in candidate order: the first of child, teenager, adult found
            // in the box's name wins.
            string element = candidateNames.FirstOrDefault(s => selected[0].name.Contains(s));

            switch (element)
            {
                case "child" :
                    return 5000;
                case "teenager" :
                    return 20000;
                case "adult" :
                    return 0;
            }
        }

        return -1;
    }

	public int GetSelectedIndex(){
		var selected = checkBoxes.ToList().Where(i => i._isEnable).ToList(); 
		if(selected != null  &&  selected.Count == 1)
		{
			return checkBoxes.ToList().IndexOf(selected[0]);
		}
		return -1;
	}
}
