/*
 * Shows the user's won prizes as a paged list of five items. The list can switch between a
 * per-record prize view and a per-model view. SelectCollectionUI requests the collection from the
 * server, splits the result into the two lists, and rebuilds the list children for the current
 * page. Each SelectCollectionChild fills in its name, thumbnail and won time from the cached prize
 * table, and opens a destination or collection screen when clicked. The footer pager's next and
 * back buttons slide the list out, swap the page and slide it back in, and the same response also
 * drives the unsent-prize count and the send-all button.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UIExtention;
using Sound;
using AssemblyCSharp;
using GeneralUI;

//案件 #25426
public class SelectCollectionChild : UIListChild {

	/// <summary>
	/// Chooses which thumbnail folder and which prefab part are used; SetCollectionType sets it.
	/// </summary>
	private SelectCollectionUI.CollectionType _type;
	private TUserPrizeList userPrize;

	public override void Init(object data)
	{
		base.Init(data);
		// The data must be a TUserPrizeList; a null passes through, and SetData then leaves the
		// child unchanged.
		SetData( (TUserPrizeList)data);
		this._UIBtnDic[@"btn_menu_item"].SetOnClick(OnClick);

	}


	public void SetData(TUserPrizeList data){
		if(data == null){return;}
		userPrize = data;
		DateTime getTime = data.CreateDate;
		// The first master row with the same PrizeId supplies the name and images; without one the
		// name is cleared and no image loads.
		MCranePrize prize = ApiResponseDB.instance.GetCache<MCranePrize[]>(@"m_crane_prize").Where( p => p.PrizeId == data.PrizeId).FirstOrDefault();

		if(prize != null){
			this._TextDic[@"lbl_name"].text = prize.name;
			DownloadImage img = this._TransformDic[@"img_thumnail"].GetComponent<DownloadImage>();
			if(img != null && !string.IsNullOrEmpty(prize.thumnail)){

				//画像のパスを切り替える
				string fileName = null;
				// _type is read as it stands when SetData runs, so the thumbnail folder follows
				// whichever type was set before this call.
				switch(_type){
				case SelectCollectionUI.CollectionType.Prize:
					fileName = prize.thumnail;
					break;
				case SelectCollectionUI.CollectionType.Model:
					fileName = prize.bundle_name;
					if(String.IsNullOrEmpty(fileName)){
						fileName = "c0001";	//デフォルトマスコット
					}
					break;
				}

				// The enum description is a path format, so Prize with thumbnail x gives
				// assets/img/prize/thumnail/s/x.png.
				string path = string.Format(EnumExtensions.GetStringRepresentation(_type),fileName);
				img.SetImagePath(path);
				img.LoadStart();
			}
		} else {
			this._TextDic[@"lbl_name"].text = string.Empty;
		}

		//時刻
		this._TextDic[@"lbl_get_time_m"].text = getTime.ToString(@"獲得日 yyyy年MM月dd日 HH:mm");
		this._TextDic[@"lbl_get_time_p"].text = getTime.ToString(@"獲得日 yyyy年MM月dd日 HH:mm");
	}

	public void OnClick(){
		switch(this._type){
		case SelectCollectionUI.CollectionType.Prize:
			// Gathers every master row tied to this won record and hands them to the destination
			// screen under the getPrizes key.
			MCranePrize[] showprizes = ApiResponseDB.instance.GetCache<MCranePrize[]>(@"m_crane_prize").Where( p => p.UserPrizeId == userPrize.UserPrizeId).ToArray();
			GlobalOptions.AddOption( "getPrizes", showprizes,null);
			CustomContents.OpenGetPrizeDestination();
			break;
		case SelectCollectionUI.CollectionType.Model:
			//モデルだけ台のカテゴリ選択画面に飛ぶ
			CustomContents.OpenSelectCategory();
			MCranePrize prize = ApiResponseDB.instance.GetPrizeAtPrizeId(userPrize.PrizeId);
			CustomContents.OpenCollection(prize);
			break;

		}
	}
	public void SetCollectionType(SelectCollectionUI.CollectionType type){
		//サムネイルとプレハブが違うためプレハブを表示非表示で分ける
		this._TransformDic[@"_prize"].gameObject.SetActive(false);
		this._TransformDic[@"_model"].gameObject.SetActive(false);
		switch(type){
		case SelectCollectionUI.CollectionType.Prize:
			this._TransformDic[@"_prize"].gameObject.SetActive(true);
			break;
		case SelectCollectionUI.CollectionType.Model:
			this._TransformDic[@"_model"].gameObject.SetActive(true);
			break;
		}
		this._type = type;
	}
	/// <summary>
	/// 未発送のアイコンを表示する
	/// </summary>
	/// <param name="isShow">If set to <c>true</c> is show.</param>
	public void SetUnsettingIcon(bool isShow)
	{
		// The icon is found by a path under this child, inside the prize part.
		transform.Find(@"btn_menu_item/_prize/icon_delivery").gameObject.SetActive(isShow);

	}

}





/// <summary>
/// Select.
/// </summary>
public class SelectCollectionUI : GeneralUI.ContentBody {

	/// <summary>
	/// Each value's description is a thumbnail path format with one slot for the file name.
	/// </summary>
	[EnumDescriptionPrinter]
	public enum CollectionType {
		[EnumDescription("assets/img/prize/thumnail/s/{0}.png")]
		Prize,
		[EnumDescription("assets/img/model/thumnail/s/{0}.png")]
		Model,

	}

	/// <summary>
	/// Number of items per page; it is also the step for next and back and the divisor for the page
	/// label.
	/// </summary>
	protected const int PAGE_LENGTH = 5;
	public GameObject _collectionChildPrefab;
	public UIList _collectionList;

	/// <summary>
	/// Points at either the prize array or the model array, whichever type is current; it is null
	/// until AllocatePrizeList has run and a type has been set.
	/// </summary>
	protected object[] _currentDatalist;
	protected TUserPrizeList[] _currentPrizeDatalist;
	protected TUserPrizeList[] _currentModelDatalist;
	/// <summary>
	/// Index of the first item on the current page; it is always a multiple of PAGE_LENGTH.
	/// </summary>
	protected int _currentindex;
	protected CollectionType _currentCollectionType;
	protected List<SelectCollectionChild> _listChilds = new List<SelectCollectionChild>();

	/// <summary>
	/// Starts the run.
	/// </summary>
	public override void StartRun()
	{
		base.StartRun();
		this._UIBtnDic[@"btn_model"].gameObject.SetActive(false);
		// Both tabs restart at the first page when pressed.
		this._UIBtnDic[@"btn_model"].SetOnClick(() => {
			this._currentindex = 0;
			this.SetCollectionType(CollectionType.Model);
		});

		this._UIBtnDic[@"btn_prize"].SetOnClick(() => {
			this._currentindex = 0;
			this.SetCollectionType(CollectionType.Prize);
		});


		ApiGetCollectionList apiGetCollectionList = new ApiGetCollectionList();
		apiGetCollectionList.SetData("0",100);
		apiGetCollectionList.SetOnSuccess((ApiGetCollectionListResponce result) => {
			this.AllocatePrizeList(result.t_user_prize_list);
			this._currentindex = 0;
			// Redraws with the type that is current when the response arrives, so a tab chosen
			// earlier stays selected.
			this.SetCollectionType(_currentCollectionType);
			// Records whose send_flag is the string 0 count as unsent, and the same filter gives
			// the ids the send button uses.
			int count = result.t_user_prize_list.ToList().Where(p=>p.send_flag == "0").ToList().Count;//送付対象の数
			this._TextDic[@"lbl_count"].text = string.Format("未発送景品数: {0}",count);
			if(count == 0){
				// With no unsent record the send button is disabled and gets no click handler.
				this._UIBtnDic[@"btn_send"]._Button.interactable = false;
			} else {
				List<long> ids = result.t_user_prize_list.ToList().Where(p=>p.send_flag == "0").Select(i=>i.UserPrizeId).ToList();
				this._UIBtnDic[@"btn_send"].SetOnClick(() => {
					// Master rows are matched by UserPrizeId against the unsent ids captured when
					// the response arrived.
					MCranePrize[] showprizes = ApiResponseDB.instance.GetCache<MCranePrize[]>(@"m_crane_prize").ToList().Where(p=>ids.Contains(p.UserPrizeId)).ToArray();
					GlobalOptions.AddOption( "getPrizes", showprizes,null);
					CustomContents.OpenGetAllPrizeDestination();
				});


			}

		});
		apiGetCollectionList.SetOnFailed((TBaseResponse result) => {
			DialogManager.instance.OpenDialogOneButton(@"通信エラー","通信に失敗しました\n通信環境をお確かめください",@"はい", () => {
					//リトライを書くと万が一アクセス不可の時にFREEZEするのでトップに戻る
					CustomContents.OpenTop();
				});
		});
		
		apiGetCollectionList.SendRequest();

		CustomContents.VisibleSubHeader(@"コレクションケース", false);
		// Init runs as a coroutine so it can wait for the footer pager, which may not exist yet.
		StartCoroutine(Init());

		//BGMを再生。
		SoundManager.instance.PlayBGM(8);
		SoundManager.instance.BGMSource.volume = 0.6f;

	}



	/// <summary>
	/// Inits this instance.
	/// </summary>
	/// <returns>The init.</returns>
	private IEnumerator Init()
	{
		// Sets the prize view before the pager is found; if the lists are not yet filled this only
		// clears the list.
		this.SetCollectionType(CollectionType.Prize);
		// Polls once per frame until the pager exists.
		while(GeneralUI.ContentsManager.GetContent<FooterPagerUI>() == null ){
			//UIのプレハブ取得を待つ
			yield return true;
		}

		FooterPagerUI pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>();
		if(pager != null){
			pager.SetOnNext(OnNextButton);
			pager.SetOnBack(OnBackButton);
		}
	}

	/// <summary>
	/// 景品一覧とモデル一覧を振り分ける
	/// </summary>
	public void AllocatePrizeList(TUserPrizeList[] prizeGet){
		//景品一覧
		this._currentPrizeDatalist = prizeGet;

		//モデル一覧
		this._currentModelDatalist = null;
		// Caches master lookups by PrizeId. PrizeAtPrizeId is set only the first time an id is
		// seen, so later records with the same PrizeId reach the null check and are skipped.
		Dictionary<long,MCranePrize> check = new Dictionary<long, MCranePrize>();//同じ景品を何回も取らない
		Dictionary<string,TUserPrizeList> ModelList = new Dictionary<string, TUserPrizeList>();//モデルのキー型に変換+リストを作る

		foreach(TUserPrizeList get_prize in prizeGet){
			MCranePrize PrizeAtPrizeId = null;
			long id = get_prize.PrizeId;

			if(!check.ContainsKey(id)){
				PrizeAtPrizeId = ApiResponseDB.instance.GetPrizeAtPrizeId(id);
				check[id] = PrizeAtPrizeId;
			}
			if(PrizeAtPrizeId == null){continue;}

			// A won prize paired with several master rows takes the first; with none, the prize's own row.
			MCranePrize modelPrize = ApiResponseDB.instance.GetCache<MCranePrize[]>(@"m_crane_prize").Where( p => p.UserPrizeId == get_prize.UserPrizeId).FirstOrDefault() ?? PrizeAtPrizeId;
			// Entries are keyed by prize_model, so a later record with the same model replaces an
			// earlier one. Example: A (PrizeId 7, row model m1), B (PrizeId 7) and C (PrizeId 9,
			// row model m1) keep A, skip B, then C replaces A, which leaves [C].
			ModelList[modelPrize.prize_model] = get_prize;
		}

		this._currentModelDatalist = new List<TUserPrizeList>(ModelList.Values).ToArray();


	}


	/// <summary>
	/// List追加
	/// </summary>
	/// <param name="data">Data.</param>
	public SelectCollectionChild AddSelectCollectionChild(TUserPrizeList data)
	{
		var item = this._collectionList.AddItem<SelectCollectionChild>(this._collectionChildPrefab,data);
		// Children are tracked in _listChilds as well as in the UI list.
		this._listChilds.Add(item);
		return item;
	}


	/// <summary>
	/// 一覧切り替え
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetCollectionType(CollectionType type){

		// Both tabs are enabled first and the current one is then disabled, so the disabled tab
		// marks the active view.
		this._UIBtnDic["btn_prize"].Button.interactable = true;
		this._UIBtnDic["btn_model"].Button.interactable = true;
		switch(type){
		case CollectionType.Prize:
			this._UIBtnDic["btn_prize"].Button.interactable = false;
			this._currentDatalist = this._currentPrizeDatalist;
			break;
		case CollectionType.Model:
			this._UIBtnDic["btn_model"].Button.interactable = false;
			this._currentDatalist = this._currentModelDatalist;
			break;
		}
		this._currentCollectionType = type;
		// Switching type always shows from index 0; the tab handlers reset _currentindex to match.
		this.SetDataAtDataIndex(this._currentDatalist, 0, PAGE_LENGTH);


		if(this._currentDatalist != null){ 
			// The no-data panel is updated only when a list exists, and an empty array shows it.
			this._TransformDic["_no_data"].gameObject.SetActive(this._currentDatalist.Length == 0);	
		}
	}

	/// <summary>
	/// けいじするdate
	/// </summary>
	/// <param name="datas">Datas.</param>
	/// <param name="index">Index.</param>
	/// <param name="length">Length.</param>
	public void SetDataAtDataIndex(object[] datas, int index, int length)
	{
		// The list is cleared before the null check, so a null array leaves an empty list and the
		// pager untouched.
		this._collectionList.RemoveAll();

		int start_index = index;
		int end_index = index + length;

		if(datas == null){ return; }

		// Adds at most length items starting at index and stops at the array end; each child gets
		// the current type and its unsent-icon state.
		for(; index < end_index;   index++ ){
			if( index >= datas.Length ){
				break;
			}
			object data = datas[index];
			// Entries of any other type are skipped.
			if(data is TUserPrizeList ){
				var child = this.AddSelectCollectionChild((TUserPrizeList)data);
				child.SetCollectionType(_currentCollectionType);
				child.SetUnsettingIcon( isShowUnsettingIcon((TUserPrizeList)data) );
			}
		}

		FooterPagerUI pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>();
		if(pager != null){ 
			// Example: 12 items, index 10 and length 5 add items 10 and 11, enable back since 10 >
			// 0, and disable next since 15 >= 12.
			if(start_index <= 0){
				pager.SetBackBtnEnable(false);
			} else {
				pager.SetBackBtnEnable(true);
			}
			if(start_index + length >= datas.Length){
				pager.SetNextBtnEnable(false);
			} else {
				pager.SetNextBtnEnable(true);
			}
			this.UpdatePagerLabel();
		}
	}


	/// <summary>
	/// Raises the next event.
	/// </summary>
	public void OnNext()
	{
		if(this._currentDatalist != null){
			// Moving past the end wraps to the first page: with 12 items the index goes 0, 5, 10,
			// and then 15 >= 12 resets it to 0.
			this._currentindex += PAGE_LENGTH;
			if(this._currentindex >= this._currentDatalist.Length){
				this._currentindex = 0;
			}
			this.SetDataAtDataIndex(this._currentDatalist,_currentindex, PAGE_LENGTH);
			this.UpdatePagerLabel();
		}
	}

	/// <summary>
	/// Raises the back event.
	/// </summary>
	public void OnBack()
	{	
		if(this._currentDatalist != null){
			this._currentindex -= PAGE_LENGTH;
			// Back stops at the first page instead of wrapping.
			if(this._currentindex < 0){
				this._currentindex = 0;
			}
			this.SetDataAtDataIndex(this._currentDatalist,_currentindex, PAGE_LENGTH);
			this.UpdatePagerLabel();
		}	
	}

	public virtual void OnBackButton(){
		// The page swap happens in the animation's midpoint callback, not at the click.
		this.StartLeftAnimation(() => {
			this.OnBack();
		});
	}

	public virtual void OnNextButton(){
		this.StartRightAnimation(() => {
			this.OnNext();
		});
	}

	public void StartLeftAnimation(Action onFinish){
		// Snaps the list to the centre, cancels any running tween, and then slides the list to the
		// right.
		this._collectionList.transform.localPosition = Vector3.zero;
		LeanTween.cancel(this._collectionList.gameObject);
		LeanTween.moveLocalX(this._collectionList.gameObject,640f,0.125f).setEase(LeanTweenType.easeInSine).setOnComplete(() => {
			if(onFinish != null){
				onFinish();
			}
			// After the swap the list jumps to the left edge and slides back to the centre, so the
			// new page enters from the left; each half takes 0.125 seconds.
			this._collectionList.transform.localPosition = new Vector3(-640f,0f,0f);
			LeanTween.moveLocalX(this._collectionList.gameObject,0f,0.125f).setEase(LeanTweenType.easeOutSine);
		});
	}

	public void StartRightAnimation(Action onFinish){
		// Cancelling first keeps an earlier slide from finishing on top of this one.
		LeanTween.cancel(this._collectionList.gameObject);
		LeanTween.moveLocalX(this._collectionList.gameObject,-640f,0.125f).setEase(LeanTweenType.easeInSine).setOnComplete(() => {
			//アニメーション後処理
			if(onFinish != null){
				onFinish();
			}
			// The new page enters from the right, mirroring StartLeftAnimation.
			this._collectionList.transform.localPosition = new Vector3(640f,0f,0f);
			LeanTween.moveLocalX(this._collectionList.gameObject,0f,0.125f).setEase(LeanTweenType.easeOutSine);
		});
	}

	/// <summary>
	/// ページングの表示を更新
	/// </summary>
	public void UpdatePagerLabel(){
		if(this._currentDatalist != null){
			FooterPagerUI pager = GeneralUI.ContentsManager.GetContent<FooterPagerUI>();
			if(pager != null){ 
				// Integer division gives the page numbers: 12 items give 11/5+1 = 3 pages, and
				// index 10 gives page 3; an empty list gives -1/5+1 = 1, so the label shows 1/1.
				int totalPages = ( this._currentDatalist.Length -1) / PAGE_LENGTH + 1;
				int nowPage = this._currentindex / PAGE_LENGTH +1;
				string label = string.Format("{0}/{1}", nowPage , totalPages);
				pager.SetPageLabel(label);
			}

		}
	}


	/// <summary>
	/// 未発送アイコン
	/// </summary>
	/// <returns><c>true</c>, if show unsetting icon was ised, <c>false</c> otherwise.</returns>
	/// <param name="userPrize">User prize.</param>
	private bool isShowUnsettingIcon(TUserPrizeList userPrize)
	{
		// The icon shows when any of name, tel, zipcode or address on the record is null or empty.
		return string.IsNullOrEmpty(userPrize.name) || string.IsNullOrEmpty(userPrize.tel) || string.IsNullOrEmpty(userPrize.zipcode) || string.IsNullOrEmpty(userPrize.address);
	}


}
