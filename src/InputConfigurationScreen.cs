/// <summary>
/// Translated labels for input configuration, with separate panel texts for each player.
/// </summary>
public class InputConfigurationScreen
{
  /// <summary> Options Screen </summary>
  public string Options { get; set; }

  /// <summary> Title in menu </summary>
  public string InputConfiguration { get; set; }

  /// <summary> Keyboard </summary>
  public string Keyboard { get; set; }

  /// <summary> Joystick </summary>
  public string Joystick { get; set; }

  /// <summary> Reset </summary>
  public string ResetConfiguration { get; set; }

  /// <summary> Press any buttom </summary>
  public string BlockPanelP1 { get; set; }
  /// <summary> Press any buttom </summary>
  public string BlockPanelP2 { get; set; }
  /// <summary> Changing your input type... </summary>
  public string WarningInputPanelP1 { get; set; }
  /// <summary> Changing your input type... </summary>
  public string WarningInputPanelP2 { get; set; }
}
