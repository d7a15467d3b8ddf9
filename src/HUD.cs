/// <summary>
/// Translated text shown on the in-match HUD.
/// </summary>
public class HUD
{
  /// <summary> Guard </summary>
  public string Guard { get; set; }
}
