/*
 * Plays background music, sound effects and voices through pools of AudioSource components that
 * StartRun creates on this object. Clips are found either by index in three SoundList components
 * or by name among clips preloaded from WAV or Ogg bytes. StartRun must run before any play call,
 * since it builds the pools, dictionaries and preloader. Playing claims a source and records it in
 * _playngSE or _activeVoiceSource; UpdateRun frees sources that have stopped, advances BGM
 * fade-outs and releases queued stacked SEs one at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CielaSpike;
using UnityClassExtentions;


namespace Sound
{
	/// <summary>
	/// SoundManager スクリプト
	/// </summary>
	/// <para>BGM・SE・ボイスの演奏などを管理するクラスです。</para>

	public class SoundManager : SingletonMonoBehaviour<SoundManager>
	{
		#region Public variables

		/// <summary>BGMリストのインデックス</summary>
		public enum BgmIndex
		{
			Collection = 9,		//景品画面
		}

		/// <summary>SEリストのインデックス</summary>
		public enum SeIndex
		{
			CommonGetItem = 3,	//アイテム・景品の追加
		}

		/// <summary>ボイスリストのインデックス</summary>
		public static class VoiceType
		{
			public const int WAIT = 2;	//プレイ開始
		}

		/// <summary>BGM音量</summary>
		public const float DEFAULT_BGM_VOLUME = 0.6f;
		/// <summary>SE音量</summary>
		public const float DEFAULT_SE_VOLUME = 1.0f;
		/// <summary>VOICE音量</summary>
		public const float DEFAULT_VOICE_VOLUME = 1.0f;

		//-----------------------------------------
		// BGM
		
		/// <summary>BGM用AudioSource</summary>
		[SerializeField]
		protected AudioSource[]			_BGMSource;

		/// <summary>
		/// Index of the BGM source in use, read and written through currentBGMSourceIndex so it
		/// wraps within the _BGMSource array.
		/// </summary>
		protected int					_currentBGMSourceIndex;
		/// <summary>
		/// BGM sources now fading out, each with its fade state; UpdateRun advances them and drops
		/// the finished ones.
		/// </summary>
		protected Dictionary<AudioSource,BGMFadeInfo>	_FadeOutBGM;
		//-----------------------------------------


		//-----------------------------------------
		// SE
		
		/// <summary>SE用AudioSource</summary>
		[SerializeField]
		protected AudioSource[]			_SESource;
		
		/// <summary>現在再生中のSE</summary>
		public Dictionary<AudioSource,int>	_playngSE;
		
		/// <summary>終了したSE一時退避用</summary>
		protected List<AudioSource>		_destSE;
		
		/// <summary>次に再生するSE Key=clip.GetHashCode()</summary>
		public Dictionary<int,int>		_stackSE;
		
		/// <summary>
		/// Time gathered toward the next 0.1 second release of a stacked SE.
		/// </summary>
		private float					_stackCheckTime;
		//-----------------------------------------
		
		
		//-----------------------------------------
		// VOICE
		
		/// <summary>VOICE用AudioSource</summary>
		[SerializeField]
		protected AudioSource[]			_VoiceSource;
		/// <summary>再生中のキャラクタからの声</summary>
		protected Dictionary<int,AudioSource>	_activeVoiceSource;
		//-----------------------------------------


		/// <summary>BGM登録データ</summary>
		public SoundList 				_bgmList;
		/// <summary>SE登録データ</summary>
		public SoundList 				_seList;
		public SoundList 				_voiceList;

		public SoundPreloader 			_preloader;
		/// <summary>
		/// Index of the BGM last started by list ID; set back to -1 when a new BGM list is set.
		/// </summary>
		public int 						currentPlayingListId = -1;

		#endregion
		
		#region Properties
		
		/// <summary>
		/// 用AudioSourceの変更(0,1を切り替え用）
		///  get/setで範囲外のインデックスにアクセスすると自動で修正
		/// </summary>
		protected int currentBGMSourceIndex
		{
			get{ return _currentBGMSourceIndex; }
			// Wraps by one array length in either direction: with two sources, 1 + 1 becomes 0 and
			// -1 becomes 1.
			set{
				_currentBGMSourceIndex = value;
				if( _currentBGMSourceIndex >= _BGMSource.Length ) _currentBGMSourceIndex = 0;
				if( _currentBGMSourceIndex < 0 ) _currentBGMSourceIndex += _BGMSource.Length; 
			}
		}
		
		
		public AudioSource BGMSource
		{
			// Returns null instead of throwing when the index is outside the array.
			get{ if(currentBGMSourceIndex>=0&&currentBGMSourceIndex<_BGMSource.Length)return _BGMSource[currentBGMSourceIndex];return null;}
		}
		
		#endregion

		/// <summary>
		/// 開始時の実行処理
		/// </summary>
		public override void StartRun()
		{
			base.StartRun ();
			
			// Ensures at least one BGM source, so the index wrapping and BGMSource always have an
			// element to point at.
			if( _BGMSource == null || _BGMSource.Length == 0) _BGMSource = new AudioSource[1];
			
			for( int i = 0; i < _BGMSource.Length; ++i )
			{
				// Each slot gets a new component on this object, so the inspector array length
				// only sets the pool size.
				_BGMSource[i] = this.gameObject.AddComponent<AudioSource>();
				_BGMSource[i].loop = true;
			}
			
			_FadeOutBGM = new Dictionary<AudioSource, BGMFadeInfo>();
			
			// SE and voice pools are sized the same way; their lengths are read directly, so these
			// arrays must be set.
			for( int i = 0; i < _SESource.Length; ++i )
			{
				_SESource[i] = this.gameObject.AddComponent<AudioSource>();
			}
			
			_FadeOutBGM = new Dictionary<AudioSource, BGMFadeInfo>();
			_playngSE = new Dictionary<AudioSource, int>();
			_destSE = new List<AudioSource>();
			_stackSE = new Dictionary<int, int>();

			for( int i = 0; i < _BGMSource.Length; ++i ) _BGMSource[i].volume = DEFAULT_BGM_VOLUME;
			for( int i = 0; i < _SESource.Length; ++i ) _SESource[i].volume = DEFAULT_SE_VOLUME;

			for( int i = 0; i < _VoiceSource.Length; ++i )
			{
				_VoiceSource[i] = this.gameObject.AddComponent<AudioSource>();
				_VoiceSource[i].volume = DEFAULT_VOICE_VOLUME;
			}
			
			_activeVoiceSource = new Dictionary<int, AudioSource>();


			// The manager keeps its own preloader instance, and every lookup by name searches only
			// that one.
			_preloader = new SoundPreloader();

			// Lists set in the inspector win; otherwise the default list prefabs are loaded from
			// Resources.
			if( _bgmList == null )
				SetBGMList( Resources.Load("AssetBundleResource/Sound/list/bgm_list") as GameObject );

			if( _seList == null )
				SetSEList( Resources.Load("AssetBundleResource/Sound/list/se_list" ) as GameObject );

			if( _voiceList == null )
				SetVoiceList( Resources.Load("AssetBundleResource/Sound/list/voice_list") as GameObject );
		}
		
		/// <summary>
		/// フレーム毎更新処理
		/// </summary>
		public override void UpdateRun()
		{
			base.UpdateRun ();
			
			// Finished fades are collected first and removed afterwards, because a dictionary
			// cannot change while it is being enumerated.
			List<AudioSource> destList = new List<AudioSource>();
			foreach( KeyValuePair<AudioSource,BGMFadeInfo> elem in _FadeOutBGM )
				if( elem.Value.Update() )destList.Add(elem.Key);

			foreach( AudioSource dest in destList )
				_FadeOutBGM.Remove(dest);
			
			
			// SEチェック
			foreach( KeyValuePair<AudioSource,int> elem in _playngSE )
				if( !elem.Key.isPlaying )_destSE.Add(elem.Key);
			
			foreach( AudioSource dest in _destSE )
				_playngSE.Remove(dest);

			_destSE.Clear();
			
			// Voice再生終了チェック
			List<int> destVoice = new List<int>();
			// A voice source is freed once its clip ends or is cleared, so PlayVoice can give it
			// to another actor.
			foreach( KeyValuePair<int,AudioSource> elem in _activeVoiceSource )
				if( !elem.Value.isPlaying|| elem.Value.clip==null )
					destVoice.Add(elem.Key);
			
			foreach( int actorId in destVoice )
				_activeVoiceSource.Remove(actorId);
			
			destVoice.Clear();
			
			//-----------------------------------------------
			// StackSE
			_stackCheckTime += Time.deltaTime;
			// At most one stacked SE is released per 0.1 seconds. Subtracting 0.1 keeps the
			// leftover, so after a 0.25 second frame the timer holds 0.15 and the next frame
			// releases another.
			if( _stackCheckTime > 0.1f )
			{
				foreach( KeyValuePair<int,int> elem in _stackSE )
				{
					if( elem.Value > 0 )
					{
						_stackSE[elem.Key]--;
						// Passing stack false plays it at once even while the same SE still
						// sounds; the break ends the loop right after the dictionary value
						// changed.
						PlaySE( elem.Key, false, false );
						break;
					}
				}

				_stackCheckTime -= 0.1f;
			}
			//-----------------------------------------------
		}


		public void PreloadSoundFileWav( string sound_name, byte[] fileData )
		{
			// Returns early when a clip under this name is already available, so preloading a
			// finished file again does nothing.
			if( _preloader.GetPreloadClip( sound_name ) != null )return;
			
			WavManager.WavFile wavfile = new WavManager.WavFile( fileData );
			
			if( wavfile != null )
			{
				_preloader.Preload( sound_name, wavfile );
			}
		}
		
		public void PreloadSoundFileOgg( string sound_name, byte[] fileData )
		{
			if( _preloader.GetPreloadClip( sound_name )!= null )return;
			
			OggManager.OggFile oggfile = new OggManager.OggFile( fileData );

			if( oggfile != null )
			{
				_preloader.Preload( sound_name, oggfile );
			}
		}


		/// <summary>
		/// BGMの再生
		/// </summary>
		/// <param name="id">SoundBGMListで設定したID</param>
		/// <para>BGMListの特定値のIDのBGMを再生する</para>
		public void PlayBGM( int id )
		{
			if( _bgmList == null )return;
			// A missing list or an out-of-range ID plays nothing.
			if( id < 0 || id >= _bgmList._clip.Length )return;
			
			// Recorded before playing, even when the clip proves to be the one already on the
			// source.
			currentPlayingListId = id;

			PlayBGM( _bgmList._clip[ id ], false );
		}
		
		
		public void PlayBGM( string name, bool isFade = false )
		{
			// Unknown names and preloaded clips not ready yet play nothing.
			AudioClip clip = _preloader.GetPreloadClip( name );
			if( clip != null )PlayBGM( clip, isFade );
		}
		
		/// <summary>
		/// BGMの再生ルチン
		/// </summary>
		/// <param name="clip">BGMのAudioClip</param>
		/// <para>対象のAudioClipをBGMとして再生する</para>
		public void PlayBGM( AudioClip clip, bool isFade = false )
		{
			// When fading, the current source starts fading out from its present volume and
			// playback moves to the next source in the pool. With a single source the index wraps
			// back to that same source, so the fade just added is removed again and nothing fades.
			if(isFade)
			{
				if( !_FadeOutBGM.ContainsKey(BGMSource) )
				{
					BGMFadeInfo info = new BGMFadeInfo(BGMSource);
					info._startVolumeValue = BGMSource.volume;
					info._time = 1.0f;

					_FadeOutBGM.Add( BGMSource, info);
				}
				
				currentBGMSourceIndex ++;
				
				// Its volume goes back to the default too, since the same clip may keep playing on it.
				if( _FadeOutBGM.ContainsKey(BGMSource) )
				{
					_FadeOutBGM.Remove(BGMSource);
					BGMSource.volume = DEFAULT_BGM_VOLUME;
				}
			}
			
			// A null clip stops and clears the source now in use; with fading, the previous source
			// keeps fading out.
			if( clip == null )
			{
				BGMSource.Stop ();
				BGMSource.clip = null;
			}
			else
			{
				// Asking for the clip already on this source leaves it playing instead of
				// restarting it.
				if( BGMSource.clip != null && BGMSource.clip.Equals(clip) ) 
				{
					return ;
				}


				BGMSource.clip = clip;
				// Volume is reset on each new clip, whatever value this source was left with.
				BGMSource.volume = DEFAULT_BGM_VOLUME;
				BGMSource.Play();
			}
		}

		/// <summary>
		/// SEの再生(ID用)
		/// </summary>
		/// <param name="id">SoundSEListで設定したID</param>
		/// <para>SEListの特定値のIDのSEを再生する</para>
		public void PlaySE( int id, bool stack = true, bool loop = false )
		{
			Debug.Log("PlaySE " + id);
			if( _seList == null ) return;
			
			if(id < 0 || id >= _seList._clip.Length)
			{
				return;
			}
			
			// With stacking, a request for an SE whose clip is already sounding is queued under
			// its list ID and UpdateRun plays one per tick: three calls in a row play it once now
			// and queue two.
			if( stack && isPlaySE( id ) == true )
			{
				if( _stackSE.ContainsKey( id ) )
				{
					_stackSE[id] += 1;
				}
				else
				{
					_stackSE.Add( id, 1 );
				}
				return;
			}
			if(_seList._clip[id]!=null)
				Debug.Log("PlaySE.name " + _seList._clip[id].name);
			PlaySE( _seList._clip[id], stack, loop );

		}
		
		public void PlaySE( string name, bool stack = true )
		{
			AudioClip clip = _preloader.GetPreloadClip( name );
			if( clip != null )PlaySE( clip, stack );
		}
		
		/// <summary>
		/// SEの再生ルチン
		/// </summary>
		/// <param name="clip">SEのAudioClip</param>
		/// <para>対象のAudioClipをSEとして再生する</para>
		public void PlaySE( AudioClip clip, bool stack, bool loop = false )
		{
			if( clip == null )
			{
				return;
			}
			
			// 再生可能なSEのAudioSourceを取得
			foreach( AudioSource source in _SESource )
			{
				// The first source not recorded as playing is used; when every SE source is busy
				// the clip is dropped, not queued.
				if( _playngSE.ContainsKey( source ) == false )
				{
					source.clip = clip;
					source.loop = loop;
					source.Play();
					// _playngSE stores clip.GetHashCode(); the stack check in PlaySE(int) matches
					// the playing sources by clip.
					_playngSE.Add( source, clip.GetHashCode() );
					
					return;
					
				}
			}

			return ;
		}
		
		public void StopAllSE()
		{
			// Sources stay in _playngSE until UpdateRun sees that they stopped.
			foreach(KeyValuePair<AudioSource,int> elem in _playngSE)
			{
				elem.Key.Stop();
				elem.Key.clip = null;
			}
		}
		
		public void StopSE( int id )
		{
			if( _seList == null ) return;
			
			if(id < 0 || id >= _seList._clip.Length)
			{
				return;
			}


			AudioClip clip = _seList._clip[ id ];
			
			foreach(KeyValuePair<AudioSource,int> elem in _playngSE)
			{
				// Matches by clip, so every source playing this clip is stopped.
				if( elem.Key.clip == clip )
				{
					elem.Key.Stop();
					elem.Key.clip = null;
				}
			}
		}
		
		public bool isPlaySE( int id )
		{
			if( _seList == null ) return false;
			
			if(id < 0 || id >= _seList._clip.Length)
			{
				return false;
			}
			AudioClip clip = _seList._clip[ id ];
			
			foreach(KeyValuePair<AudioSource,int> elem in _playngSE)
			{
				// A clip that ended but is still on a recorded source counts as playing until
				// UpdateRun clears the entry.
				if( elem.Key.clip == clip )
				{
					return true;
				}
			}
			
			return false;
		}

		
		//=========================================================

		public void PlayVoice( int id, int actorId = 0 )
		{
			if( _voiceList == null ) return;
			
			if(id < 0 || id >= _voiceList._clip.Length)
			{
				return;
			}

			PlayVoice( _voiceList._clip[id], actorId );
		}
		
		public void PlayVoice( AudioClip clip, int actorId )
		{
			// Each actor owns at most one voice source: a new voice for the same actor cuts off
			// the old one on that source.
			if( _activeVoiceSource.ContainsKey( actorId ) == true )
			{
				_activeVoiceSource[actorId].Stop();
				_activeVoiceSource[actorId].clip = clip;
				_activeVoiceSource[actorId].Play();
			}
			else
			{
				// Otherwise the first source no actor owns is claimed; if all are owned the voice
				// is not played.
				foreach( AudioSource source in _VoiceSource )
				{
					if( _activeVoiceSource.ContainsValue( source ) == false )
					{
						source.clip = clip;
						source.Play();
						_activeVoiceSource.Add(actorId, source);
						return;
					}
				}
			}

		}

		//=========================================================
		
		/// <summary>
		/// 登録されたBGMのListを登録しなおす
		/// </summary>
		/// <param name="bgmData">再生させるAudioClip</param>
		/// <para>インスペクタ上で設定したBGMList以外のものを再生させたい場合は、この関数でリストを読み替える</para>
		public void SetBGMList( GameObject bgmData )
		{
			// A null object is ignored; an object without a SoundList leaves the list null, so
			// PlayBGM by ID then does nothing.
			if( bgmData != null )
			{
				SoundList list = bgmData.GetComponent<SoundList>();
				
				_bgmList = list;
                // The old index pointed into the replaced list, so it is cleared.
                currentPlayingListId = -1;
			}
		}
		
		/// <summary>
		/// 登録されたSEのListを登録しなおす
		/// </summary>
		/// <param name="seData">再生させるAudioClip</param>
		/// <para>インスペクタ上で設定したSEList以外のものを再生させたい場合は、この関数でリストを読み替える</para>
		public void SetSEList( GameObject seData )
		{
			if( seData != null )
			{
				SoundList list = seData.GetComponent<SoundList>();
				
				_seList = list;
			}
		}
		
		
		public void SetVoiceList( GameObject voiceData )
		{
			if( voiceData != null )
			{
				SoundList list = voiceData.GetComponent<SoundList>();
				
				_voiceList = list;
			}
		}
	}
}
