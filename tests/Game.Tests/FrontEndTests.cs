/*
 * Runs the front-end scenes through Play with fresh prefs and scripted commands (keys, waits,
 * clicks), then checks the printed lines such as scene, text, mode and screen, and a few static
 * values set by the menus.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>Boot, splash, language, title and menus, played from the example's scenes.</summary>
[Collection("Engine")]
public class FrontEndTests
{
    [Theory]
    [InlineData(0, "scene: EmailScreen")]
    [InlineData(1, "scene: Idiomas")]
    public void SplashPlaysItsSequencesThenGoesOnByTheEmailSetting(int emailSet, string next)
    {
        string prefs = Play.NewPrefs(new Dictionary<string, int> { ["EmailSet"] = emailSet });
        // EmailSet alone chooses where the splash goes next.
        var lines = Play.Run("SplashScreen", prefs, "wait 280");

        // The first three scene or logo lines must come in exactly this order.
        Assert.Equal(new[] { "scene: SplashScreen", "animation: Logo Logo", next },
                     lines.FindAll(l => l.StartsWith("scene:") || l.StartsWith("animation: Logo")).GetRange(0, 3));
        // An object tagged InputManager must exist once the splash has run.
        Assert.Equal(1, UnityEngine.GameObject.FindGameObjectWithTag("InputManager") == null ? 0 : 1);
    }

    [Fact]
    public void LanguageChoiceSetsTheLanguageAndFadesToTheTitle()
    {
        // D moves the choice to Portuguese before Enter confirms it.
        var lines = Play.Run("Idiomas", Play.NewPrefs(), "D", "Enter", "wait 100");

        Assert.Contains("text: legend = Português", lines);
        Assert.Equal(Languages.Portuguese, TVersusLoader.DefaultLanguage);
        Assert.Contains("screen: LanguageFadeOut", lines);
        Assert.Contains("scene: Startup", lines);
    }

    [Fact]
    public void TheChosenLanguageStaysCurrentInTheNextScene()
    {
        var lines = Play.Run("Idiomas", Play.NewPrefs(), "Enter", "wait 100");

        Assert.Contains("scene: Startup", lines);
        // Confirming without moving keeps English, and it is still the current locale after the
        // scene changes.
        Assert.Equal("English", TAssets.GetCurrentLocale().EnglishName);
    }

    [Theory]
    [InlineData(0, "mode: Versus")]
    [InlineData(1, "mode: Single player")]
    [InlineData(2, "mode: Training")]
    public void EachModeOfTheMenuReachesCharacterSelect(int downs, string mode)
    {
        // The wait lets the title finish before Enter opens the menu; each S moves one entry down
        // and J confirms.
        var lines = Play.Run("Startup", Play.NewPrefs(), "wait 185", "Enter");
        for (int i = 0; i < downs; i++)
            Play.More("S");
        lines.AddRange(Play.More("J", "wait 120"));

        // FindLast, since earlier mode and screen lines may come from the title.
        Assert.Equal(mode, lines.FindLast(l => l.StartsWith("mode:")));
        Assert.Equal("screen: CharacterSelect", lines.FindLast(l => l.StartsWith("screen:")));
    }

    [Fact]
    public void OptionsApplyTheChosenResolutionAndWindowMode()
    {
        Play.Run("Startup", Play.NewPrefs(), "wait 185", "Enter", "S", "S", "S", "J");
        var lines = Play.More("A", "S", "S", "J");

        Assert.Contains("display: 1280x720 Windowed", lines);
        Assert.Contains("text: resolutionText = 1280x720", lines);
    }

    [Fact]
    public void QuitAndTheSocialButtonsLeaveTheGame()
    {
        var lines = Play.Run("Startup", Play.NewPrefs(), "wait 185", "Enter", "W", "click Discord", "J");

        Assert.Contains("open url: https://discord.com/invite/example", lines);
        Assert.Contains("quit", lines);
    }
}
