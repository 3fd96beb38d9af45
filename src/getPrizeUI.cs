/*
 * Steps through the won prizes one at a time, showing the next thumbnail on each tap of the next
 * button. After the last prize it stops any screen recording, offering the capture dialog, and
 * opens the collection selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityClassExtentions;

public class GetPrizeUI : GeneralUI.ContentBody {

	public override void StartRun()
	{
		base.StartRun();

		// 景品情報
		MCranePrize[] prizes = GlobalOptions.GetOption<MCranePrize[]>("getPrizes");

		// 表示順のために0から
  		int page = 0;
        
        // page counts prizes already shown. The same action runs once now and on every tap. With
        // two prizes, the first call shows index 0, the first tap shows index 1, and the second
        // tap leaves the screen.
        Action action = () =>
        {
            Debug.Log(prizes.Length);

            // With an empty array, the very first call already leaves the screen.
            if (prizes.Length <= page)
			{
                if (CaptureController.Instance.IsRecording)
                {
                    CaptureController.Instance.StopRecording();
                    CaptureController.Instance.OpenCaptureDialog(() =>
                    {
                        CaptureController.Instance.ShowVideoView();
                    }, () => {});
                }
                CustomContents.OpenSelectCollection();
            }
            else
            {
                MCranePrize p = prizes[page];
                ++page;
                SetCranePrize(p);
            }      
        };

        action();
        _UIBtnDic["btn_next"].SetOnClick(action);
        SingletonMonoBehaviour<Sound.SoundManager>.instance.PlayBGM(9);
        SingletonMonoBehaviour<Sound.SoundManager>.instance.BGMSource.volume = 0.66f;
	}

	/// <summary>
	/// 景品表示情報の設定
	/// </summary>
	public void SetCranePrize(MCranePrize prize) {

		if (prize != null)
        {
            // 景品サムネイル画像設定
            DownloadImage loadImage = _ImageDic["img_prize"].GetComponent<DownloadImage>();
            
            // 前回画像情報を削除
            _ImageDic["img_prize"].overrideSprite = null;
            // Old image references are cleared so the previous prize's thumbnail is not kept while
            // the next one loads.
            loadImage._image = null;
            loadImage._material = null;
			loadImage._rawImage = null;
            loadImage.SetImagePath(string.Empty);

            string filename = $"assets/img/prize/thumnail/m/{prize.thumnail}.png";

            loadImage.SetImagePath(filename);
            loadImage.LoadStart(() =>
            {
                if (loadImage.isLoadComplete)
                {
					_TransformDic["img_load_ring"].gameObject.SetActive(false);
                }
            });
        }
	}
}
