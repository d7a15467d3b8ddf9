/*
 * Runs a two-player character select screen in a Unity scene. Each player moves a cursor over a
 * three-row grid and picks a palette, and can open a details panel to rebind keyboard and gamepad
 * actions and attack shortcuts, which are saved through KeybindManager. Startup has to run before
 * anything else, because it builds the per-player arrays, cursor tables and shortcut table that
 * every other method indexes. FixedUpdate passes each player slot through UpdatePlayer, a per-slot
 * state machine over CurrentStatus that reads input through TInputDetector, changes selection or
 * status, and calls the Update* helpers to redraw widgets. When both slots reach Done, the chosen
 * names and palette indices go to StartupScreenManager and the stage select screen is set up; in
 * single-player mode, player one's controls then drive slot 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;

using Random = UnityEngine.Random;

/// <summary>
/// Every per-player array in this class has length two and is indexed by player slot: 0 for player
/// one and 1 for player two.
/// </summary>
public class SelectScreen : MonoBehaviour {
    /// <summary>
    /// The states chain as follows: SelectCharacter goes to ColorSelect and then Done; Details goes
    /// to Settings, then WaitingButtonPress or Shortcut; Shortcut goes to
    /// WaitingButtonPressShortcut. Each player slot holds its own state, so the two players move
    /// through these chains independently.
    /// </summary>
    enum CurrentStatus {
        Inative = 0,
        SelectCharacter = 1,
        Details = 2,
        Settings = 3,
        WaitingButtonPress = 4,
        Shortcut = 5,
        WaitingButtonPressShortcut = 6,
        ColorSelect = 7,
        Done = 8,
    }

    /// <summary>
    /// Startup assigns this again on its first run, and RestartScreen sets both entries back to
    /// SelectCharacter.
    /// </summary>
    CurrentStatus[] playerStatus = { CurrentStatus.SelectCharacter, CurrentStatus.SelectCharacter };
    /// <summary>
    /// Row of the grid, from 0 to 2. Up and Down wrap it at those bounds.
    /// </summary>
    int[] playerCurrentSelectionY = new int[2];
    /// <summary>
    /// Column within the current row. It is kept below the row's entry count in playerPositions,
    /// which is 4, 5 and 3 for rows 0 to 2.
    /// </summary>
    int[] playerCurrentSelectionX = new int[2];
    /// <summary>
    /// Palette index from 0 to 4. It selects both the x position in playerColorPosition and the
    /// entry in the character's palette list.
    /// </summary>
    int[] playerCurrentColor = new int[2];
    /// <summary>
    /// Settings row from 0 to 12. Rows 0 to 9 are the ten rebindable actions, row 10 is vibration,
    /// row 11 opens shortcuts and row 12 resets the keys.
    /// </summary>
    int[] playerCurrentSetting = new int[2];
    /// <summary>
    /// Shortcut menu row from 0 to 15. Row 0 is the on/off switch, rows 1 to 4 are the four
    /// shortcut buttons, and rows 5 to 15 are the combo assignments.
    /// </summary>
    int[] playerCurrentShortcut = new int[2];
    /// <summary>
    /// Gates settings row 10. When this is false, navigation steps over that row and its label is
    /// drawn disabled.
    /// </summary>
    bool[] isPlayerVibrationPossible = new bool[2];
    /// <summary>
    /// For each player, holds a list of rows, and each row holds one cursor localPosition per
    /// column. The row lengths define the grid shape that navigation wraps against.
    /// </summary>
    List<List<Vector2>>[] playerPositions = new List<List<Vector2>>[] { new List<List<Vector2>>(), new List<List<Vector2>>() };

    /// <summary>
    /// When true, the settings and shortcut panels show keyboard bindings, and a rebind listens to
    /// the keyboard. When false, they show gamepad bindings, and a rebind listens to the gamepad.
    /// </summary>
    bool[] playerShowKeyboardSettings = new bool[2];

    /// <summary>
    /// Labels for combo values 0 to 10. Value 0 maps to an empty label and counts as unassigned.
    /// IncreaseShortcurVar and DecreaseShortcurVar wrap inside 0 to 10, so the value always indexes
    /// this array within range.
    /// </summary>
    string[] shortcutOptions = new string[] { "", "1", "2", "3", "4", "1 + 2", "1 + 3", "1 + 4", "2 + 3", "2 + 4", "3 + 4" };
    /// <summary>
    /// Has one entry per shortcut menu row (16 entries), and each entry is int[2] indexed by
    /// player. Only entries 5 to 15 carry data; they mirror Combo1 through Combo11 in
    /// KeybindManager.
    /// </summary>
    List<int[]> playersShorcuts = new List<int[]>();

    /// <summary>
    /// The player one and player two inspector references below are gathered into the private
    /// two-element arrays in Startup. Slot 0 then always maps to a p1 field and slot 1 to a p2
    /// field.
    /// </summary>
    [Header("Player One")] public RectTransform p1Cursor;
    public Image p1BigPortrait;
    public Image p1VersusPortrait;
    public Image p1Atributes;
    public Image p1Elemental;
    public OutlineText p1Name;
    public Image p1Shadow;
    public GameObject p1HideOnDetails;
    public TweenHide p1SlideOnDetails;
    public Image p1Colors;
    public RectTransform p1ColorCursor;

    public TweenHide p1Details;
    public Image p1DetailsImage;

    public GameObject p1Settings;
    public GameObject p1Shortcuts;

    [Header("Player Two")] public RectTransform p2Cursor;
    public Image p2BigPortrait;
    public Image p2VersusPortrait;
    public Image p2Atributes;
    public Image p2Elemental;
    public OutlineText p2Name;
    public Image p2Shadow;
    public GameObject p2HideOnDetails;
    public TweenHide p2SlideOnDetails;
    public Image p2Colors;
    public RectTransform p2ColorCursor;

    public TweenHide p2Details;
    public Image p2DetailsImage;

    public GameObject p2Settings;
    public GameObject p2Shortcuts;

    /// <summary>
    /// Outline tints for the grid: one tint per player, and bothPlayerColor when both players stand
    /// on the same cell.
    /// </summary>
    public Color32 playerOneColor;
    public Color32 playerTwoColor;
    public Color32 bothPlayerColor;

    /// <summary>
    /// Per slot, this object is shown in place of the big portrait while the cursor is on a cell
    /// with no named character.
    /// </summary>
    public GameObject[] playersNoCharacter;

    /// <summary>
    /// Per slot, a marker shown in versus mode for the player who reached Done first.
    /// </summary>
    public GameObject[] plFirstReady;

    public StageSelect stageSelect;

    /// <summary>
    /// These private arrays are only filled on the first Startup call, so any method that runs
    /// before that would index null arrays.
    /// </summary>
    RectTransform[] plCursor;
    Image[] playerBigPortrait;
    Image[] playerVersusPortrait;

    Image[] playerAtributes;
    Image[] playerElemental;
    OutlineText[] playerName;
    OutlineText[] playerVersusName;
    Image[] playerShadow;

    GameObject[] plHideOnDetails;
    TweenHide[] plSlideOnDetails;
    Image[] playerColors;
    /// <summary>
    /// Although this field is public, Startup overwrites it with p1ColorCursor and p2ColorCursor,
    /// so any inspector value is replaced.
    /// </summary>
    public RectTransform[] plColorCursor;

    TweenHide[] plDetails;
    Image[] plDetailsImage;

    GameObject[] plSettings;
    GameObject[] plShortcuts;

    /// <summary>
    /// Row labels of the settings panel, indexed by player. Each one is highlighted when
    /// playerCurrentSetting matches its row.
    /// </summary>
    [Header("Players Text Buttons")]
    public OutlineText[] plSettingsTitle;
    public OutlineText[] plUpHightlight;
    public OutlineText[] plDownHightlight;
    public OutlineText[] plLeftHightlight;
    public OutlineText[] plRightHightlight;
    public OutlineText[] plLightPunchHightlight;
    public OutlineText[] plHeavyPunchHightlight;
    public OutlineText[] plLightKickHightlight;
    public OutlineText[] plHeavyKickHightlight;
    public OutlineText[] plSelectHightlight;
    public OutlineText[] plStartHightlight;
    public OutlineText[] plVibrationHightlight;
    public OutlineText[] plShortcutHightlight;
    public OutlineText[] plResetHightlight;

    /// <summary>
    /// Value texts of the settings panel. Each shows the bound key or button name, whichever device
    /// view is active.
    /// </summary>
    [Header("Players Buttons")]
    public OutlineText[] plControllerType;
    public OutlineText[] plUpKey;
    public OutlineText[] plDownKey;
    public OutlineText[] plLeftKey;
    public OutlineText[] plRightKey;
    public OutlineText[] plLightPunchKey;
    public OutlineText[] plHeavyPunchKey;
    public OutlineText[] plLightKickKey;
    public OutlineText[] plHeavyKickKey;
    public OutlineText[] plSelectKey;
    public OutlineText[] plStartKey;
    public OutlineText[] plVibrationOption;

    /// <summary>
    /// Row labels of the shortcut panel. Their order matches shortcut rows 0 to 15.
    /// </summary>
    [Header("Players Shortcuts")]
    public OutlineText[] plShortcutsHighlight;
    public OutlineText[] plShortcut1Highlight;
    public OutlineText[] plShortcut2Highlight;
    public OutlineText[] plShortcut3Highlight;
    public OutlineText[] plShortcut4Highlight;
    public OutlineText[] plSpecial1Highlight;
    public OutlineText[] plSpecial2Highlight;
    public OutlineText[] plSpecial3Highlight;
    public OutlineText[] plSpecial4Highlight;
    public OutlineText[] plSuperSpecial1Highlight;
    public OutlineText[] plSuperSpecial2Highlight;
    public OutlineText[] plFinalAttackHighlight;
    public OutlineText[] plThrowHighlight;
    public OutlineText[] plBreakerHighlight;
    public OutlineText[] plDoublePunchHighlight;
    public OutlineText[] plDoubleKickHighlight;

    /// <summary>
    /// Value texts of the shortcut panel. Rows 1 to 4 show bound keys, and rows 5 to 15 show combo
    /// labels from shortcutOptions.
    /// </summary>
    [Header("Players Shortcuts Options")]
    public OutlineText[] plShortcutsOption;
    public OutlineText[] plShortcut1Key;
    public OutlineText[] plShortcut2Key;
    public OutlineText[] plShortcut3Key;
    public OutlineText[] plShortcut4Key;
    public OutlineText[] plSpecial1Key;
    public OutlineText[] plSpecial2Key;
    public OutlineText[] plSpecial3Key;
    public OutlineText[] plSpecial4Key;
    public OutlineText[] plSuperSpecial1Key;
    public OutlineText[] plSuperSpecial2Key;
    public OutlineText[] plFinalAttackKey;
    public OutlineText[] plThrowKey;
    public OutlineText[] plBreakerKey;
    public OutlineText[] plDoublePunchKey;
    public OutlineText[] plDoubleKickKey;

    /// <summary>
    /// Holds the x positions of the palette cursor, one per palette index 0 to 4. UpdateColor pairs
    /// each one with a fixed y of -36.
    /// </summary>
    float[] playerColorPosition;


    public AudioSource audioSource;
    public AudioSource musicSource;
    public AudioSource musicLoopSource;

    /// <summary>
    /// These clips are loaded in Startup and played through PlaySound on the single audioSource.
    /// </summary>
    private AudioClip audioStatsIn;
    private AudioClip audioStatsOut;
    private AudioClip audioAccept;
    private AudioClip audioBack;
    private AudioClip audioError;
    private AudioClip audioMove;

    public Sprite missingName;
    public Sprite missingElemental;
    /// <summary>
    /// Indexed by player slot, so the inspector array needs at least two entries.
    /// </summary>
    public Sprite[] missingStats;

    public GameObject askSignP1;
    public GameObject askSignP2;

    public OutlineText player1VersusName;
    public OutlineText player2VersusName;

    /// <summary>
    /// Per slot, the prompt shown while the screen waits for a key or button to bind.
    /// </summary>
    GameObject[] askSign;

    /// <summary>
    /// Guards the one-time construction of tables and arrays in Startup.
    /// </summary>
    bool started = false;

    /// <summary>
    /// Slot of the player who reached Done first in versus mode, while the other player is still
    /// choosing.
    /// </summary>
    [HideInInspector]
    public int firstReady;

    /// <summary>
    /// Outline images in the order returned by GetPlayerIndex, 0 to 11, which needs at least twelve
    /// entries.
    /// </summary>
    public Image[] characterOutline;

    /// <summary>
    /// Runs on each entry to the screen. Sounds and music are loaded and restarted every time, but
    /// the grid tables are built only once, behind started. Those tables are appended with Add, so
    /// building them again would add further rows to playerPositions and further entries to
    /// playersShorcuts.
    /// </summary>
    public void Startup() {
        // Clears both TBehaviour player slots before a new selection begins.
        TBehaviour.PlayerLocal = null;
        TBehaviour.PlayerRemote = null;

        
        // UI sounds are read from disk through TFileSystem under TDefaults.SoundsFolder, each time
        // this method runs.
        audioStatsIn = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/character-stats-in.ogg");
        audioStatsOut = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/character-stats-out.ogg");
        audioAccept = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-accept.ogg");
        audioBack = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-back.ogg");
        audioError = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-error.ogg");
        audioMove = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-move.ogg");

        // Uses two sources: musicSource plays the intro once, and musicLoopSource then repeats the
        // second clip. PlayBackgroundMusic switches between them.
        musicLoopSource.clip = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/Songs/character-select-bgm2.ogg");
        musicSource.clip = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/Songs/character-select-bgm.ogg");
        musicSource.loop = false;
        musicLoopSource.loop = true;

        StartCoroutine(PlayBackgroundMusic());

        // Hides the first-ready markers on each entry, so a marker from the previous round does
        // not carry over.
        plFirstReady[0].SetActive(false);
        plFirstReady[1].SetActive(false);

        if (!started) {
            started = true;
            playerStatus = new CurrentStatus[] { CurrentStatus.SelectCharacter, CurrentStatus.SelectCharacter };

            // Player one grid, row 0: four cells at y 95.
            playerPositions[0].Add(new List<Vector2>());
            playerPositions[0][0].Add(new Vector2(-223f, 95f));
            playerPositions[0][0].Add(new Vector2(-91f, 95f));
            playerPositions[0][0].Add(new Vector2(36f, 95f));
            playerPositions[0][0].Add(new Vector2(162f, 95f));


            // Row 1 has five cells, so it is the only row where column 4 exists.
            playerPositions[0].Add(new List<Vector2>());
            playerPositions[0][1].Add(new Vector2(-272f, -50f));
            playerPositions[0][1].Add(new Vector2(-159f, -50));
            playerPositions[0][1].Add(new Vector2(-32f, -50));
            playerPositions[0][1].Add(new Vector2(92f, -50));
            playerPositions[0][1].Add(new Vector2(207f, -50));


            // Row 2 has three cells, which gives columns 0 to 2.
            playerPositions[0].Add(new List<Vector2>());
            playerPositions[0][2].Add(new Vector2(-166f, -198f));
            playerPositions[0][2].Add(new Vector2(-43f, -198f));
            playerPositions[0][2].Add(new Vector2(82f, -198f));

            // Player two's grid has the same 4/5/3 row shape, with its own coordinates. For
            // example, the first cell is (-1053, 185) here and (-223, 95) for player one.
            playerPositions[1].Add(new List<Vector2>());
            playerPositions[1][0].Add(new Vector2(-1053f, 185f));
            playerPositions[1][0].Add(new Vector2(-921f, 185f));
            playerPositions[1][0].Add(new Vector2(-793f, 185f));
            playerPositions[1][0].Add(new Vector2(-667f, 185f));


            playerPositions[1].Add(new List<Vector2>());
            playerPositions[1][1].Add(new Vector2(-1103f, 40f));
            playerPositions[1][1].Add(new Vector2(-989f, 40));
            playerPositions[1][1].Add(new Vector2(-862f, 40));
            playerPositions[1][1].Add(new Vector2(-737f, 40));
            playerPositions[1][1].Add(new Vector2(-639f, 40));


            playerPositions[1].Add(new List<Vector2>());
            playerPositions[1][2].Add(new Vector2(-996f, -108f));
            playerPositions[1][2].Add(new Vector2(-873f, -108f));
            playerPositions[1][2].Add(new Vector2(-748f, -108f));

            // Five palette slots, matching the 0 to 4 range of playerCurrentColor.
            playerColorPosition = new float[] { -113f, -63f, -15f, 31f, 75f };

            askSign = new GameObject[] { askSignP1, askSignP2 };

            plCursor = new RectTransform[] { p1Cursor, p2Cursor };
            playerBigPortrait = new Image[] { p1BigPortrait, p2BigPortrait };
            playerVersusPortrait = new Image[] { p1VersusPortrait, p2VersusPortrait };
            playerAtributes = new Image[] { p1Atributes, p2Atributes };
            playerElemental = new Image[] { p1Elemental, p2Elemental };
            playerName = new OutlineText[] { p1Name, p2Name };
            playerShadow = new Image[] { p1Shadow, p2Shadow };

            plHideOnDetails = new GameObject[] { p1HideOnDetails, p2HideOnDetails };
            plSlideOnDetails = new TweenHide[] { p1SlideOnDetails, p2SlideOnDetails };
            playerColors = new Image[] { p1Colors, p2Colors };
            plColorCursor = new RectTransform[] { p1ColorCursor, p2ColorCursor };

            plDetails = new TweenHide[] { p1Details, p2Details };
            plDetailsImage = new Image[] { p1DetailsImage, p2DetailsImage };

            plSettings = new GameObject[] { p1Settings, p2Settings };
            plShortcuts = new GameObject[] { p1Shortcuts, p2Shortcuts };
            playerVersusName = new OutlineText[] { player1VersusName, player2VersusName };

            // The condition i <= 15 adds 16 entries, one per shortcut menu row 0 to 15, so that
            // playersShorcuts[playerCurrentShortcut[index]] stays in range.
            for (int i = 0; i <= 15; i++) {
                playersShorcuts.Add(new int[2]);
            }
            // Both calls depend on the arrays above: the outlines need characterOutline and the
            // selections, and ReadShortcutCombos writes into entries 5 to 15, which only exist
            // after the loop.
            UpdateBottons();
            ReadShortcutCombos();
        }
    }

    /// <summary>
    /// Waits for the length of the intro clip before starting the loop source, so the loop starts
    /// as the intro ends.
    /// </summary>
    IEnumerator PlayBackgroundMusic() {
        musicSource.Play();
        yield return new WaitForSeconds(musicSource.clip.length);
        musicLoopSource.Play();
    }

    /// <summary>
    /// Returns the screen to its opening layout: every overlay is closed, and player one's cursor,
    /// details and palette are redrawn. In single-player mode, slot 1 is parked on a cell with no
    /// character and its cursor is hidden until player one finishes.
    /// </summary>
    public void ResetScreen() {
        playerColors[0].transform.parent.gameObject.SetActive(false);
        playerColors[1].transform.parent.gameObject.SetActive(false);
        p1Settings.SetActive(false);
        p2Settings.SetActive(false);
        p1Shortcuts.SetActive(false);
        p2Shortcuts.SetActive(false);
        askSignP1.gameObject.SetActive(false);
        askSignP2.gameObject.SetActive(false);

        // UpdateCursor also calls UpdateDetails and, through it, UpdateColor, so the portrait and
        // palette of slot 0 follow the cursor.
        UpdateCursor(0);
        UpdateColor(0);
        // This single UpdatePlayer call syncs panel visibility with player one's status right
        // away, rather than waiting for the next FixedUpdate.
        UpdatePlayer(0, 0, KeybindManager.Instance.p1);

        if (StartupScreenManager.isVersusPlayer) {
            playerCurrentSelectionX[1] = 0;
            playerCurrentSelectionY[1] = 0;
            UpdateColor(1);
            UpdateCursor(1);
            UpdatePlayer(1, 1, KeybindManager.Instance.p2);
        } else {
            plHideOnDetails[1].SetActive(false);
            plSlideOnDetails[1].show = false;
            plSlideOnDetails[1].gameObject.SetActive(false);
            // Row 0, column 1 has no name in GetPlayerName. UpdateDetails(1) therefore shows the
            // "???" placeholder and the missing-stats art for slot 1.
            playerCurrentSelectionX[1] = 1;
            playerCurrentSelectionY[1] = 0;
            UpdateDetails(1);
            plCursor[1].gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Polls input only while StartupScreenManager is in its CharacterSelect state. In versus mode
    /// each slot is driven by its own controller index and keybinds. In single-player mode, once
    /// slot 0 is Done, controller 0 and player one's keybinds drive slot 1 to choose the opponent;
    /// if slot 1 sends player one back to ColorSelect, control returns to slot 0.
    /// </summary>
    private void FixedUpdate() {
        if (StartupScreenManager.Instance.currentState == StartupScreenManager.CurrentState.CharacterSelect) {
            if (StartupScreenManager.isVersusPlayer) {
                UpdatePlayer(0, 0, KeybindManager.Instance.p1);
                UpdatePlayer(1, 1, KeybindManager.Instance.p2);
            } else {
                if (playerStatus[0] == CurrentStatus.Done) {
                    UpdatePlayer(1, 0, KeybindManager.Instance.p1);
                } else {
                    UpdatePlayer(0, 0, KeybindManager.Instance.p1);
                }
            }
        }
    }

    /// <summary>
    /// Only two cells carry a name: row 0 column 0, and row 1 column 3. Every other cell returns
    /// "None", which UpdateDetails and UpdateColor treat as an empty cell. The returned name is
    /// also the key used for TAssets lookups and is passed on to StageSelectSetup.
    /// </summary>
    string GetPlayerName(int index) {
        if (playerCurrentSelectionY[index] == 0 && playerCurrentSelectionX[index] == 0) {
            return "Nuno";
        } else if (playerCurrentSelectionY[index] == 1 && playerCurrentSelectionX[index] == 3) {
            return "Sebastian";
        } else {
            return "None";
        }
    }

    /// <summary>
    /// Flattens row and column into an outline index in row-major order. Row 0 gives 0 to 3, row 1
    /// gives 4 to 8 and row 2 gives 9 to 11. For example, Y=1, X=2 gives 4 + 2 = 6. A position off
    /// the grid returns -1.
    /// </summary>
    int GetPlayerIndex(int index) {
        if (playerCurrentSelectionY[index] == 0 && playerCurrentSelectionX[index] == 0) {
            return 0;
        } else if (playerCurrentSelectionY[index] == 0 && playerCurrentSelectionX[index] == 1) {
            return 1;
        } else if (playerCurrentSelectionY[index] == 0 && playerCurrentSelectionX[index] == 2) {
            return 2;
        } else if (playerCurrentSelectionY[index] == 0 && playerCurrentSelectionX[index] == 3) {
            return 3;
        } else if (playerCurrentSelectionY[index] == 1 && playerCurrentSelectionX[index] == 0) {
            return 4;
        } else if (playerCurrentSelectionY[index] == 1 && playerCurrentSelectionX[index] == 1) {
            return 5;
        } else if (playerCurrentSelectionY[index] == 1 && playerCurrentSelectionX[index] == 2) {
            return 6;
        } else if (playerCurrentSelectionY[index] == 1 && playerCurrentSelectionX[index] == 3) {
            return 7;
        } else if (playerCurrentSelectionY[index] == 1 && playerCurrentSelectionX[index] == 4) {
            return 8;
        } else if (playerCurrentSelectionY[index] == 2 && playerCurrentSelectionX[index] == 0) {
            return 9;
        } else if (playerCurrentSelectionY[index] == 2 && playerCurrentSelectionX[index] == 1) {
            return 10;
        } else if (playerCurrentSelectionY[index] == 2 && playerCurrentSelectionX[index] == 2) {
            return 11;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// Resets only the two statuses. Selections, palette indices and bindings keep their values.
    /// </summary>
    public void RestartScreen() {
        playerStatus[0] = CurrentStatus.SelectCharacter;
        playerStatus[1] = CurrentStatus.SelectCharacter;
    }

    /// <summary>
    /// One step of the state machine for a single slot. index picks the slot's state and widgets,
    /// controllerIndex picks the device that TInputDetector reads, and player supplies the
    /// keybinds. Visibility is set from the status before input is read, so a status change made
    /// below shows up in the panels on the following call.
    /// </summary>
    void UpdatePlayer(int index, int controllerIndex, KeybindManager.Player player) {
        // The grid-side panels stay visible while the player is choosing a character or palette or
        // has finished. They hide while details, settings or shortcuts are open.
        plHideOnDetails[index].SetActive(playerStatus[index] == CurrentStatus.SelectCharacter || playerStatus[index] == CurrentStatus.ColorSelect || playerStatus[index] == CurrentStatus.Done);

        plSlideOnDetails[index].show = playerStatus[index] == CurrentStatus.SelectCharacter || playerStatus[index] == CurrentStatus.ColorSelect || playerStatus[index] == CurrentStatus.Done;
        // This line always targets slot 1, whatever the index. Slot 1's panel appears in versus
        // mode, or in single-player mode once player one is Done.
        plSlideOnDetails[1].gameObject.SetActive(StartupScreenManager.isVersusPlayer || playerStatus[0] == CurrentStatus.Done);

        // This sets slot 1's cursor from the mode. When index is 1, the next line runs afterwards
        // and overrides it with slot 1's own status.
        plCursor[1].gameObject.SetActive(StartupScreenManager.isVersusPlayer || playerStatus[0] == CurrentStatus.Done);
        plCursor[index].gameObject.SetActive(playerStatus[index] == CurrentStatus.SelectCharacter || playerStatus[index] == CurrentStatus.ColorSelect || playerStatus[index] == CurrentStatus.Done);
        // The palette strip is the parent of playerColors, and it is shown only during
        // ColorSelect.
        playerColors[index].transform.parent.gameObject.SetActive(playerStatus[index] == CurrentStatus.ColorSelect);

        // The details tween is told to show in Details, Settings and Shortcut, but its object
        // stays active only in SelectCharacter and Details.
        plDetails[index].show = playerStatus[index] == CurrentStatus.Details || playerStatus[index] == CurrentStatus.Settings || playerStatus[index] == CurrentStatus.Shortcut;
        plDetails[index].gameObject.SetActive(playerStatus[index] == CurrentStatus.SelectCharacter || playerStatus[index] == CurrentStatus.Details);

        plSettings[index].SetActive(playerStatus[index] == CurrentStatus.Settings || playerStatus[index] == CurrentStatus.WaitingButtonPress);
        plShortcuts[index].SetActive(playerStatus[index] == CurrentStatus.Shortcut || playerStatus[index] == CurrentStatus.WaitingButtonPressShortcut);
        // The attribute image hides once the player reaches palette choice, and stays hidden
        // through Done.
        playerAtributes[index].gameObject.SetActive(playerStatus[index] != CurrentStatus.ColorSelect && playerStatus[index] != CurrentStatus.Done);

        // Outlines for both players are redrawn every step, whichever slot is being updated.
        UpdateBottons();


        // Only one action is taken per step, because of the else-if chain, so Up wins over Down,
        // Left, Right and the buttons when several are pressed.
        if (playerStatus[index] == CurrentStatus.SelectCharacter) {
            if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Up, player.Keyboard.Up)) {
                // Moving up wraps from row 0 to row 2. The column is then clamped to the new row's
                // last cell. For example, column 4 on row 1, moving up to row 0 (four cells),
                // becomes column 3.
                playerCurrentSelectionY[index]--;
                if (playerCurrentSelectionY[index] < 0) {
                    playerCurrentSelectionY[index] = 2;
                }
                if (playerCurrentSelectionX[index] >= playerPositions[index][playerCurrentSelectionY[index]].Count) {
                    playerCurrentSelectionX[index] = playerPositions[index][playerCurrentSelectionY[index]].Count - 1;
                }
                PlaySound(audioMove);
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Down, player.Keyboard.Down)) {
                // Moving down wraps from row 2 to row 0 and applies the same clamp. For example,
                // column 4 on row 1, moving down to row 2 (three cells), becomes column 2.
                playerCurrentSelectionY[index]++;
                if (playerCurrentSelectionY[index] > 2) {
                    playerCurrentSelectionY[index] = 0;
                }
                if (playerCurrentSelectionX[index] >= playerPositions[index][playerCurrentSelectionY[index]].Count) {
                    playerCurrentSelectionX[index] = playerPositions[index][playerCurrentSelectionY[index]].Count - 1;
                }
                PlaySound(audioMove);
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Left, player.Keyboard.Left)) {
                PlaySound(audioMove);
                // Moving left past column 0 wraps to the last column of the current row. That is
                // column 4 on row 1.
                playerCurrentSelectionX[index]--;
                if (playerCurrentSelectionX[index] < 0) {
                    playerCurrentSelectionX[index] = playerPositions[index][playerCurrentSelectionY[index]].Count - 1;
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Right, player.Keyboard.Right)) {
                PlaySound(audioMove);
                // Moving right past the row's last cell wraps to column 0.
                playerCurrentSelectionX[index]++;
                if (playerCurrentSelectionX[index] >= playerPositions[index][playerCurrentSelectionY[index]].Count) {
                    playerCurrentSelectionX[index] = 0;
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realYButton, player.Keyboard.heavyKick) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.Tab))) {
                if ((index == 0 || StartupScreenManager.isVersusPlayer)) {
                    PlaySound(audioStatsIn, 0.5f);
                    playerStatus[index] = CurrentStatus.Details;
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realAButton, player.Keyboard.lightPunch) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.Enter))) {
                if (playerCurrentSelectionY[index] == 0 && playerCurrentSelectionX[index] == 0) {
                    PlaySound(audioAccept);
                    playerStatus[index] = CurrentStatus.ColorSelect;
                } else if (playerCurrentSelectionY[index] == 1 && playerCurrentSelectionX[index] == 3) {
                    PlaySound(audioAccept);
                    playerStatus[index] = CurrentStatus.ColorSelect;
                } else if (playerCurrentSelectionX[index] == 2 && playerCurrentSelectionY[index] == 1) {
                    PlaySound(audioAccept);
                    playerStatus[index] = CurrentStatus.ColorSelect;
                    if (Random.Range(0, 2) == 0) {
                        playerCurrentSelectionY[index] = 0;
                        playerCurrentSelectionX[index] = 0;
                    } else {
                        playerCurrentSelectionY[index] = 1;
                        playerCurrentSelectionX[index] = 3;
                    }
                } else {// Not ready
                    PlaySound(audioError);
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realBButton, player.Keyboard.lightKick) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.Escape))) {
                if ((index == 0)) {
                    PlaySound(audioBack);
                    StartupScreenManager.Instance.GotoSelectFadeIn();
                } else {
                    PlaySound(audioBack);
                    playerStatus[0] = CurrentStatus.ColorSelect;
                }
            }
            // Runs every step in this state, whether or not a key was pressed. It moves the cursor
            // and refreshes the details and palette of the current cell.
            UpdateCursor(index);
        } else if (playerStatus[index] == CurrentStatus.ColorSelect) {
            // Palette choice wraps over the five indices: left from 0 goes to 4, and right from 4
            // goes to 0.
            if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Left, player.Keyboard.Left)) {
                PlaySound(audioMove);
                playerCurrentColor[index]--;
                if (playerCurrentColor[index] < 0) {
                    playerCurrentColor[index] = 4;
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Right, player.Keyboard.Right)) {
                PlaySound(audioMove);
                playerCurrentColor[index]++;
                if (playerCurrentColor[index] > 4) {
                    playerCurrentColor[index] = 0;
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realBButton, player.Keyboard.lightKick) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.Escape))) {
                PlaySound(audioBack);
                playerStatus[index] = CurrentStatus.SelectCharacter;
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realAButton, player.Keyboard.lightPunch) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.Enter))) {
                bool jaSelecionado = false;
                if (playerCurrentSelectionY[0] == playerCurrentSelectionY[1] && playerCurrentSelectionX[0] == playerCurrentSelectionX[1] && playerCurrentColor[0] == playerCurrentColor[1]) {
                    if (StartupScreenManager.isVersusPlayer) {
                        if (controllerIndex == 0 && playerStatus[1] == CurrentStatus.Done) {
                            jaSelecionado = true;
                        } else if(controllerIndex == 1 && playerStatus[0] == CurrentStatus.Done){
                            jaSelecionado = true;
                        }
                    } else if (!StartupScreenManager.isVersusPlayer && playerStatus[0] == CurrentStatus.Done) {
                        jaSelecionado = true;
                    }
                }
                if (!jaSelecionado) {
                    playerStatus[index] = CurrentStatus.Done;
                    PlaySound(audioAccept);

                    // After player one confirms in single-player mode, slot 1 starts choosing the
                    // opponent from row 0 column 0 with palette 0.
                    if (!StartupScreenManager.isVersusPlayer && index == 0) {
                        playerCurrentSelectionX[1] = 0;
                        playerCurrentSelectionY[1] = 0;
                        playerCurrentColor[1] = 0;

                        UpdateColor(1);
                    }

                    // Once both slots are Done, the names from GetPlayerName and the palette
                    // indices are handed to StartupScreenManager, and the stage select screen is
                    // prepared. In single-player mode this happens when slot 1 confirms.
                    if (playerStatus[0] == CurrentStatus.Done && playerStatus[1] == CurrentStatus.Done) {
                        StartupScreenManager.Instance.StageSelectSetup(GetPlayerName(0), GetPlayerName(1), playerCurrentColor[0], playerCurrentColor[1]);
                        stageSelect.ScreenSetup();
                    } else if (StartupScreenManager.isVersusPlayer) {
                        firstReady = index;
                        plFirstReady[0].SetActive(false);
                        plFirstReady[1].SetActive(false);
                        playerAtributes[firstReady].gameObject.SetActive(false);
                        plFirstReady[firstReady].SetActive(true);
                    }
                } else {
                    PlaySound(audioError);
                }
            }
            // Runs every step, so the palette cursor and the portrait materials follow palette
            // changes immediately.
            UpdateColor(index);
        } else if (playerStatus[index] == CurrentStatus.Details) {
            // Back closes the details panel and returns to the grid, at half volume like the
            // opening sound.
            if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realBButton, player.Keyboard.lightKick) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.Escape))) {
                PlaySound(audioStatsOut, 0.5f);
                playerStatus[index] = CurrentStatus.SelectCharacter;

            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realXButton, player.Keyboard.lightPunch) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.LeftAlt))) {
                PlaySound(audioAccept);
                playerShowKeyboardSettings[index] = TInputDetector.LastIsKeyboard;
                playerStatus[index] = CurrentStatus.Settings;
            }
        } else if (playerStatus[index] == CurrentStatus.Settings) {
            // Rows wrap between 0 and 12. When vibration is not possible, row 10 is skipped:
            // moving up from 11 lands on 9, and moving down from 9 lands on 11.
            if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Up, player.Keyboard.Up)) {
                playerCurrentSetting[index]--;
                if (playerCurrentSetting[index] < 0) {
                    playerCurrentSetting[index] = 12;
                }
                if (!isPlayerVibrationPossible[index] && (playerCurrentSetting[index] == 10)) {
                    playerCurrentSetting[index] = 9;
                }
                PlaySound(audioMove);
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Down, player.Keyboard.Down)) {
                playerCurrentSetting[index]++;
                if (playerCurrentSetting[index] > 12) {
                    playerCurrentSetting[index] = 0;
                }
                if (!isPlayerVibrationPossible[index] && (playerCurrentSetting[index] == 10)) {
                    playerCurrentSetting[index] = 11;
                }
                PlaySound(audioMove);
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Left, player.Keyboard.Left)) {
                // On row 10, Left toggles vibration and saves it at once. On any other row it
                // swaps the panel between the keyboard and controller views.
                if (playerCurrentSetting[index] == 10) {
                    player.Controller.Vibration = !player.Controller.Vibration;
                    KeybindManager.Instance.SaveKeys();
                    PlaySound(audioAccept);
                } else {
                    playerShowKeyboardSettings[index] = !playerShowKeyboardSettings[index];
                }
                
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Right, player.Keyboard.Right)) {
                if(playerCurrentSetting[index] == 10) {
                    player.Controller.Vibration = !player.Controller.Vibration;
                    KeybindManager.Instance.SaveKeys();
                    PlaySound(audioAccept);
                } else {
                    playerShowKeyboardSettings[index] = !playerShowKeyboardSettings[index];
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realBButton, player.Keyboard.lightKick) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.Escape))) {
                if (player.Controller.Up == null || player.Controller.Down == null || player.Controller.Left == null || player.Controller.Right == null || player.Controller.lightKick == null || player.Controller.heavyKick == null || player.Controller.heavyPunch == null || player.Controller.lightPunch == null || player.Controller.Select == null || player.Controller.Start == null || player.Keyboard.Up == Key.None || player.Keyboard.Down == Key.None || player.Keyboard.Left == Key.None || player.Keyboard.Right == Key.None || player.Keyboard.lightKick == Key.None || player.Keyboard.heavyKick == Key.None || player.Keyboard.heavyPunch == Key.None || player.Keyboard.lightPunch == Key.None || player.Keyboard.Select == Key.None || player.Keyboard.Start == Key.None) {
                    PlaySound(audioError);
                } else {
                    PlaySound(audioBack);
                    playerStatus[index] = CurrentStatus.Details;
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realAButton)) {
                if (playerCurrentSetting[index] >= 0 && playerCurrentSetting[index] <= 9) {
                    playerShowKeyboardSettings[index] = false;
                    PlaySound(audioAccept);
                    playerStatus[index] = CurrentStatus.WaitingButtonPress;
                } else if(playerCurrentSetting[index] == 10 && isPlayerVibrationPossible[index]) {
                    PlaySound(audioAccept);
                    player.Controller.Vibration = !player.Controller.Vibration;
                    KeybindManager.Instance.SaveKeys();
                } else if (playerCurrentSetting[index] == 11) {
                    PlaySound(audioAccept);
                    playerStatus[index] = CurrentStatus.Shortcut;
                } else if (playerCurrentSetting[index] == 12) {
                    KeybindManager.Instance.ResetKeys(index);
                    // The combo table is reloaded after the reset so that playersShorcuts matches
                    // whatever ResetKeys left in KeybindManager. Both players' entries are read.
                    ReadShortcutCombos();
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Keyboard.lightPunch) || (controllerIndex == 0 && TInputDetector.GetKeyDown(Key.Enter))) {
                if (playerCurrentSetting[index] >= 0 && playerCurrentSetting[index] <= 9) {
                    playerShowKeyboardSettings[index] = true;
                    PlaySound(audioAccept);
                    playerStatus[index] = CurrentStatus.WaitingButtonPress;
                } else if (playerCurrentSetting[index] == 10 && isPlayerVibrationPossible[index]) {
                    PlaySound(audioAccept);
                    player.Controller.Vibration = !player.Controller.Vibration;
                    KeybindManager.Instance.SaveKeys();
                } else if (playerCurrentSetting[index] == 11) {
                    PlaySound(audioAccept);
                    playerStatus[index] = CurrentStatus.Shortcut;
                } else if (playerCurrentSetting[index] == 12) {
                    KeybindManager.Instance.ResetKeys(index);
                    ReadShortcutCombos();
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realAButton, player.Controller.realBButton, player.Keyboard.lightPunch, player.Keyboard.lightKick) && playerCurrentSetting[index] == 12) {
                KeybindManager.Instance.ResetKeys(index);
                ReadShortcutCombos();
            }

            // Redraws the labels, values and highlights every step while settings are open.
            UpdateSettings(index, player);
        } else if (playerStatus[index] == CurrentStatus.WaitingButtonPress) {
            // The panel keeps redrawing while the screen waits, so the value that was just bound
            // appears once the status returns to Settings.
            UpdateSettings(index, player);

            askSign[index].gameObject.SetActive(true);

            // The first key pressed is bound to the current row. ChangeOtherKey runs before the
            // assignment, with the row's current key as oldKey, so an action that already held the
            // new key inherits the old one. For example, with Up=W and Down=S, rebinding Up to S
            // sets Down to W and then Up to S.
            if (playerShowKeyboardSettings[index]) {
                if (KeybindManager.AnyKeyboardDown() != Key.None) {
                    Key changeKey = KeybindManager.AnyKeyboardDown();
                    if (playerCurrentSetting[index] == 0) {
                        ChangeOtherKey(player.Keyboard, 0, player.Keyboard.Up, changeKey);
                        player.Keyboard.Up = changeKey;
                    } else if (playerCurrentSetting[index] == 1) {
                        ChangeOtherKey(player.Keyboard, 1, player.Keyboard.Down, changeKey);
                        player.Keyboard.Down = changeKey;
                    } else if (playerCurrentSetting[index] == 2) {
                        ChangeOtherKey(player.Keyboard, 2, player.Keyboard.Left, changeKey);
                        player.Keyboard.Left = changeKey;
                    } else if (playerCurrentSetting[index] == 3) {
                        ChangeOtherKey(player.Keyboard, 3, player.Keyboard.Right, changeKey);
                        player.Keyboard.Right = changeKey;
                    } else if (playerCurrentSetting[index] == 4) {
                        ChangeOtherKey(player.Keyboard, 4, player.Keyboard.lightPunch, changeKey);
                        player.Keyboard.lightPunch = changeKey;
                    } else if (playerCurrentSetting[index] == 5) {
                        ChangeOtherKey(player.Keyboard, 5, player.Keyboard.heavyPunch, changeKey);
                        player.Keyboard.heavyPunch = changeKey;
                    } else if (playerCurrentSetting[index] == 6) {
                        ChangeOtherKey(player.Keyboard, 6, player.Keyboard.lightKick, changeKey);
                        player.Keyboard.lightKick = changeKey;
                    } else if (playerCurrentSetting[index] == 7) {
                        ChangeOtherKey(player.Keyboard, 7, player.Keyboard.heavyKick, changeKey);
                        player.Keyboard.heavyKick = changeKey;
                    } else if (playerCurrentSetting[index] == 8) {
                        ChangeOtherKey(player.Keyboard, 8, player.Keyboard.Select, changeKey);
                        player.Keyboard.Select = changeKey;
                    } else if (playerCurrentSetting[index] == 9) {
                        ChangeOtherKey(player.Keyboard, 9, player.Keyboard.Start, changeKey);
                        player.Keyboard.Start = changeKey;
                    }
                    // Each rebind is saved immediately, and the status returns to Settings in the
                    // same step.
                    KeybindManager.Instance.SaveKeys();
                    askSign[index].gameObject.SetActive(false);
                    playerStatus[index] = CurrentStatus.Settings;
                }
            } else {
                // Escape cancels a gamepad rebind. The gamepad check below still runs in the same
                // step, so a button pressed at the same moment is still bound.
                if (Keyboard.current[Key.Escape].IsPressed()) {
                    playerStatus[index] = CurrentStatus.Settings;
                    askSign[index].gameObject.SetActive(false);
                }
                // The gamepad is looked up by player slot rather than by controllerIndex. A null
                // result means no button went down this step, so the wait continues.
                GamepadButton? changeKey = KeybindManager.AnyGamepadDown(index);


                if (changeKey != null) {
                    GamepadButton key = (GamepadButton)changeKey;

                    if (playerCurrentSetting[index] == 0) {
                        ChangeOtherKey(player.Controller, 0, player.Controller.Up, key);
                        player.Controller.Up = key;
                    } else if (playerCurrentSetting[index] == 1) {
                        ChangeOtherKey(player.Controller, 1, player.Controller.Down, key);
                        player.Controller.Down = key;
                    } else if (playerCurrentSetting[index] == 2) {
                        ChangeOtherKey(player.Controller, 2, player.Controller.Left, key);
                        player.Controller.Left = key;
                    } else if (playerCurrentSetting[index] == 3) {
                        ChangeOtherKey(player.Controller, 3, player.Controller.Right, key);
                        player.Controller.Right = key;
                    } else if (playerCurrentSetting[index] == 4) {
                        ChangeOtherKey(player.Controller, 4, player.Controller.lightPunch, key);
                        player.Controller.lightPunch = key;
                    } else if (playerCurrentSetting[index] == 5) {
                        ChangeOtherKey(player.Controller, 5, player.Controller.heavyPunch, key);
                        player.Controller.heavyPunch = key;
                    } else if (playerCurrentSetting[index] == 6) {
                        ChangeOtherKey(player.Controller, 6, player.Controller.lightKick, key);
                        player.Controller.lightKick = key;
                    } else if (playerCurrentSetting[index] == 7) {
                        ChangeOtherKey(player.Controller, 7, player.Controller.heavyKick, key);
                        player.Controller.heavyKick = key;
                    } else if (playerCurrentSetting[index] == 8) {
                        ChangeOtherKey(player.Controller, 8, player.Controller.Select, key);
                        player.Controller.Select = key;
                    } else if (playerCurrentSetting[index] == 9) {
                        ChangeOtherKey(player.Controller, 9, player.Controller.Start, key);
                        player.Controller.Start = key;
                    }
                    KeybindManager.Instance.SaveKeys();
                    askSign[index].gameObject.SetActive(false);
                    playerStatus[index] = CurrentStatus.Settings;
                }
            }
        } else if (playerStatus[index] == CurrentStatus.WaitingButtonPressShortcut) {
            askSign[index].gameObject.SetActive(true);

            if (playerShowKeyboardSettings[index]) {
                if (KeybindManager.AnyKeyboardDown() != Key.None) {
                    Key changeKey = KeybindManager.AnyKeyboardDown();
                    if (playerCurrentShortcut[index] == 1) {
                        ChangeOtherKey(player.Keyboard, 10, player.Keyboard.Shortcut1, changeKey);
                        player.Keyboard.Shortcut1 = changeKey;
                    } else if (playerCurrentShortcut[index] == 2) {
                        ChangeOtherKey(player.Keyboard, 11, player.Keyboard.Shortcut2, changeKey);
                        player.Keyboard.Shortcut2 = changeKey;
                    } else if (playerCurrentShortcut[index] == 3) {
                        ChangeOtherKey(player.Keyboard, 12, player.Keyboard.Shortcut3, changeKey);
                        player.Keyboard.Shortcut3 = changeKey;
                    } else if (playerCurrentShortcut[index] == 4) {
                        ChangeOtherKey(player.Keyboard, 13, player.Keyboard.Shortcut4, changeKey);
                        player.Keyboard.Shortcut4 = changeKey;
                    }
                    // The key is saved and the screen returns to the Shortcut list in the same
                    // step. UpdateShortcuts then shows the new value.
                    KeybindManager.Instance.SaveKeys();
                    askSign[index].gameObject.SetActive(false);
                    playerStatus[index] = CurrentStatus.Shortcut;
                }
            } else {
                // As in the settings rebind, Escape cancels, but a gamepad button detected in the
                // same step is still bound.
                if (Keyboard.current[Key.Escape].IsPressed()) {
                    playerStatus[index] = CurrentStatus.Shortcut;
                    askSign[index].gameObject.SetActive(false);
                }
                GamepadButton? changeKey = KeybindManager.AnyGamepadDown(index);


                if (changeKey != null) {
                    GamepadButton key = (GamepadButton)changeKey;
                    if (playerCurrentShortcut[index] == 1) {
                        ChangeOtherKey(player.Controller, 10, player.Controller.Shortcut1, key);
                        player.Controller.Shortcut1 = key;
                    } else if (playerCurrentShortcut[index] == 2) {
                        ChangeOtherKey(player.Controller, 11, player.Controller.Shortcut2, key);
                        player.Controller.Shortcut2 = key;
                    } else if (playerCurrentShortcut[index] == 3) {
                        ChangeOtherKey(player.Controller, 12, player.Controller.Shortcut3, key);
                        player.Controller.Shortcut3 = key;
                    } else if (playerCurrentShortcut[index] == 4) {
                        ChangeOtherKey(player.Controller, 13, player.Controller.Shortcut4, key);
                        player.Controller.Shortcut4 = key;
                    }
                    KeybindManager.Instance.SaveKeys();
                    askSign[index].gameObject.SetActive(false);
                    playerStatus[index] = CurrentStatus.Shortcut;
                }
            }
        } else if (playerStatus[index] == CurrentStatus.Shortcut) {
            // Shortcut rows wrap between 0 and 15.
            if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Up, player.Keyboard.Up)) {
                playerCurrentShortcut[index]--;
                if (playerCurrentShortcut[index] < 0) {
                    playerCurrentShortcut[index] = 15;
                }
                PlaySound(audioMove);
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Down, player.Keyboard.Down)) {
                playerCurrentShortcut[index]++;
                if (playerCurrentShortcut[index] > 15) {
                    playerCurrentShortcut[index] = 0;
                }
                PlaySound(audioMove);
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Left, player.Keyboard.Left)) {
                // On row 0, Left toggles the player's shortcut switch and saves it. On rows 5 to
                // 15 it steps the combo value down. Rows 1 to 4 ignore Left and Right.
                if(playerCurrentShortcut[index] == 0) {
                    PlaySound(audioAccept);
                    player.Shortcuts = !player.Shortcuts;
                    KeybindManager.Instance.SaveKeys();
                } else if (playerCurrentShortcut[index] >= 5) {
                    DecreaseShortcurVar(playerCurrentShortcut[index], index);
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.Right, player.Keyboard.Right)) {
                if (playerCurrentShortcut[index] == 0) {
                    PlaySound(audioAccept);
                    player.Shortcuts = !player.Shortcuts;
                    KeybindManager.Instance.SaveKeys();
                } else if(playerCurrentShortcut[index] >= 5) {
                    IncreaseShortcurVar(playerCurrentShortcut[index], index);
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realAButton, player.Keyboard.lightPunch)) {
                if (playerCurrentShortcut[index] == 0) {
                    PlaySound(audioAccept);
                    player.Shortcuts = !player.Shortcuts;
                    KeybindManager.Instance.SaveKeys();
                } else if (playerCurrentShortcut[index] >= 1 && playerCurrentShortcut[index] <= 4) {
                    playerStatus[index] = CurrentStatus.WaitingButtonPressShortcut;
                }
            } else if (TInputDetector.GetKeyDown(controllerIndex, player.Controller.realBButton, player.Keyboard.lightKick)) {
                PlaySound(audioBack);
                playerStatus[index] = CurrentStatus.Settings;
                
            }
            // Redraws the shortcut panel every step in this state.
            UpdateShortcuts(index, player);
        }
    }
    
    /// <summary>
    /// Hides every outline, then shows one per player at GetPlayerIndex. When both players share a
    /// cell, that outline is tinted bothPlayerColor. This relies on both selections lying on the
    /// grid, since -1 would index characterOutline out of range. In single-player mode, before
    /// player one is Done, only player one's outline shows, because slot 1 is parked.
    /// </summary>
    void UpdateBottons() {
        int p1Num = GetPlayerIndex(0);
        int p2Num = GetPlayerIndex(1);
        foreach (Image img in characterOutline) {
            img.gameObject.SetActive(false);
        }

        if (StartupScreenManager.isVersusPlayer) {
            if (p1Num == p2Num) {
                characterOutline[p1Num].gameObject.SetActive(true);
                characterOutline[p1Num].color = bothPlayerColor;
            } else {
                characterOutline[p1Num].gameObject.SetActive(true);
                characterOutline[p2Num].gameObject.SetActive(true);
                characterOutline[p1Num].color = playerOneColor;
                characterOutline[p2Num].color = playerTwoColor;
            }
        } else {
            if (playerStatus[0] != CurrentStatus.Done) {
                characterOutline[p1Num].gameObject.SetActive(true);
                characterOutline[p1Num].color = playerOneColor;
            } else {
                if (p1Num == p2Num) {
                    characterOutline[p1Num].gameObject.SetActive(true);
                    characterOutline[p1Num].color = bothPlayerColor;
                } else {
                    characterOutline[p1Num].gameObject.SetActive(true);
                    characterOutline[p2Num].gameObject.SetActive(true);
                    characterOutline[p1Num].color = playerOneColor;
                    characterOutline[p2Num].color = playerTwoColor;
                }
            }
        }
    }

    /// <summary>
    /// Rebinds with a swap. Any other action of this gamepad layout already holding newKey takes
    /// oldKey instead, so two actions never end up sharing one button. The action at bindingIndex
    /// is excluded from the swap. Callers pass the binding's current value as oldKey before they
    /// overwrite it, and that order is what lets the displaced action inherit it.
    /// </summary>
    void ChangeOtherKey(KeybindManager.Controller controller, int bindingIndex, GamepadButton? oldKey, GamepadButton newKey) {
        // Binding indices are 0 to 3 for Up, Down, Left and Right, 4 for lightPunch, 5 for
        // heavyPunch, 6 for lightKick, 7 for heavyKick, 8 for Select, 9 for Start, and 10 to 13
        // for Shortcut1 to Shortcut4. These match settings rows 0 to 9 and shortcut rows 1 to 4
        // plus 9. If oldKey is null, the displaced action becomes unbound, and Settings then
        // refuses Back until it is bound again.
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
    /// The keyboard counterpart of the gamepad swap uses the same binding index numbering. When
    /// oldKey is Key.None, the displaced action is left as Key.None, which the unbound-key check in
    /// Settings also rejects.
    /// </summary>
    void ChangeOtherKey(KeybindManager.Keyboard controller, int bindingIndex, Key oldKey, Key newKey) {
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
    /// Steps one combo value down, wrapping from 0 to 10. It keeps stepping down while any other
    /// entry of this player holds the same nonzero value, so no two combos share a shortcut, while
    /// 0 (unassigned) may repeat. For example, with others holding 1 and 2, decreasing 3 gives 2,
    /// then 1, then 0. The loop always ends, because 0 never conflicts. The result is then pushed
    /// to KeybindManager and saved.
    /// </summary>
    void DecreaseShortcurVar(int varIndex, int playerIndex) {
        playersShorcuts[varIndex][playerIndex]--;
        if (playersShorcuts[varIndex][playerIndex] < 0) {
            playersShorcuts[varIndex][playerIndex] = 10;
        }
        bool reverse = true;
        // The whole scan restarts after every step, because the new value may collide with an
        // entry that was already passed. Entries 0 to 4 stay 0 and never conflict.
        while (reverse) {
            reverse = false;
            for (int i = 0; i < playersShorcuts.Count; i++) {
                if (playersShorcuts[varIndex][playerIndex] != 0 && i != varIndex) {
                    if (playersShorcuts[varIndex][playerIndex] == playersShorcuts[i][playerIndex]) {
                        playersShorcuts[varIndex][playerIndex]--;
                        reverse = true;
                        if (playersShorcuts[varIndex][playerIndex] < 0) {
                            playersShorcuts[varIndex][playerIndex] = 10;
                        }
                    }
                }
            }
        }
        UpdateShortcutCombos();
    }

    /// <summary>
    /// Mirror of the decrease: step up, wrapping from 10 to 0, and skip values held by this
    /// player's other entries. For example, 9 with 10 already taken goes to 10 and then wraps to 0,
    /// which always ends the search.
    /// </summary>
    void IncreaseShortcurVar(int varIndex, int playerIndex) {
        playersShorcuts[varIndex][playerIndex]++;
        if (playersShorcuts[varIndex][playerIndex] > 10) {
            playersShorcuts[varIndex][playerIndex] = 0;
        }
        bool reverse = true;
        while (reverse) {
            reverse = false;
            for (int i = 0; i < playersShorcuts.Count; i++) {
                if (playersShorcuts[varIndex][playerIndex] != 0 && i != varIndex) {
                    if (playersShorcuts[varIndex][playerIndex] == playersShorcuts[i][playerIndex]) {
                        playersShorcuts[varIndex][playerIndex]++;
                        reverse = true;
                        if (playersShorcuts[varIndex][playerIndex] > 10) {
                            playersShorcuts[varIndex][playerIndex] = 0;
                        }
                    }
                }
            }
        }
        UpdateShortcutCombos();
    }

    /// <summary>
    /// Copies table entries 5 to 15 into Combo1 to Combo11 for both players, an offset of four, and
    /// then saves the keys. Both players are written on every change, even though only one value
    /// moved.
    /// </summary>
    void UpdateShortcutCombos() {
        KeybindManager.Instance.p1.Combo1 = playersShorcuts[5][0];
        KeybindManager.Instance.p1.Combo2 = playersShorcuts[6][0];
        KeybindManager.Instance.p1.Combo3 = playersShorcuts[7][0];
        KeybindManager.Instance.p1.Combo4 = playersShorcuts[8][0];
        KeybindManager.Instance.p1.Combo5 = playersShorcuts[9][0];
        KeybindManager.Instance.p1.Combo6 = playersShorcuts[10][0];
        KeybindManager.Instance.p1.Combo7 = playersShorcuts[11][0];
        KeybindManager.Instance.p1.Combo8 = playersShorcuts[12][0];
        KeybindManager.Instance.p1.Combo9 = playersShorcuts[13][0];
        KeybindManager.Instance.p1.Combo10 = playersShorcuts[14][0];
        KeybindManager.Instance.p1.Combo11 = playersShorcuts[15][0];
        KeybindManager.Instance.p2.Combo1 = playersShorcuts[5][1];
        KeybindManager.Instance.p2.Combo2 = playersShorcuts[6][1];
        KeybindManager.Instance.p2.Combo3 = playersShorcuts[7][1];
        KeybindManager.Instance.p2.Combo4 = playersShorcuts[8][1];
        KeybindManager.Instance.p2.Combo5 = playersShorcuts[9][1];
        KeybindManager.Instance.p2.Combo6 = playersShorcuts[10][1];
        KeybindManager.Instance.p2.Combo7 = playersShorcuts[11][1];
        KeybindManager.Instance.p2.Combo8 = playersShorcuts[12][1];
        KeybindManager.Instance.p2.Combo9 = playersShorcuts[13][1];
        KeybindManager.Instance.p2.Combo10 = playersShorcuts[14][1];
        KeybindManager.Instance.p2.Combo11 = playersShorcuts[15][1];
        KeybindManager.Instance.SaveKeys();

    }

    /// <summary>
    /// The inverse of UpdateShortcutCombos, using the same entry-to-Combo offset. It must run after
    /// the 16 table entries exist, which Startup arranges.
    /// </summary>
    void ReadShortcutCombos() {
        playersShorcuts[5][0] = KeybindManager.Instance.p1.Combo1;
        playersShorcuts[6][0] = KeybindManager.Instance.p1.Combo2;
        playersShorcuts[7][0] = KeybindManager.Instance.p1.Combo3;
        playersShorcuts[8][0] = KeybindManager.Instance.p1.Combo4;
        playersShorcuts[9][0] = KeybindManager.Instance.p1.Combo5;
        playersShorcuts[10][0] = KeybindManager.Instance.p1.Combo6;
        playersShorcuts[11][0] = KeybindManager.Instance.p1.Combo7;
        playersShorcuts[12][0] = KeybindManager.Instance.p1.Combo8;
        playersShorcuts[13][0] = KeybindManager.Instance.p1.Combo9;
        playersShorcuts[14][0] = KeybindManager.Instance.p1.Combo10;
        playersShorcuts[15][0] = KeybindManager.Instance.p1.Combo11;
        playersShorcuts[5][1] = KeybindManager.Instance.p2.Combo1;
        playersShorcuts[6][1] = KeybindManager.Instance.p2.Combo2;
        playersShorcuts[7][1] = KeybindManager.Instance.p2.Combo3;
        playersShorcuts[8][1] = KeybindManager.Instance.p2.Combo4;
        playersShorcuts[9][1] = KeybindManager.Instance.p2.Combo5;
        playersShorcuts[10][1] = KeybindManager.Instance.p2.Combo6;
        playersShorcuts[11][1] = KeybindManager.Instance.p2.Combo7;
        playersShorcuts[12][1] = KeybindManager.Instance.p2.Combo8;
        playersShorcuts[13][1] = KeybindManager.Instance.p2.Combo9;
        playersShorcuts[14][1] = KeybindManager.Instance.p2.Combo10;
        playersShorcuts[15][1] = KeybindManager.Instance.p2.Combo11;
    }

    /// <summary>
    /// All UI sounds share one AudioSource, so starting a sound cuts off any sound still playing.
    /// Volume is set on every call, so a half-volume sound does not carry over to the next one.
    /// </summary>
    void PlaySound(AudioClip clip, float volume = 1) {
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
    }

    /// <summary>
    /// Moves the cursor to the table position for its row and column, then refreshes the details.
    /// An out-of-grid selection would throw here.
    /// </summary>
    public void UpdateCursor(int index) {
        plCursor[index].localPosition = playerPositions[index][playerCurrentSelectionY[index]][playerCurrentSelectionX[index]];
        UpdateDetails(index);
    }

    /// <summary>
    /// For a named cell, sprites are fetched from TAssets by character name and frame number. The
    /// versus portrait, big portrait, attributes and details image use different frame numbers for
    /// slot 0 and slot 1. For an empty cell, the name becomes "???", the big portrait and shadow
    /// are hidden, and the placeholder art is shown. The versus portrait and versus name keep their
    /// previous values.
    /// </summary>
    public void UpdateDetails(int index) {
        string selectedName = GetPlayerName(index);
        if (selectedName != "None") {
            playerName[index].SetText(selectedName);
            playerVersusPortrait[index].sprite = TAssets.GetAnimationSprite(selectedName, 0, index == 0 ? 3 : 4);
            playerVersusPortrait[index].SetNativeSize();

            playerBigPortrait[index].sprite = TAssets.GetAnimationSprite(selectedName, 0, index == 0 ? 5 : 6);
            playerBigPortrait[index].SetNativeSize();

            playerAtributes[index].sprite = TAssets.GetAnimationSprite(selectedName, 0, index == 0 ? 16 : 17);
            playerAtributes[index].SetNativeSize();
            // The elemental icon and the palette strip use the same frame for both slots.
            playerElemental[index].sprite = TAssets.GetAnimationSprite(selectedName, 0, 101);
            playerElemental[index].SetNativeSize();

            playerColors[index].sprite = TAssets.GetAnimationSprite(selectedName, 0, 20);
            playerColors[index].SetNativeSize();

            plDetailsImage[index].sprite = TAssets.GetAnimationSprite(selectedName, 0, index == 0 ? 18 : 19);
            plDetailsImage[index].SetNativeSize();


            // The no-character object is hidden only after the portrait sprites are in place, so a
            // filled cell never shows both.
            playerBigPortrait[index].gameObject.SetActive(true);
            playersNoCharacter[index].SetActive(false);
            playerShadow[index].gameObject.SetActive(true);

            playerVersusName[index].SetText(selectedName);

        } else {
            playerName[index].SetText("???");
            playerBigPortrait[index].gameObject.SetActive(false);

            playersNoCharacter[index].SetActive(true);
            playerAtributes[index].sprite = missingStats[index];
            playerAtributes[index].SetNativeSize();
            playerElemental[index].sprite = missingElemental;
            playerElemental[index].SetNativeSize();

            playerShadow[index].gameObject.SetActive(false);

        }
        // UpdateColor runs last, so the current palette is applied to the portrait materials after
        // their sprites have changed.
        UpdateColor(index);
    }

    /// <summary>
    /// Empty cells borrow the palettes of the row 0 column 0 character, so the palette cursor still
    /// moves. Because palettes are indexed by palette index 0 to 4, each character needs at least
    /// five palettes. A palette index of -1 skips the whole update.
    /// </summary>
    public void UpdateColor(int index) {
        List<TPaletteParameters> palettes;
        string selectedName = GetPlayerName(index);
        if (selectedName != "None") {
            palettes = TAssets.GetPalettes(selectedName);
        } else {
            palettes = TAssets.GetPalettes("Nuno");
        }
        if (playerCurrentColor[index] != -1) {
            plColorCursor[index].localPosition = new Vector2(playerColorPosition[playerCurrentColor[index]], -36f);
            var currentPalette = palettes[playerCurrentColor[index]].Palette;
            // The same palette texture and _Flip value go to both the big portrait and the versus
            // portrait materials, so the two stay in step.
            playerBigPortrait[index].material.SetTexture("_Palette", currentPalette);
            playerBigPortrait[index].material.SetFloat("_Flip", 1);

            playerVersusPortrait[index].material.SetTexture("_Palette", currentPalette);
            playerVersusPortrait[index].material.SetFloat("_Flip", 1);
        }
    }

    /// <summary>
    /// Fills the settings panel from whichever device view is active, then highlights the selected
    /// row. In the keyboard view the vibration text is not written in that branch; the last line of
    /// this method sets it in both views.
    /// </summary>
    public void UpdateSettings(int index, KeybindManager.Player player) {
        if (playerShowKeyboardSettings[index]) {
            plSettingsTitle[index].SetText("Keyboard");
            plUpKey[index].SetText($"{player.Keyboard.Up}");
            plDownKey[index].SetText($"{player.Keyboard.Down}");
            plLeftKey[index].SetText($"{player.Keyboard.Left}");
            plRightKey[index].SetText($"{player.Keyboard.Right}");
            plLightPunchKey[index].SetText($"{player.Keyboard.lightPunch}");
            plHeavyPunchKey[index].SetText($"{player.Keyboard.heavyPunch}");
            plLightKickKey[index].SetText($"{player.Keyboard.lightKick}");
            plHeavyKickKey[index].SetText($"{player.Keyboard.heavyKick}");
            plSelectKey[index].SetText($"{player.Keyboard.Select}");
            plStartKey[index].SetText($"{player.Keyboard.Start}");
        } else {
            plSettingsTitle[index].SetText("Controller");
            plUpKey[index].SetText($"{player.Controller.Up}");
            plDownKey[index].SetText($"{player.Controller.Down}");
            plLeftKey[index].SetText($"{player.Controller.Left}");
            plRightKey[index].SetText($"{player.Controller.Right}");
            plLightPunchKey[index].SetText($"{player.Controller.lightPunch}");
            plHeavyPunchKey[index].SetText($"{player.Controller.heavyPunch}");
            plLightKickKey[index].SetText($"{player.Controller.lightKick}");
            plHeavyKickKey[index].SetText($"{player.Controller.heavyKick}");
            plSelectKey[index].SetText($"{player.Controller.Select}");
            plStartKey[index].SetText($"{player.Controller.Start}");
            plVibrationOption[index].SetText($"{(player.Controller.Vibration ? "On" : "Off")}");
        }

        // Written false on every call, and no other line of this class sets it true. As a result,
        // the vibration row is drawn disabled, its text reads Off, and Settings navigation steps
        // over row 10.
        isPlayerVibrationPossible[index] = false;

        // Each label is paired with its value text below. Both highlight when playerCurrentSetting
        // equals the row number, from 0 to 12.
        plUpHightlight[index].IsHighlight(playerCurrentSetting[index] == 0);
        plDownHightlight[index].IsHighlight(playerCurrentSetting[index] == 1);

        plLeftHightlight[index].IsHighlight(playerCurrentSetting[index] == 2);

        plRightHightlight[index].IsHighlight(playerCurrentSetting[index] == 3);

        plLightPunchHightlight[index].IsHighlight(playerCurrentSetting[index] == 4);

        plHeavyPunchHightlight[index].IsHighlight(playerCurrentSetting[index] == 5);

        plLightKickHightlight[index].IsHighlight(playerCurrentSetting[index] == 6);

        plHeavyKickHightlight[index].IsHighlight(playerCurrentSetting[index] == 7);

        plSelectHightlight[index].IsHighlight(playerCurrentSetting[index] == 8);

        plStartHightlight[index].IsHighlight(playerCurrentSetting[index] == 9);
        plVibrationHightlight[index].IsHighlight((playerCurrentSetting[index] == 10 && isPlayerVibrationPossible[index]));
        plVibrationHightlight[index].isDisable(!isPlayerVibrationPossible[index]);


        plUpKey[index].IsHighlight(playerCurrentSetting[index] == 0);

        plDownKey[index].IsHighlight(playerCurrentSetting[index] == 1);

        plLeftKey[index].IsHighlight(playerCurrentSetting[index] == 2);

        plRightKey[index].IsHighlight(playerCurrentSetting[index] == 3);

        plLightPunchKey[index].IsHighlight(playerCurrentSetting[index] == 4);

        plHeavyPunchKey[index].IsHighlight(playerCurrentSetting[index] == 5);

        plLightKickKey[index].IsHighlight(playerCurrentSetting[index] == 6);

        plHeavyKickKey[index].IsHighlight(playerCurrentSetting[index] == 7);

        plSelectKey[index].IsHighlight(playerCurrentSetting[index] == 8);

        plStartKey[index].IsHighlight(playerCurrentSetting[index] == 9);
        plVibrationOption[index].IsHighlight((playerCurrentSetting[index] == 10 && isPlayerVibrationPossible[index]));
        plVibrationOption[index].isDisable(!isPlayerVibrationPossible[index]);

        plShortcutHightlight[index].IsHighlight(playerCurrentSetting[index] == 11);
        plResetHightlight[index].IsHighlight(playerCurrentSetting[index] == 12);

        // This overrides the controller branch's text: vibration shows On only when it is both
        // enabled and possible.
        plVibrationOption[index].SetText($"{(player.Controller.Vibration && isPlayerVibrationPossible[index] ? "On" : "Off")}");
    }

    /// <summary>
    /// Draws only while the status is Shortcut. Rows 1 to 4 show the bound key for the active
    /// device view, and rows 5 to 15 show combo labels looked up from shortcutOptions, which
    /// requires each stored value to stay within 0 to 10.
    /// </summary>
    public void UpdateShortcuts(int index, KeybindManager.Player player) {
        if(playerStatus[index] == CurrentStatus.Shortcut) {

            plShortcutsHighlight[index].IsHighlight(playerCurrentShortcut[index] == 0);

            plShortcut1Highlight[index].IsHighlight(playerCurrentShortcut[index] == 1);

            plShortcut2Highlight[index].IsHighlight(playerCurrentShortcut[index] == 2);

            plShortcut3Highlight[index].IsHighlight(playerCurrentShortcut[index] == 3);

            plShortcut4Highlight[index].IsHighlight(playerCurrentShortcut[index] == 4);

            plSpecial1Highlight[index].IsHighlight(playerCurrentShortcut[index] == 5);

            plSpecial2Highlight[index].IsHighlight(playerCurrentShortcut[index] == 6);

            plSpecial3Highlight[index].IsHighlight(playerCurrentShortcut[index] == 7);

            plSpecial4Highlight[index].IsHighlight(playerCurrentShortcut[index] == 8);
            plSuperSpecial1Highlight[index].IsHighlight(playerCurrentShortcut[index] == 9);
            plSuperSpecial2Highlight[index].IsHighlight(playerCurrentShortcut[index] == 10);
            plFinalAttackHighlight[index].IsHighlight(playerCurrentShortcut[index] == 11);
            plThrowHighlight[index].IsHighlight(playerCurrentShortcut[index] == 12);
            plBreakerHighlight[index].IsHighlight(playerCurrentShortcut[index] == 13);

            plDoublePunchHighlight[index].IsHighlight(playerCurrentShortcut[index] == 14);
            plDoubleKickHighlight[index].IsHighlight(playerCurrentShortcut[index] == 15);

            if(playerShowKeyboardSettings[index]) {
                plShortcut1Key[index].SetText($"{player.Keyboard.Shortcut1}");
                plShortcut2Key[index].SetText($"{player.Keyboard.Shortcut2}");
                plShortcut3Key[index].SetText($"{player.Keyboard.Shortcut3}");
                plShortcut4Key[index].SetText($"{player.Keyboard.Shortcut4}");
            } else {
                plShortcut1Key[index].SetText($"{player.Controller.Shortcut1}");
                plShortcut2Key[index].SetText($"{player.Controller.Shortcut2}");
                plShortcut3Key[index].SetText($"{player.Controller.Shortcut3}");
                plShortcut4Key[index].SetText($"{player.Controller.Shortcut4}");
            }

            plShortcutsOption[index].IsHighlight(playerCurrentShortcut[index] == 0);
            plShortcut1Key[index].IsHighlight(playerCurrentShortcut[index] == 1);
            plShortcut2Key[index].IsHighlight(playerCurrentShortcut[index] == 2);
            plShortcut3Key[index].IsHighlight(playerCurrentShortcut[index] == 3);
            plShortcut4Key[index].IsHighlight(playerCurrentShortcut[index] == 4);
            plSpecial1Key[index].IsHighlight(playerCurrentShortcut[index] == 5);
            plSpecial2Key[index].IsHighlight(playerCurrentShortcut[index] == 6);
            plSpecial3Key[index].IsHighlight(playerCurrentShortcut[index] == 7);
            plSpecial4Key[index].IsHighlight(playerCurrentShortcut[index] == 8);
            plSuperSpecial1Key[index].IsHighlight(playerCurrentShortcut[index] == 9);
            plSuperSpecial2Key[index].IsHighlight(playerCurrentShortcut[index] == 10);
            plFinalAttackKey[index].IsHighlight(playerCurrentShortcut[index] == 11);
            plThrowKey[index].IsHighlight(playerCurrentShortcut[index] == 12);
            plBreakerKey[index].IsHighlight(playerCurrentShortcut[index] == 13);
            plDoublePunchKey[index].IsHighlight(playerCurrentShortcut[index] == 14);
            plDoubleKickKey[index].IsHighlight(playerCurrentShortcut[index] == 15);

            // These combo labels read the local table rather than KeybindManager. After a
            // ResetKeys, they show new values only because ReadShortcutCombos reloads the table.
            plSpecial1Key[index].SetText(shortcutOptions[playersShorcuts[5][index]]);
            plSpecial2Key[index].SetText(shortcutOptions[playersShorcuts[6][index]]);
            plSpecial3Key[index].SetText(shortcutOptions[playersShorcuts[7][index]]);
            plSpecial4Key[index].SetText(shortcutOptions[playersShorcuts[8][index]]);
            plSuperSpecial1Key[index].SetText(shortcutOptions[playersShorcuts[9][index]]);
            plSuperSpecial2Key[index].SetText(shortcutOptions[playersShorcuts[10][index]]);
            plFinalAttackKey[index].SetText(shortcutOptions[playersShorcuts[11][index]]);
            plThrowKey[index].SetText(shortcutOptions[playersShorcuts[12][index]]);
            plBreakerKey[index].SetText(shortcutOptions[playersShorcuts[13][index]]);
            plDoublePunchKey[index].SetText(shortcutOptions[playersShorcuts[14][index]]);
            plDoubleKickKey[index].SetText(shortcutOptions[playersShorcuts[15][index]]);

            // Row 0 shows the player's shortcut switch as On or Off. It is toggled by Left, Right
            // or confirm in UpdatePlayer.
            plShortcutsOption[index].SetText($"{(player.Shortcuts ? "On" : "Off")}");
        }
    }
}
