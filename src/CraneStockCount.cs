/// <summary>
/// Holds one stock row with every value kept as a string; each property parses its text on every
/// read, and only StockCount tolerates a null, reading it as zero.
/// </summary>
public class CraneStockCount {
	public string category_id;
	public long CategoryId {
		get {
			return long.Parse (category_id);
		}
	}

	public string crane_id;
	public long CraneId {
		get {
			return long.Parse (crane_id);
		}
	}

	public string prize_id;
	public long PrizeId {
		get {
			return long.Parse (prize_id);
		}
	}

	public string stock_cnt;
	public int StockCount {
		get {
			if (stock_cnt == null) {
				return 0;
			}
			return int.Parse (stock_cnt);
		}
	}
}
