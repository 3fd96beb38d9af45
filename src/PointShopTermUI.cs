using UnityEngine;

//表示される文字列を代える物
public class PointShopTermUI : GeneralUI.ContentBody
{
    /// <summary>
    /// Shows a terms text and title taken from the context data under "termText" and "title".
    /// </summary>
    public override void StartRun()
    {
        base.StartRun();

        string text = GetContextData<string>("termText");

        string title = GetContextData<string>("title");
        _TextDic["lbl_terms"].text = text;
        CustomContents.VisibleSubHeader(title);
    }
}
