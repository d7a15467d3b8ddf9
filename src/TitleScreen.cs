/// <summary>
/// Translated text for the title screen prompt.
/// </summary>
public class TitleScreen
{
  /// <summary> Press Start Button </summary>
  public string PressAnyButton { get; set; }
}
