/*
 * List row for one code event. StartRun shows the event bound as childdata and connects the row
 * button to the click callback. The list owner sets the reward and lock flag, and the code-entry
 * screen reads them later; a null reward never replaces one already set.
 */
using UnityEngine;
using UnityEngine.UI;
using UIExtention;
using OpenRecProtocol;

namespace GeneralUI
{
	public class SelectCodeChild : UIListChild
	{
		public MCodeEvent _codeEventData;
		public MCodeEventReward _codeEventReward;

		//ロックされているか
		public bool lock_flag=false;

		public override void StartRun ()
		{
			base.StartRun ();

			if (childdata != null) {
				var code_data = (MCodeEvent)childdata;
				SetMCode (code_data);
			}
			_UIBtnDic ["btn_code_block"].SetOnClick (_onClick);
		}

		public void SetMCode(MCodeEvent code){
			_codeEventData = code;

			_TextDic["lbl_title"].text=code.name;
			_TextDic["lbl_description"].text=code.description;
			_TextDic["lbl_term"].text=string.Format("有効期間：{0}〜{1}",code.start_date,code.end_date);
		}

		public void SetMCodeEventReward(MCodeEventReward code_event_reward){
			if (code_event_reward != null) {
				_codeEventReward = code_event_reward;
			}
		}
	}
}
