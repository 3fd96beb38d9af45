/*
 * Fetches one crane's details by id and, on success, writes the crane, its prize and its assets
 * into the ApiResponseDB cache. Only one prize shape is used, checked in the order m_crane_1,
 * m_crane_2, m_crane_3_prize. The first two shapes also become the global activePrize option. The
 * first shape copies display fields from the previous active prize or the cached prize list, or
 * else takes the prize id from the cached play data.
 */
using UnityEngine;
using System.Linq;

//レスポンスクラス
public class ApiCraneDetailResponce : TBaseResponse
{
	public MCrane m_crane;
	public MCranePrize m_crane_1;
	public MCranePrize m_crane_2;
	public MCranePrize[] m_crane_3_prize;
	public MCraneAssets m_crane_assets;
}
public class MCraneAssets
{
	public string crane_asset_id;
	public string background;
	public string bgm;
	public string se;
	public string description;
}

//-------------------------------------------
/* 通信リクエストクラス */
//-------------------------------------------
public class ApiCraneDetail : ApiRequestBase<ApiCraneDetailResponce>
{
	protected override bool showCancelButtonIfNetworkError { get { return false; } }
	protected override string GetURL()
	{
		return "crane/get_detail";
	}
	
	public void SetData(long crane_id)
	{
		WWWForm post = new WWWForm();
		post.AddField("crane_id",crane_id.ToString());
		this.SetPostData(post);
	}

	protected override void UpdateGameData (ApiCraneDetailResponce result)
	{
		//ResponseDBにクレーン情報格納
		MCrane[] craneInfo = { result.m_crane };							
		ApiResponseDB.instance.UpdateCache( "m_crane", craneInfo );
		
		if(result.m_crane_1!=null)
		{
			result.m_crane_1.CraneType = (int)MCrane.CraneTypeId.Normal;
			MCranePrize[] prize = {result.m_crane_1};
			// The previous active prize is read here, before the write further down replaces it.
			MCranePrize activePrize = GlobalOptions.GetOption<MCranePrize> ("activePrize", null);
			//アクティブな賞品が見付からない場合、賞品リストから取り出す。
			if(activePrize == null)
			{
				// This falls back to the first entry of whatever m_crane_prize list is currently
				// cached.
				MCranePrize[] prizes = ApiResponseDB.instance.GetCache<MCranePrize[]>("m_crane_prize");
				if(prizes != null)
				{
					activePrize = prizes.FirstOrDefault();
				}
			}
			if(activePrize != null)
			{
				// Only identity and display fields are copied, so the CraneType set above stays in
				// place.
				prize[0].prize_id = activePrize.prize_id;
				prize[0].name = activePrize.name;
				prize[0].amount = activePrize.amount;
				prize[0].send_type = activePrize.send_type;
				prize[0].thumnail = activePrize.thumnail;
				prize[0].description = activePrize.description;
			}
			//大穴クレーンの場合、大穴クレーンのflowキャッシュから取り出す。
			else
			{
				PlayCraneData playData = ApiResponseDB.instance.GetCache<PlayCraneData>("play_crane_data");
				if(playData != null)
				{
					// The play data comes from the crane index request; its prize id is used once
					// and the cache entry is then cleared, so a later detail request cannot take
					// it again.
					prize[0].prize_id = playData.prize_id;
					
					//ゲームの流れ用キャッシュをクリア
					ApiResponseDB.instance.UpdateCache( "play_crane_data", null);
				}
			}
			// The m_crane_prize cache is replaced by this single prize, whatever list was there
			// before.
			ApiResponseDB.instance.UpdateCache( "m_crane_prize", prize );
			GlobalOptions.AddOption ("activePrize", prize[0]);
		}
		else if(result.m_crane_2!=null)
		{
			result.m_crane_2.CraneType = (int)MCrane.CraneTypeId.Unused;
			MCranePrize[] prize = {result.m_crane_2};
			ApiResponseDB.instance.UpdateCache( "m_crane_prize", prize );
			GlobalOptions.AddOption ("activePrize", prize[0]);
		}
		else if(result.m_crane_3_prize!=null)
		{
			// Each prize is tagged in place and the whole list is cached, but none of them becomes
			// the active prize.
			MCranePrize[] prize = result.m_crane_3_prize.Select(mcp => addType(mcp)).ToArray();
			ApiResponseDB.instance.UpdateCache( "m_crane_prize", prize );
		}
		// Assets are cached whichever prize branch ran, or when none ran.
		if(result.m_crane_assets != null)
		{
			Debug.Log("m_crane_asset:bgm:"+result.m_crane_assets.bgm);
			ApiResponseDB.instance.UpdateCache( "m_crane_assets", result.m_crane_assets );
		}
	}
	//m_crane_3用クレーンタイプを付与する
	private MCranePrize addType(MCranePrize mcp)
	{
		// Changes and returns the same instance, so the cached array holds the response's own
		// objects.
		mcp.CraneType = (int)MCrane.CraneTypeId.Progressive;
		return mcp;
	}	
}
