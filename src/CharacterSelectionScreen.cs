/// <summary>
/// Translated text for the character selection screen.
/// </summary>
public class CharacterSelectionScreen
{
  /// <summary> Title of the screen. </summary>
  public string SelectYourGuest { get; set; }
  /// <summary> Palettes </summary>
  public string Palettes { get; set; }
}
