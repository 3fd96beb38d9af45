using UnityEngine;

namespace Sound
{
	public class Stop
	{
		public static void BGM( bool isFade = false )
		{
			if( SoundManager.instance != null)
			{
				// Playing a null clip stops the BGM; when fading, the old source fades out and the
				// new current source is cleared.
				SoundManager.instance.PlayBGM( (AudioClip)null, isFade );
			}
		}
	}
}
