/*
 * Drives the game header. The exit button calls Retire, a record icon blinks while capture runs,
 * and labels show points, the unexpired ticket total, machine number, cost and prizes won. Values
 * are read from the user data and game manager singletons only when the Update or Set methods are
 * called. Only the icon coroutine refreshes on its own.
 */
using UnityEngine;
using System.Collections;
using GeneralUI;
using UnityEngine.UI;
using UnityClassExtentions;

public class MainGameHeaderUI : ContentBody
{

	public override void StartRun()
	{
		base.StartRun();
		_UIBtnDic ["btn_exit"].SetOnClick (
			() =>
			{
				SingletonMonoBehaviour<MainGameManager>.instance.Retire();
			}
		);

		StartCoroutine(UpdateRecordingIconCoroutine());
	}

	IEnumerator UpdateRecordingIconCoroutine()
	{
		var recIcon = _TransformDic["icon_rec"].gameObject;
		// Without a capture controller, the icon stays hidden and the coroutine ends. Otherwise it
		// loops every frame. Every half second of unscaled time, it flips the icon while recording
		// and hides it otherwise, so the blink ignores Time.timeScale.
		recIcon.SetActive(false);

		CaptureController capture = CaptureController.Instance;
		if (capture != null)
		{
			float time = Time.unscaledTime;

			for (; ; )
			{
				float now = Time.unscaledTime;
				if (now - time > 0.5f)
				{
					if (capture.IsRecording)
					{
						recIcon.SetActive(!recIcon.activeSelf);
					}
					else
					{
						recIcon.SetActive(false);
					}
					time = now;
				}

				yield return null;
			}
		}
	}

	public void DisableExitButton()
	{
		Button exitButton = _UIBtnDic["btn_exit"]._Button;
		UIBtn uibutton = _TransformDic["btn_exit"].gameObject.GetComponent<UIBtn>();

		// The guard turns repeated calls into no-ops. The Button and its UIBtn component are
		// switched together.
		if (exitButton.interactable)
		{
			exitButton.interactable = false;
			uibutton.enabled = false;
		}
	}

	public void EnableExitButton()
	{
		Button exitButton = _UIBtnDic["btn_exit"]._Button;
		UIBtn uibutton = _TransformDic["btn_exit"].gameObject.GetComponent<UIBtn>();

		if (!exitButton.interactable)
		{
			exitButton.interactable = true;
			uibutton.enabled = true;
		}
	}

	public void UpdateHeaderStatus()
	{
		string nick = ClassExtentions.SingletonClass<UserDataManager>.instance.user.nick_name;
		int points = ClassExtentions.SingletonClass<UserDataManager>.instance.user.user_pt;

		MCrane crane = SingletonMonoBehaviour<MainGameManager> .instance.m_currentCrane;

		_TextDic ["lbl_userpoint"].text = string.Format ("{0}", points);

		TUserTicket[] TUserTickets = ClassExtentions .SingletonClass<UserDataManager> .instance .userTicket;

		if (TUserTickets != null && TUserTickets.Length > 0)
		{
			// Sums Amount over tickets whose master entry has not expired. For example, 3 valid
			// plus 2 expired shows 3.
			int ticketRemain = 0;
			foreach (TUserTicket tt in TUserTickets)
			{
				if (!tt.GetMTicket ().IsExpired)
				{
					ticketRemain += tt.Amount;
				}
			}

			_TextDic ["lbl_ptsilver"].text = ticketRemain.ToString ();
		}
		else
		{
			_TextDic ["lbl_ptsilver"].text = "0";
}

// Without a current crane, the machine number and cost keep their previous text.
if (crane != null)
{
    _TextDic["lbl_machine_number"].text = string.Format("台番号　{0}", crane.crane_display_id);
    _TextDic["lbl_cost"].text = string.Format("{0}", crane.point);
}
    }

    public void UpdateTicketCountPostConsumption()
{
    TUserTicket[] TUserTickets = ClassExtentions.SingletonClass<UserDataManager>.instance.userTicket;
    // Acts only when there is exactly one ticket entry. It shows Amount minus one and writes that
    // back to the entry's amount field, so 5 becomes 4. With several entries nothing changes.
    if (TUserTickets != null && TUserTickets.Length == 1)
    {
        int remain = TUserTickets[0].Amount - 1;
        _TextDic["lbl_ptsilver"].text = remain.ToString();
        ClassExtentions.SingletonClass<UserDataManager>.instance.userTicket[0].amount = remain.ToString();
    }
}

public void SetPeepingInfo(bool playEnable, string text)
{
    _TransformDic["swt_playing"].GetComponent<UISwitcher>()._isEnable = playEnable;
    _TextDic["lbl_peeping_info"].text = text;
}

public void SetGetCount(int cnt)
{
    _TextDic["lbl_prizecount"].text = cnt.ToString();
}
}
