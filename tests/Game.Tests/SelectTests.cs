using System;
using System.Collections.Generic;
using Xunit;

/// <summary>Character select, key configuration and stage select, played from the example's scenes.</summary>
[Collection("Engine")]
public class SelectTests
{
    /// <summary>
    /// From the title to character select in the mode downs steps down the menu (0 versus, 1 single
    /// player), confirmed with Enter, which no rebinding moves.
    /// </summary>
    static List<string> CharacterSelect(string prefs, int downs = 0)
    {
        var lines = Play.Run("Startup", prefs, "wait 185", "Enter");
        for (int i = 0; i < downs; i++)
            lines.AddRange(Play.More("S"));
        lines.AddRange(Play.More("Enter", "wait 120"));
        return lines;
    }

    /// <summary>Player one's keyboard settings: details (Tab), then settings (left Alt), keys that no rebinding moves.</summary>
    static List<string> KeyboardSettings(string prefs)
    {
        var lines = CharacterSelect(prefs);
        lines.AddRange(Play.More("Tab", "LeftAlt"));
        return lines;
    }

    [Fact]
    public void BothPlayersPickAFighterAndPaletteAndStageSelectGetsTheChoice()
    {
        CharacterSelect(Play.NewPrefs());
        // Player one: Nuno, back, Nuno again, palette 1. Player two: the random cell, palette 0.
        var lines = Play.More("J", "K", "J", "D", "J", "DownArrow", "RightArrow", "RightArrow", "Numpad1", "Numpad1");

        Assert.Contains("select: P1 SelectCharacter, P2 SelectCharacter", lines);
        Assert.Contains("select: P1 Done palette 1, P2 Done palette 0", lines);
        Assert.Equal("screen: StageSelect", lines.FindLast(l => l.StartsWith("screen:")));
        Assert.Equal(("Nuno", 1, 0), (TVersusLoader.DefaultPlayerOneCharacter, TVersusLoader.PlayerOnePaletteIndex, TVersusLoader.PlayerTwoPaletteIndex));
        Assert.Contains(TVersusLoader.DefaultPlayerTwoCharacter, new[] { "Nuno", "Sebastian" });
    }

    [Fact]
    public void InSinglePlayerPlayerOnePicksTheOpponentAndCannotTakeItsOwnPalette()
    {
        CharacterSelect(Play.NewPrefs(), 1);
        // Nuno with palette 0; then the opponent: Nuno with palette 0 is refused, palette 1 taken.
        var lines = Play.More("J", "J", "J", "J", "D", "J");

        Assert.Contains("sound: cursor-error", lines);
        Assert.Equal("screen: StageSelect", lines.FindLast(l => l.StartsWith("screen:")));
        Assert.Equal(("Nuno", "Nuno", 0, 1), (TVersusLoader.DefaultPlayerOneCharacter, TVersusLoader.DefaultPlayerTwoCharacter,
                                              TVersusLoader.PlayerOnePaletteIndex, TVersusLoader.PlayerTwoPaletteIndex));
    }

    [Theory]
    [InlineData(false, 4, "I", "LightPunch", "HeavyKick", "J")]
    [InlineData(false, 7, "J", "HeavyKick", "LightPunch", "I")]
    [InlineData(false, 0, "S", "Up", "Down", "W")]
    [InlineData(false, 5, "K", "HeavyPunch", "LightKick", "U")]
    [InlineData(true, 4, "I", "LightPunch", "HeavyKick", "J")]
    public void TheActionThatLosesItsKeyGetsTheOldOne(bool pauseMenu, int row, string key, string action, string loser, string oldKey)
    {
        string prefs = Play.NewPrefs();
        if (pauseMenu)
        {
            Play.ChooseFight(true, false);
            // Start (Escape) pauses; the second option is the input configuration.
            Play.Run("Combat", prefs, "wait 260", "Escape", "wait 5", "S", "J");
        }
        else
        {
            KeyboardSettings(prefs);
        }
        for (int i = 0; i < row; i++)
            Play.More("S");
        // Keyboard capture starts on light punch.
        var lines = Play.More("J", key);
        if (pauseMenu)
            Play.More("Escape"); // Start resumes the fight.

        string panel = pauseMenu ? "" : "0";
        Assert.Contains($"text: pl{action}Key{panel} = {key}", lines);
        Assert.Contains($"text: pl{loser}Key{panel} = {oldKey}", lines);
    }

    [Fact]
    public void EnterStartsKeyboardCaptureAsLightPunchDoes()
    {
        KeyboardSettings(Play.NewPrefs());
        var lines = Play.More("S", "S", "S", "S", "Enter", "I");

        Assert.Contains("text: plLightPunchKey0 = I", lines);
    }

