// Stand-in for the Unity engine: the application, the screen, saved preferences and the debug log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>False unless the host sets it; the editor-only tools need it.</summary>
        public static bool isEditor { get; set; }

        public static string streamingAssetsPath => Path.Combine(EngineHost.AssetsRoot, "StreamingAssets");

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Raised by OpenURL with the address, for the host to show.</summary>
        public static event Action<string> urlOpened;

        /// <summary>Raised by Quit.</summary>
        public static event Action quitting;

        /// <summary>
        /// Only raises urlOpened for the host, while Unity opens the address in the system's
        /// browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            urlOpened?.Invoke(url);
        }

        /// <summary>
        /// Only raises quitting and the program keeps running, while Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }

        internal static void Reset()
        {
            isEditor        = false;
            targetFrameRate = -1;
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed,
    }

    public struct Resolution
    {
        public int width       { get; set; }
        public int height      { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static Resolution current;

        public static int width                      => current.width;
        public static int height                     => current.height;
        public static Resolution currentResolution   => current;
        public static FullScreenMode fullScreenMode  { get; set; }

        static Screen()
        {
            Reset();
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The refresh rate is fixed at 60, unlike Unity, which reports the display's own rate.
            current        = new Resolution { width = width, height = height, refreshRate = 60 };
            fullScreenMode = fullscreenMode;
        }

        internal static void Reset()
        {
            SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        }
    }

    /// <summary>Kept in the file at EngineHost.PlayerPrefsPath (in memory only when it is null), written on every change.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
        }

        static Store store;

        static Store Prefs
        {
            get
            {
                if (store == null)
                {
                    string path = EngineHost.PlayerPrefsPath;
                    store = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Prefs.ints[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Prefs.ints.Remove(key);
            Save();
        }

        public static void Save()
        {
            string path = EngineHost.PlayerPrefsPath;
            if (path != null && store != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, JsonSerializer.Serialize(store));
            }
        }

        /// <summary>Forgets what is in memory: the next use reads the file again, as after a restart.</summary>
        internal static void Unload()
        {
            store = null;
        }
    }

    public static class Debug
    {
        static void Write(string level, object message)
        {
            if (EngineHost.DebugLog)
                Console.WriteLine(level + (message ?? "Null"));
        }

        /// <summary>Printed only when EngineHost.DebugLog is on.</summary>
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
    }
}
