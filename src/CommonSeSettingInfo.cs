/// <summary>
/// 共通 SE の設定 (SE リストのインデックス)
/// </summary>
public class CommonSeSettingInfo
{
	public enum Index
	{
		CommonGetItem = 3,	//アイテム・景品の追加
	}
}
