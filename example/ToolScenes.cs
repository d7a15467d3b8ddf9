using System.IO;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>The folder the spark recorder writes its frames to (the example's --record option).</summary>
    public static string RecorderFolder;

    /// <summary>
    /// A tool scene, not part of the game's flow: SparkRecorder fixes the frame rate, sets the time
    /// scale and writes a screenshot of every frame from its first render on, so it sits on the camera
    /// of a scene of its own (the Combat scene would write a file a frame for the whole fight). The
    /// camera's screenshots are printed as they are written.
    /// </summary>
    static void SparkRecorderScene()
    {
        Common();
        var camera   = GameObject.FindGameObjectWithTag("MainCamera");
        var recorder = camera.AddComponent<SparkRecorder>();
        recorder.Folder = RecorderFolder;

        if (!Host.Watchers.Exists(w => w.label == "capture"))
            Host.Watchers.Add(("capture", () => ScreenCapture.RequestedFiles.Count == 0 ? null
                : ScreenCapture.RequestedFiles[^1] + (File.Exists(ScreenCapture.RequestedFiles[^1]) ? "" : " (not written)")));
    }
}
