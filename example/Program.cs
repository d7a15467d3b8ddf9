using System;
using System.IO;

/// <summary>
/// The start: plays the game from its first scene, "SplashScreen", with the commands read from
/// standard input, one a line. Options: --editor (Application.isEditor), --prefs FILE (the
/// PlayerPrefs file), --record FOLDER (the spark recorder's tool scene instead, writing its frames there).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int prefsAt = Array.IndexOf(args, "--prefs");
        string prefs = prefsAt >= 0 ? args[prefsAt + 1]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "fighting-game", "PlayerPrefs.json");
        int recordAt = Array.IndexOf(args, "--record");
        Scenes.RecorderFolder = recordAt >= 0 ? args[recordAt + 1] : null;
        Host.Start(FindAssets(), prefs, Array.IndexOf(args, "--editor") >= 0, recordAt >= 0 ? "SparkRecorder" : "SplashScreen");

        string line;
        while (!Host.HasQuit && (line = Console.In.ReadLine()) != null)
        {
            Host.Command(line);
        }
        return 0;
    }

    /// <summary>The Assets folder of the checkout, found upwards from the program and from the working folder.</summary>
    public static string FindAssets()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string assets = Path.Combine(dir.FullName, "Assets");
                if (Directory.Exists(Path.Combine(assets, "Resources")))
                    return assets;
            }
        }
        throw new DirectoryNotFoundException("Assets/Resources not found above " + Directory.GetCurrentDirectory());
    }
}
