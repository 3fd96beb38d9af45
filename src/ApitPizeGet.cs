/*
 * Reports a won prize to crane/prize_get, sending the crane, the prize ids, the encoded prize
 * locations, points, the ticket and the difficulty values as form fields. The response can carry a
 * prize record and user prize entries, whose string ids are parsed to long when read.
 */
using UnityEngine;
using LitJson;

public class ApiPrizeGetResponce : TBaseResponse {
	
	public MCranePrize crane_2_prize;
	public UserPrizeList[] user_prize_list;
}
public class UserPrizeList{
	public string prize_id;
	public string user_prize_id;
	/// <summary>
	/// Both properties parse on every read and throw if the id is null or not numeric.
	/// </summary>
	public long PrizeId{get{return long.Parse (prize_id);}}
	public long UserPrizeId{get{return long.Parse (user_prize_id);}}
}
public class ApiPrizeGet : ApiRequestBase<ApiPrizeGetResponce>
{
	UserPrizeList[] last_user_prize_list;
	/// <summary>
	/// A network error offers retry only.
	/// </summary>
	protected override bool showCancelButtonIfNetworkError {
		get { return false;}
	}
	protected override string GetURL ()
	{
		return "crane/prize_get";
	}

	public void SetData (long crane_id, string prizeLocationsBase64String, long[] prize_ids,string point,string ticket_id, string bonus_lottery_rate, string difficulty_param_1, string difficulty_param_2, string difficulty_param_3, string difficulty_param_4, string difficulty_param_5)
	{

		var prize_id = string.Empty;
		// Joins the ids with commas, so {12, 7, 30} becomes 12,7,30. An empty array sends an empty
		// string.
		for (int i = 0; i < prize_ids.Length; i++) {
			if(i!=0){
				prize_id+=",";
			}
			prize_id+=prize_ids[i].ToString();
		}

		WWWForm form = new WWWForm ();
		form.AddField ("prize_id", prize_id);
		form.AddField ("crane_id", crane_id.ToString ());
		form.AddField ("prize_location", prizeLocationsBase64String);
		form.AddField ("point", point);
		form.AddField ("ticket_id", ticket_id);
		form.AddField ("bonus_lottery_rate",bonus_lottery_rate);
		form.AddField ("difficulty_param_1",difficulty_param_1);
		form.AddField ("difficulty_param_2",difficulty_param_2);
		form.AddField ("difficulty_param_3",difficulty_param_3);
		form.AddField ("difficulty_param_4",difficulty_param_4);
		form.AddField ("difficulty_param_5",difficulty_param_5);
		SetPostData (form);

	}
}
