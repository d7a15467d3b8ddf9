/*
 * Describes a visual effect: up to six colors, target, type, timing, fade and binding flags.
 * Color1 to Color6 are write-only and store into Colors slots 0 to 5, so JSON can give the colors
 * one by one or as an array. The constructor defaults to a six-slot Colors array, a Flash on the
 * player, Duration 10, Period 2 and GhostDuration 6.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class TEffectParameters : TAsset
{
	public string Name { get; set; }
	[JsonConverter(typeof(TConverter_ColorArray))]
	public Color[] Colors { get; set; }
	[JsonConverter(typeof(TConverter_Color))]
	public Color Color1 { set => Colors[0] = value; }
	[JsonConverter(typeof(TConverter_Color))]
	public Color Color2 { set => Colors[1] = value; }
	[JsonConverter(typeof(TConverter_Color))]
	public Color Color3 { set => Colors[2] = value; }
	[JsonConverter(typeof(TConverter_Color))]
	public Color Color4 { set => Colors[3] = value; }
	[JsonConverter(typeof(TConverter_Color))]
	public Color Color5 { set => Colors[4] = value; }
	[JsonConverter(typeof(TConverter_Color))]
	public Color Color6 { set => Colors[5] = value; }
	public TEffectTarget Target { get; set; }

	public TEffectType Type { get; set; }
	public int Duration { get; set; }
	public int Period { get; set; }
	public int GhostDuration { get; set; }
	/// <summary>
	/// Setting true makes Period 9999; setting false leaves Period as it was.
	/// </summary>
	public bool Static { set => this.Period = value ? 9999 : this.Period; }

	public TFadeMode Fade { get; set; }

	/// <summary>
	/// Null by default.
	/// </summary>
	public int[] AnimationBound { get; set; }

	public bool AttackBound { get; set; }
	public bool DamageBound { get; set; }

	public TEffectParameters()
	{
		this.Target = TEffectTarget.Player;
		this.Type = TEffectType.Flash;
		this.Colors = new Color[6];
		this.Duration = 10;
		this.Period = 2;
		this.GhostDuration = 6;
		this.Fade = TFadeMode.None;
		this.AnimationBound = null;
	}
}
