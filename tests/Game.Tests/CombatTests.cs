using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

/// <summary>The fight, played from the example's "Combat" scene with the default keys.</summary>
[Collection("Engine")]
public class CombatTests
{
    [Fact]
    public void AWeakPunchFromCloseTakesTheOtherFightersHealthThroughTCollision()
    {
        // The intro and the round announcement, then player one walks in (D) to punch range.
        Play.Fight(true, false, "wait 260", "hold D 35");
        TPlayer p1 = TBehaviour.PlayerLocal;
        TPlayer p2 = TBehaviour.PlayerRemote;
        Assert.Equal(BraveryHUD.CurrentStatus.Fighting, BraveryHUD.Instance.currentStatus);
        Assert.Equal(p2.MaxHealth, p2.CurrentState.Health);

        // J: the weak punch. Each frame's hits are kept until TCollision's next pass.
        var output = new StringWriter();
        Host.Output = output;
        EngineHost.PressKey(Key.J);
        Host.Frames(1);
        EngineHost.ReleaseKey(Key.J);
        bool registered = false;
        for (int i = 0; i < 30 && p2.CurrentState.Health == p2.MaxHealth; i++)
        {
            Host.Frames(1);
            registered |= p2.CurrentState2.Collisions.Any(hit => hit.IsTheReceiver && hit.IsDamage && hit.A.Owner == p1);
        }
        Host.Frames(10);

        Assert.True(registered);
        Assert.True(p2.CurrentState.Health < p2.MaxHealth);
        Assert.Equal(p1.MaxHealth, p1.CurrentState.Health);
        Assert.Contains(output.ToString().Split('\n'), l => l.StartsWith("P2: Sebastian health " + p2.CurrentState.Health) && l.Contains("TakingDamage"));
    }

    [Fact]
    public void TheRushPunchJugglesAFighterLaunchedByAStrongKick()
    {
        // Player one walks in and kicks strong (I); as player two flies, the rush punch (down, down-forward, forward + J).
        Play.Fight(true, false, "wait 260", "hold D 35", "I", "wait 16");
        TPlayer p2 = TBehaviour.PlayerRemote;
        float launched = p2.CurrentState.Health;
        Play.More("S", "S+D", "D+J", "wait 10");

        Assert.True(p2.IsTakingDamageOnAir);
        Assert.True(p2.CurrentState.Health < launched);
        Assert.Equal(p2.MaxJuggle - 5, p2.CurrentState.Juggle);
    }

    [Fact]
    public void AnAirKickLandsInTheFramesOfAGrabThatMissesTheJumpingFighter()
    {
        // Player one jumps in (W+D) and kicks (K) as it comes down; player two's grab reaches it
        // in the air, where a grab does not take, and the kick lands before the grab's box ends.
        Play.Fight(true, false, "wait 260", "hold D 30", "W+D", "wait 45", "K", "Numpad1+Numpad2", "wait 3");
        TPlayer p2 = TBehaviour.PlayerRemote;

        Assert.True(p2.CurrentState.Health < p2.MaxHealth);
    }

    [Fact]
    public void AStrongKickThatMeetsAStrongPunchIsACounter()
    {
        // Player two kicks strong (Numpad5) and player one punches strong (U) into it.
        var lines = Play.Fight(true, false, "wait 260", "hold D 35", "Numpad5", "U", "wait 20");

        Assert.Contains("sound: counter", lines);
        Assert.Contains(lines, l => l.StartsWith("P2 HUD") && l.EndsWith("alert Counter!"));
        Assert.True(TBehaviour.PlayerLocal.CurrentState.Health < TBehaviour.PlayerLocal.MaxHealth);
    }

    [Fact]
    public void AVoiceOfLowerPriorityLeavesTheOneSpeaking()
    {
        Play.Fight(true, false, "wait 260");
        TPlayer p1 = TBehaviour.PlayerLocal;
        TSounds.CreateSounds(p1, new[] { TAssets.GetSoundParameters("Nuno_KO"), TAssets.GetSoundParameters("Nuno_Attack") });

        Assert.Equal("ko", p1.Voice.Source.clip.name);
    }

    [Fact]
    public void ASoundOnAChannelPlaysOnceTheLastOneThereHasEnded()
    {
        Play.Fight(true, false, "wait 260");
        TSounds.CreateSounds(TBehaviour.PlayerLocal, new[] { new TSoundParameters("SFX block") { Channel = 1 } });
        Play.More("wait 120");
        TSounds.CreateSounds(TBehaviour.PlayerLocal, new[] { new TSoundParameters("SFX clash") { Channel = 1 } });

        Assert.True(TSounds.Instance.LivingSounds.Last().Source.isPlaying);
    }
}
