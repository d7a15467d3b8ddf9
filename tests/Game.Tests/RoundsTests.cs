using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Rounds and the HUD, played from the example's "Combat" scene: the banners' animators call
/// BraveryHUD back through EventCaller as the scene's animation events do.
/// </summary>
[Collection("Engine")]
public class RoundsTests
{
    static BraveryHUD Hud => BraveryHUD.Instance;

    /// <summary>Loads the fight, Nuno against Sebastian on Nuno's stage, and plays it to round one's "Fight".</summary>
    static StringWriter StartFight()
    {
        Play.Fight(true, false);
        Assert.True(Until(() => Hud.currentStatus == BraveryHUD.CurrentStatus.Fighting, 400));
        var output = new StringWriter();
        Host.Output = output;
        return output;
    }

    /// <summary>Steps frames until the condition holds, at most max frames.</summary>
    static bool Until(Func<bool> done, int max)
    {
        for (int i = 0; i < max && !done(); i++)
            Host.Frames(1);
        return done();
    }

    static string[] Lines(StringWriter output) => output.ToString().Split('\n', StringSplitOptions.TrimEntries);

    /// <summary>Player one walks in and punches (J) a player two left on 1 health: the game's own hit takes the rest.</summary>
    static void KnockOutPlayerTwo()
    {
        TBehaviour.PlayerRemote.CurrentState.Health = 1;
        Host.Command("hold D 35");
        Host.Command("J");
        Assert.True(Until(() => Hud.currentStatus == BraveryHUD.CurrentStatus.KO, 60));
    }

    [Fact]
    public void TwoKnockoutsWinTheMatchTheLoserTurnsGreyAndARematchStartsAgainFromRoundOne()
    {
        StringWriter output = StartFight();
        TPlayer p1 = TBehaviour.PlayerLocal;
        TPlayer p2 = TBehaviour.PlayerRemote;

        // Round one: the KO banner, then its end (KOAnnoucementEnd) scores it, then the next round.
        KnockOutPlayerTwo();
        Assert.True(Until(() => Hud.currentStatus == BraveryHUD.CurrentStatus.Fighting, 1500));
        Assert.Equal(1, Hud.CurrentRound);
        Assert.True(Hud.p1VictoryRound1.activeSelf);
        Assert.False(Hud.p1VictoryRound2.activeSelf || Hud.p2VictoryRound1.activeSelf);
        Assert.Equal(p2.MaxHealth, p2.CurrentState.Health);
        Assert.Equal(new Vector2(TVersusLoader.PlayerOneStartPosX, -323), p1.CurrentState.Position);
        Assert.Equal(new Vector2(TVersusLoader.PlayerTwoStartPosX, -323), p2.CurrentState.Position);
        string[] lines = Lines(output);
        string[] banners = lines.Where(l => l.StartsWith("banners: ")).ToArray();
        Assert.Equal(new[] { "banners: KO", "banners: (none)", "banners: Perfect", "banners: Player 1 wins", "banners: (none)", "banners: Round 2", "banners: (none)" }, banners);
        Assert.Contains("sound: round 2", lines);

        // Round two: the second victory goes to the winner screen.
        KnockOutPlayerTwo();
        Assert.True(Until(() => Hud.finishedWinnerScreenStartup, 1500));
        Assert.Equal(BraveryHUD.CurrentStatus.WinnerScreen, Hud.currentStatus);
        Assert.Same(TAssets.GetAnimationSprite("Nuno", 0, 8), Hud.WinnerPortrait.sprite);
        Assert.Same(TAssets.GetAnimationSprite("Sebastian", 0, 7), Hud.LoserPortrait.sprite);
        Assert.NotNull(Hud.LoserPortrait.sprite);
        Assert.Same(TAssets.GetPalettes("Sebastian")[5].Palette, Hud.LoserPortrait.material.GetTexture("_Palette"));
        Assert.Same(TAssets.GetPalettes("Nuno")[TVersusLoader.PlayerOnePaletteIndex].Palette, Hud.WinnerPortrait.material.GetTexture("_Palette"));
        Assert.Contains("text: winnerPhrase = I WON'T GIVE UP UNTIL I DESTROY THOSE DAMN HOUNDS!", Lines(output));

        // Rematch (the weak kick) takes both players: the first alone stays on the winner screen.
        Host.Command("K");
        Host.Command("wait 5");
        Assert.Equal(BraveryHUD.CurrentStatus.WinnerScreen, Hud.currentStatus);
        BraveryHUD first = Hud;
        Host.Command("Numpad2");
        Host.Command("wait 2");
        Assert.NotSame(first, Hud);
        Assert.Equal(0, Hud.CurrentRound);
        Assert.False(Hud.p1VictoryRound1.activeSelf);
        Assert.Contains("scene: Combat", Lines(output));
    }

