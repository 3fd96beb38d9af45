/// <summary>
/// ゲーム中の SE の ID（se_list に登録した順番）
/// </summary>
public class SE_INFO
{
	/// <summary>アーム移動中（ループ再生）</summary>
	public const int ARM_MOVE = 6;
}
