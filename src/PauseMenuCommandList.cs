/// <summary>
/// Translated headings for the command list and its frame data columns.
/// </summary>
public class PauseMenuCommandList
{
  /// <summary> Title of the page </summary>
  public string CommandList { get; set; }

  /// <summary> Normal Attacks </summary>
  public string NormalAttacks { get; set; }

  /// <summary> Spell Attacks </summary>
  public string SpellAttacks { get; set; }

  /// <summary> Super Attacks </summary>
  public string SuperAttacks { get; set; }

  /// <summary> Frame Data </summary>
  public string FrameData { get; set; }

  /// <summary> Start up </summary>
  public string StartUp { get; set; }

  /// <summary> Active </summary>
  public string Active { get; set; }

  /// <summary> Recovery </summary>
  public string Recovery { get; set; }

  /// <summary> Blocking advantage </summary>
  public string BlockingAdvantage { get; set; }

  /// <summary> Damage advantage </summary>
  public string DamageAdvantage { get; set; }
}