    [Fact]
    public void PlayerOnesPortraitsTakeItsPaletteWithoutWritingItIntoTheSharedCharactersMaterial()
    {
        StartFight();
        Texture palette = TBehaviour.PlayerLocal.Palette.Palette;

        Assert.Same(palette, Hud.p1PortraitImage.material.GetTexture("_Palette"));
        Assert.Same(palette, Hud.p1AngryImage.material.GetTexture("_Palette"));
        Assert.Null(TDefaults.Instance.CharactersMaterial.GetTexture("_Palette"));
    }

    [Fact]
    public void WhenTheClockRunsOutTheInputIsHeldTheLeaderWinsTheRoundAndTheNextStartsAt99()
    {
        StringWriter output = StartFight();
        TPlayer p1 = TBehaviour.PlayerLocal;
        TPlayer p2 = TBehaviour.PlayerRemote;
        Assert.Same(Hud.clockFont[9], Hud.combatClockLeft.sprite);

        // Two seconds left and player one ahead; player two walks on as the clock ends.
        p2.CurrentState.Health = 700;
        Hud.roundTime = 2;
        Host.Command("wait 30");
        Assert.Same(Hud.clockFont[0], Hud.combatClockLeft.sprite);
        Assert.Same(Hud.clockFont[1], Hud.combatClockRight.sprite);
        Host.Command("hold RightArrow 60");
        Assert.Equal(BraveryHUD.CurrentStatus.TimeOver, Hud.currentStatus);
        Assert.Same(Hud.clockFont[0], Hud.combatClockRight.sprite);
        Assert.True(Hud.TimeOver.activeSelf);
        // 700 and 710: the winner's and the loser's time-over animations (TPlayer.TimeOverWinner, TimeOverLoser).
        Assert.Equal(700, p1.CurrentAnimationId);
        Assert.Equal(710, p2.CurrentAnimationId);
        Assert.Equal(1f, Time.timeScale);

        // The time-over banner's end scores the round; then the round's winner, then round two.
        Assert.True(Until(() => Hud.Win.activeSelf, 400));
        Assert.Same(Hud.WinnerNumbers[0], Hud.WinnerPlayer.sprite);
        Assert.True(Hud.p1VictoryRound1.activeSelf);
        Assert.False(Hud.p2VictoryRound1.activeSelf);
        Assert.True(Until(() => Hud.currentStatus == BraveryHUD.CurrentStatus.RoundAnnounce, 400));
        Assert.Equal(1, Hud.CurrentRound);
        Assert.Equal(99f, Hud.roundTime);
        Assert.Equal(p2.MaxHealth, p2.CurrentState.Health);
        Assert.Contains(Lines(output), l => l == "fight: round 2, clock 99, RoundAnnounce");
    }

    /// <summary>
    /// The round's result at its end (here a time over): the fighter with more health scores, a
    /// winner at full health gets the Perfect banner first, equal health is a draw that scores for both.
    /// </summary>
    [Theory]
    [InlineData(1000, 400, "Perfect|Player 1 wins", true, false)]
    [InlineData(300, 700, "Player 2 wins", false, true)]
    [InlineData(500, 500, "Draw", true, true)]
    public void TheRoundGoesToTheFighterWithMoreHealthPerfectAtFullHealthAndEqualHealthIsADrawForBoth(
        float p1Health, float p2Health, string shown, bool p1Scores, bool p2Scores)
    {
        StringWriter output = StartFight();
        TBehaviour.PlayerLocal.CurrentState.Health  = p1Health;
        TBehaviour.PlayerRemote.CurrentState.Health = p2Health;
        Hud.roundTime = 0.5f;

        Assert.True(Until(() => Hud.Win.activeSelf || Hud.Draw.activeSelf, 700));
        Host.Command("wait 1");
        string[] banners = Lines(output).Where(l => l.StartsWith("banners: ") && l != "banners: (none)" && l != "banners: Time Over")
                                        .Select(l => l.Substring("banners: ".Length)).ToArray();
        Assert.Equal(shown.Split('|'), banners);
        Assert.Equal(p1Scores, Hud.p1VictoryRound1.activeSelf);
        Assert.Equal(p2Scores, Hud.p2VictoryRound1.activeSelf);
        Assert.Equal(1, Hud.CurrentRound);
    }
}
