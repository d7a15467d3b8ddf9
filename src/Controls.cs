/// <summary>
/// Holds the text for each input, from the Weak, Strong, Alpha and Beta buttons and the four
/// directions to Taunt and Start, plus labels for two-button presses; each is a plain string
/// property that stays null until set.
/// </summary>
public class Controls
{
  /// <summary>Weak</summary>
  public string Weak { get; set; }
  /// <summary>Strong</summary>
  public string Strong { get; set; }
  /// <summary>Alpha</summary>
  public string Alpha { get; set; }
  /// <summary>Beta</summary>
  public string Beta { get; set; }
  /// <summary>Up</summary>
  public string Up { get; set; }
  /// <summary>Down</summary>
  public string Down { get; set; }
  /// <summary>Left</summary>
  public string Left { get; set; }
  /// <summary>Right</summary>
  public string Right { get; set; }
  /// <summary>Taunt</summary>
  public string Taunt { get; set; }


  /// <summary>Weak + Strong</summary>
  public string WeakPlusStrong { get; set; }
  /// <summary>Alpha + Beta</summary>
  public string AlphaPlusBeta { get; set; }
  /// <summary>Start</summary>
  public string Start { get; set; }
}
