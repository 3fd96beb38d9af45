/*
 * Posts a user prize id to crane/get_send_info and receives one TUserPrize record with its
 * delivery details. ToTUserAddress copies the address part of that record into a TUserAddress.
 */
using UnityEngine;
using LitJson;

public class TUserPrize{
	public string user_prize_id;
	public string user_id;
	public string crane_id;
	public string prize_id;
	public string crane_type;
	public string name;
	public string tel;
	public string zipcode;
	public string city;
	public string town;
	public string other;
	public string send_flag;
	public string send_date;
	public string create_date;
	public string update_date;


	/// <summary>
	/// Copies only the user id and the six contact and address fields. The prize, crane, flag and
	/// date fields are left out.
	/// </summary>
	public TUserAddress ToTUserAddress(){
		var result = new TUserAddress ();
		result.user_id=this.user_id;
		result.name=this.name;
		result.tel=this.tel;
		result.zipcode=this.zipcode;
		result.city=this.city;
		result.town=this.town;
		result.other=this.other;
		return result;
	}
	public TUserPrize(){
	}
}
public class GetSendInfoResponse : TBaseResponse {
	public TUserPrize t_user_prize;
}
public class ApiGetSendInfo : ApiRequestBase<GetSendInfoResponse>
{
	protected override string GetURL ()
	{
		return "crane/get_send_info";
	}
	
	/// <summary>
	/// The id is sent as its decimal string.
	/// </summary>
	public void SetData (long user_prize_id)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("user_prize_id", user_prize_id.ToString ());
		
		SetPostData (form);
	}
}
