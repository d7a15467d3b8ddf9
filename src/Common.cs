/// <summary>
/// Holds shared interface labels as settable string properties with no logic of their own: player
/// names, menu actions such as Select, Confirm, Cancel, Back and Exit, toggle and mode words such
/// as On, Off, Default, Simple and Advanced, and slot and run-length terms. The Endless property's
/// summary reads Infinite. Each value stays null until assigned.
/// </summary>
public class Common
{
  #region General

  /// <summary>Player 1</summary>
  public string Player1 { get; set; }
  /// <summary>Player 2</summary>
  public string Player2 { get; set; }

  /// <summary>Select</summary>
  public string Select { get; set; }

  /// <summary>Confirm</summary>
  public string Confirm { get; set; }

  /// <summary>Cancel</summary>
  public string Cancel { get; set; }
  /// <summary>Back</summary>
  public string Back { get; set; }

  /// <summary>Exit</summary>
  public string Exit { get; set; }
  /// <summary>Back to main menu</summary>
  public string BackToMenu { get; set; }

  /// <summary>Random</summary>
  public string Random { get; set; }

  /// <summary>On</summary>
  public string On { get; set; }

  /// <summary>Off</summary>
  public string Off { get; set; }

  /// <summary>Default</summary>
  public string Default { get; set; }
  /// <summary>Simple</summary>
  public string Simple { get; set; }
  /// <summary>Advanced</summary>
  public string Advanced { get; set; }
  /// <summary>Recorded</summary>
  public string Recorded { get; set; }

  /// <summary>Empty</summary>
  public string Empty { get; set; }


  /// <summary>Slot</summary>
  public string Slot { get; set; }
  /// <summary>Normal</summary>
  public string Normal { get; set; }
  /// <summary>Infinite</summary>
  public string Endless { get; set; }
  #endregion
}