    [Fact]
    public void InThePauseMenuThePadActionThatLosesItsButtonGetsTheOldOne()
    {
        // Input configuration, down to light punch; the pad's A starts the capture.
        Play.Fight(true, false, "wait 260", "Escape", "wait 5", "S", "J", "S", "S", "S", "S");
        var lines = Play.More("pad1 South", "pad1 North");

        Assert.Contains("text: plLightPunchKey = North", lines);
        Assert.Contains("text: plHeavyKickKey = South", lines);
    }

    [Fact]
    public void RebindingsAreSavedAndShownAgainAfterARestartUntilReset()
    {
        string prefs = Play.NewPrefs();
        KeyboardSettings(prefs);
        // Light punch takes I (heavy kick's); with the pad's A, heavy kick takes South (light punch's).
        Play.More("S", "S", "S", "S", "J", "I", "S", "S", "S", "pad1 South", "pad1 South");

        Play.NewProcess();
        var keyboard = KeyboardSettings(prefs);
        var pad      = Play.More("A");
        // Down to the last row, Reset (vibration's row is skipped: the pads here cannot vibrate).
        var reset    = Play.More("S", "S", "S", "S", "S", "S", "S", "S", "S", "S", "S", "Enter", "wait 1");

        Assert.Contains("text: plLightPunchKey0 = I", keyboard);
        Assert.Contains("text: plHeavyKickKey0 = J", keyboard);
        Assert.Contains("text: plSettingsTitle0 = Controller", pad);
        Assert.Contains("text: plLightPunchKey0 = North", pad);
        Assert.Contains("text: plHeavyKickKey0 = South", pad);
        Assert.Contains("P1 settings: Reset", reset);
        Assert.Contains("text: plLightPunchKey0 = South", reset);
        Assert.Contains("text: plHeavyKickKey0 = North", reset);
    }

    [Fact]
    public void ResetBringsBackTheDefaultCombos()
    {
        KeyboardSettings(Play.NewPrefs());
        // Up twice to the shortcuts; up three times to the breaker's combo, one step on; back, Reset, the shortcuts again.
        var changed = Play.More("W", "W", "J", "W", "W", "W", "D");
        var reset   = Play.More("K", "S", "Enter", "W", "J", "wait 1");

        Assert.Contains("text: plBreakerKey0 = 3 + 4", changed);
        Assert.Contains("text: plBreakerKey0 = 2 + 4", reset);
        Assert.Equal(9, KeybindManager.Instance.p1.Combo9);
    }

    [Theory]
    [InlineData(0, "Porto City - Portugal", "Nuno")]
    [InlineData(1, "Glasgow - Scotland", "Sebastian")]
    [InlineData(2, "Training Stage", "Training")]
    [InlineData(3, "???", null)]
    public void TheChosenStageLeadsThroughTheVersusScreenToCombat(int rights, string name, string scenario)
    {
        CharacterSelect(Play.NewPrefs());
        Play.More("J", "J", "RightArrow", "RightArrow", "RightArrow", "DownArrow", "Numpad1", "Numpad1");
        for (int i = 0; i < rights; i++)
            Play.More("D");
        // A full turn ends on the chosen stage, and shows its name.
        var named = Play.More("D", "D", "D", "D");
        var lines = Play.More("J", "wait 600");

        Assert.Equal("text: stageName = " + name, named.FindLast(l => l.StartsWith("text: stageName")));
        Assert.Equal(new[] { "screen: Versus", "scene: Combat" }, lines.FindAll(l => l == "screen: Versus" || l.StartsWith("scene:")).ToArray());
        Assert.Contains(TVersusLoader.DefaultScenario, scenario == null ? new[] { "Nuno", "Sebastian", "Training" } : new[] { scenario });
        Assert.Equal(("Nuno", "Sebastian"), (TVersusLoader.DefaultPlayerOneCharacter, TVersusLoader.DefaultPlayerTwoCharacter));
    }

    [Fact]
    public void BackFromStageSelectReturnsToCharacterSelect()
    {
        CharacterSelect(Play.NewPrefs());
        var lines = Play.More("J", "J", "RightArrow", "RightArrow", "RightArrow", "DownArrow", "Numpad1", "Numpad1", "K", "wait 1");

        Assert.Equal("screen: CharacterSelect", lines.FindLast(l => l.StartsWith("screen:")));
        Assert.Equal("select: P1 SelectCharacter, P2 SelectCharacter", lines.FindLast(l => l.StartsWith("select:")));
    }
}
