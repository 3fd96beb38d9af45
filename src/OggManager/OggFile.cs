using System;
using System.IO;

using UnityEngine;

using System.Collections;
using UnityClassExtentions;

namespace OggManager
{
    /*
     https://docs.unity3d.com/ja/current/ScriptReference/AudioType.html
    Any = AIFF/WAV/Ogg Vorbis/MOD/MP3/XM.
    Audio Queue	14
    Can use Ogg Vorbis file decoder on current platform	14
    */

    public class OggFile
    {
        public byte[] fileData;

        /// <summary>
        /// Holds the encoded Ogg bytes; decoding goes through a temporary file because WWW loads
        /// only from a path or URL.
        /// </summary>
        public OggFile(byte[] data)
        {
            fileData = data;
        }

        public AudioClip _clipCache;

        /// <summary>
        /// The first call starts the conversion and returns null; the clip comes later through the
        /// callback and the cache. No conversion runs without a SoundManager.
        /// </summary>
        public AudioClip ToAudioClip(string clipName, Action<AudioClip> OnConvardFinish = null)
        {
            if (_clipCache == null)
            {
                Sound.SoundManager sm = SingletonMonoBehaviour<Sound.SoundManager>.instance;

                if (sm != null)
                {
                    sm.StartCoroutine(ConvardAudioClip(
                        clipName,
                        (result) =>
                        {
                            // Once cached, later calls return the clip right away and do not call
                            // the callback again.
                            _clipCache = result;

                            if (OnConvardFinish != null)
                            {
                                OnConvardFinish(_clipCache);

                            }
                        },
                   (error) =>
                   {
                       Debug.LogError("OggFile.ToAudioClip : " + error);
                       _clipCache = null;
                   }
                    ));
                }

            }

            return _clipCache;
        }

        public IEnumerator ConvardAudioClip(string clipName, System.Action<AudioClip> OnComplate, System.Action<string> OnError)
        {
                // The clip name is part of the file name, so two conversions with the same name at
                // once share one file.
                string tmpFilePath = Application.temporaryCachePath + "/_tmp_" + clipName + ".ogg";

                Debug.Log("ConvardAudioClip:" + tmpFilePath);

                FileInfo fi = new FileInfo(tmpFilePath);

                FileStream str = null;

                if (!fi.Exists)
                {
                    str = fi.Create();
                }
                else
                {
                    // OpenWrite does not truncate, so a longer older file would leave extra
                    // trailing bytes; Create avoids this only when the file is new.
                    str = fi.OpenWrite();
                }

                str.Write(fileData, 0, fileData.Length);
                str.Flush();
                str.Close();


                using (WWW www = new WWW("file:///" + tmpFilePath))
                {

                    while (!www.isDone)
                        yield return true;


                    AudioClip clip = null;

                    if (String.IsNullOrEmpty(www.error))
                    {
                        clip = www.GetAudioClipCompressed(false, AudioType.OGGVORBIS);

                        // This wait has no timeout, so a clip that fails to load keeps the
                        // coroutine running.
                        while (clip.loadState != AudioDataLoadState.Loaded)
                            yield return true;
                    }

                    if (clip != null && OnComplate != null)
                    {
                        OnComplate(clip);
                    }else if(OnError != null)
                    {
                        OnError(www.error);
                    }
                }

                // The temp file is removed only after the loader has finished with it.
                fi.Delete();

        }
    }
}
