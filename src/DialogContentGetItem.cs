/*
 * Announces a received item with one はい button. SetReceivedPresent picks a thumbnail and a "name x
 * amount 個" line for the item's resource type, and shows the item's message as a hint. Pressing はい
 * runs the action stored by SetReceivedPresent, then closes the dialog.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DialogContentGetItem : DialogContentBase
{
	protected Action _onNext;

	// プレハブのみを取得
	public override GameObject GetPrefab()
	{
		return Resources.Load<GameObject>("UI/DialogContent/dialog_content_get_item");
	}


	// 生成時呼び出し
	public override void StartRun()
	{
		base.StartRun();

		_dialogBase = GetDialogBase();
		// The handler reads _onNext when clicked, not here, so SetReceivedPresent may run before
		// or after StartRun.
		_dialogBase.SetOneButton("はい", () => {
			// Dialogを閉じる
			if( _onNext != null ){
				_onNext();
			}
			
			DialogManager.instance.CloseDialog( _dialogBase );
		} );
	}
	
	public void SetReceivedPresent(HUserItemGetReceive present ,Action OnNext){
		switch (present.ResourceType)
		{
		case HUserItemGetReceive.ItemResourceType.Pt:
			_TransformDic["img_item_thumb"].GetComponent<RawImage>().texture = Resources.Load<Texture>("thumb/item/th_ptmedal");
			_TextDic["lbl_text"].text = string.Format("{0} x {1} 個\nを獲得しました！","Pt",present.amount);
			break;
		case HUserItemGetReceive.ItemResourceType.Ticket:

			// Looks up the ticket master by resource_id. An empty ticket_id falls to the else
			// branch with a generic ticket name and the bronze thumbnail.
			var ticket = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetMTicket(present.resource_id);
			if (!string.IsNullOrEmpty(ticket.ticket_id))
			{
				// If a DownloadImage component exists, it loads the ticket's img_url. If that load
				// does not complete, the callback puts the bundled thumbnail back.
				var downloadImage = _TransformDic["img_item_thumb"].GetComponent<DownloadImage>();
				if (downloadImage != null)
				{
					downloadImage.SetImagePath(ticket.img_url);
					downloadImage.LoadStart(() =>
					{
						if (!downloadImage.isLoadComplete)
						{
							if (ticket.isEventTicket)
							{
								downloadImage.rawimage.texture = Resources.Load<Texture>("thumb/item/th_slvticket");
							}
							else
							{
								downloadImage.rawimage.texture = Resources.Load<Texture>("thumb/item/th_brzticket");
							}
						}
					});
				}
				// Event tickets use th_slvticket and other tickets th_brzticket. This is shown
				// right away, before any download finishes.
				if (ticket.isEventTicket)
				{
					_TransformDic["img_item_thumb"].GetComponent<RawImage>().texture = Resources.Load<Texture>("thumb/item/th_slvticket");
				}
				else
				{
					_TransformDic["img_item_thumb"].GetComponent<RawImage>().texture = Resources.Load<Texture>("thumb/item/th_brzticket");
				}
				_TextDic["lbl_text"].text = string.Format("{0} x {1} 個\nを獲得しました！", ticket.name, present.amount);
			}
			else
			{
				//本当はありえない
				_TransformDic["img_item_thumb"].GetComponent<RawImage>().texture = Resources.Load<Texture>("thumb/item/th_brzticket");
				_TextDic["lbl_text"].text = string.Format("{0} x {1} 個\nを獲得しました！", "チケット", present.amount);
			}
			break;
			
		// For an unknown type the thumbnail keeps whatever the prefab holds.
		case HUserItemGetReceive.ItemResourceType.UNKNOWN:
			_TextDic["lbl_text"].text = string.Format("{0} x {1} 個\nを獲得しました！", "???", present.amount);
			break;
		}
		_TextDic["lbl_hint"].text = present.message;
			
		_onNext = OnNext;
	}
}
