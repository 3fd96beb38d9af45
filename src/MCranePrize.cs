/*
 * Holds one prize's master data as strings with parsed views, plus client-side fields such as the
 * spawned GameObject. Most numeric properties parse their text directly, so those fields must hold
 * numbers when read; CraneCntMax reads empty text as 0. The crane property resolves the owning
 * MCrane through ApiResponseDB and keeps it.
 */
using UnityEngine;

public class MCranePrize {
	public GameObject gameObject;	// 景品モデルGameObject
	public string prize_id;			//景品ID
	public long PrizeId{
		get{
			return long.Parse(prize_id);
		}
	}
	//アサインされているクレーンとのリレーションシップIDを
	//元に取得した場合は値が入ってくる
	public long UserPrizeId; //ユーザー持ち景品の景品ID
	public string crane_id;			//クレームID
	public long CraneId{
		get{
			return long.Parse(crane_id);
		}
	}
	public int CraneType;			//機種
	public string name;				//景品名

	public string amount;			//金額表示用
	public int Amount{
		get{
			return int.Parse(amount);
		}
	}

	public string send_type;		//送るタイプ.101:送料なし ,102:送料あり
	public int SendType{
		get{
			return int.Parse(send_type);
		}
	}

	public string thumnail;			//サムネイル画像
	public string option_value1;	// オプション 1
	/// <summary>
	/// Option values are compared as integers by ApiResponseDB.GetPrizeCountByOption, so all five
	/// must parse for every prize in a searched category.
	/// </summary>
	public int OptionValue1{
		get{
			return int.Parse(option_value1);
		}
	}
	public string option_label1;

	public string option_value2;	// オプション 2
	public int OptionValue2{
		get{
			return int.Parse(option_value2);
		}
	}
	public string option_label2;
	
	public string option_value3;	// オプション 3
	public int OptionValue3{
		get{
			return int.Parse(option_value3);
		}
	}
	public string option_label3;
	
	public string option_value4;	// オプション 4
	public int OptionValue4{
		get{
			return int.Parse(option_value4);
		}
	}
	public string option_label4;
	
	public string option_value5;	// オプション 5
	public int OptionValue5{
		get{
			return int.Parse(option_value5);
		}
	}
	public string option_label5;

	public string description;		//説明文
	public string prize_model;		//景品モデル
	public string prize_texture;	//景品テクスチャー



	public string position_x;		//座標X
	public string position_y;		//座標Y
	public string position_z;		//座標Z
	public Vector3 Position{
		get{
			// Stored values are scaled by 100000, e.g. position_x "150000" gives 1.5; Rotation
			// uses the same scale.
			return new Vector3(float.Parse(position_x) / 100000,float.Parse(position_y) / 100000,float.Parse(position_z) / 100000);
		}
	}
	public string rotation_x;		//回転X
	public string rotation_y;		//回転Y
	public string rotation_z;		//回転Z
	public Vector3 Rotation{
		get{
			return new Vector3(float.Parse(rotation_x) / 100000,float.Parse(rotation_y) / 100000,float.Parse(rotation_z) / 100000);
		}
	}

	public string crane_cnt_max;	//最大保持数
	public int CraneCntMax{
		get{
			if (string.IsNullOrEmpty(crane_cnt_max)) {
				return 0;
			}
			return int.Parse(crane_cnt_max);
		}
	}

	public string prize_set_id_1;	//景品セット画面子クレーンID
	public string prize_set_id_2;	//景品セット画面子クレーンID

	public long PrizeSetId1{
		get{
			return long.Parse(prize_set_id_1);
		}
	}
	public long PrizeSetId2{
		get{
			return long.Parse(prize_set_id_2);
		}
	}

	public string bonus_lottery_rate;//ボーナスランプ

	public string priority;			//優先度
	public int Priority{
		get{
			return int.Parse(priority);
		}
	}

	public string in_stock_flag;	//在庫フラグ
	public int InStockFlag{
		get{
			return int.Parse(in_stock_flag);
		}
	}

	/// <summary>
	/// キャッシュデータにクレーンを保持しておく
	/// </summary>
	/// <value>The crane.</value>
	protected MCrane _crane;
	public MCrane crane{
		get {
			// A found crane is cached, while a null lookup is retried on the next read; the lookup
			// requires "m_crane" to be cached.
			if(_crane != null){
				return _crane;
			}else{
				_crane = ApiResponseDB.instance.GetCrane (CraneId);
				return _crane;
			}
		}
	}

	public Vector3 _pos;
	public Vector3 _rot;

    public string bundle_category_name; //MCraneListのbundle_category_nameをわざわざ引っ張らなくていいように
    public string bundle_name;  //バンドル名で画像を指定された場合

}
