using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

/// <summary>Gamepads in the menus and the fight, and the editor's tools, played from the example's scenes.</summary>
[Collection("Engine")]
public class GamepadEditorTests
{
    [Fact]
    public void AShanWanPadDrivesTheMenuAndEachPlayersPadItsFighter()
    {
        // The title: the pad (HID, vendor 0x2563) gets the ShanWan layout; its South opens the
        // menu and the hints show its buttons; the keyboard's S turns them back to keys.
        var lines = Play.Run("Startup", Play.NewPrefs(), "wait 185", "connect HID 0x2563", "pad1 South");
        Assert.Contains("gamepad 1: ShanWanGamepadHID", lines);
        Assert.IsType<ShanWanGamepadHID>(Gamepad.all[0]);
        Assert.Equal("screen: TitleModeSelect", lines.FindLast(l => l.StartsWith("screen:")));
        Assert.Equal("hud keys: joystick", lines.FindLast(l => l.StartsWith("hud keys:")));
        Assert.False(TInputDetector.LastIsKeyboard);

        lines = Play.More("S");
        Assert.Contains("hud keys: keyboard", lines);
        Assert.True(TInputDetector.LastIsKeyboard);

        lines = Play.More("pad1 DpadDown", "pad1 South", "wait 120");
        Assert.Contains("hud keys: joystick", lines);
        Assert.Equal("mode: Training", lines.FindLast(l => l.StartsWith("mode:")));
        Assert.Equal("screen: CharacterSelect", lines.FindLast(l => l.StartsWith("screen:")));

        // The fight: player one's pad is Gamepad.all[0], player two's Gamepad.all[1].
        lines = Play.Fight(true, false, "wait 260", "hold pad2 DpadLeft 10", "hold pad1 DpadRight 25", "pad1 South", "wait 30");

        Assert.Contains(lines, l => l.StartsWith("P2: Sebastian") && l.EndsWith("Walking (Walk forward)"));
        Assert.Contains(lines, l => l.StartsWith("P1: Nuno") && l.EndsWith("Attacking (Weak punch)"));
        Assert.True(TBehaviour.PlayerRemote.CurrentState.Health < TBehaviour.PlayerRemote.MaxHealth);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheEditorsKeysActOnlyInTheEditor(bool editor)
    {
        string prefs = Play.NewPrefs();
        Play.ChooseFight(true, false);
        Play.Run("Combat", prefs, editor, "wait 260");
        TPlayer p1 = TBehaviour.PlayerLocal;

        // Quote: every TDebugDraw overlay; F12: the definitions load again; R: power and elemental.
        var lines = Play.More("Quote", "F12", "R");

        Assert.Equal(editor, lines.Any(l => l.StartsWith("overlay: ") && l.Contains("HP: 1000 Power: 0")));
        Assert.Equal(editor, lines.Any(l => l.StartsWith("overlay boxes: ")));
        Assert.Equal(editor, lines.Contains("assets: loaded definitions 2, sprites 1, sounds 1"));
        Assert.Equal(editor, p1.CurrentState.Power == p1.MaxPower);
    }

    [Fact]
    public void TheCollidersOverlayDrawsEachFightersSolidBoxOnce()
    {
        string prefs = Play.NewPrefs();
        Play.ChooseFight(true, false);
        Play.Run("Combat", prefs, true, "wait 260");

        // Digit4: four vertices a box; the solid boxes (grey) as many as their outlines (black).
        Assert.Contains("overlay boxes: 8 #000000, 8 #7F7F7F, 8 #00007F", Play.More("Digit4"));
    }

    [Fact]
    public void TheSnapshotKeyKeepsBothFightersAndTheRestoreKeyPutsThemBack()
    {
        string prefs = Play.NewPrefs();
        Play.ChooseFight(true, false);
        Play.Run("Combat", prefs, true, "wait 260");
        TPlayer p1 = TBehaviour.PlayerLocal;
        float x    = p1.CurrentState.Position.x;

        Play.More("Z", "hold D 20", "wait 10");
        Assert.NotEqual(x, TBehaviour.PlayerLocal.CurrentState.Position.x);

        Play.More("C");
        Assert.Equal(x, TBehaviour.PlayerLocal.CurrentState.Position.x);
    }

    [Theory]
    [InlineData(0, new[] { 0, 1, 2, 3 })]
    [InlineData(2, new[] { 0, 2 })]
    public void TheSparkRecorderWritesEachFrameskipthFrameToItsFolder(int frameskip, int[] frames)
    {
        string folder = Path.Combine(Path.GetTempPath(), "spark-recorder-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Scenes.RecorderFolder = folder;
        Play.Run("SparkRecorder", Play.NewPrefs());
        UnityEngine.Object.FindObjectOfType<SparkRecorder>().Frameskip = frameskip;
        Play.More("wait 4");

        Assert.Equal(frames.Select(f => "B_001_" + f + ".png"), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        Directory.Delete(folder, true);
    }
}
