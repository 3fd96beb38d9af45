/*
 * Fetches the monthly, weekly, daily and hourly rankings. Before any success callback, each
 * period's list is reordered by score and given ranks. SortRanking gives tied scores the same rank
 * and skips the ranks that follow them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;

public class TRankingData{
	public int score;
	public TUserStatus user;
	public int rank;
	public int Score{get{return score;}}
}

public class TRankingList{
	public TRankingData[] monthly_list;
	public TRankingData[] weekly_list;
	public TRankingData[] daily_list;
	public TRankingData[] hourly_list;
	public string from;
	public string to;

	/// <summary>
	/// Returns a new array sorted by descending score, or null for null input. The rank is written
	/// into the original entries.
	/// </summary>
	public static TRankingData[] SortRanking(TRankingData[] list_datas){

		if (list_datas != null) {
		
			var list = new List<TRankingData> (list_datas);
			list.Sort ((TRankingData value1, TRankingData value2) =>
			{
			return value2.Score - value1.Score;
			});
		var rank = 0;
		var sameRank=0;
		// Starting above any real score makes the first entry rank 1. Scores 90, 80, 80, 70 give
		// ranks 1, 2, 2, 4: the tie raises sameRank to 1, and the next lower score adds 1 + 1.
		var score = int.MaxValue;
			foreach (var data in list) {
		
			if (data.Score < score) {
				score = data.Score;
				rank+=1+sameRank;
				sameRank=0;

			}else{
				sameRank++;
				
			}
			data.rank=rank;

			
		}
			return list.ToArray ();
		}
		return null;
	}
}
public class MyRankingList{
	public int monthly_my_rank;
	public int weekly_my_rank;
	public int daily_my_rank;
	public int hourly_my_rank;

}
public class ApiRankingListResponce : TBaseResponse {
	public TRankingList monthly;
	public TRankingList weekly;
	public TRankingList daily;
	public TRankingList hourly;

	public MyRankingList my_ranking_list;
}

public class ApiRankingList : ApiRequestBase<ApiRankingListResponce>
{
	protected override string GetURL ()
	{
		return "ranking/list";
	}
	protected override void UpdateGameData(ApiRankingListResponce result){
		// Only the list that matches each period is sorted; for example, the monthly object's
		// other lists are left as received.
		if(result.monthly!=null){
			result.monthly.monthly_list=TRankingList.SortRanking(result.monthly.monthly_list);
		}
		if(result.weekly!=null){
			result.weekly.weekly_list=TRankingList.SortRanking(result.weekly.weekly_list);
		}
		if(result.daily!=null){
			result.daily.daily_list=TRankingList.SortRanking(result.daily.daily_list);
		}
		if(result.hourly!=null){
			result.hourly.hourly_list=TRankingList.SortRanking(result.hourly.hourly_list);
		}

	}
	public void SetRankingData (int ranking_type)
	{
		WWWForm form = new WWWForm ();
		// The type is URL-escaped, which leaves a plain integer's digits unchanged.
		form.AddField ("ranking_type", WWW.EscapeURL(ranking_type.ToString()));
		Debug.Log ("ranking_type : "+ WWW.EscapeURL(ranking_type.ToString()));
		SetPostData (form);
	}
}
