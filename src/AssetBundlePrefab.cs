using UnityEngine;

/// <summary>
/// アセットバンドルの代わりにローカルに置くプレハブ
/// バンドルに入れるアセットを名前で引けるように並べておく
/// </summary>
public class AssetBundlePrefab : MonoBehaviour
{
	public Object[] prefabs;
}
