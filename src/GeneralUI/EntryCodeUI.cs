/*
 * Screen where the player types a code for one code event picked from the list screen. StartRun
 * takes the chosen SelectCodeChild from the context data "code_event" and fills the labels. If
 * PlayerPrefs already holds a string under the event id, it locks the input; if the row is flagged
 * as locked, it shows the lock form. PushBtn sends category rewards through
 * SelectCategoryUI.SendCategoryOpenWord and every other reward type through ApiSendReward. On
 * success the typed text is stored under the event id and the code list is reopened; on failure
 * the error code chooses which dialog is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using OpenRecProtocol;

namespace GeneralUI
{
	public class EntryCodeUI : ContentBody
	{
		/// <summary>
		/// These values are compared with the resource_type strings sent by the server; category
		/// rewards are unlocked through a different request than tickets and items.
		/// </summary>
		private const string REWARD_RESOURCE_TYPE_CATEGORY = "0";
		private const string REWARD_RESOURCE_TYPE_TICKET = "1";
		private const string REWARD_RESOURCE_TYPE_ITEM = "2";
		public InputField input_code;

		private MCodeEvent code_event;
		private MCode code;
		private MCodeEventReward code_event_reward;

		public GameObject error_object;
		public GameObject input_object;

		public override void StartRun(){
			base.StartRun ();
			input_code.text = string.Empty;
			input_object.SetActive (true);
			error_object.SetActive (false);

			var select_data = GetContextData<SelectCodeChild> ("code_event");
			code_event = select_data._codeEventData;
			// The reward can be null when the list found no reward for this event, which PushBtn
			// checks.
			code_event_reward=select_data._codeEventReward;

			if (code_event != null) {
				SetMCode (code_event);
			}

			//すでに入力済みのイベントコードだったら
			if (PlayerPrefs.GetString (code_event.code_event_id) != string.Empty) {

				// A stored string means the code was already entered, so the field shows it
				// read-only and the OK button is disabled and never gets a click handler.
				input_code.text = PlayerPrefs.GetString (code_event.code_event_id);
				input_code.interactable = false;

				_UIBtnDic ["btn_ok"]._Button.interactable = false;

			
			} else {
				_UIBtnDic ["btn_ok"].SetOnClick (PushBtn);
			}

			// The lock check comes after the entered-code check, so a locked event still replaces
			// the input area with the error area.
			if (select_data.lock_flag) {
				SetLockForm ("連続で5回以上間違った\nコードを入力したため、\n一定時間ロックされています。\n1時間後にリトライしてください。");
			}

			CustomContents.VisibleSubHeader ("コード入力", false, true, new KeyValuePair<string, System.Action> (), new KeyValuePair<string, System.Action> ());
		}
			
		public void SetMCode(MCodeEvent code){
			_TextDic["lbl_title"].text=code.name;
			// Unlike the list row, this screen strips literal "<br />" tags from the description.
			_TextDic["lbl_description"].text=code.description.Replace("<br />",string.Empty);
			_TextDic["lbl_term"].text=string.Format("有効期間：{0}〜{1}",code.start_date,code.end_date);
		}

		public void PushBtn(){

			// If the reward or its type is missing, no request is sent; a communication-error
			// dialog is shown and the player goes back to the top screen.
			if (code_event_reward == null || code_event_reward.resource_type==null){
				DialogManager.instance.OpenDialogOneButton ("通信エラー", "通信に失敗しました\n通信環境をお確かめください", "はい",()=>{
					CustomContents.OpenTop();
				});
				return;
			}

			//カテゴリー開放
			if (REWARD_RESOURCE_TYPE_CATEGORY==code_event_reward.resource_type) {
				SendOpenCategory ();
			} else {
				SendReward ();
			}
		}

		public void SetLockForm(string text){
			input_object.SetActive (false);
			error_object.SetActive (true);
			_TextDic["lbl_error"].text=text;
		}

		public void SendReward(){
			var api_request = new ApiSendReward ();
			api_request.SetOnSuccess((ApiSendRewardResponce result)=>{
				
				// A null reward array is treated as empty, so no dialog is shown and nothing is
				// saved to PlayerPrefs.
				foreach(var reward in result.m_code_event_reward ?? new MCodeEventReward[0]){

					switch (reward.resource_type) {
					
						case REWARD_RESOURCE_TYPE_CATEGORY: {
							DialogManager.instance.OpenDialogOneButton ("カテゴリ開放確認", "新しい台が開放されました", "はい");
							break;
						}
					// Tickets and items share one received-item dialog, built from a
					// HUserItemGetReceive with an empty message; unknown types are skipped.
					case REWARD_RESOURCE_TYPE_TICKET: 
					case REWARD_RESOURCE_TYPE_ITEM: {
							var dialog = DialogContentBase.CreateDialog<DialogContentGetItem> ();
							var item_present = new HUserItemGetReceive ();
							item_present.id = reward.id;
							item_present.resource_type = reward.resource_type;
							item_present.resource_id = reward.resource_id;
							item_present.amount = reward.amount;
							item_present.message = string.Empty;

							dialog.SetReceivedPresent (item_present, () => {
							
							});
							break;
						}
						default:{

							break;
						}

					}
				}

				//フラグを立てて入力したことを覚えておく
				if (result.m_code_event_reward != null && result.m_code_event_reward.Length > 0) {

					// The first reward's event id is used as the PlayerPrefs key, which is the key
					// StartRun checks.
					var code_event_id = result.m_code_event_reward [0].code_event_id;

					PlayerPrefs.SetString (code_event_id, input_code.text);
					CustomContents.OpenSelectCode ();
				}


				// The top data is fetched again after every successful send, even one with no
				// rewards, and the header status is refreshed when it arrives.
				var api_top=new ApiTop();
				api_top.SetOnSuccess((ApiTopResponse r)=>{
					CustomContents.UpdateHeaderStatus();
				});
				api_top.SendRequest();
				
			});


			api_request.SetOnFailed(
				(TBaseResponse error)=>
				{
					// Only ERROR responses branch on err_cd. "31" also replaces the input with the
					// lock form, and "33" and "34" show the already-used message. Any other code,
					// and any failure that is not ERROR, shows the check-your-typing message.
					if (error.res_status == OpenRecProtocol.ResponseStatus.ERROR) {
						Debug.Log ("err_cd:" + error.err_cd);

						switch (error.err_cd) {
							case "31":

								DialogManager.instance.OpenDialogOneButton ("入力エラー", "連続で5回以上間違った\nコードを入力したため、\n一定時間ロックされています。\n1時間後にリトライしてください。", "はい");
								SetLockForm("連続で5回以上間違った\nコードを入力したため、\n一定時間ロックされています。\n1時間後にリトライしてください。");
								break;
							case "32":
								DialogManager.instance.OpenDialogOneButton ("入力エラー", "『0とo』『1とl』など\n入力間違いをチェックし、\n再度入力してください", "はい");
								break;
							case "33":
							case "34":
							DialogManager.instance.OpenDialogOneButton ("入力エラー", "そのコードはすでに使用済みです", "はい");
								break;
							default:
							DialogManager.instance.OpenDialogOneButton ("入力エラー", "『0とo』『1とl』など\n入力間違いをチェックし、\n再度入力してください", "はい");
								break;
						}
					}
					else{
						DialogManager.instance.OpenDialogOneButton ("入力エラー", "『0とo』『1とl』など\n入力間違いをチェックし、\n再度入力してください", "はい");
					}
				}
			);

			// Both callbacks are attached before the request is sent with the event id and the
			// text exactly as typed.
			api_request.SetData (code_event.code_event_id, input_code.text);
			api_request.SendRequest ();
		}

		public void SendOpenCategory(){

			// Category codes send the event's crane_category_id with the typed text. On failure
			// only error "31" is handled: it switches to the lock form without a dialog.
			SelectCategoryUI.SendCategoryOpenWord (code_event.crane_category_id, input_code.text, (ApiSaveCategoryOpenResponce result) => {

				//フラグを立てて入力したことを覚えておく
				if (code_event != null) {
					var code_event_id = code_event.code_event_id;

					PlayerPrefs.SetString (code_event_id, input_code.text);
					CustomContents.OpenSelectCode ();
				}

				DialogManager.instance.OpenDialogOneButton ("カテゴリ開放確認", "新しい台が開放されました", "はい");
			}, (TBaseResponse result) => {
				if (result.res_status == OpenRecProtocol.ResponseStatus.ERROR && result.err_cd.Equals ("31")) {

					SetLockForm ("連続で5回以上間違った\nコードを入力したため、\n一定時間ロックされています。\n1時間後にリトライしてください。");
				}
			});


		}

	}
}
