// Stand-in for the Unity engine: the Animator; it draws nothing, it fires the animation events the host registered for each state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plays animation states. What a state does is known only by its animation events, which the
    /// host registers with SetStateEvents (the scene's animation data). While the animator runs,
    /// each event calls its method through gameObject.SendMessage when its frame is reached;
    /// frames are counted at <see cref="FramesPerSecond"/> in scaled time.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>
        /// The sample rate of the animation frames.
        /// </summary>
        public const float FramesPerSecond = 60f;

        /// <summary>
        /// Raised on each Play with the animator and the state, so the host can print it.
        /// </summary>
        public static event Action<Animator, string> StatePlayed;

        private static readonly Dictionary<string, (int frame, string method)[]> stateEvents = new Dictionary<string, (int frame, string method)[]>();

        private (int frame, string method)[] events = Array.Empty<(int frame, string method)>();
        private int   nextEvent;
        private float stateTime;
        private int   playCount;

        /// <summary>
        /// The entry state of the animator's controller: it plays whenever the animator is enabled.
        /// </summary>
        public string DefaultState { get; set; }

        /// <summary>
        /// The state last played, or null.
        /// </summary>
        public string CurrentState { get; private set; }

        #region Registry

        /// <summary>
        /// The events a state fires on every animator: at which frame, which method.
        /// </summary>
        public static void SetStateEvents(string state, params (int frame, string method)[] events)
        {
            stateEvents[state] = Sorted(events);
        }

        /// <summary>
        /// The events a state fires on the animators of the objects of that name; these take the
        /// place of the state's events for every animator.
        /// </summary>
        public static void SetStateEvents(string objectName, string state, params (int frame, string method)[] events)
        {
            stateEvents[objectName + "/" + state] = Sorted(events);
        }

        private static (int frame, string method)[] Sorted((int frame, string method)[] events)
        {
            var copy = ((int frame, string method)[])events.Clone();
            Array.Sort(copy, (a, b) => a.frame.CompareTo(b.frame));
            return copy;
        }

        #endregion

        /// <summary>
        /// Restarts the state from its first frame.
        /// </summary>
        public void Play(string stateName)
        {
            if (!stateEvents.TryGetValue(gameObject.name + "/" + stateName, out events) &&
                !stateEvents.TryGetValue(stateName, out events))
            {
                events = Array.Empty<(int frame, string method)>();
            }
            CurrentState = stateName;
            stateTime    = 0f;
            nextEvent    = 0;
            playCount++;
            StatePlayed?.Invoke(this, stateName);
        }

        internal override void EngineEnabled()
        {
            if (DefaultState != null)
            {
                Play(DefaultState);
            }
        }

        /// <summary>
        /// Advances the state and fires the events whose frame has come. An event that plays a
        /// state again or turns the animator off ends this frame's events.
        /// </summary>
        internal override void EngineFrame()
        {
            if (CurrentState == null)
            {
                return;
            }
            stateTime += Time.deltaTime;
            // The small margin keeps float sums such as 60 × (1/60) from landing a frame short.
            int frame = (int)(stateTime * FramesPerSecond + 0.001f);
            int play  = playCount;

            while (nextEvent < events.Length && events[nextEvent].frame <= frame)
            {
                string method = events[nextEvent].method;
                nextEvent++;
                gameObject.SendMessage(method);
                if (play != playCount || !enabled || !gameObject.activeSelf)
                {
                    return;
                }
            }
        }
    }
}
