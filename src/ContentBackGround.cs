/*
 * Sets the sprite and draw mode of the Image on this same object, switching the screen background
 * between a normal look and a prize-result look.
 */
using UnityEngine;
using UnityClassExtentions;
using UnityEngine.UI;

public class ContentBackGround : SingletonMonoBehaviour<ContentBackGround>
{
	/// <summary>
	/// Each read calls Resources.Load again; nothing is cached here.
	/// </summary>
	public static Sprite BACKGROUND_NORMAL { get { return Resources.Load<Sprite>("common/bg_full"); } }
	public static Sprite BACKGROUND_GET_PRIZE { get { return Resources.Load<Sprite>("play/result/result_bg_prize"); } }

	protected Image _backGroundImage;
	public Image backGroundImage
	{
		get
		{
			// The Image is fetched on first access and kept for later calls.
			if(_backGroundImage == null)
			{
				_backGroundImage = GetComponent<Image>();
			}
			return _backGroundImage;
		}
	}

	public void SetBackEnable(bool value)
	{
		backGroundImage.enabled = value;
	}

	public void SetBackGround(Sprite sprite, Image.Type type = Image.Type.Simple)
	{
		backGroundImage.sprite = sprite;
		backGroundImage.type = type;
	}
	public void SetNormalBG()
	{
		SetBackEnable(true);
		SetBackGround(BACKGROUND_NORMAL);
	}

	public void SetGetPrizeBG()
	{
		SetBackEnable(true);
		// The prize background is tiled rather than stretched to fit.
		SetBackGround(BACKGROUND_GET_PRIZE, Image.Type.Tiled);

	}
}
