/// <summary>
/// BGM の ID（bgm_list に登録した順番）
/// </summary>
public enum E_BGM
{
	bgm_008 = 8,
}
