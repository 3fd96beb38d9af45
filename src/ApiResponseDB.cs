/*
 * Keeps API responses in memory under string keys and answers lookups over them. UpdateCache
 * stores any object under a name, and GetCache<T> returns it typed, or default(T) when it is
 * absent or of another type. The other methods read master arrays stored under fixed keys such as
 * "m_city", "m_crane", "m_crane_prize", "m_crane_category" and "stock_cnt_list", then filter, sort
 * or sum them. Those arrays must be stored before a lookup runs: some methods return null when a
 * key is missing, while others loop over the result directly. Model classes such as MCrane and
 * MCranePrize call back into the shared instance to resolve related records.
 */
using System.Linq;
using System.Collections.Generic;
public class ApiResponseDB : ClassExtentions.SingletonClass<ApiResponseDB> {

	// ネットワーク系のデータをキャッシュする.
	protected Dictionary<string, System.Object> _dataBaseCache = new Dictionary<string, System.Object>();


	public ApiResponseDB() {

	}
	
	/// <summary>
	/// キャッシュを更新する.
	/// </summary>
	/// <param name="name">
	/// キャッシュのキー
	/// </param>
	/// <param name="datas">
	/// API のデータ構造体を入れる
	/// </param>
	public void UpdateCache(string name, System.Object datas) {
        // Overwrites any value already under this key; the old object is dropped from the cache,
        // not merged.
        _dataBaseCache[name] = datas;
	}
	
	/// <summary>
	/// データベースのデータを取得する
	/// </summary>
	/// <param name="name">
	/// キャッシュのキー
	/// </param>
	public T GetCache<T> (string name) {
		// A missing key, a stored null or a value of another type all yield default(T), which is
		// null for the array types used here; e.g. asking for "m_city" as MCrane[] when it holds
		// MCity[] gives null.
		if (_dataBaseCache.ContainsKey(name)){
			if (_dataBaseCache[name] is T) {
				return (T)_dataBaseCache[name];
			} else {
				return default(T);
			}
		} else {
			return default(T);
		}
	}

	public MCity[] GetCityList() {
		var datas = GetCache<MCity[]>("m_city");
		if (datas == null)
			return null;
		// Sorts a copy, so the cached array keeps its server order; positions are parsed as
		// integers, so "10" comes after "9" rather than before it as text would.
		List<MCity> _list = new List<MCity>(datas);
		_list.Sort((MCity value1, MCity value2) => {
			return int.Parse(value1.position) - int.Parse(value2.position);
		});
		return _list.ToArray();
	}


	public MCity GetCityById(int city_id) {
		MCity[] datas = GetCache<MCity[]>("m_city");
		if (datas == null)
			return null;

		foreach (var param in datas)
		{
			if (param.CityID == city_id) {
				return param;
			}
		}
		return null;
	}

    public MCity GetCityByName(string name)
    {
        var datas = GetCache<MCity[]>("m_city");
        if (datas == null)
            return null;
        foreach (var param in datas)
        {
            if (param.name.Equals(name))
            {
                return param;
            }
        }
        return null;
    }


	public MCrane[] GetAllCrane() {
		MCrane[] datas = GetCache<MCrane[]>("m_crane");//全件数
		return datas;
	}

	public MCrane GetCrane(long crane_id) {
		MCrane[] datas = GetCache<MCrane[]>("m_crane");//全件数
		// The m_crane entry must be cached before this call, since the array is looped over
		// without a null check.
		foreach (var param in datas)
		{
			if (param.CraneId == crane_id) {
				return param;
			}
		}
		return null;
	}

