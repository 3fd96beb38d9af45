/*
 * Keeps clips decoded from WAV or Ogg bytes under the names they were preloaded with. Each Preload
 * call appends an entry whose constructor converts the data; GetPreloadClip returns the clip of
 * the first entry with that name, and isAllFileReady reports whether every entry has its clip yet.
 */
using UnityEngine;
using System.Collections.Generic;
using ClassExtentions;

namespace Sound
{
	[System.Serializable]
	public class SoundPreloader : SingletonClass<SoundPreloader> 
	{
		[System.Serializable]
		public class PreLoadSoundFileInfo
		{
			public string _fileName;

			[SerializeField]
			protected AudioClip _clip;

			public PreLoadSoundFileInfo( string fileName, WavManager.WavFile wavfile )
			{
				_fileName = fileName;
				_clip = wavfile.ToAudioClip( _fileName, false, null, null );
			}

			public PreLoadSoundFileInfo( string fileName, OggManager.OggFile oggfile )
			{
				_fileName = fileName;
				// The Ogg result can arrive later through the callback, which stores it, so clip
				// may stay null until then.
				_clip = oggfile.ToAudioClip( _fileName, delegate(AudioClip result){_clip = result;} );
			}

			public AudioClip clip {
				get {
					return _clip;
				}
			}

			public void OnAudioRead(float[] data)
			{
			}

			public void OnAudioSetPosition(int newPosition)
			{
			}

		}

		[SerializeField]
		protected List<PreLoadSoundFileInfo> _preloadSound = new List<PreLoadSoundFileInfo>();
	
		/// <summary>
		/// True for an empty list.
		/// </summary>
		public bool isAllFileReady {
			get {
				foreach( PreLoadSoundFileInfo elem in _preloadSound )
				{
					if( elem.clip == null )
					{
						return false;
					}
				}

				return true;
			}
		}

		public void Preload( string fileName, WavManager.WavFile wavfile )
		{
			_preloadSound.Add( new PreLoadSoundFileInfo( fileName, wavfile ) );
		}

		public void Preload( string fileName, OggManager.OggFile oggfile )
		{
			_preloadSound.Add( new PreLoadSoundFileInfo( fileName, oggfile ) );
		}


		public AudioClip GetPreloadClip( string name )
		{
			foreach( PreLoadSoundFileInfo elem in _preloadSound )
			{
				// Case-sensitive ordinal match; an entry still waiting for its clip yields null.
				if( elem._fileName.Equals( name ) ) return elem.clip;
			}

			return null;
		}
	}
}
