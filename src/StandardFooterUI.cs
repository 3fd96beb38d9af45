using UnityEngine;

using GeneralUI;

/// <summary>
/// 標準フッター
/// </summary>
public class StandardFooterUI: ContentBody {

    // START 初期処理 ----------------------------------------------------


    /// <summary>
    /// 初期処理
    /// </summary>
    public override void StartRun () {
        base.StartRun ();
    }

}