	public MCrane[] GetCategoryCrane(long category_id,bool isOverlapCrane = false,bool isIncludeStock0 = true) {
		// The query is lazy and runs once at ToArray, after the optional filters below are chained
		// on; "m_crane" must be cached.
		var result = GetCache<MCrane[]>("m_crane").Where(m => m.CraneCategoryId == category_id);
		if (!isIncludeStock0) {
			CraneStockCount[] stocks = GetCache<CraneStockCount[]>("stock_cnt_list"); 
			// A crane is kept only if the first stock row with its id has a count above zero; a
			// crane with no stock row is dropped.
			result = result.Where(m => {
				CraneStockCount stock = stocks.FirstOrDefault(stc => stc.CraneId == m.CraneId);
				return stock != null && 0 < stock.StockCount;
			});
		}
		if (!isOverlapCrane) {
			// Duplicates are judged by the crane_id string through MCraneEqualityComparer, and the
			// first occurrence is kept.
			result = result.Distinct(new MCraneEqualityComparer()); 
		}
		return result.ToArray();
	}

	public MCraneCategory GetCraneCategory(long category_id) {
		MCraneCategory[] datas = GetCache<MCraneCategory[]>("m_crane_category");//全件数
		foreach (var param in datas)
		{
			if (param.CraneCategoryId == category_id) {
				return param;
			}
		}
		return null;
	}

	public MCraneCategory[] GetAllCraneCategory() {
		var datas = GetCache<MCraneCategory[]>("m_crane_category");//全件数
		List<MCraneCategory> _list = new List<MCraneCategory>(datas);
		_list.Sort((MCraneCategory value1, MCraneCategory value2) => {
			return int.Parse(value1.position) - int.Parse(value2.position);
		});
		return _list.ToArray();
	}

	public MCraneCategory[] GetChildCraneCategory(params long[] parent_category_id) {
		MCraneCategory[] datas = GetCache<MCraneCategory[]>("m_crane_category");//全件数
		List<MCraneCategory> _list  = new List<MCraneCategory>();

		foreach (var param in datas)
		{
			// A category is added once for each matching id passed, so repeating an id in the
			// arguments repeats its children in the result.
			foreach (var cate_id in parent_category_id) {
				if (param.ParentCategoryId == cate_id) {
					_list.Add(param);
				}
			}
		}
		_list.Sort((MCraneCategory value1, MCraneCategory value2) => {
			return int.Parse(value1.position) - int.Parse(value2.position);
		});
		return _list.ToArray();
	}

	public int GetPrizeCountByCategoryId(long category_id) {
		var stocks = GetCache<CraneStockCount[]>("stock_cnt_list");
		if (stocks == null) {
			// Without a stock list the count falls back to the length of "crane_2_display_list",
			// which is not filtered by category_id.
			var displayList = GetCache<long[]>("crane_2_display_list");
			if(displayList == null)
				return 0;
			return displayList.Count();
		}

		// Sums stock over every row of the category, e.g. rows with 2, 0 and 5 give 7.
		return stocks.Where(scl => scl.CategoryId == category_id).Select(pcl => pcl.StockCount).Sum();
	}

	/// <summary>
	/// values must hold at least five entries, compared in order with OptionValue1 to OptionValue5;
	/// prizes of hidden cranes are included.
	/// </summary>
	public int GetPrizeCountByOption(long category_id,int[] values) {
		var prizes = GetPrizeCraneDatasAtCategory(category_id,true);
		var _stock_cnt_list = GetCache<CraneStockCount[]>("stock_cnt_list").Where(scl => scl.CategoryId == category_id);
		int value = 0;
		foreach(MCranePrize prize in prizes) {
			if (prize.OptionValue1 == values[0] &&
				prize.OptionValue2 == values[1] &&
				prize.OptionValue3 == values[2] &&
				prize.OptionValue4 == values[3] &&
				prize.OptionValue5 == values[4]) {
				// Adds the stock of rows for this prize inside the category, e.g. a matching prize
				// with rows of 3 and 1 adds 4; prizes that do not match add nothing.
				value += _stock_cnt_list.Where(p => p.PrizeId == prize.PrizeId).Select(p => p.StockCount).Sum();
			}
		}
		UnityEngine.Debug.Log("StockCount:" + value);
		return value;
	}

