using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

/// <summary>The computer opponent: TKokiri in a single-player match, and each TInputProvider's keys in a set position.</summary>
[Collection("Engine")]
public class AITests
{
    static List<string> Fight(bool versus, params string[] commands)
    {
        return Play.Fight(versus, false, commands);
    }

    [Fact]
    public void InASinglePlayerMatchTheComputerWalksInAndHitsPlayerOne()
    {
        // The intro, then player one stands still while TKokiri, fed by TInput, plays player two.
        var lines = Fight(false, "wait 260", "wait 900");

        Assert.IsType<TKokiri>(TInput.Instance.playerTwoProvider);
        Assert.Contains(lines, l => l.StartsWith("P2: Sebastian") && l.Contains("Walking (Walk forward)"));
        Assert.Contains(lines, l => l.StartsWith("P2: Sebastian") && l.Contains(" Attacking ("));
        Assert.True(TBehaviour.PlayerLocal.CurrentState.Health < TBehaviour.PlayerLocal.MaxHealth);
    }

    static TInputProvider Make(string ai, TPlayer p) => ai switch
    {
        "TKokiri"        => new TKokiri(p),
        "TChickenAI"     => new TChickenAI(p),
        "TBaptistAI"     => new TBaptistAI(p),
        "TJoselitoAI"    => new TJoselitoAI(p),
        "TMatthewAI"     => new TMatthewAI(p),
        "THyruleAI"      => new THyruleAI(p),
        "TSimpleInputAI" => new TSimpleInputAI(p, TInputKeys.Down, "Duck"),
        "TFirstHitAI"    => new TFirstHitAI(p, TInputKeys.Down, "Duck"),
        "TBlockingAI"    => new TBlockingAI(p, TInputKeys.Down, "Duck"),
        "TMimickingAI"   => new TMimickingAI(p),
        _                => throw new System.ArgumentException(ai)
    };

    /// <summary>
    /// Player two (Sebastian, facing left at x 50) with player one 100 units away: standing still,
    /// walking in (D, right) or punching (J). Right is player two's backward.
    /// </summary>
    [Theory]
    [InlineData("TKokiri", "", TInputKeys.Right, TInputKeys.Right)]            // the opening gives space: backs off
    [InlineData("TChickenAI", "", TInputKeys.None, TInputKeys.Right)]          // within 200: runs away
    [InlineData("TMatthewAI", "", TInputKeys.None, TInputKeys.None)]           // no rules
    [InlineData("THyruleAI", "J", TInputKeys.Backward | TInputKeys.Right, TInputKeys.Backward | TInputKeys.Right)] // attacked: backs off
    [InlineData("TSimpleInputAI", "", TInputKeys.Down, TInputKeys.Down)]
    [InlineData("TFirstHitAI", "", TInputKeys.Down, TInputKeys.Down)]          // not hit yet: its keys only
    [InlineData("TBlockingAI", "", TInputKeys.Down, TInputKeys.Down)]
    [InlineData("TBlockingAI", "J", TInputKeys.Down | TInputKeys.OppositeToOpponent, TInputKeys.Down | TInputKeys.OppositeToOpponent)]
    [InlineData("TBaptistAI", "J", TInputKeys.None, TInputKeys.Right)]         // within 175 and attacked: blocks
    [InlineData("TJoselitoAI", "J", TInputKeys.None, TInputKeys.Backward)]     // within 180 and attacked: backward, unresolved
    [InlineData("TMimickingAI", "D", TInputKeys.Left | TInputKeys.TowardsTheOpponent, TInputKeys.Left | TInputKeys.TowardsTheOpponent)]
    public void EachProviderGivesTheKeysOfItsRulesInASetPosition(string ai, string p1Key, TInputKeys first, TInputKeys second)
    {
        Fight(true, "wait 260");
        TPlayer p2 = TBehaviour.PlayerRemote;
        Assert.Equal(100f, Mathf.Abs(p2.CurrentState.Position.x - TBehaviour.PlayerLocal.CurrentState.Position.x), 1f);
        if (p1Key != "")
        {
            var key = System.Enum.Parse<Key>(p1Key);
            EngineHost.PressKey(key);
            Host.Frames(2);
        }

        TInputProvider provider = Make(ai, p2);
        var keys = new[] { provider.ProvideKeys(), provider.ProvideKeys() };

        Assert.Equal(new[] { first, second }, keys);
    }

    [Fact]
    public void AnActionSequenceOfOneStepEndsAndTheRulesPickAgain()
    {
        Fight(true, "wait 260");
        var bot = new TKokiri(TBehaviour.PlayerRemote);
        var rule = new TActionSequenceRule { RawActions = new[] { "mov:1" } };
        rule.ParseActions();
        rule.Execute(bot);

        Assert.Equal(TInputKeys.Left, bot.ProvideKeys());   // mov:1: forward, to the left, for a frame
        Assert.Equal((TBaseAI.TBehaviourFunction)bot.FindBestRule, bot.Behaviour);
    }
}
