/*
 * Dialog content that only supplies its prefab from Resources.
 */
using UnityEngine;

public class DialogContentPostOpenRec : DialogContentBase
{
	// プレハブのみを取得
	public override GameObject GetPrefab()
	{
		return Resources.Load<GameObject>("UI/DialogContent/dialog_content_post_open_rec");
	}
	
}
