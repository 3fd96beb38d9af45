/*
 * Makes a set of UISwitcher children act like radio buttons, where turning one on turns all the
 * others off. The parent comes from the inspector or falls back to the purchase_dob_checkbox_list
 * entry. Each public method repeats that lookup, so it works even if called before StartRun.
 */
using System;
using System.Linq;
using UnityEngine;

public class ComboBox : UIParts {
    private UISwitcher[] checkBoxes;
    public Transform checkboxParent;

    public override void StartRun()
    {
        base.StartRun();

        if (checkboxParent == null)
        {
            checkboxParent = _TransformDic["purchase_dob_checkbox_list"];
        }
        checkBoxes = checkboxParent.GetComponentsInChildren<UISwitcher>();
        foreach (var checkBox in checkBoxes)
        {
            checkBox.SetOnToggle((val, box) =>
            {
                // Only a switch that is turned on and is now enabled clears the others. Turning a
                // switch off changes nothing else, so none may end up active.
                if (val)
                    if (box._isEnable)
                        checkBoxes.ToList().Where(i => i != box).ToList().ForEach(e => e._isEnable = false);
            });
        }
    }

    public int GetActiveComboBoxIndex()
    {
        if (checkboxParent == null)
        {
            checkboxParent = _TransformDic["purchase_dob_checkbox_list"];
        }
        if (checkBoxes == null)
        {
            checkBoxes = checkboxParent.GetComponentsInChildren<UISwitcher>();
        }
        // Returns -1 when no switch is enabled, where GetActiveComboBox returns null.
        return Array.FindIndex(checkBoxes, c => c._isEnable);
    }

    public UISwitcher GetActiveComboBox()
    {
        if (checkboxParent == null)
        {
            checkboxParent = _TransformDic["purchase_dob_checkbox_list"];
        }
        if (checkBoxes == null)
        {
            checkBoxes = checkboxParent.GetComponentsInChildren<UISwitcher>();
        }
        return Array.Find(checkBoxes, c => c._isEnable);
    }

    public void SetValue(int index)
    {
        if (checkboxParent == null)
        {
            checkboxParent = _TransformDic["purchase_dob_checkbox_list"];
        }
        if (checkBoxes == null)
        {
            checkBoxes = checkboxParent.GetComponentsInChildren<UISwitcher>();
        }
        // An out-of-range index is logged as an exception and leaves every switch as it was.
        if (index >= checkBoxes.Length || index < 0)
        {
            Debug.LogException(new IndexOutOfRangeException());
            return;
        }

        checkBoxes.ToList().ForEach(b => b._isEnable = false);
        checkBoxes[index]._isEnable = true;

    }
}
