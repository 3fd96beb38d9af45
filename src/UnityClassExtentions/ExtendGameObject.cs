using UnityEngine;

namespace UnityClassExtentions
{
	/// <summary>
	/// GameObject の拡張メソッド
	/// </summary>
	public static class ExtendGameObject
	{
		/// <summary>
		/// オブジェクトと子オブジェクトの Layer を指定する
		/// </summary>
		public static void SetLayerAllChild (this GameObject obj, int layer)
		{
			ExtendMonoBehaviour.SetLayerAllChild (obj, layer);
		}
	}
}
