/*
 * Loads the crane list for a category and refreshes the cached crane, prize, stock and display
 * data. The SetData overload chosen decides the endpoint: the plain one uses list_by_categoryid
 * and the options one uses crane_1_list. Both record the category id, which is later stamped onto
 * stock entries. On success, UpdateGameData marks each crane as playing or not. It then caches at
 * most one of the stock list or the display list and clears the other.
 */
using UnityEngine;
using System;
using System.Linq;
using LitJson;

public class ApiListByCategoryResponce : TBaseResponse {
	public MCrane[] m_crane;
	public MCranePrize[] m_crane_1_prize;
	public CraneStockCount[] crane_1_stock_cnt_list;
	public CraneStockCount[] crane_3_stock_cnt_list;
	public string[] crane_2_display_list;
	public long[] playing_crane_list;
}

public class ApiListByCategory : ApiRequestBase<ApiListByCategoryResponce>
{
	string categoryId;
	bool isOption;
	/// <summary>
	/// Defaults to true. SetLoadingVisibility can turn the loading footer off for this request
	/// object.
	/// </summary>
	bool m_showLoadingFooter=true;

	protected override bool showLoadingFooter{get{return m_showLoadingFooter;}}

	protected override string GetURL ()
	{
		if (isOption)
			return "crane/crane_1_list";
		else {
			return "crane/list_by_categoryid";

		}
	}
	public void SetLoadingVisibility(bool isVisible){
		m_showLoadingFooter = isVisible;
	}
	public void SetData (long category_id,bool updateOnlyPlayingList)
	{
		isOption = false;
		categoryId = category_id.ToString ();
		WWWForm form = new WWWForm ();
		form.AddField ("crane_category_id", category_id.ToString ());
		form.AddField ("only_playing_crane_list", updateOnlyPlayingList?1:0);
		SetPostData (form);
	}
	/// <summary>
	/// Each option is sent as option_value_N, numbered from 1. For example, options {5, 2} send
	/// option_value_1=5 and option_value_2=2.
	/// </summary>
	public void SetData (long category_id,int[] options,bool updateOnlyPlayingList)
	{
		isOption = true;
		categoryId = category_id.ToString ();
		WWWForm form = new WWWForm ();
		form.AddField ("crane_category_id", category_id.ToString ());
		for(int i=0;i<options.Length;i++){
			form.AddField ("option_value_"+(i+1).ToString(), options[i]);
		}
		form.AddField ("only_playing_crane_list", updateOnlyPlayingList?1:0);
		SetPostData (form);
	}


	protected override void UpdateGameData(ApiListByCategoryResponce result){


		// If the response omits m_crane, the cached array is reused so that only its playing flags
		// are refreshed. A crane counts as playing only if its CraneId appears in
		// playing_crane_list, so a missing list clears every flag.
		var cranes=result.m_crane??ApiResponseDB.instance.GetCache<MCrane[]>("m_crane");
		var playingList = result.playing_crane_list ?? new long[0];
		for (var i = 0; i < cranes.Length; i++) {


			var crane=cranes[i];
			crane.playing=playingList.Contains(crane.CraneId);
		}

		ApiResponseDB.instance.UpdateCache ("m_crane", cranes);
		if (result.m_crane_1_prize != null) {

			// Crane-1 prizes are cached under the shorter key m_crane_prize.
			ApiResponseDB.instance.UpdateCache ("m_crane_prize", result.m_crane_1_prize);
		}

		// Type 1 stock wins over type 3, and type 3 wins over the type 2 display list. Each branch
		// nulls the other key so that only one display mode stays cached. Stock entries get the
		// category id from the last SetData call.
		if(result.crane_1_stock_cnt_list!=null ){
			Debug.Log("CraneType:1");
			var list=result.crane_1_stock_cnt_list.Select(p=>{
				p.category_id=categoryId;
				return p;
			}).ToArray();
			ApiResponseDB.instance.UpdateCache ("crane_2_display_list",null);
			ApiResponseDB.instance.UpdateCache("stock_cnt_list",list);
		}
		else if(result.crane_3_stock_cnt_list!=null ){
			Debug.Log("CraneType:3");
			var list=result.crane_3_stock_cnt_list.Select(p=>{
				p.category_id=categoryId;
				return p;
			}).ToArray();
			ApiResponseDB.instance.UpdateCache ("crane_2_display_list",null);
			ApiResponseDB.instance.UpdateCache("stock_cnt_list",list);
		}
		else if(result.crane_2_display_list!=null){
			Debug.Log("CraneType2");
			ApiResponseDB.instance.UpdateCache("stock_cnt_list",null);
			// Crane ids arrive as strings and are parsed to long. An id that is not numeric throws
			// here.
			ApiResponseDB.instance.UpdateCache("crane_2_display_list",result.crane_2_display_list.Select(craneId=>{return long.Parse(craneId);}).ToArray());
		}
	}
}
