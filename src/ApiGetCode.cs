/*
 * Types for code events, codes, event rewards and a lock list, plus a request to the code index
 * endpoint. The getters turn the string fields into numbers and DateTime values each time they are
 * read.
 */
using UnityEngine;
using System;

//コードイベントデータ
public class MCodeEvent
{
	public string	code_event_id;
	public string 	name;
	public string	description;
	public string	event_type;
	public string	code_type;
	public string	participation_max;
	public string	crane_category_id;
	public string	start_date;
	public string	end_date;

	/// <summary>
	/// Both int getters throw FormatException for non-numeric text and ArgumentNullException for
	/// null.
	/// </summary>
	public int CodeEventID {
		get { return int.Parse(code_event_id); }
	}

	public int ParticipationMax {
		get { return int.Parse(participation_max); }
	}

	/// <summary>
	/// ParseExact with a null provider uses the current culture and needs the string to match the
	/// pattern exactly, or it throws FormatException.
	/// </summary>
	public DateTime StartDate {
		get { return DateTime.ParseExact(start_date, "yyyy-MM-dd HH:mm:ss", null); }
	}

	public DateTime EndDate {
		get { return DateTime.ParseExact(end_date, "yyyy-MM-dd HH:mm:ss", null); }
	}
}

//使用コードデータ
public class MCode
{
	public string	id;
	public string	code_event_id;
	public string	code;
	public string	memo;
	public string	type;
	public string	delete_flag;
}

//報酬リソースデータ
public class MCodeEventReward
{
	public string	id;
	public string 	code_event_id;
	public string	resource_type;
	public string	resource_id;
	public string	amount;
}

//レスポンスクラス
public class ApiGetCodeListResponce : TBaseResponse
{
	public MCodeEvent[]	m_code_event;
	public MCode[]	m_code;
	public MCodeEventReward[]	m_code_event_reward;
	public string[]	m_code_event_lock_list;
}

//通信リクエストクラス
public class ApiGetCodeList : ApiRequestBase<ApiGetCodeListResponce>
{
	protected override string GetURL()
	{
		return "code/index";
	}

	/// <summary>
	/// Nothing from this response is written to the cache.
	/// </summary>
	protected override void UpdateGameData(ApiGetCodeListResponce result)
	{
	}
}
