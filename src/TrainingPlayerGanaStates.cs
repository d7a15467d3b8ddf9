/// <summary>
/// Translated choices for recovery timing; the summaries name one, three, five and ten seconds
/// while the properties are numbered One to Four.
/// </summary>
public class TrainingPlayerGanaStates
{
  /// <summary> Recover in one second </summary>
  public string RecoverOne { get; set; }

  /// <summary> Recover in three seconds </summary>
  public string RecoverTwo { get; set; }

  /// <summary> Recover in five seconds </summary>
  public string RecoverThree { get; set; }

  /// <summary> Recover in ten seconds </summary>
  public string RecoverFour { get; set; }
}
