/*
 * Drives the "Combat" scene through Play with typed commands and checks both the printed lines and
 * the live game state for the pause and training menus. Each test starts a fresh fight, then
 * continues the same running game with Play.More, so each later call acts on whatever state the
 * earlier commands left. Escape opens and closes the pause menu, S moves the cursor down, J
 * confirms and K backs out.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>The pause menu (Start: Escape for player one) and the training menu, played from the example's "Combat" scene.</summary>
[Collection("Engine")]
public class PauseTrainingTests
{
    static List<string> Fight(bool training, params string[] commands)
    {
        // Versus is always false here, so player two is never a second human.
        return Play.Fight(false, training, commands);
    }

    [Fact]
    public void StartPausesTheMatchAndTheComputerAndStartAgainResumesIt()
    {
        Fight(false, "wait 300");
        var paused = Play.More("Escape", "wait 3");
        // Clock and player two's x are taken just after pausing, so the 120 paused frames below
        // must leave both unchanged.
        float clock = BraveryHUD.Instance.roundTime;
        var p2x = TBehaviour.PlayerRemote.CurrentState.Position.x;
        var still = Play.More("S", "wait 120");

        Assert.Contains("pause: menu, cursor on Command list", paused);
        Assert.Contains("pause: menu, cursor on Input configuration", still);
        Assert.Equal(clock, BraveryHUD.Instance.roundTime);
        Assert.Equal(p2x, TBehaviour.PlayerRemote.CurrentState.Position.x);

        var resumed = Play.More("Escape", "wait 60");
        Assert.Contains("pause: closed", resumed);
        Assert.Equal(BraveryHUD.CurrentStatus.Fighting, BraveryHUD.Instance.currentStatus);
        // A strictly lower clock after 60 resumed frames shows that time runs again.
        Assert.True(BraveryHUD.Instance.roundTime < clock);
    }

    [Fact]
    public void LightKickLeavesTheInputConfiguration()
    {
        Fight(false, "wait 300", "Escape", "wait 3", "S");
        var settings = Play.More("J");
        var back     = Play.More("K");

        Assert.Contains("pause: input configuration", settings);
        Assert.Contains("pause: menu, cursor on Input configuration", back);
    }

    [Fact]
    public void TheMainMenuEntryAsksFirstAndYesGoesToTheTitle()
    {
        // Two S steps move the cursor from Command list past Input configuration to Main menu.
        Fight(false, "wait 300", "Escape", "wait 3", "S", "S");
        var asked = Play.More("J");
        // D moves the question's cursor from No to Yes, and J confirms it; the 70 frames let the
        // title scene load.
        var back  = Play.More("K", "J", "D", "J", "wait 70");

        Assert.Contains("pause: menu, cursor on Main menu; go to the main menu? cursor on No", asked);
        Assert.Contains("pause: menu, cursor on Main menu; go to the main menu? cursor on Yes", back);
        Assert.Contains("scene: Startup", back);
    }

    /// <summary>
    /// In training the clock never runs, and the dummy option (Controller at first; left steps
    /// down the list: Block, Crouch, ...) is what player two does.
    /// </summary>
    [Fact]
    public void TheTrainingDummyCrouchesOnCrouchAndFightsOnAI()
    {
        var lines = Fight(true, "wait 300");
        Assert.Contains("fight: round 1, clock inf, Fighting", lines);

        // Two left steps from Controller pass Block and land on Crouch.
        var crouch = Play.More("Escape", "wait 3", "A", "A", "Escape", "wait 30");
        Assert.Contains("text: trainingDummyState = Crouch", crouch);
        Assert.Contains(crouch, l => l.StartsWith("P2: Sebastian") && l.Contains("Ducking"));

        // AI: four more steps to the left (Jump, Stand, Mirror, AI).
        var ai = Play.More("Escape", "wait 3", "A", "A", "A", "A", "Escape", "wait 200");
        Assert.Contains("text: trainingDummyState = AI", ai);
        Assert.IsType<TKokiri>(TInput.Instance.playerTwoProvider);
        Assert.Contains(ai, l => l.StartsWith("P2: Sebastian") && l.Contains("Walking"));
        // After 200 frames of fighting the clock still reads 99, since training's clock is
        // infinite.
        Assert.Equal(99f, BraveryHUD.Instance.roundTime);
    }
}
