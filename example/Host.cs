using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: it points the engine stand-in at Assets/, registers the scene builders, presses
/// the keys of each command between frames and prints what a player would see.
/// </summary>
public static class Host
{
    public static TextWriter Output = Console.Out;

    /// <summary>Values that each scene watches; each change is printed once, under its label.</summary>
    public static readonly List<(string label, Func<string> value)> Watchers = new List<(string, Func<string>)>();

    /// <summary>The on-screen buttons of the scene, by name, that a mouse click would press.</summary>
    public static readonly Dictionary<string, Action> Buttons = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);

    static readonly Dictionary<string, string> lastSeen = new Dictionary<string, string>();
    static bool quit;

    public static bool HasQuit => quit;

    public static void Start(string assetsRoot, string prefsPath, bool editor = false, string firstScene = "SplashScreen")
    {
        EngineHost.Reset();
        EngineHost.AssetsRoot      = assetsRoot;
        EngineHost.PlayerPrefsPath = prefsPath;
        Application.isEditor       = editor;
        Watchers.Clear();
        Buttons.Clear();
        lastSeen.Clear();
        quit = false;
        Scenes.Register();
        // Engine resets drop some subscriptions, so each start subscribes anew, once.
        SceneManager.sceneLoaded  -= OnScene;
        SceneManager.sceneLoaded  += OnScene;
        TMP_Text.TextChanged      -= OnText;
        TMP_Text.TextChanged      += OnText;
        AudioSource.Played        -= OnSound;
        AudioSource.Played        += OnSound;
        Animator.StatePlayed      -= OnAnimation;
        Animator.StatePlayed      += OnAnimation;
        Application.urlOpened     -= OnUrl;
        Application.urlOpened     += OnUrl;
        Application.quitting      -= OnQuit;
        Application.quitting      += OnQuit;
        SceneManager.LoadScene(firstScene);
        Watch();
    }

    public static void Print(string line) => Output.WriteLine(line);

    static void OnScene(Scene scene, LoadSceneMode mode) => Print("scene: " + scene.name);
    static void OnSound(AudioSource source, AudioClip clip) => Print("sound: " + (clip == null ? "(none)" : clip.name));
    static void OnAnimation(Animator animator, string state) => Print("animation: " + animator.gameObject.name + " " + state);
    static void OnUrl(string url) => Print("open url: " + url);

    static void OnQuit()
    {
        Print("quit");
        quit = true;
    }

    /// <summary>Texts set on screen: each OutlineText's plain text (its outline copy is the same text).</summary>
    static void OnText(TMP_Text text, string value)
    {
        // "Nova String" is OutlineText's own default, shown by texts the screens have not set yet.
        if (text.gameObject.name == "TextMeshProOutline" || string.IsNullOrEmpty(value) || value == "Nova String")
            return;
        Transform parent = text.transform.parent;
        string owner = text.gameObject.name == "TextMeshProNormal" && parent != null ? parent.gameObject.name : text.gameObject.name;
        Print("text: " + owner + " = " + value.Replace("\n", " / "));
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n && !quit; i++)
        {
            EngineHost.StepFrame();
            Watch();
        }
    }

    static void Watch()
    {
        foreach (var (label, value) in Watchers.ToArray())
        {
            string now;
            try { now = value(); } catch (Exception) { now = null; }
            if (now == null || (lastSeen.TryGetValue(label, out string before) && before == now))
                continue;
            lastSeen[label] = now;
            Print(label + ": " + now);
        }
    }

    /// <summary>One command: KEY or KEY+KEY (tap), hold KEY N, wait N, padN BUTTON, hold padN BUTTON N, click BUTTON, quit.</summary>
    public static void Command(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        Print("> " + line.Trim());
        switch (words[0].ToLowerInvariant())
        {
            case "quit":
                quit = true;
                return;
            case "wait":
                Frames(int.Parse(words[1]));
                return;
            case "click":
                Buttons[words[1]]();
                Frames(1);
                return;
            case "hold":
                Press(words[1..^1], int.Parse(words[^1]));
                return;
            default:
                Press(words, 1);
                Frames(1);
                return;
        }
    }

    /// <summary>Presses the keys or buttons, joined with + to press them together, for that many frames.</summary>
    static void Press(string[] control, int frames)
    {
        var pressed = new List<Action>();
        if (control[0].StartsWith("pad", StringComparison.OrdinalIgnoreCase))
        {
            int pad = int.Parse(control[0].Substring(3)) - 1;
            while (Gamepad.all.Count <= pad)
                EngineHost.AddGamepad();
            foreach (string name in control[1].Split('+'))
            {
                var button = Enum.Parse<GamepadButton>(name, true);
                EngineHost.PressButton(pad, button);
                pressed.Add(() => EngineHost.ReleaseButton(pad, button));
            }
        }
        else
        {
            foreach (string name in control[0].Split('+'))
            {
                var key = Enum.Parse<Key>(name, true);
                EngineHost.PressKey(key);
                pressed.Add(() => EngineHost.ReleaseKey(key));
            }
        }
        Frames(frames);
        pressed.ForEach(release => release());
    }
}
