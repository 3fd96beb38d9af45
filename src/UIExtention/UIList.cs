using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIExtention
{
	/// <summary>
	/// リスト
	/// テンプレートから要素を作って自分の子に並べる
	/// </summary>
	public class UIList : MonoBehaviour
	{
		/// <summary>
		/// 追加した要素（追加順）
		/// </summary>
		[NonSerialized]
		public List<UIListChild> _list_childs = new List<UIListChild> ();

		/// <summary>
		/// 要素を追加する。onClick には要素自身が渡される
		/// </summary>
		public T AddItem<T> (GameObject template, object data = null, Action<T> onClick = null) where T : UIListChild
		{
			GameObject go = (GameObject)Instantiate (template);
			go.transform.SetParent (transform, false);
			go.transform.localScale = Vector3.one;
			// The template may be an inactive object kept in the scene; the item is shown and set
			// up at once, so its labels can be filled right after AddItem returns.
			go.SetActive (true);

			T child = go.GetComponent<T> ();

			Action click = null;
			if (onClick != null) {
				click = () => onClick (child);
			}
			UIListChild.Setup (child, data, click);

			_list_childs.Add (child);
			return child;
		}

		/// <summary>
		/// 要素をすべて削除する
		/// </summary>
		public void RemoveAll ()
		{
			foreach (UIListChild child in _list_childs) {
				if (child != null) {
					Destroy (child.gameObject);
				}
			}
			_list_childs.Clear ();
		}
	}
}
