/*
 * Fetches the code events and adds one SelectCodeChild row for each event whose period includes
 * the current time. It shows a placeholder when no row was added and returns to the top screen if
 * the request fails.
 */
using UnityEngine;
using GeneralUI;
using System.Collections.Generic;
using UnityEngine.UI;
using OpenRecProtocol;

namespace GeneralUI
{
	public class SelectEntryCodeUI : ContentBody
	{
		public UIExtention.UIList _codeList;
		public GameObject _codeBtnPrefab;

		public GameObject non_object;

		public  override void StartRun ()
		{
			base.StartRun ();

			var api_request=new ApiGetCodeList();
			api_request.SetOnSuccess((ApiGetCodeListResponce result)=>{

				var code_events=result.m_code_event;

				// Server time (in Japan time, as the event dates are) is used instead of the device
				// clock so a wrong local clock cannot show or hide events.
				var request_time=TimeEx.NowDateTime();

				foreach(var code_event in code_events){
					// An event is listed when start <= now < end. For example, an event ending at
					// 12:00 shows at 11:59:59 but not at 12:00:00.
					var diff_start = request_time-code_event.StartDate;
					var diff_end = code_event.EndDate - request_time;

					//有効期間中のイベントのみ表示
					if (diff_start.TotalSeconds >= 0 && diff_end.TotalSeconds > 0) {
					
						//codeグループを選択
						MCodeEventReward reward=null;
						// The first reward whose code_event_id matches is taken, and later matches
						// are ignored.
						foreach (var code_reward in result.m_code_event_reward) {
							
						if (code_reward.code_event_id.Equals (code_event.code_event_id)) {
								reward = code_reward;
								break;
							}
						}

						// The lock flag and the reward are applied inside this callback, just
						// before OpenInputCode hands the row to the entry screen.
						_codeList.AddItem<SelectCodeChild>(_codeBtnPrefab,code_event,(SelectCodeChild item)=>{

							//ロックリストがあるか
							if (result.m_code_event_lock_list!=null && result.m_code_event_lock_list.Length > 0) {

								//このコードがロックされているか
								foreach (string locked_code_id in result.m_code_event_lock_list) {

									if (locked_code_id != null && locked_code_id.Equals (item._codeEventData.code_event_id)) {
										item.lock_flag = true;
										break;
									}

								}
							}

							//報酬が見つかったら
							if (reward != null) {
								Debug.Log (reward);
								item.SetMCodeEventReward (reward);
							} else {
								Debug.Log ("reward null:" + code_event.code_event_id);
							}
							CustomContents.OpenInputCode(item);
						});
					}
				}

				// This check runs after the loop, so the placeholder appears only when no event
				// was within its period.
				if (_codeList._list_childs.Count < 1&& non_object!=null) {
					non_object.SetActive (true);

				}
			});
			api_request.SetOnFailed (
				(TBaseResponse error)=>
				{
					DialogManager.instance.OpenDialogOneButton ("エラー", "通信に失敗しました。\n トップ画面に戻ります。", "OK",()=>{
						CustomContents.OpenTop();
					});
				}
			);
			api_request.SendRequest ();

			CustomContents.VisibleSubHeader ("コード入力", false, true, new KeyValuePair<string, System.Action> (), new KeyValuePair<string, System.Action> ());
		}

	}
}
