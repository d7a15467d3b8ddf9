// Stand-in for the Unity engine: time, the frame loop, message methods and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's time, frame loop and script messages. Engine.StepFrame advances the Time
    /// fields by one fixed host frame. It then runs fixed steps, Start, Update, Invoke calls,
    /// coroutines, LateUpdate, render and OnGUI messages, and finally pending destroys and scene
    /// loads. Message methods are found by reflection and cached per type. Awake and OnEnable are
    /// queued while a scene builder defers them, and run once the outermost EndDefer returns.
    /// </summary>
    public static class Time
    {
        /// <summary>The length of a host frame.</summary>
        internal const float FrameLength = 1f / 60f;

        internal static double now;
        internal static double fixedNow;
        internal static double unscaledNow;
        internal static float frameDelta;
        internal static float unscaledFrameDelta;
        internal static bool inFixedStep;

        public static float deltaTime          => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime  => unscaledFrameDelta;
        /// <summary>
        /// smoothDeltaTime here is the raw frame delta, unlike Unity, which returns a smoothed
        /// value over recent frames.
        /// </summary>
        public static float smoothDeltaTime    => frameDelta;
        /// <summary>
        /// fixedDeltaTime starts at 1/60 s here, unlike Unity's default fixed timestep of 0.02 s.
        /// At timeScale 1, each 1/60 s frame therefore runs exactly one FixedUpdate.
        /// </summary>
        public static float fixedDeltaTime     { get; set; } = FrameLength;
        public static float timeScale          { get; set; } = 1f;
        public static float time               => (float)timeAsDouble;
        public static double timeAsDouble      => inFixedStep ? fixedNow : now;
        public static float fixedTime          => (float)fixedNow;
        public static int frameCount           { get; internal set; }
        public static int renderedFrameCount   { get; internal set; }
        /// <summary>When above 0, each frame advances game time by 1 / captureFramerate.</summary>
        public static int captureFramerate     { get; set; }

        internal static void Reset()
        {
            now = fixedNow = unscaledNow = 0;
            frameDelta = unscaledFrameDelta = 0f;
            inFixedStep        = false;
            fixedDeltaTime     = FrameLength;
            timeScale          = 1f;
            frameCount         = 0;
            renderedFrameCount = 0;
            captureFramerate   = 0;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        /// <summary>What the routine last yielded, and the frame and game time at which it did.</summary>
        internal object waitingFor;
        internal int yieldFrame;
        internal double resumeAt;
    }

    internal enum Message
    {
        Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDestroy, OnRenderObject, OnPostRender,
    }

    /// <summary>The engine's state: every object, the message calls, the frame loop.</summary>
    internal static class Engine
    {
        internal struct PendingInvoke
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at;
        }

        internal static readonly List<GameObject> objects        = new List<GameObject>();
        internal static readonly List<Component> components      = new List<Component>();
        internal static readonly List<Object> pendingDestroys    = new List<Object>();
        internal static readonly List<Coroutine> coroutines      = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes     = new List<PendingInvoke>();
        static readonly List<Component> pendingWake              = new List<Component>();
        static readonly Dictionary<Type, MethodInfo[]> messages  = new Dictionary<Type, MethodInfo[]>();
        static readonly HashSet<string> reported                 = new HashSet<string>();
        static int deferDepth;
        internal static bool inFrame;

        #region Awake, OnEnable and OnDisable

        /// <summary>While deferred (a scene builder runs), Awake and OnEnable wait until it has returned.</summary>
        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
                return;
            Component[] waiting = pendingWake.ToArray();
            pendingWake.Clear();
            foreach (Component c in waiting)
                Refresh(c);
        }

        internal static void Wake(Component c)
        {
            if (deferDepth > 0)
                pendingWake.Add(c);
            else
                Refresh(c);
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
                RefreshHierarchy(child.gameObject);
        }

        /// <summary>Brings the component's Awake / OnEnable / OnDisable state in line with its object's.</summary>
        internal static void Refresh(Component c)
        {
            if (deferDepth > 0)
            {
                pendingWake.Add(c);
                return;
            }
            if (c.destroyed || !c.gameObject.InScene)
                return;

            if (!c.gameObject.activeInHierarchy)
            {
                if (c is MonoBehaviour mb)
                    StopAll(mb);
                if (c.enabledState)
                {
                    c.enabledState = false;
                    Send(c, Message.OnDisable);
                }
                return;
            }

            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, Message.Awake);
                if (c.destroyed || !c.gameObject.activeInHierarchy)
                    return;
            }

            bool wanted = !(c is Behaviour b) || b.enabledFlag;
            if (wanted && !c.enabledState)
            {
                c.enabledState = true;
                c.EngineEnabled();
                Send(c, Message.OnEnable);
            }
            else if (!wanted && c.enabledState)
            {
                c.enabledState = false;
                Send(c, Message.OnDisable);
            }
        }

        #endregion

        #region Message methods

        static MethodInfo[] MessagesOf(Type type)
        {
            if (messages.TryGetValue(type, out MethodInfo[] found))
                return found;

            string[] names = Enum.GetNames(typeof(Message));
            found = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
                found[i] = FindMethod(type, names[i], 0);
            messages[type] = found;
            return found;
        }

        /// <summary>The most derived method of that name and parameter count, of any visibility.</summary>
        static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                        return m;
                }
            }
            return null;
        }

        internal static void Send(Component c, Message message)
        {
            if (!(c is MonoBehaviour mb))
                return;
            MethodInfo m = MessagesOf(mb.GetType())[(int)message];
            if (m != null)
                Call(mb, m, null);
        }

        static void Call(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Report(e, target.GetType().Name + "." + method.Name);
            }
        }

        /// <summary>Like Unity, the loop logs a script's exception and goes on, unless the host asks for it to be thrown.</summary>
        internal static void Report(Exception e, string where)
        {
            if (EngineHost.ThrowExceptions)
                ExceptionDispatchInfo.Capture(e).Throw();
            // Each distinct fault is printed once, so one failing Update does not flood the output.
            if (reported.Add(where + e.GetType().Name + e.Message))
                Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        internal static void CallByName(MonoBehaviour target, string methodName, object value)
        {
            MethodInfo one  = FindMethod(target.GetType(), methodName, 1);
            MethodInfo none = FindMethod(target.GetType(), methodName, 0);
            if (one != null && (value != null || none == null))
            {
                Type p = one.GetParameters()[0].ParameterType;
                object arg = value ?? (p.IsValueType ? Activator.CreateInstance(p) : null);
                if (arg != null && !p.IsInstanceOfType(arg))
                    arg = Convert.ChangeType(arg, p);
                Call(target, one, new[] { arg });
            }
            else if (none != null)
            {
                Call(target, none, null);
            }
        }

        /// <summary>The components in the host's script execution order (Unity's project setting), then in creation order.</summary>
        static IEnumerable<Component> Ordered() =>
            components.ToArray().OrderBy(c => EngineHost.ExecutionOrder.TryGetValue(c.GetType(), out int order) ? order : 0);

        static void Broadcast(Message message)
        {
            foreach (Component c in Ordered())
            {
                if (c is MonoBehaviour && c.enabledState && c.started && !c.destroyed)
                    Send(c, message);
            }
        }

        static void RunStarts()
        {
            foreach (Component c in Ordered())
            {
                if (c is MonoBehaviour && c.enabledState && !c.started && !c.destroyed)
                {
                    c.started = true;
                    Send(c, Message.Start);
                }
            }
        }

        #endregion

        #region Coroutines and Invoke

        /// <summary>Runs the coroutine to its next yield.</summary>
        internal static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                more = false;
                Report(e, co.owner.GetType().Name + " coroutine");
            }

            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }

            co.waitingFor = co.routine.Current;
            co.yieldFrame = Time.frameCount;
            if (co.waitingFor is WaitForSeconds wait)
                co.resumeAt = Time.timeAsDouble + wait.seconds;
            else if (co.waitingFor is IEnumerator nested)
                co.waitingFor = co.owner.StartCoroutine(nested);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.waitingFor is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || co.yieldFrame >= Time.frameCount)
                return false;
            switch (co.waitingFor)
            {
                case WaitForSeconds _:    return Time.timeAsDouble >= co.resumeAt - 1e-6;
                case AsyncOperation op:   return op.isDone;
                case Coroutine inner:     return inner.done;
                default:                  return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co, endOfFrame))
                    Advance(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner)
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke call in invokes.ToArray())
            {
                if (call.at > Time.timeAsDouble + 1e-6)
                    continue;
                invokes.Remove(call);
                if (!call.owner.destroyed)
                    CallByName(call.owner, call.method, null);
            }
        }

        #endregion

        #region The frame

        /// <summary>
        /// One host frame of 1/60 s: fixed steps, Start, Update, Invoke, coroutines, LateUpdate,
        /// rendering, OnGUI, the engine components, end-of-frame coroutines, destroys, scene loads.
        /// </summary>
        internal static void StepFrame()
        {
            inFrame = true;
            Time.frameCount++;
            // Each frame lasts exactly 1/60 s, or 1/captureFramerate, of unscaled time, unlike
            // Unity, which measures deltaTime from real elapsed time. For example, with
            // captureFramerate 30 and timeScale 0.5, unscaledDeltaTime is 1/30 and deltaTime is
            // 1/60.
            Time.unscaledFrameDelta = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : Time.FrameLength;
            Time.frameDelta         = Time.unscaledFrameDelta * Time.timeScale;
            Time.now               += Time.frameDelta;
            Time.unscaledNow       += Time.unscaledFrameDelta;

            RunStarts();
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedNow   += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                RunStarts();
                Broadcast(Message.FixedUpdate);
                Time.inFixedStep = false;
            }

            RunStarts();
            Broadcast(Message.Update);
            RunInvokes();
            RunCoroutines(false);
            Broadcast(Message.LateUpdate);

            Broadcast(Message.OnRenderObject);
            Type cameraType = typeof(Component).Assembly.GetType("UnityEngine.Camera");
            foreach (Component c in components.ToArray())
            {
                if (c.enabledState && c.started && !c.destroyed && cameraType != null && c.gameObject.GetComponent(cameraType) != null)
                    Send(c, Message.OnPostRender);
            }
            Time.renderedFrameCount++;

            // OnGUI is sent once per frame here, unlike Unity, which calls it at least twice per
            // frame (layout and repaint) and again for input events.
            Broadcast(Message.OnGUI);
            foreach (Component c in components.ToArray())
            {
                if (c.enabledState && !c.destroyed)
                    c.EngineFrame();
            }
            RunCoroutines(true);

            DestroyPending();
            inFrame = false;
            SceneManager.EndOfFrame();
        }

        internal static void DestroyPending()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] now = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in now)
                    o.DestroyNow();
            }
        }

        /// <summary>Destroys every object of the scene but those kept across scenes and the prefabs.</summary>
        internal static void ClearScene()
        {
            DestroyPending();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentTransform == null && !go.keptAcrossScenes && !go.isPrefab)
                    go.DestroyNow();
            }
        }

        internal static void Reset()
        {
            objects.Clear();
            components.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingWake.Clear();
            reported.Clear();
            deferDepth = 0;
            inFrame    = false;
        }

        #endregion
    }
}
