/*
 * Fields shared by attack and grapple boxes: a box id, a priority, and effect, spark and sound
 * arrays for hit, defense and defense break. Each array is read from JSON through its own
 * converter.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public abstract class TColliderAttackBase : TCollider
{
	public int BoxId { get; set; }
	public int Priority { get; set; }
	[JsonConverter(typeof(TConverter_EffectParameters))]
	public TEffectParameters[] EffectOnHit { get; set; }
	[JsonConverter(typeof(TConverter_EffectParameters))]
	public TEffectParameters[] EffectOnDefense { get; set; }
	[JsonConverter(typeof(TConverter_EffectParameters))]
	public TEffectParameters[] EffectOnDefenseBreak { get; set; }
	[JsonConverter(typeof(TConverter_SparkParameters))]
	public TSparkParameters[] SparkOnHit { get; set; }
	[JsonConverter(typeof(TConverter_SparkParameters))]
	public TSparkParameters[] SparkOnDefense { get; set; }
	[JsonConverter(typeof(TConverter_SparkParameters))]
	public TSparkParameters[] SparkOnDefenseBreak { get; set; }
	[JsonConverter(typeof(TConverter_SoundParameters))]
	public TSoundParameters[] SoundOnHit { get; set; }
	[JsonConverter(typeof(TConverter_SoundParameters))]
	public TSoundParameters[] SoundOnDefense { get; set; }
	[JsonConverter(typeof(TConverter_SoundParameters))]
	public TSoundParameters[] SoundOnDefenseBreak { get; set; }

	/// <summary>
	/// Only forwards the collider type; the arrays stay null until data sets them.
	/// </summary>
	protected TColliderAttackBase(TColliderType type) : base(type) { }
}
