/*
 * Fades an AudioSource linearly from _startVolumeValue to silence over _time seconds, one frame
 * per Update call, then clears its clip and stops it.
 */
using UnityEngine;

namespace Sound{
    public class BGMFadeInfo{
		public AudioSource _audioSource;
		public float _startVolumeValue;
		public float _time;
		public float _timeCount;

		public BGMFadeInfo( AudioSource source ){
			_audioSource = source;
		}
		public bool Update(){
			_timeCount += Time.deltaTime;
			_audioSource.volume = _startVolumeValue * (1.0f - _timeCount / _time);
			// Returns true once the fade is done, e.g. start 0.8, time 2: volume 0.4 at one
			// second.
			if (_timeCount > _time) {
				_audioSource.clip = null;
				_audioSource.Stop ();
				return true;
			}
			return false;
		}
	}
}
