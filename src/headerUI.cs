/*
 * Header bar showing the user's name, points and the total of unexpired tickets. The menu and shop
 * buttons work only after initialisation has finished and the terms are accepted. ToggleMenuButton
 * swaps the menu button for a close button that shuts the global menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UIExtention;

/// <summary>
/// ヘッダー
/// </summary>
public class HeaderUI : GeneralUI.ContentBody
{
    /// <summary>
    /// 初期版Init
    /// </summary>
    public override void StartRun()
    {
        base.StartRun();

        UpdateHeaderStatus();
        // Buttons are enabled only when InitialManager.isInited is true and the terms are
        // accepted; otherwise they are disabled and their handlers removed.
        SetHeaderBtnSetting(InitialManager.isInited && UserDataManager.GetAcceptTerms());

        // The close button gets its handler and then ends hidden, until ToggleMenuButton(false)
        // shows it.
        _UIBtnDic["btn_close"].gameObject.SetActive(true);
        _UIBtnDic["btn_close"].SetOnClick(() =>
        {
            // 右上閉じるボタンでお知らせ一覧閉じれるように☆
            if (GeneralUI.ContentsManager.GetContent<GlobalMenuUI>() != null)
            {
                CustomContents.CloseGrobalMenu();
            }
        });
        _UIBtnDic["btn_close"].gameObject.SetActive(false);
    }

    /// <summary>
    /// ステータス更新
    /// </summary>
    public void UpdateHeaderStatus() {

        TUserStatus userData = ClassExtentions.SingletonClass<UserDataManager>.instance.user;

        string name = userData.Name;
        int coin = userData.user_pt;
        // These two labels are skipped if absent, while lbl_event_value below is written without a
        // check.
        if (_TextDic.ContainsKey("lbl_user_name")) _TextDic["lbl_user_name"].text = name;
        if (_TextDic.ContainsKey("lbl_user_point_value")) _TextDic["lbl_user_point_value"].text = coin.ToString();

        TUserTicket[] ticketDatas = ClassExtentions.SingletonClass<UserDataManager>.instance.userTicket;

        if (ticketDatas != null && ticketDatas.Length > 0)
        {
            int total = 0;
            foreach (TUserTicket tUserTicket in ticketDatas)
            {
                // Tickets whose type has expired are skipped. For example, 3 valid plus 5 expired
                // shows 3. A null or empty list shows "0".
                if (tUserTicket.GetMTicket().IsExpired) continue;
                total += tUserTicket.Amount;
            }

            _TextDic["lbl_event_value"].text = total.ToString();
        }
        else
        {
            _TextDic["lbl_event_value"].text = "0";
        }
    }

    /// <summary>
    /// ヘッダーボタンの状態変更
    /// </summary>
    public void SetHeaderBtnSetting( bool enable )
    {
        if ( enable )
        {
            _UIBtnDic["btn_menu"].Button.interactable = true;
            _UIBtnDic["btn_shop"].Button.interactable = true;

            _UIBtnDic["btn_menu"].SetOnClick( () =>
            {
                // The menu opens only when no GlobalMenuUI content exists, so repeated taps do not
                // open it twice.
                if (GeneralUI.ContentsManager.GetContent<GlobalMenuUI>() == null)
                {
                    CustomContents.OpenGrobalMenu();
                }
            } );

            _UIBtnDic["btn_shop"].SetOnClick( () =>
            {
                // Opening the shop also closes the global menu if it is showing.
                CustomContents.OpenPointShop();
                CustomContents.CloseGrobalMenu();
            } );
        }
        else
        {
            _UIBtnDic["btn_menu"].SetOnClick(null);
            _UIBtnDic["btn_menu"].Button.interactable = false;

            _UIBtnDic["btn_shop"].SetOnClick(null);
            _UIBtnDic["btn_shop"].Button.interactable = false;
        }
    }

    /// <summary>
    /// メニューボタン出し入れ
    /// </summary>
    /// <param name="showMenu">メニューを削除するならfalse、表示するならtrue</param>
    public void ToggleMenuButton(bool showMenu)
    {
        // Exactly one of the close and menu buttons is visible after each call.
        if(showMenu)
        {
            (_TransformDic["btn_close"]).gameObject.SetActive(false);
            (_TransformDic["btn_menu"]).gameObject.SetActive(true);
        }
        else
        {
            (_TransformDic["btn_menu"]).gameObject.SetActive(false);
            (_TransformDic["btn_close"]).gameObject.SetActive(true);
        }
    }
}
