/*
 * Saves a numbered PNG screenshot into Folder after each rendered frame, or after every
 * Frameskip-th one, while game time advances a fixed 1/60 s per frame scaled by Timescale.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SparkRecorder : MonoBehaviour
{
	public string AnimationName = "001";
	public string Folder;
	public float Timescale = 1f;
	public int Zoom = 1;
	public int Frameskip;
	int initialFrame = -1;

	void Start()
	{
		Time.captureFramerate = 60;
		Time.timeScale = Timescale;
		Zoom = System.Math.Max(1, Zoom);
		Frameskip = System.Math.Max(0, Frameskip);
	}

	void OnPostRender()
	{
		if (initialFrame == -1)
		{
			initialFrame = Time.renderedFrameCount;
		}
		int framecount = Time.renderedFrameCount - initialFrame;
		// With Frameskip 3, frames 0, 3, 6 and so on are saved.
		if (framecount == 0 || Frameskip == 0 || (Frameskip > 0 && framecount % Frameskip == 0))
		{
			var fileName = string.Format("B_{0}_{1}.png", AnimationName, framecount);
			ScreenCapture.CaptureScreenshot(Path.Combine(Folder, fileName), Zoom);
		}
	}
}
