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

        public OggFile(byte[] data)
        {
            fileData = data;
        }

        public AudioClip _clipCache;

        public AudioClip ToAudioClip(string clipName, Action<AudioClip> OnConvardFinish = null)
        {
            // Each call made before a conversion finishes starts another one.
            if (_clipCache == null)
            {
                Sound.SoundManager sm = SingletonMonoBehaviour<Sound.SoundManager>.instance;

                // Without a SoundManager no conversion starts and OnConvardFinish never runs.
                if (sm != null)
                {
                    sm.StartCoroutine(ConvardAudioClip(
                        clipName,
                        (result) =>
                        {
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
                // Each conversion has a file of its own, so conversions that overlap do not share one.
                string tmpFilePath = Application.temporaryCachePath + "/_tmp_" + clipName + "_" + Guid.NewGuid().ToString("N") + ".ogg";

                Debug.Log("ConvardAudioClip:" + tmpFilePath);

                FileInfo fi = new FileInfo(tmpFilePath);

                FileStream str = null;

                if (!fi.Exists)
                {
                    str = fi.Create();
                }
                else
                {
                    // Truncated, so a longer older file leaves no trailing bytes.
                    str = fi.Open(FileMode.Truncate, FileAccess.Write);
                }

                str.Write(fileData, 0, fileData.Length);
                str.Flush();
                str.Close();


                // The temporary file was flushed and closed above, so WWW reads the complete data.
                using (WWW www = new WWW("file:///" + tmpFilePath))
                {

                    // Polls once per frame until the local read ends.
                    while (!www.isDone)
                        yield return true;


                    AudioClip clip = null;

                    if (String.IsNullOrEmpty(www.error))
                    {
                        clip = www.GetAudioClipCompressed(false, AudioType.OGGVORBIS);

                        // A clip that fails to load ends the wait and goes to the error callback.
                        while (clip.loadState != AudioDataLoadState.Loaded && clip.loadState != AudioDataLoadState.Failed)
                            yield return true;

                        if (clip.loadState == AudioDataLoadState.Failed)
                            clip = null;
                    }

                    if (clip != null && OnComplate != null)
                    {
                        OnComplate(clip);
                    }else if(OnError != null)
                    {
                        OnError(www.error);
                    }
                }

                // The temporary file is removed after the clip has loaded or failed.
                fi.Delete();

        }
    }
}
