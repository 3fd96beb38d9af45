/*
 * Asks whether to play again and states the cost: event tickets, normal tickets, points, or free.
 * SetDialogContent sums the user's unexpired tickets of each kind, reads the point balance, caches
 * the label references and fills them from the templates. It must run before any countdown tick,
 * because Countdown writes to the cached counter label. SetCountDown shows the countdown widgets
 * and starts a one-second repeat only for the Progressive crane type. When the count reaches zero,
 * the dialog closes and the action from SetOnCompleteAction runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogContentContinueCountdown : DialogContentBase
{
    private Text ticketOrPoint;
    private Text ticketPointUse;
    private Text currentTicketPoint;
    private Text infoMessage;
    private Text counter;
    private int eventTickets;
    private int normalTickets;
    private int points;
    /// <summary>
    /// For example, "{0}{1}を" with "イベント" and "チケット" gives "イベントチケットを". For points, {1} is empty.
    /// </summary>
    private string ticketOrPointTemplate = "{0}{1}を";
    private string ticketPointUseTemplate = "{0}{1}消費してプレイしますか?";
    private string currentTicketPointTemplate ="所持数：{0} {1}";
    private Action onClose;
    /// <summary>
    /// Remaining seconds. Countdown decrements before testing, so from 10 the first tick shows 9
    /// and the tenth tick closes the dialog.
    /// </summary>
    private int seconds = 10;

    public override GameObject GetPrefab()
    {
        return Resources.Load<GameObject>("UI/DialogContent/dialog_content_continue_countdown");
    }

    public override void StartRun()
    {
        base.StartRun();
        SetDialogLayout();
    }

    public void SetOnCompleteAction(Action onCountdown)
    {
        onClose = onCountdown;
    }

    public void SetDialogContent(UsageType usageType, int amount)
    {
        LoadTicketData();
        LoadPointData();
        AssignDialogComponents();
        
        switch(usageType)
        {
            case UsageType.EVENT_TICKET:
                ticketOrPoint.text = string.Format(ticketOrPointTemplate, "イベント", "チケット");
                ticketPointUse.text = string.Format(ticketPointUseTemplate, amount, "枚");
                currentTicketPoint.text = string.Format(currentTicketPointTemplate, eventTickets, "枚");
                break;
            case UsageType.NORMAL_TICKET:
                ticketOrPoint.text = string.Format(ticketOrPointTemplate, "通常", "チケット");
                ticketPointUse.text = string.Format(ticketPointUseTemplate, amount, "枚");
                currentTicketPoint.text = string.Format(currentTicketPointTemplate, normalTickets, "枚");
                break;
            case UsageType.POINT:
                ticketOrPoint.text = string.Format(ticketOrPointTemplate, "ポイント", string.Empty);
                ticketPointUse.text = string.Format(ticketPointUseTemplate, amount, "Pt");
                currentTicketPoint.text = string.Format(currentTicketPointTemplate, points, "Pt");
                break;
            case UsageType.FREE:
                ticketOrPoint.text = "無料でもう一度プレイしますか？";
                ticketPointUse.text = string.Empty;
                currentTicketPoint.text = string.Empty;
                break;
        }
    }

    public void SetCountDown(int type)
    {
        // The type is compared as an int with Progressive; every other type hides the counter
        // widgets and starts no repeat.
        bool isShow = type == (int)MCrane.CraneTypeId.Progressive;

        if (isShow)
        {
            // The first call comes after one second, then one call every second until
            // CancelInvoke.
            InvokeRepeating("Countdown", 1, 1);
        }

        _TransformDic["lbl_next"].gameObject.SetActive(isShow);
        _TransformDic["img_counter_bg"].gameObject.SetActive(isShow);
        _TransformDic["lbl_counter"].gameObject.SetActive(isShow);
        _TransformDic["lbl_second"].gameObject.SetActive(isShow);
    }

    public void StartCountDown()
    {
        InvokeRepeating("Countdown", 1, 1);
    }

    private void AssignDialogComponents()
    {
        ticketOrPoint = _TextDic["lbl_ticket_or_point"];
        ticketPointUse = _TextDic["lbl_ticket_point_use"];
        currentTicketPoint = _TextDic["lbl_current_ticket_point"];
        infoMessage = _TextDic["lbl_info_message"];
        counter = _TextDic["lbl_counter"];

        ModifyComponentAppearance();
    }

    private void ModifyComponentAppearance()
    {
		currentTicketPoint.color = new Color32(163, 35, 44, 255);
        infoMessage.color = new Color32(163, 35, 44, 255);
        counter.color = new Color32(255, 216, 0, 255);
    }

    private void LoadTicketData()
    {
        var cachedTickets = UserDataManager.instance.userTicket;

        // A null or empty ticket cache leaves both ticket totals at their current values.
        if(cachedTickets != null && cachedTickets.Length > 0)
        {
            foreach (TUserTicket ticket in cachedTickets)
            {
                MTicket mTicket = ticket.GetMTicket();

                // Expired tickets are skipped, so the holding shown counts only usable tickets.
                if(!mTicket.IsExpired)
                {
                    if(!mTicket.isEventTicket)
                    {
                        normalTickets += ticket.Amount;
                    }
                    else
                    {
                        eventTickets += ticket.Amount;
                    }
                }
            }
        }
    }

    private void LoadPointData()
    {
        var userStatus = UserDataManager.instance.user;
        points = userStatus.user_pt;
    }

    private void SetDialogLayout()
    {
        _dialogBase = GetDialogBase();
    }

    private void Countdown()
    {
        // Pre-decrement: the tick that brings seconds from 1 to 0 stops the repeat, closes the
        // dialog and runs onClose.
        if(--seconds == 0)
        {
            StopCountDown();
            DialogManager.instance.CloseDialog(_dialogBase);

            if(onClose != null)
            {
                onClose();
            }
        }

        // Also runs on the closing tick, so the label ends at "0".
        counter.text = seconds.ToString();
    }

    public void StopCountDown()
    {
        CancelInvoke("Countdown");
    }
}
