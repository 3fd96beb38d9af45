/*
 * Describes the option titles shown for a crane's prizes; IsOptional reports whether any title is
 * set.
 */
using UnityEngine;

public class MCranePrizeCategory {
	public string crane_id;			//クレームID
	public long CraneId{
		get{
			return long.Parse(crane_id);
		}
	}

	public string name;				//景品名
	public string option_title1;	// オプション1
	public string option_title2;	// オプション2
	public string option_title3;	// オプション3
	public string option_title4;	// オプション4
	public string option_title5;	// オプション5

	/// <summary>
	/// True if at least one of the five titles is non-empty; null and empty text both count as
	/// unset.
	/// </summary>
	public bool IsOptional(){
		if (!string.IsNullOrEmpty (option_title1) ||
			!string.IsNullOrEmpty (option_title2) ||
			!string.IsNullOrEmpty (option_title3) ||
			!string.IsNullOrEmpty (option_title4) ||
			!string.IsNullOrEmpty (option_title5)) {
			return true;
		}
		return false;
	}

}
