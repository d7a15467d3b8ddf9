using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    static readonly Dictionary<TMP_Text, string> pendingTexts = new Dictionary<TMP_Text, string>();
    static readonly Dictionary<TMP_Text, string> shownTexts   = new Dictionary<TMP_Text, string>();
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
        pendingTexts.Clear();
        shownTexts.Clear();
        quit = false;
        Scenes.Register();
        if (editor)
        {
            // The debug overlays (TDebugDraw): the labels and the boxes drawn in the last frame.
            Watchers.Add(("overlay", () => GUILayout.LabelsFrame < 0 ? null
                : GUILayout.LabelsFrame != Time.frameCount ? "(none)" : string.Join(" | ", GUILayout.Labels.Select(l => l.text.Trim().Replace("\n", " / ")))));
            Watchers.Add(("overlay boxes", () => GL.VerticesFrame < 0 ? null
                : GL.VerticesFrame != Time.frameCount ? "(none)"
                : string.Join(", ", GL.Vertices.GroupBy(v => $"#{(int)(v.color.r * 255):X2}{(int)(v.color.g * 255):X2}{(int)(v.color.b * 255):X2}").Select(g => g.Count() / 4 + " " + g.Key))));
            Watchers.Add(("assets", AssetLoads));
        }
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

    static TAssets loadsOf;
    static readonly Dictionary<string, (object data, int loads)> loads = new Dictionary<string, (object, int)>();

    /// <summary>How many times the scene's TAssets has loaded its definitions, sprites and sounds (the editor's reload key loads them again).</summary>
    static string AssetLoads()
    {
        if (TAssets.Instance == null)
            return null;
        if (loadsOf != TAssets.Instance)
            loads.Clear();
        loadsOf = TAssets.Instance;
        var parts = new List<string>();
        foreach (var (label, field) in new[] { ("definitions", "gameParameters"), ("sprites", "knownAnimationSprites_Packed"), ("sounds", "knownSounds") })
        {
            object data = typeof(TAssets).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(loadsOf);
            if (data == null)
                return null;
            if (!loads.TryGetValue(label, out var seen) || !ReferenceEquals(seen.data, data))
                loads[label] = (data, seen.loads + 1);
            parts.Add(label + " " + loads[label].loads);
        }
        return "loaded " + string.Join(", ", parts);
    }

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
    static void OnText(TMP_Text text, string value) => pendingTexts[text] = value;

    /// <summary>
    /// Texts set on screen, as they stand at the end of the frame: each OutlineText's plain text (its
    /// outline copy is the same text). "Nova String" is OutlineText's own default, shown by texts the
    /// screens have not set yet.
    /// </summary>
    static void PrintTexts()
    {
        foreach (var (text, value) in pendingTexts)
        {
            shownTexts.TryGetValue(text, out string before);
            if (text.gameObject.name == "TextMeshProOutline" || value == "Nova String" || value == (before ?? ""))
                continue;
            shownTexts[text] = value;
            Transform parent = text.transform.parent;
            string owner = text.gameObject.name == "TextMeshProNormal" && parent != null ? parent.gameObject.name : text.gameObject.name;
            Print("text: " + owner + " = " + value.Replace("\n", " / "));
        }
        pendingTexts.Clear();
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
        PrintTexts();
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

    /// <summary>One command: KEY or KEY+KEY (tap), hold KEY N, wait N, padN BUTTON, hold padN BUTTON N, connect INTERFACE VENDORID (a gamepad by its description), click BUTTON, quit.</summary>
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
            case "connect":
                Gamepad pad = EngineHost.AddGamepad(words[1], Convert.ToInt32(words[2], words[2].StartsWith("0x") ? 16 : 10));
                Print("gamepad " + Gamepad.all.Count + ": " + pad.GetType().Name);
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
                Print("gamepad " + (Gamepad.all.Count + 1) + ": " + EngineHost.AddGamepad().GetType().Name);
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
