/*
 * Runs a two-player fighting match's HUD and round flow from one singleton component. FixedUpdate
 * drives a state machine on currentStatus through these stages: intro, round announcement,
 * fighting, the pause menus, KO or time over, fades between rounds, and the final winner screen.
 * Each fixed step it also reads both TPlayer states, turns health, guard and elemental into 0–1
 * ratios and power into a 0–2 ratio, and passes them to the Update* helpers that set bar fills,
 * sprites and alerts. When a round ends, RoundOver, KOAnnoucementEnd, CallWin and CallNextRound
 * hand off to each other through coroutines and Invoke, and FadeIn calls NewRound behind a black
 * mask. The pause menus edit training options and key bindings through KeybindManager, and
 * editor-only keys change time scale or snapshot and restore player state with BinaryFormatter.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;

/// <summary>
/// Singleton HUD controller; other code in this class also reaches it through
/// TSingleton&lt;BraveryHUD&gt;.Instance, so only one instance is expected per scene.
/// </summary>
public class BraveryHUD : TSingleton<BraveryHUD> {
    public GameObject stage;

    public Image p1Life;
    public Image p2Life;
    public Image p1Redbar;
    public Image p2Redbar;
    /// <summary>
    /// Seconds after the last health change before the red bar starts following the life bar down.
    /// </summary>
    private float redbarTime = 1f;
    /// <summary>
    /// Fraction of the gap between the red bar and the life bar closed on each step once the delay
    /// has run out.
    /// </summary>
    private float redbarSpeed = 0.3f;
    public HUDElementAnim p1LifeAlert;
    public HUDElementAnim p2LifeAlert;

    public Image p1PortraitImage;
    public Image p2PortraitImage;
    public Image p1AngryImage;
    public Image p2AngryImage;

    public OutlineText p1Name;
    public OutlineText p2Name;

    public Image p1Shield;
    public Image p2Shield;
    public Image p1ShieldBreak;
    public Image p2ShieldBreak;
    /// <summary>
    /// Indexes 0–3 are chosen by guard bands in UpdateShield, and indexes 4 and 5 are the pair
    /// blinked through redShield when guard is nearly empty.
    /// </summary>
    public Sprite[] shields;
    /// <summary>
    /// Three images, one per power band; UpdatePower shows exactly one of them at a time.
    /// </summary>
    public Image[] p1Power;
    public Image[] p2Power;
    public HUDElementAnim p1PowerCostAlert;
    public HUDElementAnim p2PowerCostAlert;
    public Image p1Stock;
    public Image p2Stock;
    /// <summary>
    /// Guard as a 0–1 ratio, recomputed at the end of every FixedUpdate before UpdateShield reads
    /// it.
    /// </summary>
    private float p1CurrentShield = 100;
    private float p2CurrentShield = 100;

    public Image p1ElementalBackground;
    public Image p2ElementalBackground;
    public Image p1ElementalBar;
    public Image p2ElementalBar;
    public HUDElementAnim p1ElementalBarAnimation;
    public HUDElementAnim p2ElementalBarAnimation;
    public Image p1ElementalInative;
    public Image p2ElementalInative;
    public Image p1ElementalHalfway;
    public Image p2ElementalHalfway;
    public Image p1ElementalHalfwayElement;
    public Image p2ElementalHalfwayElement;
    public HUDElementAnim p1ElementalAnim;
    public HUDElementAnim p2ElementalAnim;
    public HUDElementAnim p1ElementalExaust;
    public HUDElementAnim p2ElementalExaust;

    /// <summary>
    /// Seconds left in the round; NewRound and RestartMatch set it back to 99, and Start shows the
    /// infinite clock when it is -1.
    /// </summary>
    public float roundTime = 99;
    /// <summary>
    /// Ten digit sprites indexed 0–9 by UpdateClock's tens and units values.
    /// </summary>
    public Sprite[] clockFont;
    /// <summary>
    /// Digit sprites for the combo counter, indexed the same way as clockFont.
    /// </summary>
    public Sprite[] hitFont;
    public Image combatClockInfinite;
    public Image combatClockLeft;
    public Image combatClockRight;

    public RectTransform p1Combo;
    public Image p1ComboLeft;
    public Image p1ComboRight;
    public RectTransform p2Combo;
    public Image p2ComboLeft;
    public Image p2ComboRight;
    /// <summary>
    /// Interpolation factor applied per call to shrink the combo digits from comboScaleSize back to
    /// scale 1.
    /// </summary>
    private float comboLerpTime = 0.3f;
    /// <summary>
    /// Scale the combo digits jump to when a new hit count is shown.
    /// </summary>
    private float comboScaleSize = 2;
    public int delay = 20;
    /// <summary>
    /// Set in Start; nearly every method reads these two players, so nothing that uses them may run
    /// before Start.
    /// </summary>
    private TPlayer p1;
    private TPlayer p2;
    /// <summary>
    /// Count down from redbarTime after each health change and gate when the red bar may move.
    /// </summary>
    private float p1RedbarTimer;
    private float p2RedbarTimer;
    /// <summary>
    /// Power on a 0–2 scale, where 1 means half of MaxPower.
    /// </summary>
    private float p1CurrentPower;
    private float p2CurrentPower;
    private float p1CurrentElementalPower;
    private float p2CurrentElementalPower;
    private bool p1ShieldBreaked;
    private bool p2ShieldBreaked;
    /// <summary>
    /// Seconds the combo panel stays slid in after the last hit count change.
    /// </summary>
    private float p1ComboDisplayTime;
    private float p2ComboDisplayTime;
    /// <summary>
    /// Last hit count shown on the combo panel; used to spot new hits and restarted combos.
    /// </summary>
    private int p1PrevHits;
    private int p2PrevHits;
    private int p1ComboHits;
    private int p2ComboHits;
    /// <summary>
    /// Steps left in the combo panel's blink-out; it starts at 32 and counts down by one per call.
    /// </summary>
    private int p1ComboBlinkControllTime;
    private bool p1ComboBlinkControll;
    private int p2ComboBlinkControllTime;
    private bool p2ComboBlinkControll;
    /// <summary>
    /// Seconds left before the angry portrait is hidden; ShowAngry sets it to 2.
    /// </summary>
    private float p1AngryImageTime;
    private float p2AngryImageTime;

    public GameObject p1VictoryRound1;
    public GameObject p1VictoryRound2;
    public GameObject p2VictoryRound1;
    public GameObject p2VictoryRound2;
    public GameObject TimeOver;
    public GameObject Win;
    public AudioSource WinAudio;
    public GameObject Draw;
    public GameObject Perfect;
    public AudioSource PerfectAudio;
    public Image WinnerPlayer;
    public GameObject KO;
    public GameObject Round;
    public AudioSource RoundAudio;
    public Image RoundNumber;
    /// <summary>
    /// Indexed by CurrentRound in RoundAnnounce, so it needs one sprite per round index reached.
    /// </summary>
    public Sprite[] RoundNumbers;
    /// <summary>
    /// Index 0 is used when player one wins the round, index 1 when player two does.
    /// </summary>
    public Sprite[] WinnerNumbers;

    public GameObject Pause;
    public GameObject WinScreen;

    public Image WinnerPortrait;
    public Image LoserPortrait;

    /// <summary>
    /// Kinds of pop-up text that DisplayAlert can show in a player's alert slots.
    /// </summary>
    public enum AlertType {
        FirstAttack,
        SimpleCounter,
        Counter,
        Danger,
        SCancel,
        ECancel,
        Breaker
    }

    /// <summary>
    /// Top-level match state that FixedUpdate switches on each step.
    /// </summary>
    public enum CurrentStatus {
        WaitIntro,
        Intro,
        RoundAnnounce,
        Fighting,
        Pause,
        TrainingPause,
        KO,
        TimeOverWait,
        TimeOver,
        Win,
        WinnerScreen,
        FadeIn,
        FadeOut,
        FadeInToMenu,
    }
    /// <summary>
    /// Starts in WaitIntro so FixedUpdate plays the opening poses first.
    /// </summary>
    public CurrentStatus currentStatus = CurrentStatus.WaitIntro;

    /// <summary>
    /// Selected row of the plain pause menu, 0–2, cycled in FixedUpdate and positioned by
    /// UpdatePauseMenu.
    /// </summary>
    [Header("Options")]
    private int currentOption;
    public RectTransform optionsCursor;
    public GameObject pauseWindow;
    public GameObject trainingWindow;
    public Image optionsMoveList;
    public GameObject optionsSettings;
    /// <summary>
    /// Selected row of the key settings screen, 0–11, indexing optionsSettingsPositions.
    /// </summary>
    private int currentSettingOption;
    public RectTransform optionsSettingsCursor;
    public OutlineText pausePlayerText;
    [Header("Players Buttons")]
    public OutlineText plControllerType;
    public OutlineText plUpKey;
    public OutlineText plDownKey;
    public OutlineText plLeftKey;
    public OutlineText plRightKey;
    public OutlineText plLightPunchKey;
    public OutlineText plHeavyPunchKey;
    public OutlineText plLightKickKey;
    public OutlineText plHeavyKickKey;
    public OutlineText plSelectKey;
    public OutlineText plStartKey;
    public OutlineText plVibrationOption;
    public OutlineText plResetOption;
    public GameObject askSign;
    /// <summary>
    /// True shows and rebinds keyboard keys, false shows and rebinds the gamepad bindings.
    /// </summary>
    private bool playerShowKeyboardSettings = true;
    /// <summary>
    /// Length of each fade in seconds; fadeTimer counts down from it and is reset to it when a fade
    /// finishes.
    /// </summary>
    private float fadeTime = 1f;
    private float fadeTimer = 1f;
    private Color fadeColor = Color.black;
    /// <summary>
    /// Index of the player who opened the pause menu, or -1 before anyone has paused.
    /// </summary>
    private int playerWhoPause = -1;
    /// <summary>
    /// Cursor positions for the 12 settings rows, filled in Start.
    /// </summary>
    private List<UnityEngine.Vector2> optionsSettingsPositions = new List<UnityEngine.Vector2>();
    /// <summary>
    /// Seconds of waiting pose before the intro animation starts.
    /// </summary>
    private float waitIntroTime = 0.1f;
    /// <summary>
    /// Sub-state of the pause screen; it is only read while currentStatus is Pause or
    /// TrainingPause.
    /// </summary>
    private enum CurrentOptionStatus {
        Pause,
        TrainingPause,
        MoveList,
        Settings,
        SettingsWaitForButton,
        ExitConfirm
    }
    /// <summary>
    /// Indexes into shields that alternate while guard is below 5%.
    /// </summary>
    private int[] redShield = { 4, 5 };
    /// <summary>
    /// Zero-based round index; RoundAnnounce and CallWinCoroutine both branch on it.
    /// </summary>
    public int CurrentRound;
    /// <summary>
    /// Rounds won; both counters rise on a drawn round, and two wins with a lead ends the match.
    /// </summary>
    private int p1Victory;
    private int p2Victory;
    public Image mask;

    /// <summary>
    /// Winner screen row, 0 or 1, chosen by each player separately.
    /// </summary>
    private int[] currentWinScreenOption = new int[2];
    /// <summary>
    /// Per player flag for having chosen rematch; the scene reloads when both are set, or at once
    /// against the computer.
    /// </summary>
    private bool[] rematch = new bool[2];
    /// <summary>
    /// Two cursor position lists, one per player, indexed by currentWinScreenOption.
    /// </summary>
    private List<List<UnityEngine.Vector2>> winnerScreenCursorPosition = new List<List<UnityEngine.Vector2>>();
    /// <summary>
    /// Per player flag so the Danger alert is shown only once per round.
    /// </summary>
    private bool[] dangerDisplayed = new bool[2];
    private Color whiteMaskColor = Color.white;
    private bool isP1Winner;
    private bool isP2Winner;
    /// <summary>
    /// Exit dialog selection; it starts at 1 and is not reset, so the dialog reopens on the last
    /// choice.
    /// </summary>
    private int askToExitCurrentOption = 1;
    private List<UnityEngine.Vector2> askToExitPositions = new List<Vector2>();
    /// <summary>
    /// Index and bindings of the player whose input drives the pause menus.
    /// </summary>
    private int pausePlayer;
    private KeybindManager.Player pausePlayerBind;
    /// <summary>
    /// Blink state for the red shield, shared by both players' UpdateShield calls.
    /// </summary>
    private int redShieldIndex;
    private int redShieldFrames;

    /// <summary>
    /// Counts down while the menu is open; Start or B can close the menu only after it drops below
    /// zero.
    /// </summary>
    private float pauseTimer = 1f;
    private CurrentOptionStatus currentOptionStatus = CurrentOptionStatus.Pause;

    Gamepad[] pl; //array for gamepads you call pl
    public RectTransform[] WinScreenCursor;
    public FastDisplayItem[] alertDisplayP1;
    public FastDisplayItem[] alertDisplayP2;
    /// <summary>
    /// alertDisplayP1 and alertDisplayP2 combined in Start so DisplayAlert can index them by
    /// player.
    /// </summary>
    public FastDisplayItem[][] alertDisplay;
    private AudioClip round1;
    private AudioClip round2;
    private AudioClip round3;
    private AudioClip finalRound;
    private AudioClip playerOneWins;
    private AudioClip playerTwoWins;
    public AudioSource backgroundMusic;
    public AudioSource drawSource;
    public AudioSource fightSource;
    public AudioSource koSource;
    public AudioSource timeoverSource;
    public Image whiteMask;
    /// <summary>
    /// Cleared by DelayedKO and set by KOAnnoucementEnd; CallWinCoroutine waits for it.
    /// </summary>
    private bool koAnnoucementEnded;
    public GameObject askToExit;
    public RectTransform askToExitCursor;
    /// <summary>
    /// Static and reset each round by NewRound and RestartMatch.
    /// </summary>
    public static bool FirstAttackOcurred;
    /// <summary>
    /// Editor-only flags set in OnGUI from the T and Q keys.
    /// </summary>
    private bool turbo;
    private bool slowdown;

    /// <summary>
    /// Copied from StartupScreenManager.isTrainingMode in Start; it switches the pause menu, the
    /// clock and the option pinning in FixedUpdate.
    /// </summary>
    [HideInInspector]
    public bool trainingMode;
    /// <summary>
    /// When set, KOAnnoucementEnd zeros both victory counts and the round index after every round.
    /// </summary>
    [HideInInspector]
    public bool infiniteRounds;
    /// <summary>
    /// When set, UpdateClock shows the infinite clock and stops counting down.
    /// </summary>
    [HideInInspector]
    public bool infiniteTime;
    /// <summary>
    /// Must be true before UpdateWinScreen accepts any input on the winner screen.
    /// </summary>
    [HideInInspector]
    public bool finishedWinnerScreenStartup;

    [Header("Training provisório")]
    public OutlineText trainingDummyState;
    public OutlineText trainingLife;
    public OutlineText trainingPower;
    public OutlineText trainingElemental;
    public OutlineText trainingShield;
    public OutlineText trainingDizzy;
    public OutlineText trainingAttackData;
    public OutlineText trainingCollisionBox;
    /// <summary>
    /// Labels indexed by TrainingDummyStateOption; UpdateTrainingOption wraps that value over these
    /// seven entries.
    /// </summary>
    private string[] trainingDummyStateText = {
        "Stand",
        "Jump",
        "Crouch",
        "Block",
        "Controller",
        "AI",
        "Mirror"
    };
    /// <summary>
    /// Labels indexed by TrainingLifeOption; in FixedUpdate, values 1 and 3 keep player one at full
    /// health and values 2 and 3 keep player two there.
    /// </summary>
    private string[] trainingLifeText = {
        "Normal",
        "Infinite P1",
        "Infinite P2",
        "Both Infinite",
        "Red P1",
        "Red P2",
        "Both Red"
    };
    /// <summary>
    /// Labels indexed by TrainingPowerOption; in FixedUpdate, values 1 and 6 refill player one
    /// every step and values 2 and 6 refill player two.
    /// </summary>
    private string[] trainingPowerText = {
        "Normal",
        "Infinite P1",
        "Infinite P2",
        "Fill P1",
        "Fill P2",
        "Fill Both",
        "Both Infinite"
    };
    /// <summary>
    /// Labels indexed by TrainingElementalOption, with the same value meanings for elemental as the
    /// power labels have for power.
    /// </summary>
    private string[] trainingElementalText = {
        "Normal",
        "Infinite P1",
        "Infinite P2",
        "Fill P1",
        "Fill P2",
        "Fill Both",
        "Both Infinite"
    };
    /// <summary>
    /// Start sets it to 4, the fifth label.
    /// </summary>
    [HideInInspector]
    public int TrainingDummyStateOption;
    [HideInInspector]
    public int TrainingLifeOption = 0;
    [HideInInspector]
    public int TrainingPowerOption;
    [HideInInspector]
    public int TrainingElementalOption;
    /// <summary>
    /// When false, FixedUpdate refills both players' guard every step in training.
    /// </summary>
    [HideInInspector]
    public bool TrainingShieldOption = true;
    /// <summary>
    /// When false, FixedUpdate holds both players' dizzy at MaxDizzy every step in training.
    /// </summary>
    [HideInInspector]
    public bool TrainingDizzyOption = true;
    /// <summary>
    /// Turns the frame data panels on or off; in the editor the Digit1 key also toggles it.
    /// </summary>
    [HideInInspector]
    public bool TrainingAttackDataOption = false;
    /// <summary>
    /// Passed to TDebugDraw.ToggleColliders whenever UpdateTrainingMenu runs.
    /// </summary>
    [HideInInspector]
    public bool TrainingCollisionBoxOption = false;
    /// <summary>
    /// Cursor positions for the 12 training menu rows, filled in Start.
    /// </summary>
    private List<UnityEngine.Vector2> trainingCursorPosition = new List<Vector2>();

    public GameObject frameDataP1;
    public GameObject frameDataP2;
    public OutlineText frameDataP1Line1;
    public OutlineText frameDataP1Line2;
    public OutlineText frameDataP1Line3;
    public OutlineText frameDataP2Line1;
    public OutlineText frameDataP2Line2;
    public OutlineText frameDataP2Line3;
    public TextMeshProUGUI winnerPhrase;
    public Stages stages;

    public Image normalWinBackground;
    public Image grayWinBackground;
    public Sprite nunoWinBackground;
    public Sprite sebastianWinBackground;

    /// <summary>
    /// Editor snapshots of each player's CurrentState, written by the Z key and read by the C key.
    /// </summary>
    private MemoryStream streamP1;
    private MemoryStream streamP2;
    /// <summary>
    /// Animation ids during which the black layer stays up; LightsOff stores them.
    /// </summary>
    public int[] LightsOffAnimationBound { get; set; }
    /// <summary>
    /// When true, KOAnnoucementEnd skips the loser's sound.
    /// </summary>
    public bool WasSuperFinish;
    /// <summary>
    /// Selected training menu row, 0–11; rows 0–7 are options and rows 8–11 are actions.
    /// </summary>
    private int currentTrainingOption;
    public RectTransform trainingCursor;

    /// <summary>
    /// Round parameters of the active stage, read through stages on each access.
    /// </summary>
    public StageParameters CurrentStage {
        get {
            return stages.CurrentStage.CurrentRound;
        }
    }

    /// <summary>
    /// Sets up the HUD before the first step. The later steps depend on this order: p1 and p2 must
    /// be set before NewRound, and the position lists must be filled before UpdateTrainingMenu
    /// indexes them.
    /// </summary>
    void Start() {
        // Starts with an opaque black mask; FixedUpdate clears it when WaitIntro ends.
        mask.color = new Color(0, 0, 0, 255);
        p1 = PlayerLocal;
        p2 = PlayerRemote;

        // Announcer clips are loaded once here; RoundAnnounce and CallWinCoroutine only assign
        // them to audio sources.
        round1 = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/round 1.ogg");
        round2 = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/round 2.ogg");
        round3 = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/round 3.ogg");
        finalRound = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/final round.ogg");
        playerOneWins = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/player 1 wins.ogg");
        playerTwoWins = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/player 2 wins.ogg");

        // Picks the stage song from the lower-cased scenario name. For the training scenario it
        // picks by player one's character instead, and any other name falls back to the first
        // song.
        if (TVersusLoader.DefaultScenario.ToLower() == "nuno") {
            backgroundMusic.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Songs/nuno.ogg");
        } else if (TVersusLoader.DefaultScenario.ToLower() == "sebastian") {
            backgroundMusic.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Songs/sebastian_theme.ogg");
        } else if (TVersusLoader.DefaultScenario.ToLower() == "training") {
            if (TVersusLoader.DefaultPlayerOneCharacter.ToLower() == "nuno") {
                backgroundMusic.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Songs/nuno.ogg");
            } else {
                backgroundMusic.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Songs/sebastian_theme.ogg");
            }
        } else {
            backgroundMusic.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Songs/nuno.ogg");
        }

        drawSource.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/draw game.ogg");
        fightSource.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/fight.ogg");
        koSource.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/ko.ogg");
        timeoverSource.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/time over.ogg");
        PerfectAudio.clip = TFileSystem.LoadSound($"{TDefaults.SoundsFolder}/UI/Annoucements/Perfect.ogg");

        // The power stock indicators start empty; UpdatePower sets them from then on.
        p1Stock.fillAmount = 0;
        p2Stock.fillAmount = 0;

        p1ElementalAnim.gameObject.SetActive(false);
        p2ElementalAnim.gameObject.SetActive(false);
        p1ElementalExaust.gameObject.SetActive(false);
        p2ElementalExaust.gameObject.SetActive(false);

        // Both combo panels start off-screen at the same hide x values that FixedUpdate passes to
        // UpdateComboDisplay.
        p1Combo.anchoredPosition = new Vector2(-843, 100);
        p2Combo.anchoredPosition = new Vector2(843, 100);

        p1AngryImage.gameObject.SetActive(false);
        p2AngryImage.gameObject.SetActive(false);

        trainingMode = StartupScreenManager.isTrainingMode;
        infiniteTime = false;
        infiniteRounds = false;

        CurrentRound = 0;
        TimeOver.SetActive(false);
        Win.SetActive(false);
        KO.SetActive(false);
        Round.SetActive(false);
        Pause.SetActive(false);
        askToExit.SetActive(false);
        Draw.SetActive(false);
        Perfect.SetActive(false);

        frameDataP1.SetActive(false);
        frameDataP2.SetActive(false);

        askSign.gameObject.SetActive(false);

        // Only sets the starting clock images; UpdateClock sets them again on every step.
        if (roundTime == -1) {
            combatClockInfinite.gameObject.SetActive(true);
            combatClockLeft.gameObject.SetActive(false);
            combatClockRight.gameObject.SetActive(false);
        } else {
            combatClockInfinite.gameObject.SetActive(false);
            combatClockLeft.gameObject.SetActive(true);
            combatClockRight.gameObject.SetActive(true);
        }

        // DisplayAlert picks the row by player index 0 or 1, then one of that player's slots.
        alertDisplay = new FastDisplayItem[][] {
            alertDisplayP1, alertDisplayP2
        };

        // Twelve rows matching currentSettingOption 0–11, top to bottom.
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, 148));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, 110));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, 76));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, 39));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, 3));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, -31));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, -68));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, -103));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, -139));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, -177));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, -215));
        optionsSettingsPositions.Add(new UnityEngine.Vector2(0, -252));

        // Two cursor positions for the exit dialog, left for option 0 and right for option 1.
        askToExitPositions.Add(new UnityEngine.Vector2(-95, -27));
        askToExitPositions.Add(new UnityEngine.Vector2(25, -27));

        // Twelve rows matching currentTrainingOption 0–11; UpdateTrainingMenu below reads this
        // list.
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, 181));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, 146));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, 111));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, 73));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, 38));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, 2));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, -33));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, -69));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, -121));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, -158));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, -196));
        trainingCursorPosition.Add(new UnityEngine.Vector2(0, -251));

        // Default training setup: the fifth dummy state label, and both power and elemental on
        // value 6, which FixedUpdate treats as refilling both players.
        TrainingDummyStateOption = 4;
        TrainingPowerOption = 6;
        TrainingElementalOption = 6;

        p1PowerCostAlert.gameObject.SetActive(false);
        p2PowerCostAlert.gameObject.SetActive(false);

        // Resets both players, the clock and the stage round before the intro begins.
        NewRound();

        // pausePlayerBind is still null here, so UpdateSettingsKey changes nothing until someone
        // pauses.
        UpdateSettingsKey();
        UpdatePauseMenu();
        UpdateTrainingMenu();

        // List 0 holds player one's winner screen cursor positions on the left, and list 1 holds
        // player two's mirrored on the right.
        List<UnityEngine.Vector2> winSCreen1 = new List<Vector2>();
        winSCreen1.Add(new Vector2(-105, 29));
        winSCreen1.Add(new Vector2(-119, -29));

        List<UnityEngine.Vector2> winSCreen2 = new List<Vector2>();
        winSCreen2.Add(new Vector2(105, 29));
        winSCreen2.Add(new Vector2(119, -29));

        winnerScreenCursorPosition.Add(winSCreen1);
        winnerScreenCursorPosition.Add(winSCreen2);

        UnityEngine.Time.timeScale = 1;
    }

    /// <summary>
    /// Resets the match to round one without reloading the scene. It restores both players' meters
    /// and the HUD, then sets FadeOut so FixedUpdate fades the mask away and starts the round
    /// announcement.
    /// </summary>
    public void RestartMatch() {
        CurrentRound = 0;
        p1Victory = 0;
        p2Victory = 0;
        p1Stock.fillAmount = 0;
        p2Stock.fillAmount = 0;
        p1.CurrentState.Dizzy = p1.MaxDizzy;
        p2.CurrentState.Dizzy = p2.MaxDizzy;
        p1.CurrentState.Power = 0;
        p2.CurrentState.Power = 0;
        p1.CurrentState.Elemental = 0;
        p2.CurrentState.Elemental = 0;
        p1.CurrentState.Guard = p1.MaxGuard;
        p2.CurrentState.Guard = p2.MaxGuard;
        p1.CurrentState.IsElementalUsed = false;
        p2.CurrentState.IsElementalUsed = false;
        p1.CurrentState.PauseCounter = 0;
        p2.CurrentState.PauseCounter = 0;
        p1.CurrentState.IsInBlockStun = false;
        p2.CurrentState.IsInBlockStun = false;
        // The cursors are shown again because choosing rematch hides a player's cursor.
        WinScreenCursor[0].gameObject.SetActive(true);
        WinScreenCursor[1].gameObject.SetActive(true);
        KO.SetActive(false);
        WinScreen.SetActive(false);
        TimeOver.SetActive(false);
        Win.SetActive(false);
        Draw.SetActive(false);
        Perfect.SetActive(false);
        p1.CurrentState.Health = p1.MaxHealth;
        p2.CurrentState.Health = p2.MaxHealth;
        p1.ResetPlayer();
        p2.ResetPlayer();
        roundTime = 99;
        Draw.SetActive(false);
        Perfect.SetActive(false);
        finishedWinnerScreenStartup = false;
        UnityEngine.Time.timeScale = 1;
        // Clears the white mask that WhiteFadein leaves opaque at the end of a match.
        whiteMaskColor.a = 0;
        whiteMask.color = whiteMaskColor;
        FirstAttackOcurred = false;
        // A fresh array lets the Danger alert show again for both players.
        dangerDisplayed = new bool[2];
        ResetPlayersPosition();
        currentStatus = CurrentStatus.FadeOut;
    }

    /// <summary>
    /// Darkens the stage by showing its black layer; in Fighting, FixedUpdate turns it off once
    /// neither player's animation id is in animationBound.
    /// </summary>
    public void LightsOff(int[] animationBound) {
        LightsOffAnimationBound = animationBound;
        stages.CurrentStage.CurrentRound.blackLayer.color = Color.black;
        stages.CurrentStage.CurrentRound.blackLayer.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the black layer and resets its color to black for the next LightsOff.
    /// </summary>
    public void LightsOn() {
        stages.CurrentStage.CurrentRound.blackLayer.color = Color.black;
        stages.CurrentStage.CurrentRound.blackLayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only acts while the black layer is showing, and hands the fade to the stage round's own
    /// LightFadeIn.
    /// </summary>
    public void LightFadeIn() {
        if (stages.CurrentStage.CurrentRound.blackLayer.gameObject.activeSelf) {
            stages.CurrentStage.CurrentRound.blackLayer.gameObject.SetActive(true);
            stages.CurrentStage.CurrentRound.LightFadeIn();
        }
    }
    /// <summary>
    /// Shows an alert in the player's first slot, or in the second slot if the first is still
    /// active. When both are active, the second slot is overwritten.
    /// </summary>
    public void DisplayAlert(int playerIndex, AlertType type) {
        FastDisplayItem display = alertDisplay[playerIndex][0];

        if (display.gameObject.activeSelf) {
            display = alertDisplay[playerIndex][1];
        }

        // Default size for every alert; only SimpleCounter overrides it with a smaller size.
        display.outlineText.FontSize(47.8f);

        // In training mode the FirstAttack and Danger alerts match no branch, so nothing is shown.
        if (type == AlertType.FirstAttack && !trainingMode) {
            display.outlineText.SetText("First Attack!");
            display.outlineText.gradient = new VertexGradient(ColorFromHex("#80ffac"));
            display.Show(1f);
        } else if (type == AlertType.SimpleCounter) {
            display.outlineText.FontSize(44.8f);
            display.outlineText.SetText("Counter");
            display.outlineText.gradient = new VertexGradient(ColorFromHex("#ffa545"));
            display.Show(1f);
        } else if (type == AlertType.Counter) {
            display.outlineText.SetText("Counter!");
            display.outlineText.gradient = new VertexGradient(ColorFromHex("#ffa545"));
            display.Show(1f);
        } else if (type == AlertType.Danger && !trainingMode) {
            display.outlineText.SetText("Danger!");
            display.outlineText.gradient = new VertexGradient(ColorFromHex("#fd3535"));
            display.Show(1f);
        } else if (type == AlertType.SCancel) {
            display.outlineText.SetText("S. Cancel");
            display.outlineText.gradient = new VertexGradient(ColorFromHex("#91e2ff"));
            display.Show(1f);
            // Cancel alerts also play the player's power cost animation; S. Cancel passes 3 and E.
            // Cancel passes 2.
            if (playerIndex == 0) {
                p1PowerCostAlert.Play(3, true);
            } else {
                p2PowerCostAlert.Play(3, true);
            }
        } else if (type == AlertType.ECancel) {
            display.outlineText.SetText("E. Cancel");
            display.outlineText.gradient = new VertexGradient(ColorFromHex("#91e2ff"));
            display.Show(1f);
            if (playerIndex == 0) {
                p1PowerCostAlert.Play(2, true);
            } else {
                p2PowerCostAlert.Play(2, true);
            }
        } else if (type == AlertType.Breaker) {
            display.outlineText.SetText("Breaker!");
            display.Show(1f);
            display.outlineText.gradient = new VertexGradient(ColorFromHex("#fdff1e"));
        }
    }

    /// <summary>
    /// Converts an HTML color string such as "#80ffac" through ColorUtility, starting from white;
    /// the parse result flag is not checked.
    /// </summary>
    public Color ColorFromHex(string hex) {
        Color color = Color.white;
        ColorUtility.TryParseHtmlString(hex, out color);
        return color;
    }

    /// <summary>
    /// Editor-only debug keys, checked on every OnGUI call, which can happen more than once per
    /// frame.
    /// </summary>
    public void OnGUI() {
        if (Application.isEditor) {
            if (Keyboard.current[UnityEngine.InputSystem.Key.T].isPressed) {
                turbo = true;
            } else {
                turbo = false;
            }

            // Holding T runs at 6x speed. The scale is only put back to 1 when it is exactly 6, so
            // other values such as Slow's 0.35 or a pause are left alone.
            if (turbo) {
                UnityEngine.Time.timeScale = 6f;
            } else {
                if (UnityEngine.Time.timeScale == 6) {
                    UnityEngine.Time.timeScale = 1;
                }
            }

            // Q sets 0.2x only while wasPressedThisFrame is true; on a later call the scale goes
            // back to 1 only if it is still exactly 0.2.
            if (Keyboard.current[UnityEngine.InputSystem.Key.Q].wasPressedThisFrame) {
                slowdown = true;
            } else {
                slowdown = false;
            }

            if (slowdown) {
                UnityEngine.Time.timeScale = 0.2f;
            } else {
                if (UnityEngine.Time.timeScale == 0.2f) {
                    UnityEngine.Time.timeScale = 1;
                }
            }

            // StoreMachine runs before serialization so the snapshot holds each state machine's
            // current routine. While Z is held, the snapshot is taken again on every call.
            if (Keyboard.current[UnityEngine.InputSystem.Key.Z].IsPressed()) {
                Debug.Log($"p1.CurrentState2.Collisions.Count={p1.CurrentState2.Collisions.Count}");
                StoreMachine(p1.CurrentState.attackStateMachine, p1.CurrentState2.attackStateMachine);
                StoreMachine(p1.CurrentState.damageStateMachine, p1.CurrentState2.damageStateMachine);
                StoreMachine(p1.CurrentState.defenseStateMachine, p1.CurrentState2.defenseStateMachine);
                StoreMachine(p1.CurrentState.neutralStateMachine, p1.CurrentState2.neutralStateMachine);
                StoreMachine(p2.CurrentState.attackStateMachine, p2.CurrentState2.attackStateMachine);
                StoreMachine(p2.CurrentState.damageStateMachine, p2.CurrentState2.damageStateMachine);
                StoreMachine(p2.CurrentState.defenseStateMachine, p2.CurrentState2.defenseStateMachine);
                StoreMachine(p2.CurrentState.neutralStateMachine, p2.CurrentState2.neutralStateMachine);
                streamP1 = SerializeToStream(p1.CurrentState);
                streamP2 = SerializeToStream(p2.CurrentState);
            }

            // Deserializes first, then RestoreMachine reads the method names from the restored
            // state and restarts the routines on CurrentState2's machines; CurrentState2 itself is
            // not passed to the serializer.
            if (Keyboard.current[UnityEngine.InputSystem.Key.C].IsPressed() && streamP1 != null) {
                p1.CurrentState = (PlayerState) DeserializeFromStream(streamP1);
                p2.CurrentState = (PlayerState) DeserializeFromStream(streamP2);
                RestoreMachine(p1.CurrentState.attackStateMachine, p1.CurrentState2.attackStateMachine, p1.Controller);
                RestoreMachine(p1.CurrentState.damageStateMachine, p1.CurrentState2.damageStateMachine, p1.Controller);
                RestoreMachine(p1.CurrentState.defenseStateMachine, p1.CurrentState2.defenseStateMachine, p1.Controller);
                RestoreMachine(p1.CurrentState.neutralStateMachine, p1.CurrentState2.neutralStateMachine, p1.Controller);
                RestoreMachine(p2.CurrentState.attackStateMachine, p2.CurrentState2.attackStateMachine, p2.Controller);
                RestoreMachine(p2.CurrentState.damageStateMachine, p2.CurrentState2.damageStateMachine, p2.Controller);
                RestoreMachine(p2.CurrentState.defenseStateMachine, p2.CurrentState2.defenseStateMachine, p2.Controller);
                RestoreMachine(p2.CurrentState.neutralStateMachine, p2.CurrentState2.neutralStateMachine, p2.Controller);
            }

            GUI.skin = TSingleton<TDefaults>.Instance.DebugGUISkin;
            GUI.backgroundColor = new Color(0.12f, 0.12f, 0.12f, 1f);
        }
    }

    /// <summary>
    /// Copies the state-machine fields that identify the current routine into the serializable
    /// player state, so that RestoreMachine can restart that routine after a restore.
    /// </summary>
    private void StoreMachine(PlayerState.Machine currentState, TStateMachine machine) {
        currentState.method = machine.method;
        currentState.positionState = machine.positionState;
        currentState.isDucking = machine.isDucking;
        currentState.direction = machine.direction;
        currentState.left = machine.left;
        currentState.attack = machine.attack;
        currentState.isBreaker = machine.isBreaker;
    }

    /// <summary>
    /// Maps a stored routine name to the matching controller coroutine and restarts it on machine
    /// with the stored arguments. Names that match no branch are logged.
    /// </summary>
    private void RestoreMachine(PlayerState.Machine currentState, TStateMachine machine, TPlayerController controller) {
        if (currentState.method == "WhenInAir") {
            machine.ChangeState(controller.WhenInAir(), "WhenInAir");
            return;
        }

        if (currentState.method == "WhenIdle") {
            machine.ChangeState(controller.WhenIdle(), "WhenIdle");
            return;
        }

        if (currentState.method == "WhenKOT") {
            machine.ChangeState(controller.WhenKOT(), "WhenKOT");
            return;
        }

        if (currentState.method == "WhenDucking") {
            machine.ChangeState(controller.WhenDucking(), "WhenDucking");
            return;
        }

        if (currentState.method == "WhenDizzy") {
            machine.ChangeState(controller.WhenDizzy(), "WhenDizzy");
            return;
        }

        if (currentState.method == "WhenCritical") {
            machine.ChangeState(controller.WhenCritical(), "WhenCritical");
            return;
        }

        if (currentState.method == "WhenJumping") {
            // The stored direction goes both to the coroutine and to ChangeState, so a later
            // StoreMachine finds it again.
            machine.ChangeState(controller.WhenJumping(currentState.direction), "WhenJumping", currentState.direction);
            return;
        }

        if (currentState.method == "WhenAttacking") {
            // The stored attack index selects the entry in the player's AttackParameters, so it
            // must be within that list's range.
            machine.ChangeState(controller.WhenAttacking(controller.Player.Parameters.AttackParameters[currentState.attack]), "WhenAttacking", currentState.attack, currentState.isBreaker);
            return;
        }

        if (currentState.method == "WhenDashing") {
            machine.ChangeState(controller.WhenDashing(currentState.left), "WhenDashing", currentState.left);
            return;
        }

        if (currentState.method == "WhenMoving") {
            machine.ChangeState(controller.WhenMoving(currentState.left), "WhenMoving", currentState.left);
            return;
        }

        if (currentState.method == "Standby") {
            machine.ChangeState(controller.Standby(), "Standby");
            return;
        }

        // Damage and block-confirm routines leave the machine as it is.
        if (currentState.method == "WhenTakingDamageOnTheGround" ||
            currentState.method == "WhenTakingDamageOnTheAir" ||
            currentState.method == "WhenBlockConfirm") {
            return;
        }

        if (currentState.method == "AttackListener") {
            machine.ChangeState(controller.AttackListener(), "AttackListener");
            return;
        }

        if (currentState.method == "DamageListener") {
            machine.ChangeState(controller.DamageListener(), "DamageListener");
            return;
        }

        if (currentState.method == "DefenseListener") {
            machine.ChangeState(controller.DefenseListener(), "DefenseListener");
            return;
        }

        // Logs a fixed message followed by the unmatched method name.
        Debug.Log("Metodo ainda não implementado!!!!!!!!!!!!!!!!!!!!!");
        Debug.Log($"{currentState.method}");
    }

    /// <summary>
    /// Writes the whole object graph into a new memory stream. The stream's position is left at its
    /// end, which is why DeserializeFromStream seeks back to the start.
    /// </summary>
    public MemoryStream SerializeToStream(object o) {
        MemoryStream stream = new MemoryStream();
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(stream, o);
        return stream;
    }

    public object DeserializeFromStream(MemoryStream stream) {
        var formatter = new BinaryFormatter();
        // Rewinding on each read lets the same snapshot be restored as many times as C is pressed.
        stream.Seek(0, SeekOrigin.Begin);
        return formatter.Deserialize(stream);
    }

    /// <summary>
    /// Sets LastPosition and Position together, so the player is placed at the start mark with no
    /// movement between the two values. The intro, announce and fade states call it every step to
    /// hold the players still.
    /// </summary>
    public void ResetPlayersPosition() {
        p1.CurrentState.LastPosition = new UnityEngine.Vector2(TVersusLoader.PlayerOneStartPosX, TScene.Floor);
        p2.CurrentState.LastPosition = new UnityEngine.Vector2(TVersusLoader.PlayerTwoStartPosX, TScene.Floor);
        p1.CurrentState.Position = new UnityEngine.Vector2(TVersusLoader.PlayerOneStartPosX, TScene.Floor);
        p2.CurrentState.Position = new UnityEngine.Vector2(TVersusLoader.PlayerTwoStartPosX, TScene.Floor);
    }

    /// <summary>
    /// Leaves the announcement and starts the fight, after which FixedUpdate counts down the clock
    /// and checks for pause. Only round index 0 starts the music.
    /// </summary>
    public void RoundAnnounceEnd() {
        currentStatus = CurrentStatus.Fighting;

        p1.WhenFightOpened();
        p2.WhenFightOpened();
        Round.SetActive(false);

        if (CurrentRound == 0) {
            backgroundMusic.Play();
        }
    }

    /// <summary>
    /// Shows the round number and picks the announcer clip. Index 0 gets round 1, index 1 gets
    /// round 2, and any higher index gets the final round clip.
    /// </summary>
    public void RoundAnnounce() {
        RoundNumber.sprite = RoundNumbers[CurrentRound];
        RoundNumber.SetNativeSize();

        if (CurrentRound == 0) {
            RoundAudio.clip = round1;
        } else if (CurrentRound == 1) {
            RoundAudio.clip = round2;
        } else {
            if (CurrentRound > 1) {
                RoundAudio.clip = finalRound;
            }
        }
        Round.SetActive(true);
        Round.GetComponent<Animator>().Play("Round");
        // Enables camera lerping, which NewRound turned off while players were being repositioned.
        TCamera.Instance.CameraLerp = true;
    }

    /// <summary>
    /// Slow motion at 0.35x; CallWinCoroutine, RoundOver and NewRound later set the scale back to
    /// 1.
    /// </summary>
    public void Slow() {
        Debug.Log("SlowDown");
        UnityEngine.Time.timeScale = 0.35f;
    }

    /// <summary>
    /// Coroutine that ends a round. For TimeOver it waits for both players to settle, sets the
    /// winner poses and picks the next step. For Win it waits for the winner's animation, then
    /// calls Winner and CallWin.
    /// </summary>
    public IEnumerator RoundOver(CurrentStatus newStatus) {
        // Does nothing once the winner screen is up.
        if (!WinScreen.activeSelf) {
            if (newStatus == CurrentStatus.TimeOver) {
                // Leaving Fighting before the first yield stops FixedUpdate from starting another
                // RoundOver on the next step, since the time-over check only runs in Fighting.
                currentStatus = CurrentStatus.TimeOverWait;

                // By operator precedence this waits while both players are non-idle, or while
                // either is taking damage, airborne or attacking. Input is cleared each frame so
                // no new move can start.
                while (!p1.IsIdle && !p2.IsIdle || p1.IsTakingDamage || p2.IsTakingDamage || p1.IsOnTheAir() || p2.IsOnTheAir() || p1.IsAttacking || p2.IsAttacking) {
                    p1.Input.Current = TInputKeys.None;
                    p2.Input.Current = TInputKeys.None;
                    yield return null;
                }
            } else {
                // For any other status it only waits until neither player is attacking.
                while (p1.IsAttacking || p2.IsAttacking) {
                    yield return null;
                }
            }

            // Equal health sets both winner flags false, which the later branches treat as a draw.
            currentStatus = newStatus;
            isP1Winner = p1.CurrentState.Health > p2.CurrentState.Health;
            isP2Winner = p2.CurrentState.Health > p1.CurrentState.Health;

            // Undoes any slow motion left from the last hit.
            UnityEngine.Time.timeScale = 1;

            if (newStatus == CurrentStatus.TimeOver) {
                int p1Anim;
                int p2Anim;

                if (isP1Winner) {
                    // Each call returns the animation id it started. After a short wait, the call
                    // is repeated with that id every frame until the player's current animation
                    // matches. Player one is settled first, then player two.
                    p1Anim = p1.TimeOverWinner();
                    p2Anim = p2.TimeOverLoser();

                    yield return new WaitForSeconds(0.01f);

                    while (p1.CurrentAnimationId != p1Anim) {
                        p1.TimeOverWinner(p1Anim);
                        yield return new WaitForEndOfFrame();
                    }

                    while (p2.CurrentAnimationId != p2Anim) {
                        p2.TimeOverLoser(p2Anim);
                        yield return new WaitForEndOfFrame();
                    }
                } else if (isP2Winner) {
                    p1Anim = p1.TimeOverLoser();
                    p2Anim = p2.TimeOverWinner();

                    yield return new WaitForSeconds(0.01f);

                    while (p1.CurrentAnimationId != p1Anim) {
                        p1.TimeOverLoser(p1Anim);
                        yield return new WaitForEndOfFrame();
                    }

                    while (p2.CurrentAnimationId != p2Anim) {
                        p2.TimeOverWinner(p2Anim);
                        yield return new WaitForEndOfFrame();
                    }
                } else {
                    p1Anim = p1.TimeOverLoser();
                    p2Anim = p2.TimeOverLoser();

                    yield return new WaitForSeconds(0.01f);

                    while (p1.CurrentAnimationId != p1Anim) {
                        p1.TimeOverLoser(p1Anim);
                        yield return new WaitForEndOfFrame();
                    }

                    while (p2.CurrentAnimationId != p2Anim) {
                        p2.TimeOverLoser(p2Anim);
                        yield return new WaitForEndOfFrame();
                    }
                }

                // Round victory counts are checked here. For example, 1–1 or 2–2 leads to CallWin
                // after 3 seconds, while 2–1 starts CallFinalWin.
                TimeOver.SetActive(true);
                TimeOver.GetComponent<Animator>().Play("TimeOver");
                if (p2Victory == p1Victory) {
                    Invoke("CallWin", 3f);
                } else if (p1Victory >= 2 && p1Victory > p2Victory) {
                    StartCoroutine(CallFinalWin());
                } else if (p2Victory >= 2 && p2Victory > p1Victory) {
                    StartCoroutine(CallFinalWin());
                } else {
                    Invoke("CallWin", 3f);
                }
            } else if (newStatus == CurrentStatus.Win) {
                if (isP1Winner) {
                    yield return new WaitForSeconds(0.01f);

                    // Waits for the winner to reach animation id 1 before starting the winner
                    // pose.
                    while (p1.CurrentAnimationId != 1) {
                        yield return new WaitForEndOfFrame();
                    }

                    p1.Winner();
                } else if (isP2Winner) {
                    yield return new WaitForSeconds(0.01f);

                    while (p2.CurrentAnimationId != 1) {
                        yield return new WaitForEndOfFrame();
                    }

                    p2.Winner();
                }

                // CallWin only runs while neither player has two victories.
                if (p1Victory < 2 && p2Victory < 2) {
                    CallWin();
                }
            }
        }
    }

    /// <summary>
    /// Switches to the winner screen.
    /// </summary>
    public IEnumerator CallFinalWin() {
        // Waits one frame before hiding the stage.
        yield return null;
        stage.SetActive(false);

        // Fresh arrays so both players must choose again on this screen.
        rematch = new bool[2];
        currentWinScreenOption = new int[2];

        TimeOver.SetActive(false);
        Draw.SetActive(false);
        Perfect.SetActive(false);
        KO.SetActive(false);

        // Compares the scenario name case-sensitively here, whereas Start lower-cases it.
        if (TVersusLoader.DefaultScenario == "Nuno") {
            normalWinBackground.sprite = nunoWinBackground;
            grayWinBackground.sprite = nunoWinBackground;
        } else {
            normalWinBackground.sprite = sebastianWinBackground;
            grayWinBackground.sprite = sebastianWinBackground;
        }

        UnityEngine.Time.timeScale = 1;

        // A tie in victories falls into the else branch, so player two is shown as the winner.
        if (p1Victory > p2Victory) {
            // Only two name texts set a phrase; any other name leaves the phrase as it was.
            if (p1Name.Text == "Nuno") {
                winnerPhrase.text = "I WON'T GIVE UP UNTIL I DESTROY THOSE DAMN HOUNDS!";
            } else if (p1Name.Text == "Sebastian") {
                winnerPhrase.text = "DON'T BE SCARED, I'M NOT JACK FROST!";
            }

            // The winner uses sprite (0, 8) and the loser (0, 7), each with the palette at that
            // player's chosen palette index.
            WinnerPortrait.sprite = TAssets.GetAnimationSprite(TVersusLoader.DefaultPlayerOneCharacter, 0, 8);
            WinnerPortrait.material.SetTexture("_Palette", TAssets.GetPalettes(TVersusLoader.PlayerOneCharacter)[TVersusLoader.PlayerOnePaletteIndex].Palette);
            WinnerPortrait.SetNativeSize();

            LoserPortrait.sprite = TAssets.GetAnimationSprite(TVersusLoader.DefaultPlayerTwoCharacter, 0, 7);
            LoserPortrait.material.SetTexture("_Palette", TAssets.GetPalettes(TVersusLoader.PlayerTwoCharacter)[TVersusLoader.PlayerTwoPaletteIndex].Palette);
            LoserPortrait.SetNativeSize();

            // Entering WinnerScreen makes FixedUpdate call UpdateWinScreen and makes CallWin and
            // CallNextRound do nothing.
            currentStatus = CurrentStatus.WinnerScreen;
            UnityEngine.Time.timeScale = 1;
            WinScreen.SetActive(true);
            WinScreen.GetComponent<Animator>().Play("WinScreen");
        } else {
            if (p2Name.Text == "Nuno") {
                winnerPhrase.text = "I WON'T GIVE UP UNTIL I DESTROY THOSE DAMN HOUNDS!";
            } else if (p2Name.Text == "Sebastian") {
                winnerPhrase.text = "DON'T BE SCARED, I'M NOT JACK FROST!";
            }

            WinnerPortrait.sprite = TAssets.GetAnimationSprite(TVersusLoader.DefaultPlayerTwoCharacter, 0, 8);
            WinnerPortrait.material.SetTexture("_Palette", TAssets.GetPalettes(TVersusLoader.PlayerTwoCharacter)[TVersusLoader.PlayerTwoPaletteIndex].Palette);
            WinnerPortrait.SetNativeSize();

            LoserPortrait.sprite = TAssets.GetAnimationSprite(TVersusLoader.DefaultPlayerOneCharacter, 0, 7);
            LoserPortrait.material.SetTexture("_Palette", TAssets.GetPalettes(TVersusLoader.PlayerOneCharacter)[TVersusLoader.PlayerOnePaletteIndex].Palette);
            LoserPortrait.SetNativeSize();

            currentStatus = CurrentStatus.WinnerScreen;
            UnityEngine.Time.timeScale = 1;
            WinScreen.SetActive(true);
            WinScreen.GetComponent<Animator>().Play("WinScreen");
        }
    }

    /// <summary>
    /// Replaces the loser portrait's palette with entry 5 of that character's palettes. Like
    /// CallFinalWin, it treats player one as the loser in a tie.
    /// </summary>
    public void SetLoserGrayscale() {
        if (p1Victory > p2Victory) {
            LoserPortrait.sprite = TAssets.GetAnimationSprite(TVersusLoader.DefaultPlayerTwoCharacter, 0, 7);
            LoserPortrait.material.SetTexture("_Palette", TAssets.GetPalettes(TVersusLoader.PlayerTwoCharacter)[5].Palette);
        } else {
            LoserPortrait.sprite = TAssets.GetAnimationSprite(TVersusLoader.DefaultPlayerOneCharacter, 0, 7);
            LoserPortrait.material.SetTexture("_Palette", TAssets.GetPalettes(TVersusLoader.PlayerOneCharacter)[5].Palette);
        }

        LoserPortrait.SetNativeSize();
    }

    /// <summary>
    /// Shows the KO banner after 2 seconds when either player already has two victories or when a
    /// delay is asked for; otherwise it shows it at once.
    /// </summary>
    public void ShowKO(bool delayed = false) {
        if ((p1Victory >= 2 || p2Victory >= 2) || delayed) {
            Invoke("DelayedKO", 2f);
        } else {
            DelayedKO();
        }
    }

    /// <summary>
    /// Clearing koAnnoucementEnded makes CallWinCoroutine wait until KOAnnoucementEnd has run.
    /// </summary>
    private void DelayedKO() {
        koAnnoucementEnded = false;
        KO.SetActive(true);
        KO.GetComponent<Animator>().Play("KO");

        TSingleton<BraveryHUD>.Instance.backgroundMusic.volume = 0.9f;
    }

    /// <summary>
    /// Closes a round after the KO announcement. It advances the round index, scores the round, and
    /// slows time unless time ran out. It then releases CallWinCoroutine and starts the final fade
    /// when the match is decided.
    /// </summary>
    public void KOAnnoucementEnd() {
        CurrentRound++;
        // Scored by remaining health; equal health counts as a draw.
        isP1Winner = p1.CurrentState.Health > p2.CurrentState.Health;
        isP2Winner = p2.CurrentState.Health > p1.CurrentState.Health;

        // A draw gives both players a victory.
        if (isP1Winner) {
            p1Victory++;
        } else if (isP2Winner) {
            p2Victory++;
        } else if (isP1Winner == false && isP2Winner == false) {
            p1Victory++;
            p2Victory++;
        }

        // Infinite rounds discards the score and keeps announcing round one.
        if (infiniteRounds) {
            p1Victory = 0;
            p2Victory = 0;
            CurrentRound = 0;
        }

        // After a time over there is no slow motion.
        if (currentStatus != CurrentStatus.TimeOver) {
            Slow();
        }

        // Lets a waiting CallWinCoroutine continue.
        koAnnoucementEnded = true;

        KO.SetActive(false);

        // Both players and every living spark get the same PauseCounter value of -1.
        p1.CurrentState.PauseCounter = -1;
        p2.CurrentState.PauseCounter = -1;

        // Plays the loser's sound unless the round ended on time or on a super. On equal health
        // the else branch plays player one's sound.
        if (currentStatus != CurrentStatus.TimeOver && !WasSuperFinish) {
            if (isP1Winner) {
                TSounds.CreateSounds(p2, new TSoundParameters[] { new TSoundParameters(p2.Character + " Derrota") });
            } else {
                TSounds.CreateSounds(p1, new TSoundParameters[] { new TSoundParameters(p1.Character + " Derrota") });
            }
        }

        foreach (TSpark spark in TSparks.Instance.LivingSparks) {
            spark.CurrentState.PauseCounter = -1;
        }

        // The match ends only with two victories and a lead. For example, 2–1 starts the white
        // fade, while 2–2 does not.
        if (p1Victory >= 2 && p1Victory > p2Victory || p2Victory >= 2 && p2Victory > p1Victory) {
            StartCoroutine(WhiteFadein());
        }
    }

    /// <summary>
    /// Fades the white mask in and the music out, then shows the final winner screen half a second
    /// later.
    /// </summary>
    private IEnumerator WhiteFadein() {
        float fadetimer = 0f;
        whiteMaskColor.a = fadetimer;
        whiteMask.color = whiteMaskColor;

        do {
            // Alpha rises by deltaTime / 0.5, so it reaches 1 in about half a second. For example,
            // at a step of 0.0167 s it rises 0.033 per step, about 30 steps in all. The last step
            // can take it past 1.
            fadetimer += UnityEngine.Time.deltaTime / 0.5f;
            whiteMaskColor.a = fadetimer;
            whiteMask.color = whiteMaskColor;
            yield return new WaitForEndOfFrame();

            // Music volume drops at the same rate as the fade, after each yield.
            backgroundMusic.volume -= UnityEngine.Time.deltaTime / 0.5f;
        } while ( fadetimer < 1);

        yield return new WaitForSeconds(0.5f);
        StartCoroutine(CallFinalWin());
    }

    /// <summary>
    /// Starts the round result display as a coroutine so it can wait for the KO announcement.
    /// </summary>
    public void CallWin() {
        StartCoroutine(CallWinCoroutine());
    }

    private IEnumerator CallWinCoroutine() {
        // Blocks until KOAnnoucementEnd has set the flag.
        while (!koAnnoucementEnded) {
            yield return null;
        }

        KO.SetActive(false);
        TimeOver.SetActive(false);
        Perfect.SetActive(false);
        Draw.SetActive(false);
        // Short gap after clearing the banners, then normal speed is restored.
        yield return new WaitForSeconds(0.3f);
        UnityEngine.Time.timeScale = 1;

        // Does nothing if the final winner screen has already taken over.
        if (currentStatus != CurrentStatus.WinnerScreen) {
            if (isP1Winner && !isP2Winner) {
                // Perfect is shown for one second only when the winner still has full health.
                if (p1.CurrentState.Health == p1.MaxHealth) {
                    Perfect.SetActive(true);
                    yield return new WaitForSeconds(1f);
                    Perfect.SetActive(false);
                }

                WinAudio.clip = playerOneWins;

                WinnerPlayer.sprite = WinnerNumbers[0];
                Win.SetActive(true);
                Win.GetComponent<Animator>().Play("Win");
                // The next round starts 3 seconds after the win banner through CallNextRound.
                Invoke("CallNextRound", 3f);
            } else if (!isP1Winner && isP2Winner) {
                if (p2.CurrentState.Health == p2.MaxHealth) {
                    Perfect.SetActive(true);
                    yield return new WaitForSeconds(1f);
                    Perfect.SetActive(false);
                }

                WinAudio.clip = playerTwoWins;

                WinnerPlayer.sprite = WinnerNumbers[1];
                Win.SetActive(true);
                Win.GetComponent<Animator>().Play("Win");
                Invoke("CallNextRound", 3f);
            } else {
                // On a draw past index 2 the match goes back to Startup. For example, a drawn
                // third round raises CurrentRound to 3 in KOAnnoucementEnd and ends here instead
                // of playing a fourth round.
                if (CurrentRound > 2) {
                    StartupScreenManager.loadThankYou = true;
                    StartupScreenManager.skipLogo = true;
                    SceneManager.LoadScene("Startup");
                } else {
                    Draw.SetActive(true);

                    Invoke("CallNextRound", 3f);
                }
            }
        }
    }

    /// <summary>
    /// Hides the result banners and sets FadeIn; FixedUpdate then fades to black and calls
    /// NewRound. It does nothing on the winner screen.
    /// </summary>
    public void CallNextRound() {
        if (currentStatus != CurrentStatus.WinnerScreen) {
            TimeOver.SetActive(false);
            Perfect.SetActive(false);
            Win.SetActive(false);
            Draw.SetActive(false);
            currentStatus = CurrentStatus.FadeIn;
        }
    }

    /// <summary>
    /// Opens the pause screen for playerWhoPause. It sets the menu rows, the bindings and the move
    /// list sprite for that player, then shows the training window in training mode or the plain
    /// pause window otherwise.
    /// </summary>
    private void CallPauseWindow() {
        currentOption = 0;
        currentSettingOption = 0;

        // Defaults to player one and switches to player two only when playerWhoPause is 1.
        pausePlayer = 0;
        pausePlayerBind = KeybindManager.Instance.p1;
        optionsMoveList.sprite = TAssets.GetAnimationSprite(TVersusLoader.DefaultPlayerOneCharacter, 0, 15);

        if (playerWhoPause == 1) {
            pausePlayer = 1;
            pausePlayerBind = KeybindManager.Instance.p2;
            optionsMoveList.sprite = TAssets.GetAnimationSprite(TVersusLoader.DefaultPlayerTwoCharacter, 0, 15);
        }

        pausePlayerText.Text = $"Player {playerWhoPause + 1}";

        UpdatePauseMenu();
        UpdateTrainingMenu();
        // Submenus start hidden, so the menu always opens on its main window.
        optionsMoveList.transform.parent.gameObject.SetActive(false);
        optionsSettings.gameObject.SetActive(false);
        Pause.SetActive(true);

        if (trainingMode) {
            currentOptionStatus = CurrentOptionStatus.TrainingPause;
            trainingWindow.SetActive(true);
        } else {
            currentOptionStatus = CurrentOptionStatus.Pause;
            pauseWindow.SetActive(true);
        }

        askToExit.SetActive(false);
    }

    /// <summary>
    /// Handles one player's input on the winner screen once finishedWinnerScreenStartup is set. Up
    /// and down wrap between rows 0 and 1, and confirm either reloads Combat for a rematch or
    /// returns to Startup.
    /// </summary>
    private void UpdateWinScreen(int index, KeybindManager.Player player) {
        if (finishedWinnerScreenStartup) {
            if (TInputDetector.GetKeyDown(index, player.Controller.Up, player.Keyboard.Up)) {
                currentWinScreenOption[index]--;

                if (currentWinScreenOption[index] < 0) {
                    currentWinScreenOption[index] = 1;
                }
            } else if (TInputDetector.GetKeyDown(index, player.Controller.Down, player.Keyboard.Down)) {
                currentWinScreenOption[index]++;

                if (currentWinScreenOption[index] > 1) {
                    currentWinScreenOption[index] = 0;
                }
            }

            // Confirm accepts realAButton on a gamepad or the lightKick key on a keyboard.
            if (TInputDetector.GetKeyDown(index, player.Controller.realAButton, player.Keyboard.lightKick)) {
                if (currentWinScreenOption[index] == 0) {
                    WinScreenCursor[index].gameObject.SetActive(false);
                    rematch[index] = true;

                    // Against the computer, one rematch choice is enough; in versus both players
                    // must choose it.
                    if ((rematch[0] && rematch[1]) || !StartupScreenManager.isVersusPlayer) {
                        SceneManager.LoadScene("Combat");
                    }
                } else if (currentWinScreenOption[index] == 1) {
                    StartupScreenManager.loadThankYou = true;
                    StartupScreenManager.skipLogo = true;
                    SceneManager.LoadScene("Startup");
                }
            }
        }

        // The cursor is placed on every call, even before input is accepted.
        WinScreenCursor[index].localPosition = winnerScreenCursorPosition[index][currentWinScreenOption[index]];
    }

    /// <summary>
    /// Changes the selected training option. Rows 0–3 step through values 0–6 and wrap at both
    /// ends, for example 6 plus one becomes 0. Rows 4–7 toggle whichever way is pressed, and rows
    /// 8–11 do nothing here.
    /// </summary>
    private void UpdateTrainingOption(bool increase) {
        if (currentTrainingOption == 0) {
            if (increase) {
                TrainingDummyStateOption++;

                if (TrainingDummyStateOption > 6) {
                    TrainingDummyStateOption = 0;
                }
            } else {
                TrainingDummyStateOption--;

                if (TrainingDummyStateOption < 0) {
                    TrainingDummyStateOption = 6;
                }
            }
        } else if (currentTrainingOption == 1) {
            if (increase) {
                TrainingLifeOption++;

                if (TrainingLifeOption > 6) {
                    TrainingLifeOption = 0;
                }
            } else {
                TrainingLifeOption--;

                if (TrainingLifeOption < 0) {
                    TrainingLifeOption = 6;
                }
            }
        } else if (currentTrainingOption == 2) {
            if (increase) {
                TrainingPowerOption++;

                if (TrainingPowerOption > 6) {
                    TrainingPowerOption = 0;
                }
            } else {
                TrainingPowerOption--;

                if (TrainingPowerOption < 0) {
                    TrainingPowerOption = 6;
                }
            }
        } else if (currentTrainingOption == 3) {
            if (increase) {
                TrainingElementalOption++;

                if (TrainingElementalOption > 6) {
                    TrainingElementalOption = 0;
                }
            } else {
                TrainingElementalOption--;

                if (TrainingElementalOption < 0) {
                    TrainingElementalOption = 6;
                }
            }
        } else if (currentTrainingOption == 4) {
            TrainingShieldOption = !TrainingShieldOption;
        } else if (currentTrainingOption == 5) {
            TrainingDizzyOption = !TrainingDizzyOption;
        } else if (currentTrainingOption == 6) {
            TrainingAttackDataOption = !TrainingAttackDataOption;
        } else if (currentTrainingOption == 7) {
            TrainingCollisionBoxOption = !TrainingCollisionBoxOption;
        }
    }

    /// <summary>
    /// Main per-step loop. The status chain handles intro, fighting, fades, pause menus and the
    /// winner screen. Then, in every state, it applies editor keys and training pins, recomputes
    /// the players' ratios and refreshes the HUD.
    /// </summary>
    void FixedUpdate() {
        // For the first 0.1 seconds the players are held in their waiting pose at the start marks.
        if (waitIntroTime > 0 && currentStatus == CurrentStatus.WaitIntro) {
            ResetPlayersPosition();
            p1.Opening_WaitingPose();
            p2.Opening_WaitingPose();
            waitIntroTime -= UnityEngine.Time.deltaTime;
        } else if (waitIntroTime <= 0 && currentStatus == CurrentStatus.WaitIntro) {
            // Clears the black mask that Start set, then starts both intro animations.
            mask.color = new Color(0, 0, 0, 0);
            ResetPlayersPosition();
            p1.Opening_IntroAnimation();
            p2.Opening_IntroAnimation();
            currentStatus = CurrentStatus.Intro;
        } else if (currentStatus == CurrentStatus.Intro) {
            // Waits until both players reach animation id 1 before announcing the round.
            ResetPlayersPosition();

            if (p1.CurrentAnimationId == 1 && p2.CurrentAnimationId == 1) {
                currentStatus = CurrentStatus.RoundAnnounce;
                RoundAnnounce();
            }
        } else if (currentStatus == CurrentStatus.RoundAnnounce) {
            // Holds the players in place until RoundAnnounceEnd switches to Fighting.
            ResetPlayersPosition();
        } else if (currentStatus == CurrentStatus.Fighting) {
            // Lights come back on once neither player's animation id is in the stored lights-off
            // list.
            if (stages.CurrentStage.CurrentRound.blackLayer.gameObject.activeSelf && LightsOffAnimationBound != null && !InArray(p1.CurrentAnimationId, LightsOffAnimationBound) && !InArray(p2.CurrentAnimationId, LightsOffAnimationBound)) {
                LightsOn();
            }

            // Time over is checked first, so a Start press on the same step is ignored.
            if (roundTime < 1) {
                StartCoroutine(RoundOver(CurrentStatus.TimeOver));
            } else
            if (TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.Start, KeybindManager.Instance.p1.Keyboard.Start)) {
                pauseTimer = 0.016f;
                playerWhoPause = 0;
                TTime.PauseGame();

                if (trainingMode) {
                    currentStatus = CurrentStatus.TrainingPause;
                } else {
                    currentStatus = CurrentStatus.Pause;
                }

                CallPauseWindow();
            } else if (TInputDetector.GetKeyDown(1, KeybindManager.Instance.p2.Controller.Start, KeybindManager.Instance.p2.Keyboard.Start)) {
                pauseTimer = 0.016f;
                playerWhoPause = 1;
                TTime.PauseGame();

                if (trainingMode) {
                    currentStatus = CurrentStatus.TrainingPause;
                } else {
                    currentStatus = CurrentStatus.Pause;
                }

                CallPauseWindow();
            }
        } else if (currentStatus == CurrentStatus.FadeIn) {
            // Fade to black. Alpha is |fadeTimer / fadeTime - 1|, for example 0.75 when 0.25 of a
            // 1 second timer remains. At zero the timer is reset and NewRound runs behind the
            // black mask.
            fadeTimer -= UnityEngine.Time.deltaTime;
            fadeColor.a = UnityEngine.Mathf.Abs((fadeTimer / fadeTime) - 1);
            mask.color = fadeColor;

            if (fadeTimer <= 0) {
                fadeTimer = fadeTime;
                currentStatus = CurrentStatus.FadeOut;
                NewRound();
            }
        } else if (currentStatus == CurrentStatus.FadeOut) {
            // Fade back in. Alpha is fadeTimer / fadeTime, falling from 1 to 0, and at zero the
            // round is announced.
            fadeTimer -= UnityEngine.Time.deltaTime;
            fadeColor.a = (fadeTimer / fadeTime);
            mask.color = fadeColor;
            ResetPlayersPosition();

            if (fadeTimer <= 0) {
                RoundAnnounce();
                fadeTimer = fadeTime;
                currentStatus = CurrentStatus.RoundAnnounce;
            }
        } else if (currentStatus == CurrentStatus.FadeInToMenu) {
            // Same fade to black as FadeIn, but at the end it unpauses and loads the Startup
            // scene.
            fadeTimer -= UnityEngine.Time.deltaTime;
            fadeColor.a = UnityEngine.Mathf.Abs((fadeTimer / fadeTime) - 1);
            mask.color = fadeColor;

            if (fadeTimer <= 0) {
                StartupScreenManager.loadThankYou = true;
                StartupScreenManager.skipLogo = true;
                TTime.UnpauseGame();
                SceneManager.LoadScene("Startup");
            }
        } else if (currentStatus == CurrentStatus.Pause || currentStatus == CurrentStatus.TrainingPause) {
            // Training pause menu with 12 rows that wrap. Left and right change rows 0–7, and
            // confirm triggers rows 8–11.
            if (currentOptionStatus == CurrentOptionStatus.TrainingPause) {
                UpdateTrainingMenu();
                pauseTimer -= UnityEngine.Time.deltaTime;
                askToExit.SetActive(false);

                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Up, pausePlayerBind.Keyboard.Up)) {
                    currentTrainingOption--;

                    if (currentTrainingOption < 0) {
                        currentTrainingOption = 11;
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Down, pausePlayerBind.Keyboard.Down)) {
                    currentTrainingOption++;

                    if (currentTrainingOption > 11) {
                        currentTrainingOption = 0;
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Start, pausePlayerBind.Keyboard.Start)) {
                    // Start and B close the menu only after pauseTimer has gone below zero.
                    if (pauseTimer < 0) {
                        ExitPauseScreen();
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realBButton, pausePlayerBind.Keyboard.lightKick)) {
                    if (pauseTimer < 0) {
                        ExitPauseScreen();
                    }
                } else
                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Left, pausePlayerBind.Keyboard.Left)) {
                    UpdateTrainingOption(false);
                } else
                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Right, pausePlayerBind.Keyboard.Right)) {
                    UpdateTrainingOption(true);
                } else
                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realAButton, pausePlayerBind.Keyboard.lightPunch)) {
                    // Row 8 opens the move list, 9 the key settings, 10 the exit dialog, and 11
                    // turns the lights on, restarts the match and closes the menu.
                    if (currentTrainingOption == 8) {
                        pauseWindow.SetActive(false);
                        trainingWindow.SetActive(false);
                        optionsMoveList.transform.parent.gameObject.SetActive(true);
                        currentOptionStatus = CurrentOptionStatus.MoveList;
                    } else if (currentTrainingOption == 9) {
                        UpdateSettingsKey();
                        pauseWindow.SetActive(false);
                        trainingWindow.SetActive(false);
                        optionsSettings.gameObject.SetActive(true);
                        currentOptionStatus = CurrentOptionStatus.Settings;
                    } else if (currentTrainingOption == 10) {
                        currentOptionStatus = CurrentOptionStatus.ExitConfirm;
                    } else if (currentTrainingOption == 11) {
                        TSingleton<BraveryHUD>.Instance.LightsOn();
                        RestartMatch();
                        ExitPauseScreen();
                    }
                }
            } else if (currentOptionStatus == CurrentOptionStatus.Pause) {
                // Plain pause menu with rows 0–2: move list, settings and exit.
                pauseTimer -= UnityEngine.Time.deltaTime;
                UpdatePauseMenu();
                askToExit.SetActive(false);

                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Up, pausePlayerBind.Keyboard.Up)) {
                    currentOption--;

                    if (currentOption < 0) {
                        currentOption = 2;
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Down, pausePlayerBind.Keyboard.Down)) {
                    currentOption++;

                    if (currentOption > 2) {
                        currentOption = 0;
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Start, pausePlayerBind.Keyboard.Start)) {
                    if (pauseTimer < 0) {
                        ExitPauseScreen();
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realBButton, pausePlayerBind.Keyboard.lightKick)) {
                    if (pauseTimer < 0) {
                        ExitPauseScreen();
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realAButton, pausePlayerBind.Keyboard.lightPunch)) {
                    if (currentOption == 0) {
                        pauseWindow.SetActive(false);
                        optionsMoveList.transform.parent.gameObject.SetActive(true);
                        currentOptionStatus = CurrentOptionStatus.MoveList;
                    } else if (currentOption == 1) {
                        UpdateSettingsKey();
                        pauseWindow.SetActive(false);
                        optionsSettings.gameObject.SetActive(true);
                        currentOptionStatus = CurrentOptionStatus.Settings;
                    } else if (currentOption == 2) {
                        currentOptionStatus = CurrentOptionStatus.ExitConfirm;
                    }
                }
            } else if (currentOptionStatus == CurrentOptionStatus.MoveList) {
                // B goes back to whichever main window fits the mode, and Start leaves the pause
                // screen completely.
                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realBButton, pausePlayerBind.Keyboard.lightKick)) {
                    optionsMoveList.transform.parent.gameObject.SetActive(false);

                    if (trainingMode) {
                        trainingWindow.SetActive(true);
                        currentOptionStatus = CurrentOptionStatus.TrainingPause;
                    } else {
                        pauseWindow.SetActive(true);
                        currentOptionStatus = CurrentOptionStatus.Pause;
                    }
                } else
                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Start, pausePlayerBind.Keyboard.Start)) {
                    ExitPauseScreen();
                }
            } else if (currentOptionStatus == CurrentOptionStatus.Settings) {
                // The key labels are refreshed every step while the settings screen is open.
                UpdateSettingsKey();

                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Up, pausePlayerBind.Keyboard.Up)) {
                    // Row 10 is skipped in both directions. For example, up from 11 lands on 9 and
                    // down from 9 lands on 11.
                    currentSettingOption--;

                    if (currentSettingOption < 0) {
                        currentSettingOption = 11;
                    }

                    if (currentSettingOption == 10) {
                        currentSettingOption = 9;
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Down, pausePlayerBind.Keyboard.Down)) {
                    currentSettingOption++;

                    if (currentSettingOption > 11) {
                        currentSettingOption = 0;
                    }

                    if (currentSettingOption == 10) {
                        currentSettingOption = 11;
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Left, pausePlayerBind.Keyboard.Left)) {
                    // On row 11, left and right toggle vibration and save; on any other row they
                    // switch between the keyboard and controller views.
                    if (currentSettingOption == 11) {
                        pausePlayerBind.Controller.Vibration = !pausePlayerBind.Controller.Vibration;
                        KeybindManager.Instance.SaveKeys();
                    } else {
                        playerShowKeyboardSettings = !playerShowKeyboardSettings;
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Right, pausePlayerBind.Keyboard.Right)) {
                    if (currentSettingOption == 11) {
                        pausePlayerBind.Controller.Vibration = !pausePlayerBind.Controller.Vibration;
                        KeybindManager.Instance.SaveKeys();
                    } else {
                        playerShowKeyboardSettings = !playerShowKeyboardSettings;
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Start, pausePlayerBind.Keyboard.Start)) {
                    ExitPauseScreen();
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Keyboard.lightPunch)) {
                    if (currentSettingOption < 10) {
                        playerShowKeyboardSettings = true;
                        currentOptionStatus = CurrentOptionStatus.SettingsWaitForButton;
                    } else if (currentSettingOption == 11) {
                        // Row 11 with confirm restores the pausing player's default keys.
                        KeybindManager.Instance.ResetKeys(playerWhoPause);
                    } else {
                        pausePlayerBind.Controller.Vibration = !pausePlayerBind.Controller.Vibration;
                        KeybindManager.Instance.SaveKeys();
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realAButton)) {
                    if (currentSettingOption < 10) {
                        playerShowKeyboardSettings = false;
                        currentOptionStatus = CurrentOptionStatus.SettingsWaitForButton;
                    } else if (currentSettingOption == 11) {
                        KeybindManager.Instance.ResetKeys(playerWhoPause);
                    } else {
                        pausePlayerBind.Controller.Vibration = !pausePlayerBind.Controller.Vibration;
                        KeybindManager.Instance.SaveKeys();
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realBButton, pausePlayerBind.Keyboard.lightKick) || TInputDetector.GetKeyDown(Key.Escape)) {
                    if (pausePlayerBind.Controller.Up != null && pausePlayerBind.Controller.Down != null && pausePlayerBind.Controller.Left != null && pausePlayerBind.Controller.Right != null && pausePlayerBind.Controller.lightKick != null && pausePlayerBind.Controller.heavyKick != null && pausePlayerBind.Controller.heavyPunch != null && pausePlayerBind.Controller.lightPunch != null && pausePlayerBind.Controller.Select != null && pausePlayerBind.Controller.Start != null && pausePlayerBind.Keyboard.Up != Key.None && pausePlayerBind.Keyboard.Down != Key.None && pausePlayerBind.Keyboard.Left != Key.None && pausePlayerBind.Keyboard.Right != Key.None && pausePlayerBind.Keyboard.lightKick != Key.None && pausePlayerBind.Keyboard.heavyKick != Key.None && pausePlayerBind.Keyboard.heavyPunch != Key.None && pausePlayerBind.Keyboard.lightPunch != Key.None && pausePlayerBind.Keyboard.Select != Key.None && pausePlayerBind.Keyboard.Start != Key.None) {
                        optionsSettings.gameObject.SetActive(false);
                        if (trainingMode) {
                            trainingWindow.SetActive(true);
                            currentOptionStatus = CurrentOptionStatus.TrainingPause;
                        } else {
                            pauseWindow.SetActive(true);
                            currentOptionStatus = CurrentOptionStatus.Pause;
                        }
                    }
                }

                // The cursor follows the selected row on every step.
                optionsSettingsCursor.localPosition = optionsSettingsPositions[currentSettingOption];
            } else if (currentOptionStatus == CurrentOptionStatus.SettingsWaitForButton) {
                UpdateSettingsKey();
                askSign.gameObject.SetActive(true);
                if (playerShowKeyboardSettings) {
                    // AnyKeyboardDown is called once to check for a press and again to read the
                    // key.
                    if (KeybindManager.AnyKeyboardDown() != Key.None) {
                        Key newKey = KeybindManager.AnyKeyboardDown();

                        // ChangeOtherKey first gives the old key to any other action that used the
                        // new key, and only then is the new key assigned.
                        if (currentSettingOption == 0) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 0, pausePlayerBind.Keyboard.Up, newKey);
                            pausePlayerBind.Keyboard.Up = newKey;
                        } else if (currentSettingOption == 1) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 1, pausePlayerBind.Keyboard.Down, newKey);
                            pausePlayerBind.Keyboard.Down = newKey;
                        } else if (currentSettingOption == 2) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 2, pausePlayerBind.Keyboard.Left, newKey);
                            pausePlayerBind.Keyboard.Left = newKey;
                        } else if (currentSettingOption == 3) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 3, pausePlayerBind.Keyboard.Right, newKey);
                            pausePlayerBind.Keyboard.Right = newKey;
                        } else if (currentSettingOption == 4) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 4, pausePlayerBind.Keyboard.lightPunch, newKey);
                            pausePlayerBind.Keyboard.lightPunch = newKey;
                        } else if (currentSettingOption == 5) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 5, pausePlayerBind.Keyboard.heavyPunch, newKey);
                            pausePlayerBind.Keyboard.heavyPunch = newKey;
                        } else if (currentSettingOption == 6) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 6, pausePlayerBind.Keyboard.lightKick, newKey);
                            pausePlayerBind.Keyboard.lightKick = newKey;
                        } else if (currentSettingOption == 7) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 7, pausePlayerBind.Keyboard.heavyKick, newKey);
                            pausePlayerBind.Keyboard.heavyKick = newKey;
                        } else if (currentSettingOption == 8) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 8, pausePlayerBind.Keyboard.Select, newKey);
                            pausePlayerBind.Keyboard.Select = newKey;
                        } else if (currentSettingOption == 9) {
                            ChangeOtherKey(pausePlayerBind.Keyboard, 9, pausePlayerBind.Keyboard.Start, newKey);
                            pausePlayerBind.Keyboard.Start = newKey;
                        }

                        KeybindManager.Instance.SaveKeys();
                        askSign.gameObject.SetActive(false);
                        currentOptionStatus = CurrentOptionStatus.Settings;
                    }
                } else {
                    // Only the controller view can be cancelled with Escape; in the keyboard view,
                    // Escape is taken as the new key.
                    if (Keyboard.current[UnityEngine.InputSystem.Key.Escape].IsPressed()) {
                        currentOptionStatus = CurrentOptionStatus.Settings;
                        askSign.gameObject.SetActive(false);
                    }

                    // Reads gamepad presses for the pausing player only.
                    UnityEngine.InputSystem.LowLevel.GamepadButton? pressedButton = KeybindManager.AnyGamepadDown(playerWhoPause);

                    if (pressedButton != null) {
                        UnityEngine.InputSystem.LowLevel.GamepadButton newKey = (UnityEngine.InputSystem.LowLevel.GamepadButton) pressedButton;

                        if (currentSettingOption == 0) {
                            ChangeOtherKey(pausePlayerBind.Controller, 0, pausePlayerBind.Controller.Up, newKey);
                            pausePlayerBind.Controller.Up = newKey;
                        } else if (currentSettingOption == 1) {
                            ChangeOtherKey(pausePlayerBind.Controller, 1, pausePlayerBind.Controller.Down, newKey);
                            pausePlayerBind.Controller.Down = newKey;
                        } else if (currentSettingOption == 2) {
                            ChangeOtherKey(pausePlayerBind.Controller, 2, pausePlayerBind.Controller.Left, newKey);
                            pausePlayerBind.Controller.Left = newKey;
                        } else if (currentSettingOption == 3) {
                            ChangeOtherKey(pausePlayerBind.Controller, 3, pausePlayerBind.Controller.Right, newKey);
                            pausePlayerBind.Controller.Right = newKey;
                        } else if (currentSettingOption == 4) {
                            ChangeOtherKey(pausePlayerBind.Controller, 4, pausePlayerBind.Controller.lightPunch, newKey);
                            pausePlayerBind.Controller.lightPunch = newKey;
                        } else if (currentSettingOption == 5) {
                            ChangeOtherKey(pausePlayerBind.Controller, 5, pausePlayerBind.Controller.heavyPunch, newKey);
                            pausePlayerBind.Controller.heavyPunch = newKey;
                        } else if (currentSettingOption == 6) {
                            ChangeOtherKey(pausePlayerBind.Controller, 6, pausePlayerBind.Controller.lightKick, newKey);
                            pausePlayerBind.Controller.lightKick = newKey;
                        } else if (currentSettingOption == 7) {
                            ChangeOtherKey(pausePlayerBind.Controller, 7, pausePlayerBind.Controller.heavyKick, newKey);
                            pausePlayerBind.Controller.heavyKick = newKey;
                        } else if (currentSettingOption == 8) {
                            ChangeOtherKey(pausePlayerBind.Controller, 8, pausePlayerBind.Controller.Select, newKey);
                            pausePlayerBind.Controller.Select = newKey;
                        } else if (currentSettingOption == 9) {
                            ChangeOtherKey(pausePlayerBind.Controller, 9, pausePlayerBind.Controller.Start, newKey);
                            pausePlayerBind.Controller.Start = newKey;
                        }

                        KeybindManager.Instance.SaveKeys();
                        askSign.gameObject.SetActive(false);
                        currentOptionStatus = CurrentOptionStatus.Settings;
                    }
                }
            } else if (currentOptionStatus == CurrentOptionStatus.ExitConfirm) {
                UpdateExitWindow();
                // Left and right flip between the two options.
                if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Left, pausePlayerBind.Keyboard.Left)) {
                    askToExitCurrentOption = askToExitCurrentOption == 0 ? 1 : 0;
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.Right, pausePlayerBind.Keyboard.Right)) {
                    askToExitCurrentOption = askToExitCurrentOption == 0 ? 1 : 0;
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realAButton, pausePlayerBind.Keyboard.lightPunch)) {
                    // Option 0 fades out to the menu; option 1 goes back to the mode's main pause
                    // window.
                    if (askToExitCurrentOption == 0) {
                        fadeTimer = 1f;
                        currentStatus = CurrentStatus.FadeInToMenu;
                    } else {
                        if (trainingMode) {
                            currentOptionStatus = CurrentOptionStatus.TrainingPause;
                        } else {
                            currentOptionStatus = CurrentOptionStatus.Pause;
                        }
                    }
                } else if (TInputDetector.GetKeyDown(pausePlayer, pausePlayerBind.Controller.realBButton, pausePlayerBind.Keyboard.lightKick)) {
                    if (trainingMode) {
                        currentOptionStatus = CurrentOptionStatus.TrainingPause;
                    } else {
                        currentOptionStatus = CurrentOptionStatus.Pause;
                    }
                }
            }
        } else if (currentStatus == CurrentStatus.WinnerScreen) {
            // In versus, both players choose on the winner screen; otherwise player two's cursor
            // is hidden.
            UpdateWinScreen(0, KeybindManager.Instance.p1);

            if (StartupScreenManager.isVersusPlayer) {
                UpdateWinScreen(1, KeybindManager.Instance.p2);
            } else {
                WinScreenCursor[1].gameObject.SetActive(false);
            }
        }

        // Editor only: the R key refills power and elemental for both players.
        if (Keyboard.current?[UnityEngine.InputSystem.Key.R].wasPressedThisFrame == true && Application.isEditor) {
            p1.CurrentState.Power = p1.MaxPower;
            p1.CurrentState.Elemental = p1.MaxElemental;
            p1.CurrentState.IsElementalUsed = false;
            p2.CurrentState.Power = p2.MaxPower;
            p2.CurrentState.Elemental = p2.MaxElemental;
            p2.CurrentState.IsElementalUsed = false;
        }

        // Editor-only shortcut that toggles the frame data panels.
        if (Keyboard.current?[Key.Digit1].wasPressedThisFrame == true && Application.isEditor) {
            TrainingAttackDataOption = !TrainingAttackDataOption;
        }

        // Training options are re-applied on every step, which keeps the chosen meters full
        // however much damage or spending happens.
        if (trainingMode) {
            if (TrainingLifeOption == 1 || TrainingLifeOption == 3) {
                p1.CurrentState.Health = p1.MaxHealth;
            }

            if (TrainingLifeOption == 2 || TrainingLifeOption == 3) {
                p2.CurrentState.Health = p2.MaxHealth;
            }

            if (!TrainingShieldOption) {
                p1.CurrentState.Guard = p1.MaxGuard;
                p2.CurrentState.Guard = p2.MaxGuard;
            }

            if (!TrainingDizzyOption) {
                p1.CurrentState.Dizzy = p1.MaxDizzy;
                p2.CurrentState.Dizzy = p2.MaxDizzy;
            }

            if (TrainingPowerOption == 1 || TrainingPowerOption == 6) {
                p1.CurrentState.Power = p1.MaxPower;
            }

            if (TrainingPowerOption == 2 || TrainingPowerOption == 6) {
                p2.CurrentState.Power = p2.MaxPower;
            }

            if (TrainingElementalOption == 1 || TrainingElementalOption == 6) {
                p1.CurrentState.Elemental = p1.MaxElemental;
                p1.CurrentState.IsElementalUsed = false;
            }

            if (TrainingElementalOption == 2 || TrainingElementalOption == 6) {
                p2.CurrentState.Elemental = p2.MaxElemental;
                p2.CurrentState.IsElementalUsed = false;
            }
        }

        // Ratios in 0–1 for health, guard and elemental. Power is divided by half of MaxPower, so
        // it runs 0–2; for example, Power 150 of MaxPower 200 gives 1.5.
        float p1CurrentLife = p1.CurrentState.Health / p1.MaxHealth;
        float p2CurrentLife = p2.CurrentState.Health / p2.MaxHealth;
        p1CurrentPower = (p1.CurrentState.Power / (p1.MaxPower / 2f));
        p2CurrentPower = (p2.CurrentState.Power / (p2.MaxPower / 2f));

        p1CurrentShield = p1.CurrentState.Guard / p1.MaxGuard;
        p2CurrentShield = p2.CurrentState.Guard / p2.MaxGuard;

        p1CurrentElementalPower = p1.CurrentState.Elemental / p1.MaxElemental;
        p2CurrentElementalPower = p2.CurrentState.Elemental / p2.MaxElemental;

        // The first round pip lights at one victory and the second at two.
        p1VictoryRound1.SetActive((p1Victory > 0));
        p1VictoryRound2.SetActive((p1Victory > 1));
        p2VictoryRound1.SetActive((p2Victory > 0));
        p2VictoryRound2.SetActive((p2Victory > 1));

        frameDataP1.SetActive(TrainingAttackDataOption);
        frameDataP2.SetActive(TrainingAttackDataOption);

        if (TrainingAttackDataOption) {
            if (p1.CurrentState.IsPaused) {
                if (Application.isEditor) {
                    // The paused view shows the pause counter. In the editor it also shows the
                    // animation id padded to three digits (7 becomes "007"), juggle and dizzy.
                    frameDataP1Line1.SetText($"Pausa: {p1.CurrentState.PauseCounter}|{p1.CurrentAnimationId:#000} J:{p1.CurrentState.Juggle} D:{p1.CurrentState.Dizzy}");
                } else {
                    frameDataP1Line1.SetText($"Pausa: {p1.CurrentState.PauseCounter}");
                }
            } else {
                if (Application.isEditor) {
                    // The running view shows the current frame, one-based, against the animation
                    // length, for example "05 / 12".
                    frameDataP1Line1.SetText($"{p1.CurrentAnimationId:#000}: {p1.CurrentState.CurrentFrame + 1:#00} / {p1.CurrentState.CurrentAnimation.Duration:#00} J:{p1.CurrentState.Juggle} D:{p1.CurrentState.Dizzy}");
                } else {
                    frameDataP1Line1.SetText($"Frame: {p1.CurrentState.CurrentFrame + 1:#00} / {p1.CurrentState.CurrentAnimation.Duration:#00}");
                }
            }

            // "###0" prints the value rounded to a whole number, with at least one digit.
            frameDataP1Line2.SetText($"HP: {p1.CurrentState.Health:###0} Power: {p1.CurrentState.Power:###0}");
            frameDataP1Line3.SetText($"Guard: {p1.CurrentState.Guard:###0} Elemental: {p1.CurrentState.Elemental:###0}");

            if (p2.CurrentState.IsPaused) {
                if (Application.isEditor) {
                    frameDataP2Line1.SetText($"Pausa: {p2.CurrentState.PauseCounter}|{p2.CurrentAnimationId:#000} J:{p2.CurrentState.Juggle} D:{p2.CurrentState.Dizzy}");
                } else {
                    frameDataP2Line1.SetText($"Pausa: {p2.CurrentState.PauseCounter}");
                }
            } else {
                if (Application.isEditor) {
                    frameDataP2Line1.SetText($"{p2.CurrentAnimationId:#000}: {p2.CurrentState.CurrentFrame + 1:#00} / {p2.CurrentState.CurrentAnimation.Duration:#00} J:{p2.CurrentState.Juggle} D:{p2.CurrentState.Dizzy}");
                } else {
                    frameDataP2Line1.SetText($"Frame: {p2.CurrentState.CurrentFrame + 1:#00} / {p2.CurrentState.CurrentAnimation.Duration:#00}");
                }
            }

            frameDataP2Line2.SetText($"HP: {p2.CurrentState.Health:###0} Power: {p2.CurrentState.Power:###0}");
            frameDataP2Line3.SetText($"Guard: {p2.CurrentState.Guard:###0} Elemental: {p2.CurrentState.Elemental:###0}");
        }

        // HUD refresh runs after the state machine and the training pins, so it shows this step's
        // values.
        UpdateClock();
        UpdateLife(0, p1Life, p1Redbar, p1LifeAlert, ref p1RedbarTimer, p1CurrentLife);
        UpdateLife(1, p2Life, p2Redbar, p2LifeAlert, ref p2RedbarTimer, p2CurrentLife);
        UpdatePower(p1Power, p1Stock, ref p1CurrentPower);
        UpdatePower(p2Power, p2Stock, ref p2CurrentPower);
        UpdateElemental(p1ElementalBar, p1ElementalInative, p1ElementalHalfway, p1ElementalBackground, p1ElementalBarAnimation, p1ElementalAnim, p1ElementalExaust, ref p1CurrentElementalPower, p1.CurrentState.IsElementalUsed);
        UpdateElemental(p2ElementalBar, p2ElementalInative, p2ElementalHalfway, p2ElementalBackground, p2ElementalBarAnimation, p2ElementalAnim, p2ElementalExaust, ref p2CurrentElementalPower, p2.CurrentState.IsElementalUsed);
        UpdateShield(p1Shield, p1ShieldBreak, ref p1ShieldBreaked, p1CurrentShield);
        UpdateShield(p2Shield, p2ShieldBreak, ref p2ShieldBreaked, p2CurrentShield);
        // Player one's combo panel reads the hit count in player two's DamageState, null when
        // there is none, and slides between x -843 (hidden) and -543 (shown). Player two's panel
        // mirrors this with positive x values.
        UpdateComboDisplay(p1Combo, p1ComboLeft, p1ComboRight, ref p1PrevHits, p2.CurrentState.DamageState?.Hits, p2.CurrentState.DamageState != null, -543, -843, 100, 0.8f, ref p1ComboDisplayTime, ref p1ComboBlinkControll, ref p1ComboBlinkControllTime, ref p1ComboHits);
        UpdateComboDisplay(p2Combo, p2ComboLeft, p2ComboRight, ref p2PrevHits, p1.CurrentState.DamageState?.Hits, p1.CurrentState.DamageState != null, 543, 843, 100, 0.8f, ref p2ComboDisplayTime, ref p2ComboBlinkControll, ref p2ComboBlinkControllTime, ref p2ComboHits);

        // Each angry portrait hides once its 2 second timer from ShowAngry runs out.
        if (p1AngryImageTime > 0) {
            p1AngryImageTime -= UnityEngine.Time.deltaTime;
        }

        if (p2AngryImageTime > 0) {
            p2AngryImageTime -= UnityEngine.Time.deltaTime;
        }

        if (p1AngryImageTime <= 0) {
            p1AngryImage.gameObject.SetActive(false);
        }

        if (p2AngryImageTime <= 0) {
            p2AngryImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Prepares the next round. It restores health and dizzy, resets and idles both players, and
    /// resets the clock, the first attack flag and the danger alerts. It then switches the stage
    /// round and places the players. Camera lerp stays off until RoundAnnounce.
    /// </summary>
    private void NewRound() {
        p1.CurrentState.Health = p1.MaxHealth;
        p2.CurrentState.Health = p2.MaxHealth;
        p1.CurrentState.Dizzy = p1.MaxDizzy;
        p2.CurrentState.Dizzy = p2.MaxDizzy;
        p1.ResetPlayer();
        p2.ResetPlayer();
        p1.Idle();
        p2.Idle();
        roundTime = 99;
        UnityEngine.Time.timeScale = 1;
        FirstAttackOcurred = false;
        dangerDisplayed = new bool[2];
        stages.CurrentStage.ChangeRound();
        ResetPlayersPosition();
        TCamera.Instance.CameraLerp = false;
    }

    /// <summary>
    /// Closes every pause window and returns to Fighting. It also resets the sub-state to the
    /// mode's main window, so the next pause opens there.
    /// </summary>
    private void ExitPauseScreen() {
        TTime.UnpauseGame();
        pauseWindow.SetActive(false);
        trainingWindow.SetActive(false);
        Pause.SetActive(false);

        if (trainingMode) { 
            currentOptionStatus = CurrentOptionStatus.TrainingPause;
        } else {
            currentOptionStatus = CurrentOptionStatus.Pause;
        }

        currentStatus = CurrentStatus.Fighting;
    }

    /// <summary>
    /// Places the pause cursor for rows 0–2; other values leave it where it is.
    /// </summary>
    private void UpdatePauseMenu() {
        if (currentOption == 0) {
            optionsCursor.localPosition = new UnityEngine.Vector2(0, 11);
        } else if (currentOption == 1) {
            optionsCursor.localPosition = new UnityEngine.Vector2(0, -18);
        } else if (currentOption == 2) {
            optionsCursor.localPosition = new UnityEngine.Vector2(0, -105);
        }
    }

    /// <summary>
    /// Redraws the training menu from the current options. Every call also refreshes the AI
    /// providers and the collider display, and FixedUpdate calls this on every step while that menu
    /// is open.
    /// </summary>
    private void UpdateTrainingMenu() {
        trainingCursor.localPosition = trainingCursorPosition[currentTrainingOption];
        trainingDummyState.SetText(trainingDummyStateText[TrainingDummyStateOption]);
        trainingLife.SetText(trainingLifeText[TrainingLifeOption]);
        trainingPower.SetText(trainingPowerText[TrainingPowerOption]);
        trainingElemental.SetText(trainingElementalText[TrainingElementalOption]);
        trainingShield.SetText(TrainingShieldOption ? "On" : "Off");
        trainingDizzy.SetText(TrainingDizzyOption ? "On" : "Off");
        trainingAttackData.SetText(TrainingAttackDataOption ? "On" : "Off");
        trainingCollisionBox.SetText(TrainingCollisionBoxOption ? "On" : "Off");
        TAISelector.UpdateProviders();
        TSingleton<TDebugDraw>.Instance.ToggleColliders(TrainingCollisionBoxOption);
    }

    /// <summary>
    /// Shows the exit dialog and places its cursor; FixedUpdate calls it on every step in
    /// ExitConfirm.
    /// </summary>
    private void UpdateExitWindow() {
        askToExit.SetActive(true);
        askToExitCursor.localPosition = askToExitPositions[askToExitCurrentOption];
    }

    /// <summary>
    /// Fills the key labels for the pausing player. It does nothing before the first pause, because
    /// pausePlayerBind is still null until then.
    /// </summary>
    private void UpdateSettingsKey() {
        if (pausePlayerBind != null) {
            if (playerShowKeyboardSettings) {
                plControllerType.SetText($"Keyboard");
                plUpKey.SetText($"{pausePlayerBind.Keyboard.Up}");
                plDownKey.SetText($"{pausePlayerBind.Keyboard.Down}");
                plLeftKey.SetText($"{pausePlayerBind.Keyboard.Left}");
                plRightKey.SetText($"{pausePlayerBind.Keyboard.Right}");
                plLightPunchKey.SetText($"{pausePlayerBind.Keyboard.lightPunch}");
                plHeavyPunchKey.SetText($"{pausePlayerBind.Keyboard.heavyPunch}");
                plLightKickKey.SetText($"{pausePlayerBind.Keyboard.lightKick}");
                plHeavyKickKey.SetText($"{pausePlayerBind.Keyboard.heavyKick}");
                plSelectKey.SetText($"{pausePlayerBind.Keyboard.Select}");
                plStartKey.SetText($"{pausePlayerBind.Keyboard.Start}");
                // The keyboard view always shows vibration as Off.
                plVibrationOption.SetText($"Off");
            } else {
                plControllerType.SetText($"Controller");
                plUpKey.SetText($"{pausePlayerBind.Controller.Up}");
                plDownKey.SetText($"{pausePlayerBind.Controller.Down}");
                plLeftKey.SetText($"{pausePlayerBind.Controller.Left}");
                plRightKey.SetText($"{pausePlayerBind.Controller.Right}");
                plLightPunchKey.SetText($"{pausePlayerBind.Controller.lightPunch}");
                plHeavyPunchKey.SetText($"{pausePlayerBind.Controller.heavyPunch}");
                plLightKickKey.SetText($"{pausePlayerBind.Controller.lightKick}");
                plHeavyKickKey.SetText($"{pausePlayerBind.Controller.heavyKick}");
                plSelectKey.SetText($"{pausePlayerBind.Controller.Select}");
                plStartKey.SetText($"{pausePlayerBind.Controller.Start}");
                plVibrationOption.SetText($"{(pausePlayerBind.Controller.Vibration ? "On" : "Off")}");
            }
        }
    }
    /// <summary>
    /// Swap helper for rebinding. Any action other than the one at bindingIndex that already uses
    /// newKey receives oldKey. The indexes are the rebinding code's: 4 for lightPunch and 7 for
    /// heavyKick.
    /// </summary>
    void ChangeOtherKey(KeybindManager.Controller controller, int bindingIndex, UnityEngine.InputSystem.LowLevel.GamepadButton? oldKey, UnityEngine.InputSystem.LowLevel.GamepadButton newKey) {
        if (controller.Up == newKey && bindingIndex != 0) {
            controller.Up = oldKey;
        }

        if (controller.Down == newKey && bindingIndex != 1) {
            controller.Down = oldKey;
        }

        if (controller.Left == newKey && bindingIndex != 2) {
            controller.Left = oldKey;
        }

        if (controller.Right == newKey && bindingIndex != 3) {
            controller.Right = oldKey;
        }

        if (controller.heavyKick == newKey && bindingIndex != 7) {
            controller.heavyKick = oldKey;
        }

        if (controller.heavyPunch == newKey && bindingIndex != 5) {
            controller.heavyPunch = oldKey;
        }

        if (controller.lightKick == newKey && bindingIndex != 6) {
            controller.lightKick = oldKey;
        }

        if (controller.lightPunch == newKey && bindingIndex != 4) {
            controller.lightPunch = oldKey;
        }

        if (controller.Select == newKey && bindingIndex != 8) {
            controller.Select = oldKey;
        }

        if (controller.Start == newKey && bindingIndex != 9) {
            controller.Start = oldKey;
        }

        // Shortcut1–4 use indexes 10–13, which the settings menu never passes, so they can give
        // newKey away but are never the target being rebound.
        if (controller.Shortcut1 == newKey && bindingIndex != 10) {
            controller.Shortcut1 = oldKey;
        }

        if (controller.Shortcut2 == newKey && bindingIndex != 11) {
            controller.Shortcut2 = oldKey;
        }

        if (controller.Shortcut3 == newKey && bindingIndex != 12) {
            controller.Shortcut3 = oldKey;
        }

        if (controller.Shortcut4 == newKey && bindingIndex != 13) {
            controller.Shortcut4 = oldKey;
        }
    }

    /// <summary>
    /// Keyboard version of the same swap. For example, with Up on W and Down on S, rebinding Down
    /// (index 1) to W sets Up to S here, and the caller then sets Down to W.
    /// </summary>
    void ChangeOtherKey(KeybindManager.Keyboard controller, int bindingIndex, UnityEngine.InputSystem.Key oldKey, UnityEngine.InputSystem.Key newKey) {
        if (controller.Up == newKey && bindingIndex != 0) {
            controller.Up = oldKey;
        }

        if (controller.Down == newKey && bindingIndex != 1) {
            controller.Down = oldKey;
        }

        if (controller.Left == newKey && bindingIndex != 2) {
            controller.Left = oldKey;
        }

        if (controller.Right == newKey && bindingIndex != 3) {
            controller.Right = oldKey;
        }

        if (controller.heavyKick == newKey && bindingIndex != 7) {
            controller.heavyKick = oldKey;
        }

        if (controller.heavyPunch == newKey && bindingIndex != 5) {
            controller.heavyPunch = oldKey;
        }

        if (controller.lightKick == newKey && bindingIndex != 6) {
            controller.lightKick = oldKey;
        }

        if (controller.lightPunch == newKey && bindingIndex != 4) {
            controller.lightPunch = oldKey;
        }

        if (controller.Select == newKey && bindingIndex != 8) {
            controller.Select = oldKey;
        }

        if (controller.Start == newKey && bindingIndex != 9) {
            controller.Start = oldKey;
        }

        if (controller.Shortcut1 == newKey && bindingIndex != 10) {
            controller.Shortcut1 = oldKey;
        }

        if (controller.Shortcut2 == newKey && bindingIndex != 11) {
            controller.Shortcut2 = oldKey;
        }

        if (controller.Shortcut3 == newKey && bindingIndex != 12) {
            controller.Shortcut3 = oldKey;
        }
    

        if (controller.Shortcut4 == newKey && bindingIndex != 13) {
            controller.Shortcut4 = oldKey;
        }
    }

    /// <summary>
    /// Counts the round clock down and shows it as two digit sprites. In training or infinite time
    /// it shows the infinite clock and stops.
    /// </summary>
    private void UpdateClock() {
        if (trainingMode || infiniteTime) {
            combatClockInfinite.gameObject.SetActive(true);
            combatClockLeft.gameObject.SetActive(false);
            combatClockRight.gameObject.SetActive(false);
            return;
        }

        if (currentStatus == CurrentStatus.Fighting && !TTime.IsPaused) {
            // Only counts while fighting and not paused. It subtracts deltaTime multiplied by
            // timeScale, so slow motion also slows the clock.
            roundTime -= UnityEngine.Time.deltaTime * UnityEngine.Time.timeScale;
        }

        combatClockInfinite.gameObject.SetActive(false);
        combatClockLeft.gameObject.SetActive(true);
        combatClockRight.gameObject.SetActive(true);

        // Clamped at zero, so the digits never go negative; FixedUpdate's check for less than 1
        // triggers time over while 00 is shown.
        if (roundTime <= 0) {
            roundTime = 0;
        }

        // For example, 47.6 gives a tens digit of 4 and a units digit of 7, and 9.3 gives 0 and 9.
        int tens = (int) (roundTime / 10);
        int units = (int) (roundTime - (tens * 10));

        combatClockLeft.sprite = clockFont[tens];
        combatClockLeft.SetNativeSize();

        combatClockRight.sprite = clockFont[units];
        combatClockRight.SetNativeSize();
    }

    /// <summary>
    /// Marks the element as used through the ref argument and plays the exhaust animation; later
    /// calls do nothing once the flag is set.
    /// </summary>
    public void BreakElement(Image elementalExaust, ref bool elementalUsed) {
        if (!elementalUsed) {
            elementalUsed = true;
            elementalExaust.gameObject.SetActive(true);
            elementalExaust.GetComponent<HUDElementAnim>().Play(true);
        }
    }

    /// <summary>
    /// Drives one player's combo panel. A new hit count above 1 shows scaled-up digits and a 1
    /// second display, and the panel slides in while the count is shown or the target is still hit.
    /// It then blinks and hides. Comparisons with a null hit count are false.
    /// </summary>
    private void UpdateComboDisplay(RectTransform combo, Image comboLeft, Image comboRight, ref int previousHits, int? hits, bool isTakingDamage, float show, float hide, float y, float time, ref float comboDisplayTime, ref bool comboBlinkControll, ref int comboBlinkControllTime, ref int comboHits) {
        // A count lower than the last shown one while the panel is up means a new combo began, so
        // the panel hides at once and resets.
        if (hits > 1 && hits < previousHits && comboDisplayTime > 0) {
            combo.anchoredPosition = new UnityEngine.Vector2(hide, y);
            comboDisplayTime = 0;
            previousHits = 0;
            comboBlinkControll = false;
        } else {
            if (hits > 1 && hits != previousHits) {
                // Gives a 32 step blink-out that starts after the display time ends.
                comboBlinkControllTime = 32;
                previousHits = (int)hits;
                combo.gameObject.SetActive(true);
                comboDisplayTime = 1;
                comboHits = (int) hits;
                comboBlinkControll = true;
                // The tens digit goes into comboLeft and the units into comboRight. For example,
                // 23 hits gives a tens digit of 2 and a units digit of 3, and the tens image is
                // hidden below 10. hitFont must cover 0–9, and counts of 100 or more would index
                // past the tens digits.
                int tens = comboHits / 10;
                int units = comboHits - (tens * 10);

                if (tens > 0) {
                    comboLeft.gameObject.SetActive(true);
                    comboLeft.sprite = hitFont[tens];
                    comboLeft.SetNativeSize();
                } else {
                    comboLeft.gameObject.SetActive(false);
                }

                comboRight.sprite = hitFont[units];
                comboRight.SetNativeSize();

                comboLeft.rectTransform.localScale = new Vector3(comboScaleSize, comboScaleSize, 1);
                comboRight.rectTransform.localScale = new Vector3(comboScaleSize, comboScaleSize, 1);
            } else {
                // Each call moves the panel 0.8 of the remaining distance toward the show
                // position, and display time keeps draining.
                if (comboDisplayTime > 0 || (isTakingDamage && hits > 1)) {
                    combo.gameObject.SetActive(true);
                    comboDisplayTime -= UnityEngine.Time.deltaTime;
                    combo.anchoredPosition = UnityEngine.Vector2.Lerp(combo.anchoredPosition, new UnityEngine.Vector2(show, y), time);
                } else {
                    if (comboBlinkControllTime > 0) {
                        comboBlinkControllTime = comboBlinkControllTime - 1;
                        // The panel is hidden on steps where the remaining count is a multiple of
                        // 8 (24, 16, 8 and 0), which makes it blink.
                        combo.gameObject.SetActive(comboBlinkControllTime % 8 == 0 ? false : true);
                    } else if (comboDisplayTime <= 0 && comboBlinkControllTime <= 0) {
                        comboBlinkControll = false;
                        comboBlinkControllTime = 0;
                        combo.anchoredPosition = new UnityEngine.Vector2(hide, y);
                    }
                }
            }
        }

        // Digits shrink back toward scale 1 by 0.3 of the gap per call, for example 2 to 1.7 to
        // 1.49.
        comboLeft.rectTransform.localScale = UnityEngine.Vector3.Lerp(comboLeft.rectTransform.localScale, UnityEngine.Vector3.one, comboLerpTime);
        comboRight.rectTransform.localScale = UnityEngine.Vector3.Lerp(comboRight.rectTransform.localScale, UnityEngine.Vector3.one, comboLerpTime);
    }

    /// <summary>
    /// Updates one life bar. It sets the fill and color from currentLife, shows the danger pulse
    /// below 31%, and lets the red bar trail the fill after a delay.
    /// </summary>
    private void UpdateLife(int index, Image lifeBar, Image redBar, HUDElementAnim alert, ref float redTimer, float currentLife) {
        // Any change in health restarts the red bar delay.
        if (currentLife != lifeBar.fillAmount) {
            redTimer = redbarTime;
            lifeBar.fillAmount = currentLife;
        }

        // Above 0.8 the color blends from yellow to green, for example 0.9 is halfway. From 0.5 to
        // 0.8 it is yellow. At 0.5 or below it blends from (1, 0.43, 0.09) at zero to yellow, so
        // 0.25 is halfway.
        if (currentLife > 0.8) {
            lifeBar.color = UnityEngine.Color.Lerp(UnityEngine.Color.yellow, UnityEngine.Color.green, (currentLife - 0.8f) / 0.2f);
        } else if (currentLife > 0.5) {
            lifeBar.color = UnityEngine.Color.yellow;
        } else {
            lifeBar.color = UnityEngine.Color.Lerp(new Color(1f, 0.43f, 0.09f), Color.yellow, (currentLife * 1f) / 0.5f);
        }

        // The first time in a round that health drops below 0.31, the Danger alert is also shown.
        if (currentLife < 0.31) {
            alert.gameObject.SetActive(true);
            if (!dangerDisplayed[index]) {
                dangerDisplayed[index] = true;
                DisplayAlert(index, AlertType.Danger);
            }
            alert.Play(false);
        } else {
            alert.gameObject.SetActive(false);
        }

        redTimer -= UnityEngine.Time.deltaTime;

        // The red bar only trails downward. For example, with red at 0.8 and life at 0.5, each
        // step after the delay moves red to 0.71, then 0.647. If life rises above red, red jumps
        // to match it.
        if (lifeBar.fillAmount < redBar.fillAmount) {
            if (redTimer < 0) {
                redBar.fillAmount = Lerp(redBar.fillAmount, lifeBar.fillAmount, redbarSpeed);
            }
        } else {
            redBar.fillAmount = lifeBar.fillAmount;
        }
    }

    private void UpdateShield(Image shield, Image shieldBreak, ref bool shieldBreaked, float guard) {
        // A full guard clears the broken state and shows the full shield again.
        if (guard == 1) {
            shieldBreaked = false;
            shieldBreak.gameObject.SetActive(false);
            shield.gameObject.SetActive(true);
            shield.sprite = shields[0];
        } else if (guard >= 0.75) {
            shield.sprite = shields[0];
        } else if (guard >= 0.5) {
            shield.sprite = shields[1];
        } else if (guard >= 0.25) {
            // Bands: 0.75 and above use sprite 0, 0.5 and above sprite 1, 0.25 and above sprite 2,
            // and 0.05 and above sprite 3.
            shield.sprite = shields[2];
        } else if (guard >= 0.05) {
            shield.sprite = shields[3];
        } else if (guard > 0) {
            // Below 0.05 the sprite alternates between redShield's two entries, switching after
            // more than 10 changed frames. The counter is shared by both players' calls.
            shield.sprite = shields[redShield[redShieldIndex]];

            if (TTime.HasChangedFrame) {
                redShieldFrames++;

                if (redShieldFrames > 10) {
                    redShieldFrames = 0;
                    redShieldIndex++;

                    if (redShieldIndex > 1) {
                        redShieldIndex = 0;
                    }
                }
            }
        } else if (guard == 0 && !shieldBreaked) {
            // At exactly zero the break animation plays once; shieldBreaked blocks it from
            // repeating until guard is full again.
            shieldBreaked = true;
            shield.gameObject.SetActive(false);
            shieldBreak.gameObject.SetActive(true);
            shieldBreak.GetComponent<HUDElementAnim>().Play(true, true);
        }
    }

    /// <summary>
    /// Sets the elemental gauge from a 0–1 ratio. Below 0.5 the inactive image shows, from 0.5 up
    /// to just under 1 the halfway image shows, and at exactly 1 the full animation plays. Once the
    /// element is used, the gauge empties and the exhaust animation plays.
    /// </summary>
    private void UpdateElemental(Image bar, Image elementalInative, Image elementalHalfway, Image elementalbackground, HUDElementAnim barAnim, HUDElementAnim elementAnim, HUDElementAnim elementUsed, ref float power, bool elementalUsed) {
        if (!elementalUsed) {
            bar.fillAmount = power / 1f;

            // A ratio above 1 matches none of the branches and leaves the images as they were.
            if (power < 0.5) {
                elementalInative.gameObject.SetActive(true);
                elementalHalfway.gameObject.SetActive(false);
                elementalbackground.gameObject.SetActive(false);
                elementAnim.gameObject.SetActive(false);
                barAnim.PauseToOriginal();
            } else if (power < 1) {
                elementalInative.gameObject.SetActive(false);
                elementalHalfway.gameObject.SetActive(true);
                elementalbackground.gameObject.SetActive(false);
                elementAnim.gameObject.SetActive(false);
                barAnim.PauseToOriginal();
            } else if (power == 1) {
                // Only an exact 1 counts as full, which the training refills and the R key produce
                // by setting Elemental to MaxElemental.
                elementalInative.gameObject.SetActive(false);
                elementalHalfway.gameObject.SetActive(false);
                elementalbackground.gameObject.SetActive(true);
                elementAnim.gameObject.SetActive(true);
                barAnim.Play(-1);
            }
        } else {
            elementUsed.Play(true);
            bar.fillAmount = 0;
            elementalbackground.gameObject.SetActive(false);
            elementalInative.gameObject.SetActive(false);
            elementAnim.gameObject.SetActive(false);
        }
    }

    private void UpdatePower(Image[] powerImage, Image stock, ref float currentPower) {
        // Power from 0 to 1 fills the first image. The stock indicator goes to half only at
        // exactly 1.
        if (currentPower <= 1) {
            powerImage[0].gameObject.SetActive(true);
            powerImage[1].gameObject.SetActive(false);
            powerImage[2].gameObject.SetActive(false);

            if (currentPower == 1) {
                stock.fillAmount = 0.5f;
            } else {
                stock.fillAmount = 0f;
            }

            powerImage[0].fillAmount = currentPower;
        } else if (currentPower < 2) {
            // Between 1 and 2 the second image shows the part above 1. For example, 1.5 gives a
            // fill of 0.5 with the stock at half.
            stock.fillAmount = 0.5f;
            powerImage[0].gameObject.SetActive(false);
            powerImage[1].gameObject.SetActive(true);
            powerImage[2].gameObject.SetActive(false);
            powerImage[1].fillAmount = currentPower - 1;
        } else if (currentPower == 2) {
            // Exactly 2 shows the full third image and a full stock; values above 2 match no
            // branch.
            powerImage[0].gameObject.SetActive(false);
            powerImage[1].gameObject.SetActive(false);
            powerImage[2].gameObject.SetActive(true);
            stock.fillAmount = 1f;
            powerImage[2].fillAmount = 1f;
        }
    }

    /// <summary>
    /// Scalar interpolation done through Vector2.Lerp's x component; t is clamped to 0–1.
    /// </summary>
    private float Lerp(float a, float b, float t) {
        return UnityEngine.Vector2.Lerp(new UnityEngine.Vector2(a, 0), new UnityEngine.Vector2(b, 0), t).x;
    }

    /// <summary>
    /// Shows the angry portrait on the other player's side for 2 seconds; FixedUpdate counts the
    /// time down and hides it.
    /// </summary>
    internal void ShowAngry(bool isFirstPlayer) {
        if (isFirstPlayer) {
            p2AngryImage.gameObject.SetActive(true);
            p2AngryImageTime = 2f;
        } else {
            p1AngryImage.gameObject.SetActive(true);
            p1AngryImageTime = 2f;
        }
    }

    /// <summary>
    /// Linear search that returns true on the first match; an empty array returns false.
    /// </summary>
    protected bool InArray(int needle, params int[] haystack) {
        foreach (int i in haystack) {
            if (i == needle) {
                return true;
            }
        }

        return false;
    }
}