	public MCranePrize GetPrizeAtPrizeId(long prize_id) {
		MCranePrize[] datas = GetCache<MCranePrize[]>("m_crane_prize");//全件数
		if (datas == null)
			return null;

		foreach (var param in datas)
		{
			if (prize_id == param.PrizeId) {
				return param;
			}
		}
		return null;

	}

	public MCranePrizeCategory GetPrizeCategoryAtCrane(long crane_id) {
		MCranePrizeCategory[] datas = GetCache<MCranePrizeCategory[]>("m_crane_prize_category");//全件数

		foreach (MCranePrizeCategory d in datas) {
			if (d.CraneId == crane_id) {
				return d;
			}
		}
		return null;
	}

	public MCranePrizeCategory GetPrizeCategoryAtCategory(long category_id) {
		MCranePrizeCategory[] datas = GetCache<MCranePrizeCategory[]>("m_crane_prize_category");//全件数

		// Takes the first prize whose crane is in the category, then the prize category of that
		// prize's crane; null if no prize qualifies.
		var prize = GetPrizeCraneDataAtCategory (category_id);
		if (prize == null)
			return null;
		
		foreach (MCranePrizeCategory d in datas) {
			if (prize.CraneId == d.CraneId) {
				return d;
			}
		}
		return null;
	}

	// crane_id に対応する景品リスト
	public MCranePrize[] GetPrizeCraneDatas(bool isOverlapCrane = false){
		MCranePrize[] datas = GetCache<MCranePrize[]>("m_crane_prize");//全件数

		List<string> _overlapCheckList = new List<string>();
		List<MCranePrize> _list  = new List<MCranePrize>();
		if (datas != null) {
			// Keeps the first prize per crane_id string, in cached order, unless isOverlapCrane is
			// set.
			foreach (MCranePrize m in datas) {
				// crane_id 重複チェック
				if (isOverlapCrane || !_overlapCheckList.Contains(m.crane_id)) {
					_list.Add(m);
					_overlapCheckList.Add(m.crane_id);
				}
			}
		}
		return _list.ToArray();
	}

	// category_id に対応する景品リスト
	public MCranePrize[] GetPrizeCraneDatasAtCategory(long category_id,bool getHidePrize = false){
		MCranePrize[] datas = GetCache<MCranePrize[]>("m_crane_prize");//全件数

		List<MCranePrize> _list  = new List<MCranePrize>();
		if (datas != null) {
			foreach (MCranePrize m in datas) {
				// Without getHidePrize, only prizes of cranes whose display switch is on.
				if (getHidePrize || (m.crane != null && m.crane.DispFlag == 1)) {
					// Resolving m.crane looks the crane up in "m_crane", so prizes whose crane is
					// missing there are skipped.
					if (m.crane != null && m.crane.CraneCategoryId == category_id) {
						_list.Add(m);
					}
				}
			}
		}
		return _list.ToArray();
	}

	// crane_id に対応する景品リスト
	public MCranePrize[] GetPrizeCraneDatasAtCrane(long crane_id,bool getHidePrize = false){
		MCranePrize[] datas = GetCache<MCranePrize[]>("m_crane_prize");//全件数

		List<MCranePrize> _list  = new List<MCranePrize>();
		if (datas != null) {
			foreach (MCranePrize m in datas) {
				// Without getHidePrize, only prizes of cranes whose display switch is on.
				if (getHidePrize || (m.crane != null && m.crane.DispFlag == 1)) {
					if (m.CraneId == crane_id) {
						_list.Add(m);
					}
				}
			}
		}
		return _list.ToArray();
	}

	// crane_id に対応する景品
	public MCranePrize GetPrizeCraneDataAtCrane(long crane_id){
		MCranePrize[] datas = GetCache<MCranePrize[]>("m_crane_prize");//全件数
		if (datas != null) {
			foreach (MCranePrize m in datas) {
				if (m.CraneId == crane_id) {
					return m;
				}
			}
		}
		return null;
	}

