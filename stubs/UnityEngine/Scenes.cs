// Stand-in for the Unity engine: scenes, built by the builders the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>Stops at 0.9 until allowSceneActivation is true, as in Unity.</summary>
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name => sceneName;

        public bool IsValid() => sceneName != null;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static string pendingLoad;
        static string pendingAsyncName;
        static AsyncOperation pendingAsync;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Takes effect at the end of the current frame; at once when no frame is running.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.inFrame)
                pendingLoad = sceneName;
            else
                Load(sceneName);
        }

        /// <summary>Reaches 0.9 at the end of the frame; the scene then loads at the end of a frame once activation is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // Only one asynchronous load is tracked: a second call replaces the first, whose
            // operation then never finishes, whereas Unity queues both.
            pendingAsync     = new AsyncOperation();
            pendingAsyncName = sceneName;
            return pendingAsync;
        }

        internal static void EndOfFrame()
        {
            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                Load(name);
            }

            if (pendingAsync != null)
            {
                AsyncOperation op = pendingAsync;
                if (op.progress < 0.9f)
                {
                    op.progress = 0.9f;
                }
                else if (op.allowSceneActivation)
                {
                    pendingAsync = null;
                    Load(pendingAsyncName);
                    op.progress = 1f;
                    op.isDone   = true;
                }
            }
        }

        static void Load(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out Action build))
            {
                Console.Error.WriteLine("Scene '" + sceneName + "' couldn't be loaded because the host registered no builder for it.");
                return;
            }

            EngineHost.RunInitializeOnLoadMethods();
            Engine.ClearScene();
            active = new Scene(sceneName);

            Engine.BeginDefer();
            try
            {
                build();
            }
            finally
            {
                Engine.EndDefer();
            }
            // The mode is always Single, since this stub has no additive loading.
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active           = default;
            pendingLoad      = null;
            pendingAsync     = null;
            pendingAsyncName = null;
            sceneLoaded      = null;
        }
    }
}
