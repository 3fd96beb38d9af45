/*
 * Fills one row of the ranking list from a TRankingData: the rank, name, score text, display id
 * and click handler. It also turns on a highlight when the row's user id matches the logged-in
 * user. SetRankBg then shows exactly one background image chosen by rank.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;
using UIExtention;

public class RankingListChild : UIListChild{

	[SerializeField]protected List<GameObject> _rankBgList;

    /// <summary>
    /// Null data leaves the row as it is; any type other than TRankingData makes the cast throw.
    /// </summary>
    public override void Init (object data)
    {
        if (data != null) {
            TRankingData rankingData = (TRankingData)data;
            _TextDic["lbl_rank"].text = rankingData.rank.ToString();
            SetRankBg(rankingData.rank);
            _TextDic["lbl_user_name"].text = rankingData.user.Name;
            _TextDic["lbl_prize_score"].text = string.Format("獲得景品数 : {0}個", rankingData.score);
            _TextDic["lbl_id"].text = rankingData.user.display_user_id;
            _UIBtnDic["btn_ranking_item"].SetOnClick(_onClick);

            if (rankingData.user.UserId == ClassExtentions.SingletonClass<UserDataManager>.instance.user.UserId) {
                _ImageDic["img_self"].gameObject.SetActive(true);
            } else {
                _ImageDic["img_self"].gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Converts the 1-based rank to an index, hides all backgrounds and shows one; ranks past the
	/// list reuse the last. With four backgrounds, rank 1 shows index 0 and rank 7 shows index 3.
	/// An empty list leaves everything unchanged.
	/// </summary>
	public void SetRankBg(int rank){
		rank--;
		if (_rankBgList.Count > 0) {
			foreach (GameObject bg in _rankBgList) {
				bg.SetActive (false);
			}
			if (rank >= _rankBgList.Count) {
				_rankBgList [_rankBgList.Count-1].SetActive (true);
			} 
			else {
				_rankBgList [rank].SetActive (true);
			}
		}
	}
}