	// category_id に対応する景品
	public MCranePrize GetPrizeCraneDataAtCategory(long category_id){
		MCranePrize[] datas = GetCache<MCranePrize[]>("m_crane_prize");//全件数
		if (datas != null) {
			foreach (MCranePrize m in datas) {
				if (m.crane != null && m.crane.CraneCategoryId == category_id) {
					return m;
				}
			}
		}
		return null;
	}

    public MInfomation[] GetInfomation(int category_id = -1) {
		MInfomation[] m_datas = GetCache<MInfomation[]>("info_list");//マスターデータ
		List<MInfomation> _list  = new List<MInfomation>();

        foreach (MInfomation m_info in m_datas)
        {
            // -1 selects every entry; otherwise each entry's category_id is parsed as an integer
            // and compared.
            if (category_id == -1 || int.Parse(m_info.category_id) == category_id)
            {
                _list.Add(m_info);
            }
		}
		return _list.ToArray();
	}

    public MTopBanner[] GetTopBanner()
    {
        MTopBanner[] datas = GetCache<MTopBanner[]>("m_top_banner");//全件数

        if (datas == null)
        {
            // An absent banner list yields an empty array, not null, so callers can iterate
            // directly; otherwise a copy is returned.
            return new MTopBanner[] { };
        }
        else
        {
            List<MTopBanner> _array = new List<MTopBanner>();
            foreach (MTopBanner param in datas)
            {
                _array.Add(param);
            }
            return _array.ToArray();
        }
    }

	public Dictionary<MHelpCategory,MHelp[]> GetHelpDictionary() {
		MHelp[] datas = GetCache<MHelp[]>("m_help_list");//全件数
		MHelpCategory[] category_datas = GetCache<MHelpCategory[]>("m_help_category_list");//全件数
		Dictionary<MHelpCategory,MHelp[]> _dic  = new Dictionary<MHelpCategory,MHelp[]>();
		// Each category maps to its helps in cached order, and a category without helps maps to an
		// empty array; helps whose category is not listed are left out.
		foreach(MHelpCategory category in category_datas){
			List<MHelp> helps  = new List<MHelp>();
			foreach(MHelp help in datas){
				if(help.CategoryId == category.CategoryId){
					helps.Add(help);
				}
			}
			_dic.Add(category,helps.ToArray());
		}
		return _dic;
	}

	public MTicket[] GetMTicket(){
		MTicket[] datas = GetCache<MTicket[]>("m_ticket");//マスターデータ
		return datas;
	}

	public MTicket GetMTicket(string ticket_id){
		MTicket[] datas = GetCache<MTicket[]>("m_ticket");//マスターデータ
		// Returns the first ticket whose ticket_id equals the argument; the argument must not be
		// null, and the m_ticket entry must be cached.
		foreach(MTicket param in datas){
			if(ticket_id.Equals(param.ticket_id)){
				return param;
			}
		}
		return default(MTicket);
	}

	public MTips[] GetMTips(){
		MTips[] datas = GetCache<MTips[]>("m_tips");//マスターデータ
		return datas;
	}

    public MNgWord[] GetMNgWord()
    {
        MNgWord[] datas = GetCache<MNgWord[]>("m_ng_word_list");
        return datas;
    }

    /// <summary>
    /// Lets Distinct in GetCategoryCrane compare cranes by their raw crane_id strings; a null id
    /// hashes to 0.
    /// </summary>
    private class MCraneEqualityComparer : IEqualityComparer<MCrane>
    {
        public bool Equals(MCrane x, MCrane y)
        {
			return x.crane_id == y.crane_id;
        }

        public int GetHashCode(MCrane obj)
        {
            return obj.crane_id == null ? 0 : obj.crane_id.GetHashCode();
        }
    }
    

}
