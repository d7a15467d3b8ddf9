using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// The fight: the stages, the two fighters set up by TVersusLoader from the menu choice, the
    /// systems that step them (TPlayerSystem, TCollision, TCamera, TSparks and TSounds with their pools,
    /// TAISelector, the debug overlays TDebugDraw and TGL) and the HUD with its announcers.
    /// </summary>
    static void Combat()
    {
        Common();

        var playerOne = Fighter("Player One", -50f);
        var playerTwo = Fighter("Player Two", 50f);
        var loader = Add<TVersusLoader>("VersusLoader");
        loader.playerOne = playerOne;
        loader.playerTwo = playerTwo;

        var parallax = new List<StageParallax>();
        Stages stages = StageSet(parallax);

        var camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        camera.orthographicSize = TCamera.MinOrthographicSize;
        var tcamera = camera.gameObject.AddComponent<TCamera>();
        tcamera.limits   = new Vector2(TScene.LeftWall + tcamera.wallBounceLimit, TScene.RightWall - tcamera.wallBounceLimit);
        tcamera.parallax = parallax.ToArray();

        var systems = Object("CombatSystems");
        systems.AddComponent<TPlayerSystem>();
        systems.AddComponent<TCollision>();
        systems.AddComponent<TSparks>();
        systems.AddComponent<TSounds>();
        Add<TSparkPool>("SparkPool");
        Add<TSoundPool>("SoundPool");
        systems.AddComponent<TAISelector>();
        systems.AddComponent<TGL>();
        systems.AddComponent<TDebugDraw>();

        Hud(stages);
        Watch();
    }

    /// <summary>A fighter as the scene holds it: its placeholder sprite goes when InitializePlayer builds the layers.</summary>
    static TPlayer Fighter(string name, float x)
    {
        var go = Object(name);
        go.transform.position = new Vector3(x, TScene.Floor, 0f);
        go.AddComponent<SpriteRenderer>();
        var player = go.AddComponent<TPlayer>();
        go.AddComponent<TPlayerController>();
        go.AddComponent<TPlayerVoice>();
        return player;
    }

    /// <summary>
    /// The three stages TVersusLoader.DefaultScenario names, two round layouts each, each layout
    /// with its lights, a hidden black layer and a parallax background. Sebastian's stage rains and
    /// so casts its single shadow from two lights.
    /// </summary>
    static Stages StageSet(List<StageParallax> parallax)
    {
        var stages = Add<Stages>("Stages");
        string[] names = { "Nuno", "Sebastian", "Training" };
        stages.stages = new Stages.Stage[names.Length];
        for (int s = 0; s < names.Length; s++)
        {
            var root  = Object("Stage " + names[s], stages.transform);
            var stage = new Stages.Stage { Name = names[s], Rounds = new StageParameters[2] };
            for (int r = 0; r < stage.Rounds.Length; r++)
            {
                var layout = Add<StageParameters>("Round " + (r + 1), root.transform);
                bool rain  = names[s] == "Sebastian";
                layout.lights           = new[] { Light(0.5f), Light(0.3f) };
                layout.UseShadowEffects = rain;
                layout.rainEffect       = rain;
                layout.rainColor        = new Color(0.6f, 0.7f, 1f, 0.5f);
                layout.effectColor      = new Color(0f, 0f, 0.2f, 0.2f);
                layout.npcs             = new StageNpc[0];
                layout.blackLayer       = Add<SpriteRenderer>("BlackLayer", layout.transform);
                layout.blackLayer.color = Color.black;
                layout.blackLayer.gameObject.SetActive(false);
                var background = Add<StageParallax>("Background", layout.transform);
                background.factor = 0.5f;
                parallax.Add(background);
                stage.Rounds[r] = layout;
            }
            stages.stages[s] = stage;
        }
        return stages;
    }

    static StageParameters.Light Light(float intensity) => new StageParameters.Light
    {
        ShadowSize          = 1f,
        ShadowCenter        = 0.5f,
        ShadowAngularFactor = 0.2f,
        ShadowColor         = Color.black,
        ShadowIntensity     = intensity,
        ShadowFadeFactor    = 1f
    };

    /// <summary>
    /// The HUD: Fill gives every bar, text, banner and sound its blank object; the sprite sets it
    /// indexes (clock and hit digits, guard icons, round and winner numbers) and its three power
    /// bars are set here. The banners' animators call back through EventCaller at the end of
    /// their states.
    /// </summary>
    static void Hud(Stages stages)
    {
        var hud = Add<BraveryHUD>("HUD");
        hud.stages        = stages;
        hud.stage         = stages.gameObject;
        hud.p1Power       = Images("p1Power", hud.transform, 3);
        hud.p2Power       = Images("p2Power", hud.transform, 3);
        hud.shields       = Sprites("shield", 6);
        hud.clockFont     = Sprites("clock", 10);
        hud.hitFont       = Sprites("hit", 10);
        hud.RoundNumbers  = Sprites("round", 5);
        hud.WinnerNumbers = Sprites("winner", 2);
        hud.nunoWinBackground      = Sprites("nunoWin", 1)[0];
        hud.sebastianWinBackground = Sprites("sebastianWin", 1)[0];
        // Each banner holds its announcer's voice, which plays as the banner shows.
        hud.RoundAudio     = Voice("Round", hud.transform);
        hud.Round          = hud.RoundAudio.gameObject;
        hud.koSource       = Voice("KO", hud.transform);
        hud.KO             = hud.koSource.gameObject;
        hud.timeoverSource = Voice("TimeOver", hud.transform);
        hud.TimeOver       = hud.timeoverSource.gameObject;
        hud.WinAudio       = Voice("Win", hud.transform);
        hud.Win            = hud.WinAudio.gameObject;
        hud.drawSource     = Voice("Draw", hud.transform);
        hud.Draw           = hud.drawSource.gameObject;
        hud.PerfectAudio   = Voice("Perfect", hud.transform);
        hud.Perfect        = hud.PerfectAudio.gameObject;
        hud.backgroundMusic = Add<AudioSource>("backgroundMusic", hud.transform);
        hud.backgroundMusic.loop = true;

        // The move list's parent is shown and hidden with it (CallPauseWindow).
        hud.optionsMoveList = Add<Image>("optionsMoveList", Object("MoveList", hud.transform).transform);
        Fill(hud);

        // What the saved scene holds hidden until the HUD shows it (Start hides the rest itself).
        foreach (GameObject hidden in new[] { hud.WinScreen, hud.pauseWindow, hud.trainingWindow, hud.optionsSettings,
                     hud.optionsMoveList.transform.parent.gameObject, hud.p1ShieldBreak.gameObject, hud.p2ShieldBreak.gameObject })
            hidden.SetActive(false);
        foreach (FastDisplayItem alert in hud.alertDisplayP1.Concat(hud.alertDisplayP2))
            alert.gameObject.SetActive(false);

        foreach (GameObject banner in new[] { hud.Round, hud.KO, hud.TimeOver, hud.Win, hud.WinScreen })
        {
            banner.AddComponent<Animator>();
            banner.AddComponent<EventCaller>();
        }
        Animator.SetStateEvents("Round",     (90, "RoundAnnoucementEnd"));
        Animator.SetStateEvents("KO",        (120, "KOAnnoucementEnd"));
        Animator.SetStateEvents("TimeOver",  (120, "KOAnnoucementEnd"));
        Animator.SetStateEvents("WinScreen", (60, "LoserGrayscale"), (90, "WinnerScreenStartupFinished"));

        // The guard-break icons animate too; every animation gets frames and an Image to show them.
        hud.p1ShieldBreak.gameObject.AddComponent<HUDElementAnim>();
        hud.p2ShieldBreak.gameObject.AddComponent<HUDElementAnim>();
        foreach (HUDElementAnim anim in new[] { hud.p1LifeAlert, hud.p2LifeAlert, hud.p1PowerCostAlert, hud.p2PowerCostAlert,
                     hud.p1ElementalBarAnimation, hud.p2ElementalBarAnimation, hud.p1ElementalAnim, hud.p2ElementalAnim,
                     hud.p1ElementalExaust, hud.p2ElementalExaust,
                     hud.p1ShieldBreak.GetComponent<HUDElementAnim>(), hud.p2ShieldBreak.GetComponent<HUDElementAnim>() })
        {
            if (anim.GetComponent<Image>() == null)
                anim.gameObject.AddComponent<Image>();
            anim.sprites = Sprites(anim.name, 2);
        }
    }

    static AudioSource Voice(string name, Transform parent)
    {
        var source = Add<AudioSource>(name, parent);
        source.playOnAwake = true;
        return source;
    }

    static Image[] Images(string name, Transform parent, int count)
    {
        var images = new Image[count];
        for (int i = 0; i < count; i++)
            images[i] = Add<Image>(name + i, parent);
        return images;
    }

    static Sprite[] Sprites(string name, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            var texture = new Texture2D(16, 16, TextureFormat.RGBA32, false) { name = name + i };
            sprites[i] = Sprite.Create(texture, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 1);
            sprites[i].name = name + i;
        }
        return sprites;
    }

    /// <summary>
    /// What the fight shows as it changes: round, clock and HUD status, then each fighter's meters,
    /// place (to the nearest 10, so a walk or a knockback shows without a line every frame), state
    /// and animation; the HUD's banners, what each player's bars show, and the winner screen.
    /// </summary>
    static void Watch()
    {
        if (Host.Watchers.Exists(w => w.label == "fight"))
            return;

        Host.Watchers.Add(("fight", () =>
        {
            BraveryHUD hud = BraveryHUD.Instance;
            if (hud == null)
                return null;
            string clock = hud.trainingMode || hud.infiniteTime ? "inf" : ((int)hud.roundTime).ToString("00");
            return $"round {hud.CurrentRound + 1}, clock {clock}, {hud.currentStatus}";
        }));
        Host.Watchers.Add(("P1", () => FighterLine(TBehaviour.PlayerLocal)));
        Host.Watchers.Add(("P2", () => FighterLine(TBehaviour.PlayerRemote)));
        Host.Watchers.Add(("banners", Banners));
        Host.Watchers.Add(("P1 HUD", () => HudLine(0)));
        Host.Watchers.Add(("P2 HUD", () => HudLine(1)));
        Host.Watchers.Add(("winner screen", WinnerScreen));
        Host.Watchers.Add(("pause", PauseLine));
    }

    /// <summary>The HUD's banners on screen: round number, KO, time over, the round's winner, draw, perfect.</summary>
    static string Banners()
    {
        BraveryHUD hud = BraveryHUD.Instance;
        if (hud == null || hud.alertDisplay == null)
            return null;
        var shown = new List<string>();
        if (hud.Round.activeSelf)
            shown.Add("Round " + (System.Array.IndexOf(hud.RoundNumbers, hud.RoundNumber.sprite) + 1));
        if (hud.KO.activeSelf)
            shown.Add("KO");
        if (hud.TimeOver.activeSelf)
            shown.Add("Time Over");
        if (hud.Perfect.activeSelf)
            shown.Add("Perfect");
        if (hud.Draw.activeSelf)
            shown.Add("Draw");
        if (hud.Win.activeSelf)
            shown.Add("Player " + (System.Array.IndexOf(hud.WinnerNumbers, hud.WinnerPlayer.sprite) + 1) + " wins");
        return shown.Count == 0 ? "(none)" : string.Join(", ", shown);
    }

    /// <summary>
    /// What a player's bars show beyond the P1/P2 lines: the life fill (low when its alert blinks),
    /// the gana bars (bar number plus the fill of the one shown) with the stock marker, the
    /// elemental fill and its icon, the guard icon, the victory pips, the combo counter on screen
    /// (it counts the hits this player lands) and the alerts showing on this player's side.
    /// </summary>
    static string HudLine(int index)
    {
        BraveryHUD hud = BraveryHUD.Instance;
        if (hud == null || hud.alertDisplay == null)
            return null;
        bool one = index == 0;
        Image life = one ? hud.p1Life : hud.p2Life;
        Image[] gana = one ? hud.p1Power : hud.p2Power;
        int bar = System.Array.FindIndex(gana, g => g.gameObject.activeSelf);
        Image stock = one ? hud.p1Stock : hud.p2Stock;
        Image elemental = one ? hud.p1ElementalBar : hud.p2ElementalBar;
        string icon = (one ? hud.p1ElementalExaust : hud.p2ElementalExaust).gameObject.activeSelf ? "used"
            : (one ? hud.p1ElementalAnim : hud.p2ElementalAnim).gameObject.activeSelf ? "ready"
            : (one ? hud.p1ElementalHalfway : hud.p2ElementalHalfway).gameObject.activeSelf ? "halfway" : "inactive";
        Image shield = one ? hud.p1Shield : hud.p2Shield;
        string guard = (one ? hud.p1ShieldBreak : hud.p2ShieldBreak).gameObject.activeSelf ? "broken" : shield.sprite?.name;
        int wins = ((one ? hud.p1VictoryRound1 : hud.p2VictoryRound1).activeSelf ? 1 : 0)
                 + ((one ? hud.p1VictoryRound2 : hud.p2VictoryRound2).activeSelf ? 1 : 0);
        string line = $"life {life.fillAmount * 100:0}%{((one ? hud.p1LifeAlert : hud.p2LifeAlert).gameObject.activeSelf ? " low" : "")}"
                    + $" gana {bar + (bar < 2 ? gana[bar].fillAmount : 0):0.00} stock {stock.fillAmount:0.0}"
                    + $" elemental {elemental.fillAmount * 100:0}% {icon} guard {guard} wins {wins}";

        RectTransform combo = one ? hud.p1Combo : hud.p2Combo;
        if (Mathf.Abs(combo.anchoredPosition.x) < 843f)
        {
            Image tens = one ? hud.p1ComboLeft : hud.p2ComboLeft;
            int units = System.Array.IndexOf(hud.hitFont, (one ? hud.p1ComboRight : hud.p2ComboRight).sprite);
            line += " combo " + (tens.gameObject.activeSelf ? System.Array.IndexOf(hud.hitFont, tens.sprite) * 10 + units : units);
        }
        var alerts = hud.alertDisplay[index].Where(a => a.gameObject.activeSelf).Select(a => a.outlineText.Text).ToList();
        if (alerts.Count > 0)
            line += " alert " + string.Join(" ", alerts);
        return line;
    }

    /// <summary>
    /// The winner screen: the portraits with their palettes (the loser's turns grey), the stage's
    /// background and each player's cursor: Rematch or Exit, or gone once rematch is chosen.
    /// </summary>
    static string WinnerScreen()
    {
        BraveryHUD hud = BraveryHUD.Instance;
        if (hud == null || hud.WinScreen == null || !hud.WinScreen.activeSelf)
            return null;
        string Cursor(RectTransform cursor) => !cursor.gameObject.activeSelf ? "rematch chosen" : cursor.localPosition.y > 0 ? "on Rematch" : "on Exit";
        return $"winner {hud.WinnerPortrait.sprite?.name} palette {hud.WinnerPortrait.material.GetTexture("_Palette")?.name}, " +
               $"loser {hud.LoserPortrait.sprite?.name} palette {hud.LoserPortrait.material.GetTexture("_Palette")?.name}, " +
               $"background {hud.normalWinBackground.sprite?.name}; P1 {Cursor(hud.WinScreenCursor[0])}, P2 {Cursor(hud.WinScreenCursor[1])}" +
               (hud.finishedWinnerScreenStartup ? "" : " (opening)");
    }

    static readonly (float y, string row)[] PauseRows =
        { (11, "Command list"), (-18, "Input configuration"), (-105, "Main menu") };
    static readonly (float y, string row)[] TrainingRows =
        { (181, "Dummy"), (146, "Life"), (111, "Gana"), (73, "Elemental"), (38, "Guard"), (2, "Dizzy"), (-33, "Attack data"),
          (-69, "Collision boxes"), (-121, "Command list"), (-158, "Input configuration"), (-196, "Main menu"), (-251, "Reset") };

    /// <summary>
    /// The pause screen's windows as they show (the texts on them print by themselves): the pause
    /// or training menu with the entry its cursor points at, the command list, the input
    /// configuration (waiting for a key) and the main-menu confirm with its cursor.
    /// </summary>
    static string PauseLine()
    {
        BraveryHUD hud = BraveryHUD.Instance;
        if (hud == null || hud.alertDisplay == null)
            return null;
        if (!hud.Pause.activeSelf)
            return "closed";
        string Row((float y, string row)[] rows, RectTransform cursor) =>
            rows.FirstOrDefault(r => Mathf.Approximately(r.y, cursor.localPosition.y)).row;
        var shown = new List<string>();
        if (hud.pauseWindow.activeSelf)
            shown.Add("menu, cursor on " + Row(PauseRows, hud.optionsCursor));
        if (hud.trainingWindow.activeSelf)
            shown.Add("training menu, cursor on " + Row(TrainingRows, hud.trainingCursor));
        if (hud.optionsMoveList.transform.parent.gameObject.activeSelf)
            shown.Add("command list " + (hud.optionsMoveList.sprite == null ? "(blank)" : hud.optionsMoveList.sprite.name));
        if (hud.optionsSettings.gameObject.activeSelf)
            shown.Add("input configuration" + (hud.askSign.activeSelf ? ", press a key" : ""));
        if (hud.askToExit.activeSelf)
            shown.Add("go to the main menu? cursor on " + (hud.askToExitCursor.localPosition.x < 0 ? "Yes" : "No"));
        return string.Join("; ", shown);
    }

    static string FighterLine(TPlayer p)
    {
        if (p == null || BraveryHUD.Instance == null || p.CurrentState.CurrentAnimation == null)
            return null;
        PlayerState s = p.CurrentState;
        return $"{p.Character} health {s.Health:0} power {s.Power:0} elemental {s.Elemental:0} guard {s.Guard:0} " +
               $"x {(int)Mathf.Round(s.Position.x / 10f) * 10} {s.State} ({s.CurrentAnimation.AnimationName})";
    }
}
