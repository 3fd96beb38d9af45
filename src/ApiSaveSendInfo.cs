/*
 * Sends delivery details for one or more user prizes to "crane/save_send_info", flattening the
 * prize ids and a TUserAddress into form fields.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ApiSaveSendInfo : ApiRequestBase<TBaseResponse>
{
	protected override string GetURL()
	{
		return "crane/save_send_info";
	}

	public void SetData(long[] user_prize_id, TUserAddress user,string email = null)
    {
		string name = string.Empty;
		string tel = string.Empty;
		string zipcode = string.Empty;
		string city = string.Empty;
		string town = string.Empty;
		string other = string.Empty;

		// With a null user every address field is posted as an empty string; otherwise the raw
		// fields are sent, not the unescaped Name or City properties.
		if (user != null) {
			name = user.name;
			tel = user.tel.ToString ();
			zipcode = user.zipcode.ToString ();
			city = user.city.ToString ();
			town = user.town.ToString ();
			other = user.other.ToString ();
		}
	
		string prize_id_list = string.Empty;
		// Joins the ids with commas, e.g. {12, 34, 56} becomes "12,34,56"; an empty array sends an
		// empty string.
		for(int i = 0; i < user_prize_id.Length; i++) {
			if (i != 0) {
				prize_id_list += ",";
			}
			prize_id_list +=  user_prize_id[i].ToString();
		}

		WWWForm request = new WWWForm();
		request.AddField ("user_prize_id", prize_id_list);
		request.AddField ("name", name);
		request.AddField ("tel", tel);
		request.AddField ("zipcode", zipcode);
		request.AddField ("city", city);
		request.AddField ("town", town);
        request.AddField("other", other);
        if (!string.IsNullOrEmpty(email)){
            request.AddField("email",email);
        }else{
            request.AddField("email", string.Empty);
        }

		SetPostData (request);
	}
}
