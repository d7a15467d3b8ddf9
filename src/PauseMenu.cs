/// <summary>
/// Translated pause menu entries, with one heading for each player who paused.
/// </summary>
public class PauseMenu
{
  /// <summary> Pause Player 1 </summary>
  public string PausePlayer1 { get; set; }
  /// <summary> Pause Player 2 </summary>
  public string PausePlayer2 { get; set; }

  /// <summary> Commands </summary>
  public string CommandList { get; set; }

  /// <summary> Input Configuration </summary>
  public string InputConfiguration { get; set; }

  /// <summary> On versus: Select fighter </summary>
  public string SelectFighter { get; set; }

  /// <summary> Main Menu </summary>
  public string MainMenu { get; set; }

  /// <summary> Back to game 1 </summary>
  public string BackToGame { get; set; }
}
