using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using static SceneKit;

/// <summary>
/// The scenes the code loads, as the engine would build them from the saved scenes: their objects,
/// the inspector values the code reads and the animation events their animators fire.
/// </summary>
public static partial class Scenes
{
    static GameObject systemComponentsPrefab;
    static GameObject inputManagerPrefab;

    public static void Register()
    {
        // The project's script execution order: the assets load, then the versus loader sets the
        // fighters up from them; each tick the fighters read their keys, then the computer
        // opponents add theirs, then the fight steps.
        EngineHost.ExecutionOrder[typeof(TAssets)]           = -300;
        EngineHost.ExecutionOrder[typeof(TVersusLoader)]     = -200;
        EngineHost.ExecutionOrder[typeof(TPlayerController)] = -100;
        EngineHost.ExecutionOrder[typeof(TInput)]            = -50;

        systemComponentsPrefab = EngineHost.CreatePrefab("SystemComponents", go =>
        {
            go.tag = "SystemComponents";
            Defaults(go.AddComponent<TDefaults>());
            go.AddComponent<TShortcuts>();
        });
        inputManagerPrefab = EngineHost.CreatePrefab("InputManager", go =>
        {
            go.tag = "InputManager";
            go.AddComponent<TInput>();
        });

        EngineHost.RegisterScene("SplashScreen", SplashScreen);
        EngineHost.RegisterScene("EmailScreen",  EmailScreen);
        EngineHost.RegisterScene("Idiomas",      Idiomas);
        EngineHost.RegisterScene("Startup",      Startup);
        EngineHost.RegisterScene("Combat",       Combat);
        EngineHost.RegisterScene("SparkRecorder", SparkRecorderScene);

        Host.Watchers.Add(("screen", () => StartupScreenManager.Instance == null ? null : StartupScreenManager.Instance.currentState.ToString()));
        Host.Watchers.Add(("mode", () => StartupScreenManager.Instance == null ? null
            : StartupScreenManager.isVersusPlayer ? "Versus" : StartupScreenManager.isTrainingMode ? "Training" : "Single player"));
        Host.Watchers.Add(("display", () => Screen.width + "x" + Screen.height + " " + Screen.fullScreenMode));
        Host.Watchers.Add(("select", () => StartupScreenManager.Instance == null ? null : SelectStatus(StartupScreenManager.Instance.selectScreen)));
        // The key hints of the title's menus show the keyboard's keys or the gamepad's buttons.
        Host.Watchers.Add(("hud keys", () => StartupScreenManager.Instance == null ? null : StartupScreenManager.Instance.keys[0].GetComponent<Image>().sprite?.name));
    }

