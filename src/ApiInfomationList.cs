/*
 * Requests the information list and stores the three returned arrays in ApiResponseDB, each under
 * a key equal to its field name. Screens can then read them from the cache instead of from the
 * response.
 */
using UnityEngine;
using LitJson;

public class MInfomation {
	public string id;
	public string category_id;
	public string title;
	public string sub_title;
	public string content;
	public string start_date;
	public string end_date;
	public string delete_flag;
	public int read_flag;
}
public class MInfomationType {
	public string category_id;
	public string name;
	public string position;
	/// <summary>
	/// Parses the string on every read, so it throws if position is null or not an integer.
	/// </summary>
	public int Position {get{return int.Parse(position);}}
}
public class ApiInfomationListResponce : TBaseResponse {
	public MInfomation[] info_list;
	public MInfomation[] my_info_list;
	public MInfomationType[] m_infomation_type;
}

public class ApiInfomationList : ApiRequestBase<ApiInfomationListResponce>
{
	protected override string GetURL ()
	{
		return "information/list";
	}

	/// <summary>
	/// The cache is updated even when an array is null.
	/// </summary>
	protected override void UpdateGameData(ApiInfomationListResponce result){
		ApiResponseDB.instance.UpdateCache ("info_list", result.info_list);
		ApiResponseDB.instance.UpdateCache ("my_info_list", result.my_info_list);
		ApiResponseDB.instance.UpdateCache ("m_infomation_type", result.m_infomation_type);
	}
}
