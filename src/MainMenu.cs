/// <summary>
/// Translated names and one-line descriptions for each main menu entry.
/// </summary>
public class MainMenu
{
  /// <summary> Title in menu </summary>
  public string Title { get; set; }
  /// <summary>Arcade.</summary>
  public string Arcade { get; set; }
  /// <summary>Start your journey...</summary>
  public string ArcadeDescription { get; set; }
  /// <summary>Versus.</summary>
  public string Versus { get; set; }
  /// <summary>Fight with your friends...</summary>
  public string VersusDescription { get; set; }
  /// <summary>Story.</summary>
  public string Story { get; set; }
  /// <summary>Battle as Lord Aramaki...</summary>
  public string StoryDescription { get; set; }
  /// <summary>Online.</summary>
  public string Online { get; set; }
  /// <summary>Wait for rematch...</summary>
  public string OnlineDescription { get; set; }
  /// <summary>Mission.</summary>
  public string Mission { get; set; }
  /// <summary>Complete missions and...</summary>
  public string MissionDescription { get; set; }
  /// <summary>Training.</summary>
  public string Training { get; set; }
  /// <summary>Practice with...</summary>
  public string TrainingDescription { get; set; }
  /// <summary>Tutorial.</summary>
  public string Tutorial { get; set; }
  /// <summary>Learn everything about the...</summary>
  public string TutorialDescription { get; set; }
  /// <summary>Extras.</summary>
  public string Extras { get; set; }
  /// <summary>Extra content for those...</summary>
  public string ExtrasDescription { get; set; }
  /// <summary>Profile.</summary>
  public string Profile { get; set; }
  /// <summary>Check your save and…</summary>
  public string ProfileDescription { get; set; }
  /// <summary>Options.</summary>
  public string Settings { get; set; }
  /// <summary>Check the options.</summary>
  public string SettingsDescription { get; set; }
}