    /// <summary>The project's default assets: blank placeholders for its art, the engine's shaders for its materials.</summary>
    static void Defaults(TDefaults defaults)
    {
        var blank = new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = "FileNotFound" };
        defaults.FileNotFoundTexture      = Sprite.Create(blank, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1);
        defaults.PaletteNotFoundTexture   = blank;
        defaults.CharactersMaterial       = new Material(Shader.Find("Custom/Characters"));
        defaults.CharactersMaterial2      = new Material(Shader.Find("Custom/Characters"));
        defaults.CharactersShadowMaterial = new Material(Shader.Find("Custom/CharactersShadow"));
        defaults.SparksMaterial           = new Material(Shader.Find("Custom/Sparks"));
        defaults.ScenarioMaterial         = new Material(Shader.Find("Custom/Scenario"));
        defaults.UIMaterial               = new Material(Shader.Find("Custom/UI"));
        defaults.DebugGUISkin             = new GUISkin();
    }

    /// <summary>What every scene holds: the system loader, the assets and the main camera.</summary>
    static void Common()
    {
        var loader = Add<TSystemLoader>("SystemLoader");
        loader.SystemComponentsPrefab = systemComponentsPrefab;
        loader.InputManagerPrefab     = inputManagerPrefab;
        Add<TAssets>("Assets");
        var camera = Add<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
    }

    static void SplashScreen()
    {
        Common();
        // The sequences wake before the sequencer, so each is set up when the sequencer starts it.
        GameObject splashes = Object("Splashes");

        var logo = Object("Logo", splashes.transform);
        var animator = logo.AddComponent<Animator>();
        animator.enabled      = false;
        animator.DefaultState = "Logo";
        Animator.SetStateEvents("Logo", (150, "AnimationEndEvent"));
        logo.AddComponent<Canvas>();
        logo.AddComponent<CanvasScaler>();
        logo.AddComponent<TAnimatedSplashSequence>();

        var video = Object("Video", splashes.transform);
        video.AddComponent<VideoPlayer>();
        video.AddComponent<AudioSource>();
        video.AddComponent<TVideoSplashSequence>().VideoToPlay = new VideoClip("intro", 2);

        splashes.AddComponent<TSplashScreenSequencer>();
    }

    /// <summary>
    /// A stand-in: the e-mail sign-up screen's code is not in this repository, so the scene only
    /// goes on to "Idiomas".
    /// </summary>
    static void EmailScreen()
    {
        Common();
        Add<EmailScreenStandIn>("EmailScreen");
    }

    class EmailScreenStandIn : MonoBehaviour
    {
        void Start() => SceneManager.LoadScene("Idiomas");
    }

    /// <summary>
    /// The language choice: the front end's manager starts in LanguageSelect; when the fade has
    /// brought up the title, the scene hands on to "Startup", where the assets are loaded whole.
    /// </summary>
    static void Idiomas()
    {
        Common();
        var manager = FrontEnd();
        manager.currentState = StartupScreenManager.CurrentState.LanguageSelect;
        manager.drarelioIntro.SetActive(false);
        manager.gameObject.AddComponent<LanguageSceneEnd>();
    }

    class LanguageSceneEnd : MonoBehaviour
    {
        void Update()
        {
            if (StartupScreenManager.Instance != null && StartupScreenManager.Instance.currentState == StartupScreenManager.CurrentState.Title)
                SceneManager.LoadScene("Startup");
        }
    }

    static void Startup()
    {
        Common();
        FrontEnd();
    }

    static object Private(SelectScreen select, string field) =>
        typeof(SelectScreen).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(select);

    /// <summary>Each player's step on the character select (the screen's own status, shown by its panels), and the palette under the palette cursor.</summary>
    static string SelectStatus(SelectScreen select)
    {
        var status  = (System.Array)Private(select, "playerStatus");
        var palette = (int[])Private(select, "playerCurrentColor");
        string Player(int i) => "P" + (i + 1) + " " + status.GetValue(i) + (status.GetValue(i).ToString() is "ColorSelect" or "Done" ? " palette " + palette[i] : "");
        return select.gameObject.activeInHierarchy ? Player(0) + ", " + Player(1) : null;
    }

    /// <summary>The highlighted row of a player's open settings or shortcuts panel, and its ask sign while it waits for a key.</summary>
    static string SettingsRow(SelectScreen select, int player)
    {
        string status  = ((System.Array)Private(select, "playerStatus")).GetValue(player).ToString();
        bool settings  = status == "Settings" || status == "WaitingButtonPress";
        bool shortcuts = status == "Shortcut" || status == "WaitingButtonPressShortcut";
        if (!select.gameObject.activeInHierarchy || !settings && !shortcuts)
            return null;
        // The settings panel's row labels are the fields named "...Hightlight", the shortcuts panel's "...Highlight".
        string suffix = settings ? "Hightlight" : "Highlight";
        FieldInfo row = typeof(SelectScreen).GetFields().FirstOrDefault(f => f.FieldType == typeof(OutlineText[]) && f.Name.EndsWith(suffix)
                                                                             && ((OutlineText[])f.GetValue(select))[player].colorGradient);
        return row == null ? null : row.Name.Substring(2, row.Name.Length - 2 - suffix.Length) + (status.StartsWith("Waiting") ? ", waiting for a key" : "");
    }

    /// <summary>The front end: intro, language, title, menus, character and stage select, versus and thank-you screens.</summary>
    static StartupScreenManager FrontEnd()
    {
        var root    = Object("FrontEnd");
        var manager = root.AddComponent<StartupScreenManager>();

        var intro = Object("drarelioIntro", root.transform);
        var introAnimator = intro.AddComponent<Animator>();
        introAnimator.DefaultState = "Intro";
        Animator.SetStateEvents("Intro", (180, "GotoPressStart"));
        intro.AddComponent<EventCaller>();
        manager.drarelioIntro = intro;

        var language = Object("languageSelect", root.transform);
        Fill(language.AddComponent<LanguageSelect>());
        manager.languageSelect = language;

        // The character select grid: Nuno, Sebastian and ten empty cells in rows of 4, 5 and 3.
        var select = Add<SelectScreen>("selectScreen", root.transform);
        var stage  = Add<StageSelect>("stageSelect", root.transform);
        select.stageSelect      = stage;
        stage.selectScreen      = select;
        select.characterOutline = new Image[12];
        // Each palette strip sits in its own panel, which the screen shows while that player picks a palette.
        select.p1Colors         = Add<Image>("p1Colors", Object("p1ColorPanel", select.transform).transform);
        select.p2Colors         = Add<Image>("p2Colors", Object("p2ColorPanel", select.transform).transform);
        stage.stageBackgrounds  = new Sprite[4];
        stage.emotes            = new Sprite[6];
        stage.blink             = Object("blink", stage.transform);
        stage.blink.AddComponent<Animator>();
        Fill(select);
        Fill(stage);
        manager.selectScreen = select;
        manager.stageSelect  = stage;
        for (int p = 0; p < 2; p++)
        {
            int player   = p;
            string label = "P" + (p + 1) + " settings";
            if (!Host.Watchers.Exists(w => w.label == label))
                Host.Watchers.Add((label, () => StartupScreenManager.Instance == null ? null : SettingsRow(StartupScreenManager.Instance.selectScreen, player)));
        }

        // The title's social buttons, clicked with the mouse.
        Host.Buttons["Facebook"]  = manager.FacebookBtn;
        Host.Buttons["Instagram"] = manager.InstagramBtn;
        Host.Buttons["Twitter"]   = manager.TwitterBtn;
        Host.Buttons["Discord"]   = manager.DiscordBtn;

        Fill(manager);
        foreach (HUDKey key in manager.keys)
            key.gameObject.AddComponent<Image>();
        return manager;
    }
}
