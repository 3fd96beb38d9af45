/// <summary>
/// crane/play_start が断ったときの err_cd
/// </summary>
public enum PlayStartErrorCancelType
{
	FREE_MAX = 1,			//無料プレイの上限に達している
	ANYONE_PLAYING = 2,		//誰かがプレイ中
	SHORT_PRIZE_COUNT = 3,	//景品の在庫が足りない
}
