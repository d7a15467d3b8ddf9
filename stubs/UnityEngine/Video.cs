// Stand-in for the Unity engine: video types; nothing is shown, a played video ends after its length.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    /// <summary>
    /// A video: a name and a length in seconds.
    /// </summary>
    public class VideoClip : Object
    {
        public double length { get; }

        public VideoClip(string name, double length)
        {
            this.name   = name;
            this.length = length;
        }
    }

    /// <summary>
    /// Plays a video clip. After Play, once the clip's length (or <see cref="DefaultLength"/> for
    /// no clip or an empty one) has passed, the video stops and raises loopPointReached.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>
        /// Seconds a video lasts when it has no clip or its clip has no length; the host may change it.
        /// </summary>
        public static double DefaultLength = 1.0;

        /// <summary>
        /// Raised when the video reaches its end.
        /// </summary>
        public event EventHandler loopPointReached;

        private readonly Dictionary<ushort, AudioSource> targetAudioSources = new Dictionary<ushort, AudioSource>();
        private double playedTime;

        public VideoClip clip         { get; set; }
        public bool      playOnAwake  { get; set; } = true;
        public Camera    targetCamera { get; set; }
        public bool      isPlaying    { get; private set; }

        /// <summary>
        /// The source that plays the audio track of that index.
        /// </summary>
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            targetAudioSources[trackIndex] = source;
        }

        public void Play()
        {
            playedTime = 0.0;
            isPlaying  = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        internal override void EngineFrame()
        {
            if (!isPlaying)
            {
                return;
            }
            playedTime += Time.deltaTime;
            double length = clip != null && clip.length > 0.0 ? clip.length : DefaultLength;
            if (playedTime >= length)
            {
                isPlaying = false;
                loopPointReached?.Invoke(this);
            }
        }
    }
}
