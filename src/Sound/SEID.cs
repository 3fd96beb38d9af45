namespace Sound
{
	/// <summary>
	/// SE の ID（se_list に登録した順番）
	/// SoundManager.PlaySE や UIBtn.SetSEId に渡す
	/// </summary>
	public static class SEID
	{
		/// <summary>ボタン決定音（UIBtn の初期値）</summary>
		public const int DECIDE = 1;
		/// <summary>ダイアログの決定ボタン</summary>
		public const int ALERT_OK = 2;
		/// <summary>ダイアログ表示時</summary>
		public const int ERROR = 4;
		/// <summary>ダイアログのキャンセルボタン</summary>
		public const int ALERT_CANCEL = 5;
	}
}
