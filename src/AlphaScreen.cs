/// <summary>
/// Translated titles and body text for the alpha notice and controls page, per player.
/// </summary>
public class AlphaScreen
{
  /// <summary> Alpha </summary>
  public string AlphaTitle { get; set; }
  /// <summary> Alpha Text </summary>
  public string AlphaBody { get; set; }

  /// <summary> Controls </summary>
  public string ControlsTitle { get; set; }
  /// <summary> Controls Text </summary>
  public string ControlsBody_P1 { get; set; }
  /// <summary> Controls Text </summary>
  public string ControlsBody_P2 { get; set; }
}
