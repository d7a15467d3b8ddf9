/// <summary>
/// Translated choices for the life bar status in training.
/// </summary>
public class TrainingPlayerLifeStates
{
  /// <summary> First Life Bar </summary>
  public string FirstLifeBar { get; set; }

  /// <summary> Second Life Bar </summary>
  public string SecondLifeBar { get; set; }

  /// <summary> Gana Mode </summary>
  public string GanaMode { get; set; }
}
