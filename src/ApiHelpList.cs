/*
 * Types for help entries and help categories, two fixed help ids, and a request that caches both
 * lists. The getters parse the string ids to int on every read, so a malformed id throws only when
 * it is accessed.
 */
using UnityEngine;

//ヘルプデータ
public class MHelp
{
	public string	help_id;
	public string	category_id;
	public string	title;
	public string	description;
	
	public int HelpId {
		get { return int.Parse(help_id); }
	}
	
	public int CategoryId {
		get { return int.Parse(category_id); }
	}
}

//ヘルプカテゴリデータ
public class MHelpCategory
{
	public string	category_id;
	public string	type_id;
	public string	title;
	
	public int CategoryId {
		get { return int.Parse(category_id); }
	}
	
	public int TypeId {
		get { return int.Parse(type_id); }
	}
}

//ヘルプID
public class MHelpID
{
	/// <summary>
	/// These ids are strings, so they compare against the raw help_id text and not against the
	/// parsed HelpId.
	/// </summary>
	public const string	SERVICE_TERMS_ID =	"500001";
	public const string	PUBLIC_INFO_GUIDELISE_ID = "600001";
}

//レスポンスクラス
public class ApiGetHelpListResponce : TBaseResponse
{
	public MHelp[]			m_help_list;
	public MHelpCategory[]	m_help_category_list;
}

//通信リクエストクラス
public class ApiGetHelpList : ApiRequestBase<ApiGetHelpListResponce>
{
	protected override string GetURL()
	{
		return "help/list";
	}

	/// <summary>
	/// Both cache entries are replaced together, each with whatever the response holds, including
	/// null.
	/// </summary>
	protected override void UpdateGameData(ApiGetHelpListResponce result)
	{
		ApiResponseDB.instance.UpdateCache( "m_help_list", result.m_help_list );
		ApiResponseDB.instance.UpdateCache( "m_help_category_list", result.m_help_category_list );
	}
}
