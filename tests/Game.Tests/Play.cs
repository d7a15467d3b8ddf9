using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;


/// <summary>Plays the game through the example's host and scenes, and returns what it printed.</summary>
public static class Play
{
    public static string Assets => Program.FindAssets();

    /// <summary>
    /// What a new process of the game holds: the statics a match or menu leaves set are back at
    /// their first values (the mode flags are set by each test or by the menu; the language is
    /// Portuguese), and KeybindManager's lazy instance is unset, so its first use reads the PlayerPrefs again.
    /// </summary>
    public static void NewProcess()
    {
        typeof(KeybindManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(TVersusLoader).GetField("defaultLanguage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Languages.Portuguese);
        StartupScreenManager.loadThankYou   = false;
        StartupScreenManager.skipLogo       = false;
        TTime.UnpauseGame();
    }

    /// <summary>A fresh engine and PlayerPrefs file, in a new process; prefs are set before the first scene loads.</summary>
    public static string NewPrefs(Dictionary<string, int> prefs = null)
    {
        NewProcess();
        string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
        UnityEngine.EngineHost.Reset();
        UnityEngine.EngineHost.PlayerPrefsPath = path;
        foreach (var pair in prefs ?? new Dictionary<string, int>())
            UnityEngine.PlayerPrefs.SetInt(pair.Key, pair.Value);
        return path;
    }

    public static List<string> Run(string firstScene, string prefsPath, params string[] commands) =>
        Run(firstScene, prefsPath, false, commands);

    /// <summary>As the example starts, editor as its --editor sets Application.isEditor.</summary>
    public static List<string> Run(string firstScene, string prefsPath, bool editor, params string[] commands)
    {
        var output = new StringWriter();
        Host.Output = output;
        UnityEngine.EngineHost.ThrowExceptions = true;
        Host.Start(Assets, prefsPath, editor, firstScene);
        List<string> lines = Lines(output);
        lines.AddRange(More(commands));
        return lines;
    }

    /// <summary>The choice the menus hand to "Combat": the mode, and Nuno against Sebastian on Nuno's stage.</summary>
    public static void ChooseFight(bool versus, bool training)
    {
        StartupScreenManager.isVersusPlayer     = versus;
        StartupScreenManager.isTrainingMode     = training;
        TVersusLoader.DefaultPlayerOneCharacter = "Nuno";
        TVersusLoader.DefaultPlayerTwoCharacter = "Sebastian";
        TVersusLoader.DefaultScenario           = "Nuno";
    }

    /// <summary>"Combat" loaded with that choice, as the versus screen loads it.</summary>
    public static List<string> Fight(bool versus, bool training, params string[] commands)
    {
        string prefs = NewPrefs();
        ChooseFight(versus, training);
        return Run("Combat", prefs, commands);
    }

    public static List<string> More(params string[] commands)
    {
        var output = new StringWriter();
        Host.Output = output;
        foreach (string command in commands)
            Host.Command(command);
        return Lines(output);
    }

    static List<string> Lines(StringWriter output) =>
        new List<string>(output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
}
