// Stand-in for the Unity engine: audio types; they hold what the code sets and sound nothing, a clip plays for its length.
using System;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    /// <summary>
    /// A channel of the audio mixer that sources send their sound to.
    /// </summary>
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Plays a clip. Nothing is heard: a played clip counts as playing until Stop or, when not
    /// looping, until its length (at its pitch) has passed. Audio runs in real time, so the time
    /// counted is unscaled.
    /// </summary>
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Raised when a clip starts (on Play, or once PlayDelayed's delay has passed) with the
        /// source and the clip, so the host can print it.
        /// </summary>
        public static event Action<AudioSource, AudioClip> Played;

        private float playedTime;
        private bool  waitingForDelay;

        public AudioClip       clip                  { get; set; }
        public bool            loop                  { get; set; }
        public float           volume                { get; set; } = 1f;
        public float           pitch                 { get; set; } = 1f;
        public float           panStereo             { get; set; }
        public int             priority              { get; set; } = 128;
        public bool            bypassListenerEffects { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>
        /// Set by the host where the scene's source plays whenever it is enabled (a banner's voice
        /// as the banner shows). Off unless set, since the scripts add their sources themselves.
        /// </summary>
        public bool playOnAwake { get; set; }

        /// <summary>
        /// True from Play (or PlayDelayed) until the clip ends or Stop.
        /// </summary>
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Starts the clip from its beginning; without a clip nothing plays.
        /// </summary>
        public void Play()
        {
            PlayDelayed(0f);
        }

        /// <summary>
        /// Starts the clip from its beginning after delay seconds; it counts as playing meanwhile.
        /// </summary>
        public void PlayDelayed(float delay)
        {
            if (clip == null)
            {
                return;
            }
            playedTime      = -delay;
            isPlaying       = true;
            waitingForDelay = delay > 0f;
            if (!waitingForDelay)
            {
                Played?.Invoke(this, clip);
            }
        }

        public void Stop()
        {
            isPlaying       = false;
            waitingForDelay = false;
        }

        internal override void EngineEnabled()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        internal override void EngineFrame()
        {
            if (!isPlaying)
            {
                return;
            }
            playedTime += Time.unscaledDeltaTime;
            if (waitingForDelay && playedTime >= 0f)
            {
                waitingForDelay = false;
                Played?.Invoke(this, clip);
            }
            if (!loop && (clip == null || playedTime >= clip.length / Mathf.Abs(pitch)))
            {
                isPlaying = false;
            }
        }
    }
}
