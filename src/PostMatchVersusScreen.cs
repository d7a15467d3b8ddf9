/// <summary>
/// Translated results text, statistics labels and post-match choices.
/// </summary>
public class PostMatchVersusScreen
{
  /// <summary> Win message </summary>
  public string WinMessage { get; set; }
  /// <summary> Lose message </summary>
  public string LoseMessage { get; set; }

  /// <summary> Statistics </summary>
  public string Statistics { get; set; }
  /// <summary> Victories </summary>
  public string Victories { get; set; }
  /// <summary> Draws </summary>
  public string Draws { get; set; }
  /// <summary> Defeats </summary>
  public string Defeats { get; set; }
  /// <summary> Percentage of wins </summary>
  public string PercentageOfWins { get; set; }

  /// <summary> Rematch </summary>
  public string Rematch { get; set; }
  /// <summary> Change fighter </summary>
  public string ChangeFighter { get; set; }
}
