// Stand-in for UnityEngine.AudioSource (plays its clip silently for clip.length / |pitch| of unscaled time).
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Not clamped here; Unity clamps volume to 0..1.
        /// </summary>
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        /// <summary>
        /// No effect here, as listener pausing is not modelled; in Unity it keeps this source
        /// playing while AudioListener.pause is set.
        /// </summary>
        public bool ignoreListenerPause;
        public AudioMixerGroup outputAudioMixerGroup;
        float pitchValue = 1f;

        [NonSerialized] bool playing;
        [NonSerialized] bool paused;
        [NonSerialized] float position;
        [NonSerialized] float mark;

        public float pitch
        {
            get { return pitchValue; }
            set { Advance(); pitchValue = value; }
        }

        public bool isPlaying
        {
            get { Advance(); return playing && !paused; }
        }

        public float time
        {
            get { Advance(); return position; }
            set { Advance(); position = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; }
        }

        public int timeSamples
        {
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
        }

        // Moves the play position on by the unscaled time since the last look; a clip that is not looping stops at its end.
        void Advance()
        {
            float now = Time.unscaledTime;
            if (!playing || paused)
                return;
            // Negative pitch still moves forward here; Unity plays the clip backwards.
            position += (now - mark) * Mathf.Abs(pitchValue);
            mark = now;
            float length = clip != null ? clip.length : 0f;
            if (position < length)
                return;
            if (loop && length > 0f)
                position %= length;
            else
            {
                playing = false;
                position = 0f;
            }
        }

        void OnEnable()
        {
            if (playOnAwake)
                Play();
        }

        void OnDisable()
        {
            Stop();
        }

        public void Play()
        {
            Advance();
            if (clip == null)
                return;
            if (playing)
                position = 0f;
            playing = true;
            paused = false;
            mark = Time.unscaledTime;
        }

        public void Pause()
        {
            Advance();
            paused = playing;
        }

        public void UnPause()
        {
            if (!paused)
                return;
            paused = false;
            mark = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
        }
    }
}
