using System;

public struct NotificationChildData
{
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
    /// Returns the display label for a notice category; a value not listed falls through to a fixed
    /// fallback string.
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
