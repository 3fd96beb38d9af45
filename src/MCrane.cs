/*
 * Holds one crane's master data as strings from the API and exposes parsed views of them. Most int
 * properties read empty text as 0, while CraneType and CraneCategoryId use -1; the two ids are
 * parsed once and kept. Date windows for display and maintenance are checked through
 * NetworkUtill.isInTerm. Related records are fetched from ApiResponseDB.instance, so the matching
 * master arrays must be cached first.
 */
using UnityEngine;

public class MCrane {
	public string crane_id;			//クレーンID
	/// <summary>
	/// Filled on the first read of CraneId; changing crane_id afterwards does not change the
	/// returned id.
	/// </summary>
	private long? cachedCraneId;
	public long CraneId {
		get {
			if (!cachedCraneId.HasValue) {
				cachedCraneId = long.Parse (crane_id);
			}
			return cachedCraneId.Value;
		}
	}

	public string crane_category_id;//カテゴリID
	private long? cachedCraneCategoryId;
	public long CraneCategoryId {
		get {
			if (!cachedCraneCategoryId.HasValue) {
				// An empty category id caches -1 rather than throwing.
				if (string.IsNullOrEmpty (crane_category_id)) {
					cachedCraneCategoryId = -1;
				} else {
					cachedCraneCategoryId = long.Parse (crane_category_id);
				}
			}
			return cachedCraneCategoryId.Value;
		}
	}

	/// <summary>
	/// 機種 (crane_type の値)
	/// </summary>
	public enum CraneTypeId {
		Normal = 1,			//通常
		Unused = 2,			//ボーナス抽選
		Progressive = 3,	//複数景品
	}

	public string crane_type;		//機種
	public int CraneType {
		get {
			// Empty crane_type gives -1, which is outside the CraneTypeId values.
			if (string.IsNullOrEmpty (crane_type)) {
				return -1;
			}
			return int.Parse (crane_type);
		}
	}

	public string crane_display_id;	//筐体番号
	public string room_user_max;	//同時プレイ数
	public string point;			//プレイ価格
	public string ticket_id;		//チケットID
	public int TicketId {
		get {
			if (string.IsNullOrEmpty (ticket_id)) {
				return 0;
			}
			return int.Parse (ticket_id);
		}
	}

	public string limit_sec;		//制限時間
	public int LimitSec {
		get {
			if (string.IsNullOrEmpty (limit_sec)) {
				return 0;
			}
			return int.Parse (limit_sec);
		}
	}

	public string bundle_category_name;//アセットバンドル識別名
	public string crane_asset_id;		//クレーンアセットID
	public int CraneAssetId {
		get {
			if (string.IsNullOrEmpty (crane_asset_id)) {
				return 0;
			}
			return int.Parse (crane_asset_id);
		}
	}

	public string crane_prefab;	//クレームモデル
	public string peep_flag;	//のぞき見スイッチ
	public int PeepFlag {
		get {
			if (string.IsNullOrEmpty (peep_flag)) {
				return 0;
			}
			return int.Parse (peep_flag);
		}
	}

	public bool IsPrivate {
		get {
			// room_user_max is parsed only when PeepFlag is non-zero; e.g. peep_flag "1" with
			// room_user_max "4" gives false, while peep_flag "0" gives true whatever the room
			// size.
			return PeepFlag == 0 || int.Parse (room_user_max) == 0;
		}
	}
	public bool playing;
	public string disp_flag;		//表示スイッチ
	public int DispFlag {
		get {
			if (string.IsNullOrEmpty (disp_flag)) {
				return 0;
			}
			return int.Parse (disp_flag);
		}
	}
	public string free_play_max;

	public string difficulty_param_1;//難易度パラメータ1
	public string difficulty_param_2;//難易度パラメータ2
	public string difficulty_param_3;//難易度パラメータ3
	public string difficulty_param_4;//難易度パラメータ4
	public string difficulty_param_5;//難易度パラメータ5

	public string disp_start_date;	//表示期間(開始)
	public string disp_end_date;	//表示期間(終了)

	public int FreePlayMax {
		get {
			if (string.IsNullOrEmpty(free_play_max)) {
				return 0;
			}
			return int.Parse (free_play_max);
		}
	}
	/// <summary>
	/// 景品提供期間外ならtrueを返す
	/// </summary>
	public bool IsExpired {
		get {
			return !NetworkUtill.isInTerm (disp_start_date, disp_end_date);

		}
	}

	//サービス提供期間
	public string play_start_date;	//開始
	public string play_end_date;		//終了

	//メンテナンスフラグ
	public string maintenance_flag; //0:通常、　1：メンテ中
	public string maintenance_start_date;//メンテナンス期間開始日
	public string maintenance_end_date;	//メンテナンス期間終了日
	public bool IsMaintenance {
	    get {
			// True only when the flag is exactly "1" and the maintenance window passes isInTerm.
			return "1".Equals (maintenance_flag) &&
				NetworkUtill.isInTerm (maintenance_start_date, maintenance_end_date);
	    }
	}

	/// <summary>
	/// キャッシュデータにカテゴリを保持しておく
	/// ※フレームを跨いで存在するのは不安なので、呼び出し前に必ず null が無いかチェックすること。
	/// </summary>
	/// <value>The crane category.</value>
	protected MCraneCategory _craneCategory;
	public MCraneCategory craneCategory{
		get {
			// A found category is kept for later reads, but a null result is looked up again on
			// the next access.
			if(_craneCategory != null){
				return _craneCategory;
			}else{
				_craneCategory = ApiResponseDB.instance.GetCraneCategory (CraneCategoryId);
				return _craneCategory;
			}
		}
	}

    /// <summary>
    /// CraneIDに対応するカテゴリのbool_options
    /// 
    /// </summary>
    /// <returns></returns>
    public bool CheckSelectOption()
    {
        // Checks the prize category tied to this crane id; any non-empty option title out of the
        // five makes it selectable, and no prize category gives false.
        MCranePrizeCategory category = ApiResponseDB.instance.GetPrizeCategoryAtCrane(CraneId);
        if (category == null) return false;
        if (!string.IsNullOrEmpty(category.option_title1) ||
            !string.IsNullOrEmpty(category.option_title2) ||
            !string.IsNullOrEmpty(category.option_title3) ||
            !string.IsNullOrEmpty(category.option_title4) ||
            !string.IsNullOrEmpty(category.option_title5))
        {
            return true;
        }
        return false;

    }

}
