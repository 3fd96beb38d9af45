/*
 * A plain value type holding one notification's fields, with a helper that turns a category into
 * its Japanese display label.
 */
using System;

/**
 * Date:
 * 通知日時
 *
 * NewTag:
 * 既読、未読 ※ 「NEW」のタグ表示を判定に使う
 *
 * Category:
 * お知らせ種別：（0：なし、1：お知らせ、2：イベント、3：不具合、4：個別）
 *
 * Title:
 * タイトル
 *
 * Contents:
 * 内容
 *
 * ShowButton:
 * 【詳細情報を見る】ボタンの表示可否：（0：非表示、1：表示）
 *
 * Url:
 * ボタン押下時遷移するURLパス
 */
public struct NotificationChildData
{
    /// <summary>
    /// These defaults apply only when this constructor is called with arguments: new
    /// NotificationChildData() with none zero-initializes the struct instead, so NewTag is false
    /// and Title and Url are null.
    /// </summary>
    public NotificationChildData(
        int id = 0,
        DateTime date = new DateTime(), 
        bool newTag = true,
        NotificationCategory category = NotificationCategory.News, 
        string title = "お知らせタイトル90123456", 
        bool showButton = true, 
        string url = "https://www.google.com",
        string contents = "")
    {
        this.Id = id;
        this.Date = date;
        this.NewTag = newTag;
        this.Category = category;
        this.Title = title;
        this.ShowButton = showButton;
        this.Url = url;
        this.Contents = contents;
    }
    public int Id;
    public DateTime Date;
    public bool NewTag;
    public NotificationCategory Category;
    public string Title;
    public bool ShowButton;
    public string Url;
    public string Contents;

    /// <summary>
    /// News, Flaw, Occasion and UserSpecific each get a label; any other value returns the fallback
    /// string.
    /// </summary>
    public static string ReadableCategory (NotificationCategory category)
    {
        switch (category)
        {
            case NotificationCategory.News:
                return "お知らせ";
            case NotificationCategory.Flaw:
                return "不具合";
            case NotificationCategory.Occasion:
                return "イベント";
            case NotificationCategory.UserSpecific:
                return "個別";
        }
        return "Category not found...";
    }
}
