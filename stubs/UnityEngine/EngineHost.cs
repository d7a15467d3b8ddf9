// Stand-in for the Unity engine: the host's side of the stand-in (what Unity's player does around the scripts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the stand-in: where the assets and preferences are, the scene builders,
    /// stepping frames, pressing keys and buttons, prefabs, and a reset between tests. Start the game
    /// with SceneManager.LoadScene(first scene name) outside a frame: it loads at once.
    /// </summary>
    public static class EngineHost
    {
        static bool initialized;

        /// <summary>The Assets folder, holding Resources/ and StreamingAssets/.</summary>
        public static string AssetsRoot { get; set; } = "Assets";

        /// <summary>The PlayerPrefs file; null keeps them in memory only.</summary>
        public static string PlayerPrefsPath { get; set; }

        /// <summary>Debug.Log prints to standard output only when this is on.</summary>
        public static bool DebugLog { get; set; }

        /// <summary>When on, a script's exception stops the frame and reaches the host instead of being printed.</summary>
        public static bool ThrowExceptions { get; set; }

        /// <summary>Script execution order, as the project's settings give it: lower runs first, unlisted types at 0.</summary>
        public static Dictionary<Type, int> ExecutionOrder { get; } = new Dictionary<Type, int>();

        /// <summary>The builder creates the scene's objects and fills their fields; Awake and OnEnable run after it returns.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            SceneManager.builders[name] = builder;
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void StepFrame()
        {
            Engine.StepFrame();
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
                Engine.StepFrame();
        }

        public static void PressKey(Key key)   => Keyboard.current[key].Press();
        public static void ReleaseKey(Key key) => Keyboard.current[key].Release();

        /// <summary>
        /// Connects a gamepad; it takes the next index of Gamepad.all. Its description (interface
        /// and vendor id) picks the registered layout that matches it, else a plain Gamepad.
        /// </summary>
        public static Gamepad AddGamepad(string interfaceName = null, int vendorId = 0)
        {
            Type layout = UnityEngine.InputSystem.InputSystem.MatchLayout(interfaceName, vendorId);
            var pad = layout != null && typeof(Gamepad).IsAssignableFrom(layout) ? (Gamepad)Activator.CreateInstance(layout) : new Gamepad();
            Gamepad.pads.Add(pad);
            return pad;
        }

        public static void PressButton(int pad, GamepadButton button)   => Gamepad.pads[pad][button].Press();
        public static void ReleaseButton(int pad, GamepadButton button) => Gamepad.pads[pad][button].Release();

        /// <summary>
        /// A GameObject outside the scene, as a prefab asset: its components never run, scene loads
        /// keep it, and Instantiate clones it into the scene. build fills it (children parented to it
        /// there are part of it).
        /// </summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build = null)
        {
            Engine.BeginDefer();
            var prefab = new GameObject(name) { isPrefab = true };
            build?.Invoke(prefab);
            Engine.EndDefer();
            return prefab;
        }

        /// <summary>Forgets every object (they compare equal to null from then on) and all engine state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.objects)
                go.destroyed = true;
            foreach (Component c in Engine.components)
                c.destroyed = true;

            Engine.Reset();
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Unload();
            Keyboard.Reset();
            Gamepad.pads.Clear();
            Application.Reset();
            Screen.Reset();
            initialized = false;
        }

        /// <summary>Before the first scene: the static methods marked RuntimeInitializeOnLoadMethod in the scripts' assemblies.</summary>
        internal static void RunInitializeOnLoadMethods()
        {
            if (initialized)
                return;
            initialized = true;

            string engine = typeof(Object).Assembly.GetName().Name;
            var seen  = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                Assembly a = queue.Dequeue();
                AssemblyName[] references = a.GetReferencedAssemblies();
                if (!seen.Add(a.GetName().Name) || !references.Any(r => r.Name == engine))
                    continue;

                foreach (AssemblyName r in references.Where(r => !seen.Contains(r.Name)))
                {
                    try
                    {
                        queue.Enqueue(Assembly.Load(r));
                    }
                    catch (FileNotFoundException)
                    {
                        // A reference that is not deployed cannot hold scripts.
                    }
                }

                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (Type t in types)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                            m.Invoke(null, null);
                    }
                }
            }
        }
    }
}
