/*
 * Shows name_text in the nickname label when the view starts.
 */
using UnityEngine;

public class DialogContentRegister : UIParts
{
    public string name_text;

    public override void StartRun()
    {
        base.StartRun();

        _TextDic["lbl_nick_value"].text = name_text;
    }
}
