/*
 * Attack hitbox data: intensity, damage, meter, elemental, knockback, hit pause and the conditions
 * for being defended or landing, most of it read from JSON with balancing converters on the
 * numeric fields. CurrentHits is runtime-only and, against HitLimit, decides which intensity
 * GetIntensity reports.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class TColliderAttack : TColliderAttackBase
{
	/// <summary>
	/// When null, air hits fall back to GetIntensity.
	/// </summary>
	public int? IntensityOnAir;

	// Serialized
	public int Intensity { get; set; }

	// Helper Properties
	public int GetIntensity { get => (CurrentHits >= HitLimit && IntensityOverLimit != null) ? IntensityOverLimit.Value : Intensity; set => Intensity = value; }
	/// <summary>
	/// With Intensity 5, IntensityOverLimit 2 and HitLimit 3, GetIntensity gives 5 while
	/// CurrentHits is 2 and gives 2 once it reaches 3. With IntensityOnAir null, this air value
	/// follows the same result. Each setter writes the base field: GetIntensity sets Intensity and
	/// GetIntensityOnAir sets IntensityOnAir.
	/// </summary>
	public int GetIntensityOnAir { get => IntensityOnAir == null ? GetIntensity : IntensityOnAir.Value; set => IntensityOnAir = value; }
	public int? IntensityOverLimit { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float DamageOnHit { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float DamageOnDefense { get; set; }
	public bool Kill { get; set; }
	public bool AddsDizzy { get; set; }
	/// <summary>
	/// Defaults to 9999, so the over-limit intensity applies only after that many counted hits
	/// unless data lowers it.
	/// </summary>
	public int HitLimit { get; set; }

	/// <summary>
	/// Not serialized, so every loaded box starts at 0; this class never changes it.
	/// </summary>
	[JsonIgnore]
	public int CurrentHits { get; set; }

	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float BlockDamageModifier { get; set; }

	public TShakeParameters ShakeOnHit { get; set; }

	// Meter and Counter
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float PowerOnHit { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float PowerOnDefense { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float PowerGivenOnHit { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float PowerGivenOnDefense { get; set; }

	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float ElementalOnHit { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float ElementalOnDefense { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float ElementalGivenOnHit { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float ElementalGivenOnDefense { get; set; }

	// Defense and Counter
	public bool DefensableStanding { get; set; }
	public bool DefensableCrouching { get; set; }
	public bool DefensableJumping { get; set; }

	public bool DefensableByHeight { get; set; }

	public bool HitsCounterGuard { get; set; }
	public bool HitsStanding { get; set; }
	public bool HitsCrouching { get; set; }
	public bool HitsJumping { get; set; }

	public bool NeedsCleanHit { get; set; }
	public bool FlipEnemy { get; set; }

	// Knockback
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float KnockbackCounterX { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float KnockbackCounterY { get; set; }

	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float KnockbackBodyX { get; set; }
	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float KnockbackBodyY { get; set; }

	[JsonConverter(typeof(TConverter_BalancingFloat))]
	public float KnockbackDragX { get; set; }

	/// <summary>
	/// Nullable so that a missing value can be told apart from zero.
	/// </summary>
	public int? KnockbackOnAirX { get; set; }
	public int? KnockbackOnAirY { get; set; }

	public int? KnockbackOverLimitX { get; set; }
	public int? KnockbackOverLimitY { get; set; }

	public string Gravity { get; set; }

	public float KBRModifier_Head { get; set; }
	public float KBRModifier_Counter { get; set; }
	public float KBRModifier_Body { get; set; }

	[JsonConverter(typeof(TConverter_BalancingInt))]
	public int PauseOnHit { get; set; }
	[JsonConverter(typeof(TConverter_BalancingInt))]
	public int PauseOnDefense { get; set; }
	[JsonConverter(typeof(TConverter_BalancingInt))]
	public int PauseGivenOnHit { get; set; }
	[JsonConverter(typeof(TConverter_BalancingInt))]
	public int PauseGivenOnDefense { get; set; }

	[JsonConverter(typeof(TConverter_BalancingInt))]
	public int BlockStunTime { get; set; }

	public int Hits { get; set; }
	public int Juggle { get; set; }
	public bool JuggleCombo { get; set; }

	protected TColliderAttack() : base(TColliderType.Attack)
	{
		// HitsCounterGuard, Kill and AddsDizzy start true, BlockDamageModifier and the three KBR
		// modifiers start at 1.0, and Juggle and HitLimit start at 999 and 9999. Priority is set
		// to 1 on the shared attack base. Fields the data omits keep these values.
		this.HitsCounterGuard = true;
		this.BlockDamageModifier = 1.0f;
		this.KBRModifier_Head = 1.0f;
		this.KBRModifier_Counter = 1.0f;
		this.KBRModifier_Body = 1.0f;

		this.Priority = 1;
		this.Juggle = 999;

		this.Kill = true;
		this.HitLimit = 9999;

		this.AddsDizzy = true;

		this.IntensityOnAir = null;
		// Null unless data sets it, so GetIntensity keeps Intensity once CurrentHits reaches
		// HitLimit.
		this.IntensityOverLimit = null;
	}
}
