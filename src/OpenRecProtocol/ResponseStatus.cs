namespace OpenRecProtocol
{
	/// <summary>
	/// サーバー応答の res_status
	/// </summary>
	public class ResponseStatus
	{
		public const int ERROR = 1;
	}
}
