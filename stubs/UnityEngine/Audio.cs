// Stand-in for the game engine (UnityEngine): audio. Nothing sounds; a playing source's time moves
// with the frames and it stops at the end of its clip.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // This stub checks none of its arguments, unlike Unity, which throws ArgumentException
            // when lengthSamples, channels or frequency is not above zero; here a frequency of 0
            // gives an infinite or NaN length.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> All = new List<AudioSource>();

        public AudioClip clip;
        public float volume = 1;
        public bool mute;
        public bool loop;

        private bool _paused;

        public AudioSource()
        {
            All.Add(this);
        }

        public float time { get; set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            Debug.Log("AudioSource " + name + " plays " + (clip == null ? "nothing" : clip.name));
            time = 0;
            isPlaying = true;
            _paused = false;
        }

        public void Stop()
        {
            time = 0;
            isPlaying = false;
            _paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                isPlaying = true;
                _paused = false;
            }
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Debug.Log("AudioSource " + name + " plays once " + (oneShot == null ? "nothing" : oneShot.name) + (mute ? " (muted)" : string.Empty));
        }

        internal void Advance(float seconds)
        {
            if (!isPlaying || clip == null)
            {
                return;
            }
            time += seconds;
            if (time >= clip.length)
            {
                if (loop)
                {
                    time -= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
