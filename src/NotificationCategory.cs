/// <summary>
/// Pairs each category with an EnumDescription path; values start at 1, so 0 names no category.
/// </summary>
public enum NotificationCategory
{
    [AssemblyCSharp.EnumDescription("home/icon_n_news")]
    News = 1,
    [AssemblyCSharp.EnumDescription("home/icon_n_event")]
    Occasion = 2,
    [AssemblyCSharp.EnumDescription("home/icon_n_approgy")]
    Flaw = 3,
    [AssemblyCSharp.EnumDescription("home/icon_n_user")]
    UserSpecific = 4,
}
