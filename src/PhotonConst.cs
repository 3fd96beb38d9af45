/// <summary>
/// Shares string key constants; ownerUserID's value ends in "Id", unlike the field's own casing.
/// </summary>
public static class PhotonConst
{
  public const string ownerExist = "ownerExist";
  public const string userID = "userID";
  public const string ownerUserID = "ownerUserId";
  public const string isActiveOwner = "isActiveOwner";
  public const string isPeepingUser = "isPeepingUser";
}
