/// <summary>
/// Translated choices for recording CPU actions.
/// </summary>
public class TrainingRecordCPUActionsStates
{
  /// <summary> Free Action </summary>
  public string FreeAction { get; set; }

  /// <summary> Record standing </summary>
  public string StandingAction { get; set; }

  /// <summary> Record post defense </summary>
  public string PostDefenseAction { get; set; }
}
