/// <summary>
/// Translated labels for the training pause menu, grouped into basic, action and bars
/// configuration.
/// </summary>
public class TrainingPauseMenu
{
  /// <summary> Basic Configuration </summary>
  public string BasicConfiguration { get; set; }

  /// <summary> Initial Position </summary>
  public string InitialPosition { get; set; }

  /// <summary> Side Configuraion </summary>
  public string SideConfiguration { get; set; }

  /// <summary> Field of View </summary>
  public string FieldOfView { get; set; }

  /// <summary> Slow Motion </summary>
  public string SlowMotion { get; set; }

  /// <summary> Show Collision Boxes </summary>
  public string ShowCollisionBoxes { get; set; }

  /// <summary> Grid </summary>
  public string Grid { get; set; }

  /// <summary> Show Inputs </summary>
  public string ShowInputs { get; set; }

  /// <summary> Attack Data </summary>
  public string AttackData { get; set; }

  /// <summary> Reset To Default </summary>
  public string ResetToDefault { get; set; }

  // Action Configuration
  /// <summary> Action Configuration </summary>
  public string ActionConfiguration { get; set; }

  /// <summary> State </summary>
  public string State { get; set; }

  /// <summary> Defense </summary>
  public string Defense { get; set; }

  /// <summary> Mimic the player </summary>
  public string MimicPlayer { get; set; }

  /// <summary> Record CPU action </summary>
  public string RecordCPUAction { get; set; }

  /// <summary> Play Recorded Action </summary>
  public string PlayRecordedAction { get; set; }

  // Bars Configuration
  /// <summary> Bars Configuration </summary>
  public string BarsConfiguration { get; set; }

  /// <summary> Life recovery player 1 </summary>
  public string LifeRecoveryPlayer1 { get; set; }

  /// <summary> Life recovery player 2 </summary>
  public string LifeRecoveryPlayer2 { get; set; }

  /// <summary> Life status player 1 </summary>
  public string LifeStatusPlayer1 { get; set; }

  /// <summary> Life status player 2 </summary>
  public string LifeStatusPlayer2 { get; set; }

  /// <summary> Gana mode player 1 </summary>
  public string GanaPlayer1 { get; set; }

  /// <summary> Gana mode player 2 </summary>
  public string GanaPlayer2 { get; set; }

  /// <summary> Show Informations and HUD</summary>
  public string ShowInformationsAndHUD { get; set; }
}
