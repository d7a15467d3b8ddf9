using Newtonsoft.Json;
using System;

[Serializable]
public abstract class TKeyframe : IComparable<TKeyframe>
{
	public int StartingFrame { get; set; }
	public int Duration { get; set; }
	/// <summary>
	/// Exclusive end. Start 5 with Duration 3 covers frames 5, 6 and 7.
	/// </summary>
	public int LastFrame { get => StartingFrame + Duration; }

	public int CompareTo(TKeyframe other)
	{
		return this.StartingFrame.CompareTo(other.StartingFrame);
	}

	/// <summary>
	/// Test if a time is between the start and end time of this keyframe.
	/// </summary>
	/// <param name="time">The time to test</param>
	/// <returns>true if the time is between the start and end</returns>
	public bool TimeOverlap(int time)
	{
		// Half-open test, so a Duration of 0 or less never overlaps any time.
		return StartingFrame <= time && time < LastFrame;
	}

	public override string ToString()
	{
		return $"{GetType().Name}: Duration: {StartingFrame} -> {LastFrame}";
	}
}
