/*
 * Lists the crane categories under one parent as banner buttons that hand the chosen category to
 * SelectCategoryUI; a negative view id lists all categories instead. Categories outside their
 * display period are skipped, and in free-only mode so are those with no free count. The
 * sub-header shows the parent's name when the view id matches a category, and otherwise a
 * free-play or category-select heading.
 */
using System;
using UnityEngine;
using UIExtention;
using OpenRecJson;

public class SelectSubCategoryUI : GeneralUI.ContentBody {
	//レイアウトファイルから参照
	public UIExtention.UIList _category_list;

	public override bool isReplaseChange()
	{
		return true;
	}

	/// <summary>
	/// 起動時設定
	/// </summary>
	public override void StartRun()
	{
		base.StartRun();

		//上のメニューを操作可能に
		GeneralUI.ContentsManager.GetContent<HeaderUI>()._UIBtnDic["btn_menu"].Button.interactable = true;

		//画面引数チェック
		Int64 parent_id   = GetContextData<Int64>("view_id");
		bool isFreeOnly   = GetContextData<bool>("isFreeOnly");

		MCraneCategory parentViewData = null;

		//レイアウトファイル参照用データ取得
		MCraneCategory parentCategory = null;
		MCraneCategory[] AllCategory  = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetAllCraneCategory();//2回使うので先取得
		MCraneCategory[] categorydatas;	//中身のデータ
		// A view id of 0 or above is used as a parent id; a negative id takes the
		// GetAllCraneCategory result.
		if(parent_id >= 0){//親カテゴリを見る
			categorydatas   = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetChildCraneCategory( parent_id );
		} else {//ルートカテゴリを見る
			categorydatas   = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetAllCraneCategory();
		}

		// #27980 一度親カテゴリのビューIDから親カテゴリを探して保持しておく
		foreach( var category in AllCategory ) {
			if(category.CraneCategoryId == parent_id) {
				parentViewData = category;
			}
		}

		//次に親の親を探す
		if( parentViewData != null ) {
			// The grandparent is found through the parent's ParentCategoryId, and the first match
			// is kept.
			foreach( var category in AllCategory ) {
				if(category.CraneCategoryId == parentViewData.ParentCategoryId) {
					parentCategory = category;
					break;
				}
			}
		}

		//レイアウトファイルのデータに応じてボタンを作る
		for(int i=0;i < categorydatas.Length;i++){
			//表示期間チェック
			DateTime start = DateTime.Parse(categorydatas[i].disp_start_date);
			// Both dates are parsed from strings on each pass, and an unparsable value throws
			// here; a category stays visible from its start to its end inclusive.
			DateTime end = DateTime.Parse(categorydatas[i].disp_end_date);
			if(TimeEx.NowDateTime() < start || TimeEx.NowDateTime() > end){
				continue;
			}

			// With isFreeOnly false every in-period category is shown; with it true only those
			// whose GetFreeCount is above zero are shown.
			if(!isFreeOnly || categorydatas[i].GetFreeCount() > 0){
				AddCategoryItem(categorydatas[i],(BannerListChild item) => {
					SelectCategoryUI.OnSelectCategory(item.craneCategory);
				});
			}
		}

		//画面右上とheaderにサブカテになってるよ的名前表記
		if(parentViewData != null) {
			CustomContents.VisibleSubHeader(parentViewData.name, true);
		} else  if( isFreeOnly) { // #27980 相互フリーは分岐が増えるので if-else に
			CustomContents.VisibleSubHeader("無料プレイ台",true);
		} else {
			CustomContents.VisibleSubHeader("カテゴリ選択",true);
		}
	}

	/// <summary>
	/// カテゴリ用ボタン作る
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="onClick">On click.</param>
	public BannerListChild AddCategoryItem(MCraneCategory category, Action<BannerListChild> onClick){
		// Every banner is built from the shared template with the category as its data and set to
		// the normal banner type.
		var item = this._category_list.AddItem<BannerListChild>(BannerListChild.Template,category,onClick);
		item.SetBannerType(BannerListChild.BannerType.Normal);
		return item;
	}


}
