/*
 * Static shortcuts to the sound manager singleton: each call forwards its arguments to
 * SoundManager.instance and does nothing when no instance exists, so callers need no null check.
 */
using UnityEngine;

namespace Sound
{
	public class Play
	{
		public static void PreloadSoundFileWav( string name, byte[] fileData )
		{
			if( SoundManager.instance != null)
			{
				SoundManager.instance.PreloadSoundFileWav( name, fileData );
			}
		}

		public static void PreloadSoundFileOgg( string name, byte[] fileData )
		{
			if( SoundManager.instance != null)
			{
				SoundManager.instance.PreloadSoundFileOgg( name, fileData );
			}
		}
		
		/// <summary>
		/// The name refers to a preloaded clip, not a list ID.
		/// </summary>
		public static void BGM( string name, bool isFade = false )
		{
			if( SoundManager.instance != null)
			{
				SoundManager.instance.PlayBGM( name, isFade );
			}
		}

		public static void SE( string name, bool stack = false )
		{
			if( SoundManager.instance != null)
			{
				SoundManager.instance.PlaySE( name, stack );
			}
		}
	}
}
