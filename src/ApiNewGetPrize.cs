/*
 * Asks crane/new_get_prize for the nicknames of users who won prizes within a date range.
 * NickNameList returns those names URL-unescaped.
 */
using UnityEngine;
using System;
using System.Linq;
using LitJson;

public class ApiNewGetPrizeResponse : TBaseResponse {
	public string[] nick_name_list;
	/// <summary>
	/// Builds a new array on every read and needs nick_name_list to be non-null.
	/// </summary>
	public string[] NickNameList{get{return nick_name_list.Select(n=>WWW.UnEscapeURL(n)).ToArray();}}
}

public class ApiNewGetPrize : ApiRequestBase<ApiNewGetPrizeResponse>
{
	protected override string GetURL ()
	{
		return "crane/new_get_prize";
	}

	public void SetPrizeDateRange(DateTime start_date, DateTime end_date){
		WWWForm form=new WWWForm ();
		// Uses a 24-hour clock, so 2:05 PM is sent as 14:05:00 after the date.
		form.AddField ("start_date", start_date.ToString ("yyyy-MM-dd HH:mm:ss"));
		form.AddField ("end_date", end_date.ToString ("yyyy-MM-dd HH:mm:ss"));
		SetPostData (form);
	}
}
