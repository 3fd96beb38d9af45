// Stand-in for Unity's audio types: AudioSource, AudioClip, AudioListener, AudioSettings. Nothing is heard; a sound that is
// started and still plays at the end of that frame, with the listener on, prints `sound: <clip>`.
using System;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        MPEG = 13,
        OGGVORBIS = 14,
        WAV = 20,
    }

    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed,
    }

    public struct AudioConfiguration
    {
        public int sampleRate;
    }

    public static class AudioSettings
    {
        static AudioConfiguration config = new AudioConfiguration { sampleRate = 48000 };

        public static int outputSampleRate { get { return config.sampleRate; } }

        public static AudioConfiguration GetConfiguration()
        {
            return config;
        }

        /// <summary>
        /// Only stores the configuration and reports success. Unity resets the audio system, which
        /// stops the sources that are playing.
        /// </summary>
        public static bool Reset(AudioConfiguration configuration)
        {
            config = configuration;
            return true;
        }
    }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public AudioDataLoadState loadState { get; private set; }

        // seconds
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, false, stream, null, null);
        }

        /// <summary>
        /// The _3D and stream flags and both callbacks are ignored here, and the samples start as
        /// silence. Unity calls pcmreadercallback to fill a clip made this way.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream,
            PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.data = new float[Math.Max(0, lengthSamples * channels)];
            clip.loadState = AudioDataLoadState.Loaded;
            return clip;
        }

        /// A clip whose data could not be decoded.
        internal static AudioClip Failed(string name)
        {
            AudioClip clip = Create(name, 0, 1, 44100, false);
            clip.loadState = AudioDataLoadState.Failed;
            return clip;
        }

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool SetData(float[] source, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int n = Math.Min(source.Length, data.Length - start);
            if (n > 0)
            {
                Array.Copy(source, 0, data, start, n);
            }
            return true;
        }

        public bool GetData(float[] target, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int n = Math.Min(target.Length, data.Length - start);
            if (n > 0)
            {
                Array.Copy(data, start, target, 0, n);
            }
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        // Play marks the source as playing until the clip's length has passed in real time.
        bool playing;
        bool paused;
        float endTime;
        float remaining;

        // Sources started or resumed this frame; see Hear.
        static readonly System.Collections.Generic.List<AudioSource> started = new System.Collections.Generic.List<AudioSource>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing || paused)
                {
                    return false;
                }
                if (!loop && Time.realtimeSinceStartup >= endTime)
                {
                    playing = false;
                }
                return playing;
            }
        }

        public void Play()
        {
            paused = false;
            if (clip == null)
            {
                playing = false;
                return;
            }
            playing = true;
            endTime = Time.realtimeSinceStartup + clip.length;
            if (!started.Contains(this))
                started.Add(this);
        }

        /// At the end of a frame: what was started or resumed in it and still plays is heard, unless the listener
        /// is muted (a sound stopped or paused in the frame it started is never heard).
        internal static void Hear()
        {
            foreach (var s in started.ToArray())
            {
                if (s != null && s.playing && !s.paused && s.clip != null && AudioListener.volume > 0f && !AudioListener.pause)
                    Debug.Log("sound: " + s.clip.name);
            }
            started.Clear();
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (playing && !paused)
            {
                paused = true;
                remaining = endTime - Time.realtimeSinceStartup;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                endTime = Time.realtimeSinceStartup + remaining;
                if (!started.Contains(this))
                    started.Add(this);
            }
        }
    }
}
