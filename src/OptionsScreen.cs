/// <summary>
/// Translated labels for the options screen.
/// </summary>
public class OptionsScreen
{
  /// <summary> Title in menu </summary>
  public string Options { get; set; }

  /// <summary> Difficulty </summary>
  public string Difficulty { get; set; }

  /// <summary> Language </summary>
  public string Language { get; set; }

  /// <summary> Input Configuration </summary>
  public string InputConfiguration { get; set; }
}
