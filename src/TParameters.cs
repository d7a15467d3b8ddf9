/*
 * Defines loadable settings objects for sound cues, visual sparks, spark overrides, global game
 * tuning and match setup, each deriving from TAsset. Properties come from JSON, with Newtonsoft
 * JsonConverter attributes routing nested spark, sound, effect and balancing arrays to custom
 * converters, and constructor defaults stand wherever a value is not loaded. InitializeAsset
 * overrides then check conflicting flags, rescale distances, speeds and frame windows through
 * TUnits, fill derived values and set up nested impulses and shakes. Those steps change values in
 * place, so they belong after loading and once per object.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

#region Event Parameters
/// <summary>
/// Describes one sound cue: the clip to play, where it is anchored (Origin plus Offset), whether it
/// tracks the emitter or the screen, and mixing values such as Priority, Volume, Pitch, Delay and
/// StereoPan.
/// </summary>
[Serializable]
public class TSoundParameters : TAsset
{
  public bool Ignore { get; set; }
  public string Name { get; set; }
  public string SoundClip { get; set; }
  public TEventOrigin Origin { get; set; }
  public BVector2 Offset { get; set; }
  public bool IsVoice { get; set; }
  public int VoicePriority { get; set; }
  public bool FollowEmitter { get; set; }
  public bool FollowScreen { get; set; }
  public bool BypassListenerEffects { get; set; }





  public byte Priority { get; set; }
  public float Volume { get; set; }
  public float Pitch { get; set; }
  public float Delay { get; set; }
  public float StereoPan { get; set; }
  public int AnimationBound { get; set; }
  public int Channel { get; set; }

  /// <summary>
  /// Defaults give a player-anchored cue at full volume and pitch with centered pan, Priority 128,
  /// VoicePriority 3, channel 0 and AnimationBound -1; Delay, Name and FollowScreen keep their type
  /// defaults. Passing null leaves SoundClip null.
  /// </summary>
  public TSoundParameters(string SoundClip = null)
  {
    Ignore = false;
    Origin = TEventOrigin.Player;
    FollowEmitter = false;
    IsVoice = false;
    VoicePriority = 3;
    AnimationBound = -1;
    Channel = 0;
    Offset = BVector2.Zero;
    Priority = 128;
    Volume = 1F;
    Pitch = 1F;
    StereoPan = 0F;

    if (SoundClip != null)
    {
      this.SoundClip = SoundClip;
    }
  }

  public override void InitializeAsset(string assetName)
  {
    // FollowEmitter and FollowScreen are mutually exclusive, and the check runs before any value
    // is adjusted.
    this.Assert(!(FollowEmitter && FollowScreen), "O spark não pode seguir o player e a câmera ao mesmo tempo");

    // TUnits.Pixels is 1, so Offset is unchanged; it is the place where a unit scale would go, as
    // with the other load-time adjustments.
    Offset *= TUnits.Pixels;
    // IsVoice is recomputed from the clip name, so any IsVoice value in the JSON is overwritten: a
    // clip named "SFX_Hit" is not a voice, "Win01" is; a cue without a clip is not.
    IsVoice = SoundClip != null && !SoundClip.StartsWith("SFX");
  }

  /// <summary>
  /// Gives a short label for the cue: Origin Player with clip "Win01" prints "Player: Win01", and a
  /// null clip prints "Player: ".
  /// </summary>
  public override string ToString()
  {
    if (Ignore)
    {
      return "Ignored";
    }
    return string.Format("{0}: {1}", Origin, SoundClip);
  }
}

/// <summary>
/// Describes one visual spark: the animation indices to play from Source, how it is placed, layered
/// and bound, when it dies, and which sparks, sounds and impulse accompany it; nested spark and
/// sound arrays are read through custom converters.
/// </summary>
[Serializable]
public class TSparkParameters : TAsset
{
  public bool Ignore { get; set; }
  public string Name { get; set; }

  public string Tag { get; set; }
  public string Source { get; set; }
  public string Palette { get; set; }
  public TEventOrigin Origin { get; set; }
  public float Scale { get; set; }
  public TPauseType PauseType { get; set; }
  public float RandomRadius { get; set; }
  public bool Mirrored { get; set; }
  public bool EmitterBound { get; set; }
  /// <summary>
  /// Left null by the constructor, unlike the Sparks and SparksWet arrays, which start empty.
  /// </summary>
  public int[] AnimationBound { get; set; }
  public bool AttackBound { get; set; }
  public bool DamageBound { get; set; }
  public bool FollowEmitter { get; set; }
  public bool FollowScreen { get; set; }
  public bool ScaleToScreen { get; set; }
  public bool IsBehindEverything { get; set; }
  public bool IsOverlay { get; set; }

  public bool DieOnWallContact { get; set; }
  public bool DieOnGroundContact { get; set; }
  public float ContactRadius { get; set; }
  [JsonConverter(typeof(TConverter_StringArray))] public string[] RaiseEventsTo { get; set; }
  public bool DieOnEvent { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] OnEventSpark { get; set; }
  [JsonConverter(typeof(TConverter_SoundParameters))] public TSoundParameters[] OnEventSound { get; set; }

  /// <summary>
  /// Generic death spark; InitializeAsset copies it into each OnDeathSpark_* slot that is still
  /// null, except OnDeathSpark_Break.
  /// </summary>
  public string OnDeathSpark { get; set; }
  public string OnDeathSpark_Ground { get; set; }
  public string OnDeathSpark_Wall { get; set; }
  public string OnDeathSpark_Hit { get; set; }
  public string OnDeathSpark_Break { get; set; }
  public string OnDeathSpark_Bound { get; set; }
  public string OnDeathSpark_Event { get; set; }

  [JsonConverter(typeof(TConverter_SoundParameters))] public TSoundParameters[] OnDeathSound { get; set; }

  public bool DieOnHit { get; set; }

  public int LastFor { get; set; }
  public BVector2 Offset { get; set; }

  public int[] Sparks { get; set; }

  public int[] SparksWet { get; set; }

  [JsonConverter(typeof(TConverter_SoundParameters))] public TSoundParameters[] Sounds { get; set; }

  public TImpulseParameter Impulse { get; set; }
  /// <summary>
  /// Total length of the spark: the Duration of each animation listed in Sparks, looked up under
  /// Source, added up. Sparks [3, 5] with durations 10 and 12 gives 22; an empty Sparks gives 0. It
  /// is recomputed on every read.
  /// </summary>
  public int Duration
  {
    get
    {
      return Sparks.Sum((spark) => TAssets.GetAnimation(Source, spark).Duration);
    }
  }
  public bool IsSuper { get; set; }
  public bool IsDefensable { get; set; }
  public float DefensableDistance { get; set; }
  public bool IsBreakable { get; set; }
  public bool IsUnique { get; set; }

  /// <summary>
  /// Defaults are Source "Sparks", an empty Palette, LastFor int.MaxValue, Scale 1,
  /// DefensableDistance 8 and empty Sparks arrays, so Duration and ToString work before anything is
  /// loaded. Impulse starts as an object with Ignore set rather than null.
  /// </summary>
  public TSparkParameters()
  {
    Source = "Sparks";
    Palette = "";
    LastFor = int.MaxValue;
    PauseType = TPauseType.None; Ignore = false; Origin = TEventOrigin.Player; Scale = 1; RandomRadius = 0; Mirrored = false; AnimationBound = null; FollowEmitter = false;
    Sparks = new int[0];
    SparksWet = new int[0];
    IsSuper = false; IsDefensable = false; DefensableDistance = 8; IsBreakable = false; IsUnique = false;

    Offset = BVector2.Zero;

    Impulse = new TImpulseParameter() { Ignore = true };
  }

  public override void InitializeAsset(string assetName)
  {
    // Layering and following each allow at most one of their two flags.
    this.Assert(!(IsBehindEverything && IsOverlay), "O spark não pode estar atrás de tudo e ser um overlay ao mesmo tempo");
    this.Assert(!(FollowEmitter && FollowScreen), "O spark não pode seguir o player e a câmera ao mesmo tempo");

    Offset *= TUnits.Pixels;

    // Impulse exists after construction but can be set to null later, so the call is guarded; it
    // receives a fixed label, not assetName.
    Impulse?.InitializeAsset("Initial Spark Impulse");

    // Logs OnDeathSpark_Hit as loaded, before the fallback below can fill it.
    Debug.Log("Iniciando Spark " + OnDeathSpark_Hit);
    // Fallback example: OnDeathSpark "Poof" with OnDeathSpark_Wall "Crack" keeps Wall as "Crack"
    // and sets Ground, Hit, Bound and Event to "Poof"; Break stays as loaded. With OnDeathSpark
    // null nothing is filled.
    if (OnDeathSpark != null)
    {
      Debug.Log("OnDeathSpark != null");
      OnDeathSpark_Ground = OnDeathSpark_Ground ?? OnDeathSpark;
      OnDeathSpark_Wall = OnDeathSpark_Wall ?? OnDeathSpark;
      OnDeathSpark_Hit = OnDeathSpark_Hit ?? OnDeathSpark;
      OnDeathSpark_Bound = OnDeathSpark_Bound ?? OnDeathSpark;
      OnDeathSpark_Event = OnDeathSpark_Event ?? OnDeathSpark;
    }
  }

  /// <summary>
  /// Prints the origin and the Sparks indices formatted by ToCsv(0), or "Ignored".
  /// </summary>
  public override string ToString()
  {
    if (Ignore)
    {
      return "Ignored";
    }
    return string.Format("{0}: {1}", Origin, Sparks.ToCsv(0));
  }
}

#region Sparks Override Parameters
/// <summary>
/// Holds optional replacements for spark placement; the constructor nulls Source, Palette, both
/// origin axes, Scale, Mirrored and Impulse, so an unset value stays apart from real values such as
/// Scale 1 or Mirrored false.
/// </summary>
[Serializable]
public class TSparksParametersOverride : TAsset
{
  public string Source { get; set; }
  public string Palette { get; set; }
  public TEventOrigin? OriginX { get; set; }
  public TEventOrigin? OriginY { get; set; }
  /// <summary>
  /// Write-only shortcut that sets both axes at once; a JSON "Origin" key fills OriginX and
  /// OriginY, and an OriginX or OriginY key read after it replaces that one axis.
  /// </summary>
  public TEventOrigin? Origin
  {
    set
    {
      OriginX = OriginY = value;
    }
  }
  public float? Scale { get; set; }

  public bool? Mirrored { get; set; }

  public BVector2 Offset { get; set; }

  public TImpulseParameter Impulse { get; set; }

  public TSparksParametersOverride()
  {
    Source = null;
    Palette = null;
    Origin = null;
    Scale = null;
    Mirrored = null;
    Impulse = null;
  }

  /// <summary>
  /// Only Impulse is set up here; Offset is kept as given.
  /// </summary>
  public override void InitializeAsset(string assetName)
  {
    Impulse?.InitializeAsset("Initial Spark Impulse");
  }
}
#endregion
#endregion

/// <summary>
/// Global tuning for movement, input windows, counters, guard, the Gana meter and damage scaling,
/// plus the sparks, shakes, flashes and impulses used for shared events.
/// </summary>
public class TGameParameters : TAsset
{
  public float SuperBackgroundBrightness { get; set; }
  public int TimeKnockedOut { get; set; }

  public float JumpTolerance { get; set; }
  public float WallDeadzone { get; set; }

  public float MaxSpeedX { get; set; }
  public float MaxSpeedY { get; set; }

  public int JumpDirectionWaitingTime { get; set; }
  public int DashWindow { get; set; }
  public int PostJumpDashWindow { get; set; }
  public int ImpulseWindow { get; set; }
  public int RecoverWindow { get; set; }

  public float DamageFactorOnHittingCounter { get; set; }
  public float PauseFactorOnHittingCounter { get; set; }
  public float PauseFactorPauseGivenOnHittingCounter { get; set; }

  public int BlockAlertMaximalDistance { get; set; }
  public int GuardCooldownTime { get; set; }
  public float CancelationCost { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] DeathBySuperBackground { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] AttackClashSpark_1 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] AttackClashSpark_2 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] AttackClashSpark_3 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] AttackClashSpark_4 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] AttackClashSpark_5 { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] GroundImpact1 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] GroundImpact2 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] GroundImpact3 { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] FallDust { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] ShieldBreakSpark { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] SuperFinishSpark { get; set; }
  public TImpulseParameter AirRecoveryImpulse { get; set; }
  public TImpulseParameter WallHitImpulse { get; set; }
  public TImpulseParameter CounterImpulse { get; set; }
  public TImpulseParameter DizzyImpulse { get; set; }
  public TImpulseParameter CounterOnAirImpulse { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] CounterSpark { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] IceSpark { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] DizzySpark { get; set; }

  public TShakeParameters CounterShake { get; set; }
  public TShakeParameters BreakerShake { get; set; }
  public TShakeParameters GuardBreakShake { get; set; }
  public TShakeParameters HitConfirmShake { get; set; }
  public TShakeParameters BlockConfirmShake { get; set; }
  public TShakeParameters GroundContactShake { get; set; }
  public TShakeParameters GroundStrongContactShake { get; set; }
  public TShakeParameters WallContactShake { get; set; }
  public TShakeParameters ClashShake { get; set; }

  [JsonConverter(typeof(TConverter_BalancingFloatArray))] public float[] GanaEquilibrium_GanaFillRate { get; set; }
  [JsonConverter(typeof(TConverter_BalancingFloatArray))] public float[] GanaEquilibrium_GanaDrainRate { get; set; }
  public float GanaEquilibrium_DistanceToTrigger { get; set; }

  [JsonConverter(typeof(TConverter_BalancingFloatArray))] public float[] GanaCloseToOpponent_Walk { get; set; }
  [JsonConverter(typeof(TConverter_BalancingFloatArray))] public float[] GanaCloseToOpponent_Dash { get; set; }
  [JsonConverter(typeof(TConverter_BalancingFloatArray))] public float[] GanaCloseToOpponent_Run { get; set; }
  [JsonConverter(typeof(TConverter_BalancingFloatArray))] public float[] GanaCloseToOpponent_Jump { get; set; }

  public float GuardFillrate { get; set; }
  [JsonConverter(typeof(TConverter_EffectParameters))] public TEffectParameters[] CounterHitConfirmFlash { get; set; }
  [JsonConverter(typeof(TConverter_EffectParameters))] public TEffectParameters[] SpellCancelFlash { get; set; }
  [JsonConverter(typeof(TConverter_EffectParameters))] public TEffectParameters[] GuardMissFlash { get; set; }
  [JsonConverter(typeof(TConverter_EffectParameters))] public TEffectParameters[] GuardBreakFlash { get; set; }

  public float GlobalDamageMultiplier { get; set; }
  public float GlobalPowerGainMultiplier { get; set; }



  public float DamageScalePerHit_Normal { get; set; }
  public float DamageScalePerHit_Special { get; set; }
  public float DamageScalePerHit_Super { get; set; }
  /// <summary>
  /// Picks the per-hit scale for a damage type; any TDamageType value other than Super, Special or
  /// Normal falls back to the Normal value.
  /// </summary>
  public float DamageScalePerHit(TDamageType type)
  {
    switch (type)
    {
      case TDamageType.Super: return DamageScalePerHit_Super;
      case TDamageType.Special: return DamageScalePerHit_Special;
      case TDamageType.Normal: return DamageScalePerHit_Normal;

      default: return DamageScalePerHit_Normal;
    }
  }

  public float MinimumDamageScale_Normal { get; set; }
  public float MinimumDamageScale_Special { get; set; }
  public float MinimumDamageScale_Super { get; set; }
  /// <summary>
  /// Same lookup for the minimum damage scale, with the same fallback to Normal.
  /// </summary>
  public float MinimumDamageScale(TDamageType type)
  {
    switch (type)
    {
      case TDamageType.Super: return MinimumDamageScale_Super;
      case TDamageType.Special: return MinimumDamageScale_Special;
      case TDamageType.Normal: return MinimumDamageScale_Normal;

      default: return MinimumDamageScale_Normal;
    }
  }

  public override void InitializeAsset(string assetName)
  {
    JumpTolerance *= TUnits.Pixels;
    // WallDeadzone turns from a distance into an absolute coordinate: with Pixels 1, a Floor of 20
    // and a loaded 5 give 25. A second call would add Floor again.
    WallDeadzone = TScene.Floor + (WallDeadzone * TUnits.Pixels);

    MaxSpeedX *= TUnits.PixelsPerFrame;
    MaxSpeedY *= TUnits.PixelsPerFrame;



    // DashWindow, ImpulseWindow and RecoverWindow are scaled by TUnits.Frames;
    // JumpDirectionWaitingTime and PostJumpDashWindow are used as loaded.
    DashWindow *= TUnits.Frames;
    ImpulseWindow *= TUnits.Frames;
    RecoverWindow *= TUnits.Frames;

    // Each of these five shakes may be absent. CounterShake, BreakerShake, GuardBreakShake,
    // GroundContactShake, the impulses and the spark arrays get no InitializeAsset call from this
    // method.
    HitConfirmShake?.InitializeAsset(assetName);
    BlockConfirmShake?.InitializeAsset(assetName);
    GroundStrongContactShake?.InitializeAsset(assetName);
    WallContactShake?.InitializeAsset(assetName);
    ClashShake?.InitializeAsset(assetName);
  }
}

/// <summary>
/// Match timing, opening-sequence timings and the announcement sparks for each player; this type
/// adds no InitializeAsset override.
/// </summary>
public class TMatchParameters : TAsset
{
  public float MatchDuration { get; set; }
  public int ExtraTimePerRound { get; set; }
  /// <summary>
  /// Ratio of the configured duration to 99: 99 gives 1, 60 gives about 0.606, and 0 gives 0.
  /// </summary>
  public float MatchDurationScalingFactor { get { return this.MatchDuration / 99.0f; } }

  public float Opening_TimeOnTop { get; set; }
  public float Opening_TimeMoving { get; set; }
  public float Opening_HudAnimationDuration { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Duelem { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] TempoAcabou { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Empate { get; set; }

  /// <summary>
  /// Per-player spark sets follow, one group for P1 and a matching group for P2.
  /// </summary>
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Queda_P1 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Triumfo_P1 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Perfeito_P1 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] ModoGana_P1 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] ModoGanaLoop_P1 { get; set; }

  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Queda_P2 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Triumfo_P2 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Perfeito_P2 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] ModoGana_P2 { get; set; }
  [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] ModoGanaLoop_P2 { get; set; }
}
