/*
 * Checks that TAsset.FromJsonTxt turns JSON strings into balancing numbers, colours and shared
 * sound, spark and effect definitions. Before each test, the constructor clears the engine state,
 * gives it a fresh prefs file, finds the real Assets folder and loads its definitions, so lookups
 * by name succeed. Names that match no definition either create a new entry that later lookups
 * return, or leave a null slot.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// TAsset.FromJsonTxt with the converters of TConverters.cs, whose names resolve through the
/// definitions TAssets loads from the real Assets folder.
/// </summary>
[Collection("Engine")]
public class AssetTests
{
    /// <summary>
    /// Loads the JSON definitions of the real Assets folder the way the game does on start.
    /// </summary>
    public AssetTests()
    {
        EngineHost.Reset();
        // A new GUID per instance gives each test its own prefs file, so no saved values carry
        // over between tests.
        EngineHost.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "asset-tests-" + Guid.NewGuid() + ".prefs");

        string dir = AppContext.BaseDirectory;
        // Walks up from the test binary's directory to the first one that holds Assets/Resources;
        // if none is found, GetDirectoryName reaches null and Path.Combine throws.
        while (!Directory.Exists(Path.Combine(dir, "Assets", "Resources")))
            dir = Path.GetDirectoryName(dir);
        EngineHost.AssetsRoot = Path.Combine(dir, "Assets");

        // ExploreJsons must run before any FromJsonTxt call, since the converters resolve names
        // against what it loads.
        new GameObject("SystemComponents").AddComponent<TAssets>().ExploreJsons();
    }

    static void Same(Color expected, Color actual)
    {
        // Channels are compared to three decimals, so a value such as 0x30 / 255f need not match
        // bit for bit.
        Assert.Equal(expected.r, actual.r, 3);
        Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3);
        Assert.Equal(expected.a, actual.a, 3);
    }

    [Fact]
    public void GameParametersResolveTheirNamesThroughTheLoadedDefinitions()
    {
        TGameParameters game = TAssets.GetGameParameters();

        // "GANA_FILL_RATE" is a meta key listing balancing keys.
        Assert.Equal(new[] { 0.5f, 1f, 2f }, game.GanaEquilibrium_GanaFillRate);

        // "Clash" is the spark definition, whose own "Sounds" name the sound definition.
        TSparkParameters clash = Assert.Single(game.AttackClashSpark_3);
        // Assert.Same shows the field holds the registered definition object itself, not an equal
        // instance.
        Assert.Same(TAssets.GetSparkParameters("Clash"), clash);
        Assert.Equal(new[] { 5 }, clash.Sparks);
        Assert.Equal("SFX clash", Assert.Single(clash.Sounds).SoundClip);

        TEffectParameters flash = Assert.Single(game.CounterHitConfirmFlash);
        Assert.Equal(12, flash.Duration);
        Same(new Color(1f, 0x30 / 255f, 0x30 / 255f, 1f), flash.Colors[0]);
    }

    [Theory]
    [InlineData("\"DMG_WEAK\"", 40f)]
    [InlineData("\"0.25\"", 0.25f)]
    [InlineData("77", 77f)]
    [InlineData("\"NO_SUCH_KEY\"", 0f)]
    public void BalancingFloatReadsKeysAndNumbers(string token, float expected)
    {
        // The token is spliced in raw, so quoted keys, quoted numbers and bare numbers all reach
        // the same converter; an unknown key reads as 0.
        var box = TAsset.FromJsonTxt<TColliderAttack>("{\"DamageOnHit\":" + token + "}");

        Assert.Equal(expected, box.DamageOnHit);
    }

    [Theory]
    [InlineData("\"PAUSE_STRONG\"", 12)]
    [InlineData("\"MOD_HIGH\"", 1)]
    [InlineData("\"-2.9\"", -2)]
    public void BalancingIntTruncatesTheValue(string token, int expected)
    {
        // "-2.9" becoming -2 shows truncation toward zero: flooring would give -3.
        var box = TAsset.FromJsonTxt<TColliderAttack>("{\"PauseOnHit\":" + token + "}");

        Assert.Equal(expected, box.PauseOnHit);
    }

    [Theory]
    [InlineData("GANA_CLOSE_RUN", new[] { 0f, 1.5f, 3f })]
    [InlineData("DMG_WEAK, 0.5,GANA_FILL_FAST", new[] { 40f, 0.5f, 2f })]
    public void BalancingFloatArrayTakesAMetaKeyOrAListOfKeys(string text, float[] expected)
    {
        // The whole list is a single JSON string. Items are split on commas, and the spaces around
        // "0.5" are ignored.
        var game = TAsset.FromJsonTxt<TGameParameters>("{\"GanaCloseToOpponent_Walk\":\"" + text + "\"}");

        Assert.Equal(expected, game.GanaCloseToOpponent_Walk);
    }

    [Theory]
    [InlineData("#FF3030", 1f, 0x30 / 255f, 0x30 / 255f, 1f)]
    [InlineData("00FF0080", 0f, 1f, 0f, 0x80 / 255f)]
    [InlineData("#00F", 0f, 0f, 1f, 1f)]
    [InlineData("red", 1f, 0f, 0f, 1f)]
    public void ColoursReadTheHtmlForms(string text, float r, float g, float b, float a)
    {
        // A leading "white" entry puts the tested colour at index 1, which checks that list
        // parsing works past the first item.
        var list   = TAsset.FromJsonTxt<TEffectParameters>("{\"Colors\":\"white, " + text + "\"}");
        // Setting Color3 fills index 2 of Colors, which is what the last assertion reads.
        var single = TAsset.FromJsonTxt<TEffectParameters>("{\"Color3\":\"" + text + "\"}");

        Assert.Equal(2, list.Colors.Length);
        Same(Color.white, list.Colors[0]);
        Same(new Color(r, g, b, a), list.Colors[1]);
        Same(new Color(r, g, b, a), single.Colors[2]);
    }

    [Fact]
    public void SoundNamesResolveToDefinitionsOrBecomeClipNames()
    {
        var box = TAsset.FromJsonTxt<TColliderAttack>("{\"SoundOnHit\":\"HitStrong, SFX new-clip, Nuno shout\"}");

        Assert.Equal(3, box.SoundOnHit.Length);
        Assert.Same(TAssets.GetSoundParameters("HitStrong"), box.SoundOnHit[0]);
        Assert.Equal("SFX hit-strong", box.SoundOnHit[0].SoundClip);

        // An unknown name is its own clip, kept for later lookups; only non-SFX clips are voices.
        Assert.Equal("SFX new-clip", box.SoundOnHit[1].SoundClip);
        Assert.False(box.SoundOnHit[1].IsVoice);
        Assert.True(box.SoundOnHit[2].IsVoice);
        // The unknown clip name is now registered, so looking it up returns the very object made
        // during parsing.
        Assert.Same(box.SoundOnHit[1], TAssets.GetSoundParameters("SFX new-clip"));
    }

    [Fact]
    public void SparkNamesResolveToDefinitionsOrIdsOrNothing()
    {
        var box = TAsset.FromJsonTxt<TColliderAttack>("{\"SparkOnHit\":\"HitStrong, 42, NoSuchSpark\"}");

        Assert.Equal(3, box.SparkOnHit.Length);
        Assert.Same(TAssets.GetSparkParameters("HitStrong"), box.SparkOnHit[0]);
        Assert.Equal(new[] { 2 }, box.SparkOnHit[0].Sparks);
        Assert.Equal(new[] { 42 }, box.SparkOnHit[1].Sparks);
        // A numeric name becomes a spark with that id, registered under its text "42".
        Assert.Same(box.SparkOnHit[1], TAssets.GetSparkParameters("42"));
        Assert.Null(box.SparkOnHit[2]);
    }

    [Fact]
    public void PaletteEffectNamesResolveToDefinitionsOrNothing()
    {
        var game = TAsset.FromJsonTxt<TGameParameters>("{\"GuardMissFlash\":\"GuardMissFlash, NoSuchFlash\"}");

        Assert.Equal(2, game.GuardMissFlash.Length);
        Assert.Equal("GuardMissFlash", game.GuardMissFlash[0].Name);
        Same(new Color(1f, 1f, 0x40 / 255f, 1f), game.GuardMissFlash[0].Colors[0]);
        // An unknown effect name keeps its slot as null, so the array length matches the number of
        // names.
        Assert.Null(game.GuardMissFlash[1]);
    }
}
