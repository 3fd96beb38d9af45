using UnityEngine;
using UnityEngine.UI;
using GeneralUI;

public class TermsAndCondFooterUI : ContentBody {
    private const string AcceptTermsAndCondBtnName = "btn_accept_term_cond";
    private const string SelectCategoryScene = "content_select_category";
    private const string SelectRoomScene = "content_select_room";

    /// <summary>
    /// Used by the web view to block acceptance until the terms page has loaded.
    /// </summary>
    public Button AcceptTermsBtn
    {
        get
        {
            return _UIBtnDic[AcceptTermsAndCondBtnName]._Button;
        }
    }

    // START 初期処理 ----------------------------------------------------

    /// <summary>
    /// 初期処理
    /// </summary>
    public override void StartRun () {

        base.StartRun ();

        _UIBtnDic[AcceptTermsAndCondBtnName].SetOnClick(
            () => OnApprovalGranted()
        );

    }


    // UPDATE 更新処理 ----------------------------------------------------

    /// <summary>
    /// 更新処理
    /// </summary>
    public override void UpdateRun () {
        base.UpdateRun ();
    }

    /// <summary>
    /// User press accept terms and condition button
    /// </summary>
    private void OnApprovalGranted()
    {
        // Acceptance is kept on the server: finishing the tutorial moves tutorial_scene past 99, which
        // UserDataManager.GetAcceptTerms reads.
        var api = new ApiTutorialFinish();
        api.SetData(UserDataManager.TUTORIAL_SCENE_TERMS_ACCEPTED);
        api.SetOnSuccess(result => CustomContents.OpenTop());
        api.SetOnFailed(result => DialogManager.instance.OpenDialogOneButton(DefConst.String.TITLE_NETWORK_ERR, DefConst.String.MESSAGE_TUTORIAL_FINISH_FAILED, DefConst.String.BUTTON_OK));
        api.SendRequest();
    }

}
