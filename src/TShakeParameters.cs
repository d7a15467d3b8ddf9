/*
 * Describes a shake: GetShakeAt returns the displacement for a given number of remaining frames. A
 * cosine wave is scaled by an amplitude that moves from FinalAmplitude up to InitialAmplitude as
 * remaining frames run from 0 to Duration, and is applied along Axis or a random direction.
 * InitializeAsset normalizes Axis, and a positive Amplitude replaces both end amplitudes, giving a
 * constant strength.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
public class TShakeParameters : TAsset
{
	public bool RandomizeDirection { get; set; }
	public BVector2 Axis { get; set; }
	public float Amplitude { get; set; }
	public float InitialAmplitude { get; set; }
	public float FinalAmplitude { get; set; }
	public float FrequencyScale { get; set; }
	public int Duration { get; set; }

	[JsonConverter(typeof(TConverter_SparkParameters))]
	public TSparkParameters[] Sparks { get; set; }
	[JsonConverter(typeof(TConverter_SoundParameters))]
	public TSoundParameters[] Sounds { get; set; }

	public TShakeParameters()
	{
		this.RandomizeDirection = false;
		this.Axis = Vector2.right;
		this.Amplitude = 0.0f;
		this.InitialAmplitude = this.Amplitude;
		this.FinalAmplitude = this.Amplitude;
		this.FrequencyScale = 1.0f;
		this.Duration = 12;
	}

	public override void InitializeAsset(string assetName)
	{
		this.Axis.Normalize();

		// Amplitude 0, the default, keeps any separately given initial and final amplitudes.
		if (this.Amplitude > 0)
		{
			this.InitialAmplitude = this.Amplitude;
			this.FinalAmplitude = this.Amplitude;
		}
	}

	public BVector2 GetShakeAt(int remainingFrames, bool onlyUpwards = false)
	{
		// With FrequencyScale 1 and whole frames, cos(n·π) alternates between +1 and −1.
		// onlyUpwards shifts this to 0 or 2. With remainingFrames 12 and Duration 12, the lerp
		// factor is 1, so the full InitialAmplitude applies.
		float amount = Mathf.Cos(remainingFrames * Mathf.PI * this.FrequencyScale);
		amount = onlyUpwards ? amount + 1 : amount;
		amount *= Mathf.Lerp(this.FinalAmplitude, this.InitialAmplitude, (float)remainingFrames / this.Duration);

		BVector2 dir = this.Axis;

		if (this.RandomizeDirection)
		{
			// A new random direction is picked on every call, so consecutive frames shake in
			// different directions.
			dir = UnityEngine.Random.insideUnitCircle.normalized;
		}

		// For upward-only shakes, y is made non-negative, so with the non-negative amount the y
		// displacement never falls below zero.
		if (onlyUpwards && dir.y < 0)
		{
			dir.y = -dir.y;
		}

		return dir.Value * amount;
	}

	public override string ToString()
	{
		return $"{(this.RandomizeDirection ? "Random" : this.Axis.ToString())}: {this.InitialAmplitude} to {this.FinalAmplitude} in {this.Duration} (x {this.FrequencyScale}) frames";
	}
}
