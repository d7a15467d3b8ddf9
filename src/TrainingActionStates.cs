/// <summary>
/// Translated choices for the training dummy's action, then CPU levels and player control.
/// </summary>
public class TrainingActionStates
{
  /// <summary> Standing </summary>
  public string Standing { get; set; }

  /// <summary> Ducking </summary>
  public string Ducking { get; set; }

  /// <summary> Walking forward </summary>
  public string WalkingForward { get; set; }

  /// <summary> Walking backwards </summary>
  public string WalkingBackwards { get; set; }

  /// <summary> Dash forward </summary>
  public string DashForward { get; set; }

  /// <summary> Dash backwards </summary>
  public string DashBackwards { get; set; }

  /// <summary> Sprinting</summary>
  public string Sprinting { get; set; }

  /// <summary> Jumping </summary>
  public string Jumping { get; set; }

  /// <summary> Jumping low </summary>
  public string JumpingLow { get; set; }

  /// <summary> Jumping high </summary>
  public string JumpingHigh { get; set; }

  /// <summary> Jumping forward </summary>
  public string JumpingForward { get; set; }

  /// <summary> Jumping low forward</summary>
  public string JumpingLowForward { get; set; }

  /// <summary> Jumping high forawrd </summary>
  public string JumpingHighForward { get; set; }

  /// <summary> Jumping backwards </summary>
  public string JumpingBackwards { get; set; }

  /// <summary> Jumping low backwards </summary>
  public string JumpingLowBackwards { get; set; }

  /// <summary> Jumping high backwards </summary>
  public string JumpingHighBackwards { get; set; }

  // CPU Controls

  /// <summary> CPU Level 1 </summary>
  public string CPUControlLevel1 { get; set; }

  /// <summary> CPU Level 2 </summary>
  public string CPUControlLevel2 { get; set; }

  /// <summary> CPU Level 3 </summary>
  public string CPUControlLevel3 { get; set; }

  /// <summary> CPU Level 4 </summary>
  public string CPUControlLevel4 { get; set; }

  /// <summary> CPU Level 5 </summary>
  public string CPUControlLevel5 { get; set; }

  /// <summary> Player control </summary>
  public string PlayerControl { get; set; }
}
