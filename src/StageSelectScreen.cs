/// <summary>
/// Translated text for the stage selection screen.
/// </summary>
public class StageSelectScreen
{
  /// <summary> Title of the screen. </summary>
  public string StageSelect { get; set; }
}
