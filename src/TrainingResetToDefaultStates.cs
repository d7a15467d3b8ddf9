/// <summary>
/// Translated choices for resetting training settings.
/// </summary>
public class TrainingResetToDefaultStates
{
  /// <summary> Only this tab </summary>
  public string OnlyThisTab { get; set; }

  /// <summary> Reset All </summary>
  public string ResetAll { get; set; }
}
