using System.Collections;
using UnityEngine;
using UIExtention;
using AssemblyCSharp;

/// <summary>
/// お知らせ一覧の1行
/// Shows the date, the category icon, the title and the NEW tag of one notice; its detail button
/// (shown when ShowButton is set) opens the notice page.
/// </summary>
public class NotificationListChild : UIListChild
{
	public NotificationChildData _notificationData;

	public override void Init(object data)
	{
		base.Init(data);

		if (data == null)
		{
			return;
		}

		_notificationData = (NotificationChildData)data;

		_TextDic["lbl_date"].text = DateLabel();
		_ImageDic["img_category"].sprite = Resources.Load<Sprite>(_notificationData.Category.GetStringRepresentation());
		_TextDic["lbl_title"].text = _notificationData.Title;
		_ImageDic["img_new"].gameObject.SetActive(_notificationData.NewTag);

		_UIBtnDic["btn_detail"].gameObject.SetActive(_notificationData.ShowButton);
		_UIBtnDic["btn_detail"].SetOnClick(OpenDetail);
	}

	/// <summary>
	/// 例: 2017年04月01日
	/// </summary>
	string DateLabel()
	{
		System.DateTime date = _notificationData.Date;
		return string.Format("{0}年{1}月{2}日", date.ToString("yyyy"), date.ToString("MM"), date.ToString("dd"));
	}

	/// <summary>
	/// お知らせの詳細を開く (NotificationMainUI が既読にする)
	/// </summary>
	void OpenDetail()
	{
		Hashtable context = new Hashtable();
		context.Add("new", _notificationData.NewTag);
		context.Add("date", DateLabel());
		context.Add("category", Resources.Load<Sprite>(_notificationData.Category.GetStringRepresentation()));
		context.Add("title", _notificationData.Title);
		context.Add("body", _notificationData.Contents);
		context.Add("id", _notificationData.Id);

		CustomContents.OpenNotification(context);
	}
}
