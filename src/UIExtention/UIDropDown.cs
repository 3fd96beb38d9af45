/*
 * Puts a placeholder option at the head of the Dropdown on the same object, at Awake and on each
 * call to ResetPlaceholderItems.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIExtention
{
	/// <summary>
	/// 先頭に未選択用の項目を持つドロップダウン
	/// 項目の番号が 1 から始まるようになる
	/// </summary>
	public class UIDropDown : MonoBehaviour
	{
		/// <summary>
		/// 未選択の時に表示する文字
		/// </summary>
		public string _placeholderText = "-";

		void Awake ()
		{
			ResetPlaceholderItems ();
		}

		/// <summary>
		/// 項目を作りなおした後に呼ぶ。先頭に未選択用の項目を入れなおす
		/// </summary>
		public void ResetPlaceholderItems ()
		{
			Dropdown dropdown = GetComponent<Dropdown> ();
			if (dropdown == null) {
				return;
			}

			// Checking the first option's text keeps repeated calls from adding a second
			// placeholder.
			if (dropdown.options.Count == 0 || dropdown.options [0].text != _placeholderText) {
				dropdown.options.Insert (0, new Dropdown.OptionData (_placeholderText));
			}
			dropdown.RefreshShownValue ();
		}
	}
}
