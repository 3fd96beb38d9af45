using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityClassExtentions;

/// <summary>
/// UI 部品の基底クラス
/// Awake 時に自分以下の子オブジェクトを GameObject 名で辞書に登録する
/// </summary>
public class UIParts : ExtendMonoBehaviour
{
	// Every object is listed under its name in each dictionary whose component it carries, inactive
	// children included. Children are walked nearest first, so when a name appears twice the one
	// closer to this part wins, and a nested part's own children can still be reached by name.
	[System.NonSerialized]
	public Dictionary<string, UIBtn> _UIBtnDic = new Dictionary<string, UIBtn>();
	[System.NonSerialized]
	public Dictionary<string, Text> _TextDic = new Dictionary<string, Text>();
	[System.NonSerialized]
	public Dictionary<string, Image> _ImageDic = new Dictionary<string, Image>();
	[System.NonSerialized]
	public Dictionary<string, RectTransform> _TransformDic = new Dictionary<string, RectTransform>();
	[System.NonSerialized]
	public Dictionary<string, Slider> _SliderDic = new Dictionary<string, Slider>();
	[System.NonSerialized]
	public Dictionary<string, UISwitcher> _UISwitcherDic = new Dictionary<string, UISwitcher>();
	[System.NonSerialized]
	public Dictionary<string, Dropdown> _DropdownDic = new Dictionary<string, Dropdown>();

	public override void AwakeRun ()
	{
		base.AwakeRun ();

		CreateDictionary ();
	}

	/// <summary>
	/// 子オブジェクトを辞書に登録する
	/// </summary>
	protected void CreateDictionary ()
	{
		_UIBtnDic = new Dictionary<string, UIBtn> ();
		_TextDic = new Dictionary<string, Text> ();
		_ImageDic = new Dictionary<string, Image> ();
		_TransformDic = new Dictionary<string, RectTransform> ();
		_SliderDic = new Dictionary<string, Slider> ();
		_UISwitcherDic = new Dictionary<string, UISwitcher> ();
		_DropdownDic = new Dictionary<string, Dropdown> ();

		Queue<Transform> queue = new Queue<Transform> ();
		queue.Enqueue (transform);

		while (queue.Count > 0) {
			Transform current = queue.Dequeue ();
			GameObject obj = current.gameObject;

			AddDictionary (_UIBtnDic, obj);
			AddDictionary (_TextDic, obj);
			AddDictionary (_ImageDic, obj);
			AddDictionary (_TransformDic, obj);
			AddDictionary (_SliderDic, obj);
			AddDictionary (_UISwitcherDic, obj);
			AddDictionary (_DropdownDic, obj);

			foreach (Transform child in current) {
				queue.Enqueue (child);
			}
		}
	}

	protected static void AddDictionary<T> (Dictionary<string, T> dic, GameObject obj) where T : Component
	{
		if (dic.ContainsKey (obj.name)) {
			return;
		}

		T component = obj.GetComponent<T> ();
		if (component != null) {
			dic.Add (obj.name, component);
		}
	}
}
