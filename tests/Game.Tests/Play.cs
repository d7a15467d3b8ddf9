using System;
using System.Collections.Generic;
using System.IO;


/// <summary>Plays the game through the example's host and scenes, and returns what it printed.</summary>
public static class Play
{
    public static string Assets => Program.FindAssets();

    /// <summary>A fresh engine and PlayerPrefs file; prefs are set before the first scene loads.</summary>
    public static string NewPrefs(Dictionary<string, int> prefs = null)
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
        UnityEngine.EngineHost.Reset();
        UnityEngine.EngineHost.PlayerPrefsPath = path;
        foreach (var pair in prefs ?? new Dictionary<string, int>())
            UnityEngine.PlayerPrefs.SetInt(pair.Key, pair.Value);
        return path;
    }

    public static List<string> Run(string firstScene, string prefsPath, params string[] commands)
    {
        var output = new StringWriter();
        Host.Output = output;
        UnityEngine.EngineHost.ThrowExceptions = true;
        Host.Start(Assets, prefsPath, false, firstScene);
        List<string> lines = Lines(output);
        lines.AddRange(More(commands));
        return lines;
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
