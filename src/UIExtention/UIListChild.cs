using System;
using UnityEngine;

namespace UIExtention
{
	/// <summary>
	/// リストの要素の基底クラス
	/// 生成時に渡されたデータとクリック時の処理を持つ
	/// </summary>
	public class UIListChild : UIParts
	{
		/// <summary>
		/// クリック時の処理（UIList.AddItem / Create で渡されたもの）
		/// </summary>
		[NonSerialized]
		public Action _onClick;

		/// <summary>
		/// 要素のデータ
		/// </summary>
		[NonSerialized]
		public object _contextData;

		// Other names the item classes use for the same data.
		public object childdata { get { return _contextData; } }
		public object listData { get { return _contextData; } }
		public object akv { get { return _contextData; } }

		/// <summary>
		/// データを設定する。要素ごとの表示は派生クラスで行う
		/// </summary>
		public virtual void Init (object data)
		{
			_contextData = data;
		}

		/// <summary>
		/// プレハブから要素を作る（親は呼び出し側で設定する）
		/// </summary>
		public static T Create<T> (GameObject prefab, object data, Action onClick) where T : UIListChild
		{
			GameObject go = (GameObject)Instantiate (prefab);
			go.SetActive (true);

			T child = go.GetComponent<T> ();
			Setup (child, data, onClick);
			return child;
		}

		/// <summary>
		/// Data and click handler are set before Init, so an item that reads them in Init or in
		/// StartRun finds them whether or not its Init calls the base one.
		/// </summary>
		internal static void Setup (UIListChild child, object data, Action onClick)
		{
			child._contextData = data;
			child._onClick = onClick;
			child.Init (data);
		}
	}
}
