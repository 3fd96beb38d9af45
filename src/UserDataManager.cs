/// <summary>
/// ログイン中ユーザーのデータ
/// API のレスポンスで更新される
/// </summary>
public class UserDataManager : ClassExtentions.SingletonClass<UserDataManager>
{
	/// <summary>
	/// ユーザーステータス（最初のレスポンスまでは空）
	/// </summary>
	public TUserStatus user = new TUserStatus ();

	/// <summary>
	/// 所持チケット
	/// </summary>
	public TUserTicket[] userTicket;

	/// <summary>
	/// 景品のお届け先
	/// </summary>
	public TUserAddress userAddress;

	/// <summary>
	/// A response without t_user_status keeps the status already held.
	/// </summary>
	public void UpdateUserData (TUserStatus status)
	{
		if (status != null) {
			user = status;
		}
	}

	public void UpdateUserTicket (TUserTicket[] tickets)
	{
		userTicket = tickets;
	}

	public void UpdateUserAddress (TUserAddress address)
	{
		userAddress = address;
	}

	/// <summary>
	/// チケット種別で所持チケットを探す（無ければ null）
	/// </summary>
	public TUserTicket GetUserTicket (int ticketId)
	{
		if (userTicket == null) {
			return null;
		}

		foreach (TUserTicket ticket in userTicket) {
			if (ticket != null && ticket.TicketId == ticketId) {
				return ticket;
			}
		}
		return null;
	}

	/// <summary>
	/// デバッグ用：手元のポイントを増やす（サーバーには送らない）
	/// </summary>
	public void DebugPointUp (int pt)
	{
		user.point = (user.Point + pt).ToString ();
	}

	/// <summary>
	/// 利用規約に同意済みか
	/// 規約（第1条 3）により、ユーザー登録を済ませた時点で同意したものとする
	/// 登録前のユーザーは tutorial_scene が 0
	/// </summary>
	public static bool GetAcceptTerms ()
	{
		return instance.user != null && instance.user.TutorialScene != 0;
	}
}
