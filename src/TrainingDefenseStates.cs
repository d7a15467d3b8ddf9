/// <summary>
/// Translated choices for the training dummy's defense behavior.
/// </summary>
public class TrainingDefenseStates
{
  /// <summary> Standing defense </summary>
  public string StandingDefense { get; set; }

  /// <summary> Ducking defense </summary>
  public string DuckingDefense { get; set; }

  /// <summary> After one hit defense </summary>
  public string AfterOneHitDefense { get; set; }

  /// <summary> Defend everything </summary>
  public string DefendEverything { get; set; }

  /// <summary> Defend one time and jump </summary>
  public string DefendOneTimeAndJump { get; set; }

  /// <summary> Jump and air defense </summary>
  public string JumpAndAirDefense { get; set; }

  /// <summary> Defend then counter attack </summary>
  public string DefendThenCounterAttack { get; set; }

  /// <summary> Random defense </summary>
  public string RandomDefense { get; set; }
}
