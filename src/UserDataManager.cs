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
			// The title screen shows the id saved here, also on a device the account moved to.
			if (!string.IsNullOrEmpty (status.display_user_id)) {
				UnityEngine.PlayerPrefs.SetString ("user_id", status.display_user_id);
			}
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
	/// 規約に同意した時に tutorial/finish で送る tutorial_scene（登録後のチュートリアルの次の段階）
	/// </summary>
	public const int TUTORIAL_SCENE_TERMS_ACCEPTED = 100;

	/// <summary>
	/// 利用規約に同意済みか
	/// 規約画面の同意ボタン (TermsAndCondFooterUI) が tutorial/finish で tutorial_scene を 100 にする
	/// 登録前は 0、チュートリアル中は 1〜98、登録とチュートリアルを終えて未同意なら 99
	/// </summary>
	public static bool GetAcceptTerms ()
	{
		return instance.user != null && instance.user.TutorialScene >= TUTORIAL_SCENE_TERMS_ACCEPTED;
	}
}
