/// <summary>
/// Translated choices for the training start position.
/// </summary>
public class TrainingPositionStates
{
  /// <summary> Center </summary>
  public string Center { get; set; }

  /// <summary> Left Side </summary>
  public string LeftSide { get; set; }

  /// <summary> Right Side </summary>
  public string RightSide { get; set; }
}
