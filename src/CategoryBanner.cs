/*
 * Starts loading this object's DownloadImage when the base run starts, and opens room selection
 * with category id 0 when clicked.
 */
using UnityEngine;
using UnityClassExtentions;

public class CategoryBanner : ExtendMonoBehaviour {

	protected DownloadImage _downloadImage;
	public DownloadImage downloadImage
	{
		get
		{
			if(_downloadImage == null)
			{
				_downloadImage = GetComponent<DownloadImage>();
			}
			return _downloadImage;
		}
	}

	public override void StartRun ()
	{
		base.StartRun ();
		downloadImage.LoadStart ();
	}

	public void OnClick()
	{
        CustomContents.OpenSelectRoom(0);
	}
}
