/*
 * Holds one crane category row as strings with parsed views; the numeric properties parse without
 * a guard, and the flag properties treat empty text or "0" as off. GetFreeCount reads this
 * category's cranes from ApiResponseDB.
 */
using UnityEngine;

public class MCraneCategory {
	public string crane_category_id;//カテゴリID
	public long CraneCategoryId {
		get {
			return long.Parse(crane_category_id);
		}
	}

	public string category_type;	//カテゴリ種別
	public int CategoryType {
		get {
			return int.Parse(category_type);
		}
	}

	public string name;				//カテゴリ表示名

	public string parent_category_id;//親カテゴリID
	public long ParentCategoryId {
		get {
			return long.Parse(parent_category_id);
		}
	}

	public string has_child_category;//子カテゴリスイッチ
	public bool HasChildCategory {
		get {
			if (string.IsNullOrEmpty(has_child_category)) {
				return false;
			}
			// Any other non-empty value counts as on, e.g. "2" gives true.
			if ( !"0".Equals(has_child_category)) {
				return true;
			}
			return false;
		}
	}

	public string disp_pt;			// 表示優先度
	public int DispPt {
		get {
			return int.Parse(disp_pt);
		}
	}

	public string option_title1;	// オプション1
	public string option_title2;	// オプション2
	public string option_title3;	// オプション3
	public string option_title4;	// オプション4
	public string option_title5;	// オプション5
	
	public string code_event_id;	// 0ならパスワードを必要としない
	public bool isPasswordEnable{
		get {
			// Empty text is treated like "0".
			if (string.IsNullOrEmpty(code_event_id)) {
				return false;
			}
			if ( !"0".Equals(code_event_id)) {
				return true;
			}
			return false;
		}
	}

	public string position;			//表示順序

    public string disp_start_date;  //表示期間(開始)
    public string disp_end_date;    //表示期間(終了)

    //メンテナンスフラグ
    public string maintenance_flag; //0:通常、　1：メンテ中
    public string maintenance_start_date;//メンテナンス期間開始日
    public string maintenance_end_date; //メンテナンス期間終了日

	public int GetFreeCount() {
		int playCount = 0;
		// Distinct cranes of the category, zero-stock ones included; e.g. FreePlayMax values of 3,
		// 0 and 5 add up to 8.
		MCrane[] cranes = ApiResponseDB.instance.GetCategoryCrane(CraneCategoryId,false,true);
		if (cranes != null) {
			foreach (MCrane crane in cranes) {
				playCount += crane.FreePlayMax;
			}
		}
		return playCount;
	}
}
