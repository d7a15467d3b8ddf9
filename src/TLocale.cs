/*
 * Holds a locale's user-facing text as one object per screen or panel, from the title and menus
 * through the HUD and training options. Two dictionaries cover character classes and stage names.
 * It has no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class TLocale : TAsset
{
    /// <summary>
    /// Two names for the locale itself, kept as plain strings.
    /// </summary>
    public string EnglishName { get; set; }
    public string NaturalName { get; set; }
    public Common Common { get; set; }
    public Controls Controls { get; set; }
    public TitleScreen TitleScreen { get; set; }
    public AlphaScreen AlphaScreen { get; set; }
    public MainMenu MainMenu { get; set; }
    public OptionsScreen OptionsScreen { get; set; }
    public InputConfigurationScreen InputConfigurationScreen { get; set; }
    public CharacterSelectionScreen CharacterSelectionScreen { get; set; }
    public StageSelectScreen StageSelectScreen { get; set; }
    public PreMatchVersusScreen PreMatchVersusScreen { get; set; }
    public PostMatchVersusScreen PostMatchVersusScreen { get; set; }
    public HUD HUD { get; set; }
    public PauseMenu PauseMenu { get; set; }
    public PauseMenuCommandList PauseMenuCommandList { get; set; }
    public TrainingPauseMenu TrainingPauseMenu { get; set; }
    public TrainingHUDInformations TrainingHUDInformations { get; set; }
    public TrainingPositionStates TrainingPositionStates { get; set; }
    public TrainingResetToDefaultStates TrainingResetToDefaultStates { get; set; }
    public TrainingActionStates TrainingActionStates { get; set; }
    public TrainingDefenseStates TrainingDefenseStates { get; set; }
    public TrainingRecordCPUActionsStates TrainingRecordCPUActionsStates { get; set; }
    public TrainingPlayerLifeStates TrainingPlayerLifeStates { get; set; }
    public TrainingPlayerGanaStates TrainingPlayerGanaStates { get; set; }
    /// <summary>
    /// Keyed lookups. Indexing a missing key throws KeyNotFoundException, so callers that use the
    /// indexer need every key present.
    /// </summary>
    public Dictionary<string, string> CharacterClasses { get; set; }
    public Dictionary<string, string> StageNames { get; set; }
}
