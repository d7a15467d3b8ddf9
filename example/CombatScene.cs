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
    /// and animation.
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
