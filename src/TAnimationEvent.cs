/*
 * Describes an animation event at a start frame whose Data string names sounds or sparks.
 * LoadParameters turns those names into parameter objects through TAssets, and Type decides which
 * array receives them. Frame, Sparks and Sounds are aliases over StartingFrame and Data.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class TAnimationEvent : TKeyframe
{
	public TAnimationEventType Type { get; set; }
	public int Frame { get => StartingFrame; set => StartingFrame = value; }
	public string Data { get; set; }

	[JsonIgnore]
	public TSparkParameters[] SparksData { get; set; }

	[JsonIgnore]
	public TSoundParameters[] SoundsData { get; set; }

	// Same data as Data, just aliases
	public string Sparks { get => Data; set => Data = value; }
	public string Sounds { get => Data; set => Data = value; }

	public float OffsetX { get; set; }
	public float OffsetY { get; set; }

	public float Probability { get; set; }

	public TAnimationEvent()
	{
		Type = TAnimationEventType.Sparks;
		Data = "";
	}

	public void LoadParameters()
	{
		string[] names = this.Data.SplitAndTrim();

		// Results keep the order of names, so entry i matches names[i]. Any other Type leaves both
		// arrays as they were.
		switch (this.Type)
		{
			case TAnimationEventType.Sound:
				this.SoundsData = new TSoundParameters[names.Length];
				for (int i = 0; i < this.SoundsData.Length; i++)
				{
					this.SoundsData[i] = TAssets.GetSoundParameters(names[i]);
				}
				break;

			case TAnimationEventType.Sparks:
				this.SparksData = new TSparkParameters[names.Length];
				for (int i = 0; i < this.SparksData.Length; i++)
				{
					this.SparksData[i] = TAssets.GetSparkParameters(names[i]);
				}
				break;
		}
	}

	public override string ToString()
	{
		return $"{base.ToString()}  {Type}+{Data}";
	}
}
