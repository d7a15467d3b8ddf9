/// <summary>
/// Translated labels for the training info overlay; most carry a trailing colon.
/// </summary>
public class TrainingHUDInformations
{
  /// <summary> Damage: </summary>
  public string Damage { get; set; }

  /// <summary> Damage Rate: </summary>
  public string DamageRate { get; set; }

  /// <summary> Hits: </summary>
  public string Hits { get; set; }

  /// <summary> Hits Area: </summary>
  public string HitsArea { get; set; }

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

  /// <summary> Status: </summary>
  public string Status { get; set; }

  /// <summary> Time: </summary>
  public string Time { get; set; }

  /// <summary> Mode: </summary>
  public string Mode { get; set; }
}
