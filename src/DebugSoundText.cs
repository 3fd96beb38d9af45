/*
 * Debug control that steps the background music through a fixed list of ids and shows the id being
 * played.
 */
using UnityEngine;
using GeneralUI;
using UnityClassExtentions;

public class DebugSoundText : UIParts {
	public static int[] _soundIds = {1, 2, 3, 4, 5, 6};
	protected int _currentIndex = 0;
	public DebugSoundText()
	{

	}
	public override void StartRun()
	{
		base.StartRun ();
		//今流れているbgmを流す
		var nowPlayingSoundId = Sound.SoundManager.instance.currentPlayingListId;
		Debug.Log ("nowplayngID:" + nowPlayingSoundId);
		// If the playing id is not in the list, the index stays 0 and nothing is replayed, so the
		// first press then plays id 2.
		for (var i = 0; i < _soundIds.Length;i++) {
			if (nowPlayingSoundId == _soundIds [i]) {
				_currentIndex = i;
				ChangeBgm(_soundIds[_currentIndex]);
				break;
			}
		}
		_UIBtnDic ["btn_next_bgm"].SetOnClick (OnNextBgm);
	}
	public void OnNextBgm(){
		_currentIndex++;
		// Wraps around: after id 6 at index 5, the next press goes back to index 0 and id 1.
		if (_currentIndex >= _soundIds.Length) {
			_currentIndex = 0;
		}
		ChangeBgm (_soundIds[_currentIndex]);
	}

	public void ChangeBgm(int id){
		Sound.SoundManager.instance.PlayBGM (id);
		_TextDic ["lbl_sound"].text = string.Format ("BGM番号:{0}",id);
	}

}
