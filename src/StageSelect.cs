/*
 * Runs the stage-select screen while StartupScreenManager is in the StageSelect state. One
 * controller moves a cursor over four slots, refreshing the stage name, background and both
 * characters' emotes as it goes. The fourth slot shows a cycling preview of the first three and
 * resolves to one of them at random on confirm. Confirming stores the scenario in TVersusLoader,
 * plays the blink animation and calls StartupScreenManager.VersusSetup a second later. Backing out
 * resets the character select screen and returns the state to CharacterSelect.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.InputSystem;

public class StageSelect : MonoBehaviour
{
    public Image cursorImage;
    public RectTransform cursor;
    public OutlineText stageName;
    public Image[] controllerIndexEmotes;
    public Image[] controllerIndexPortraits;
    public Sprite[] stageBackgrounds;
    public Image stageBackground;
    public GameObject blink;
    AudioClip audioAccept;
    AudioClip audioBack;
    AudioClip audioMove;
    public AudioSource audioSource;

    public SelectScreen selectScreen;

    [Header("Sprites")]
    public Sprite[] emotes;
    public Sprite[] cursors;
    public int currentStage;
    public int controllerIndex;

    /// <summary>
    /// Cursor positions indexed by currentStage; slots 0 to 2 are real stages and slot 3 is the
    /// random pick, so currentStage stays in 0..3 and wraps at both ends.
    /// </summary>
    Vector2[] cursorPosition = new Vector2[] 
    {
        new Vector2(-217, -282),
        new Vector2(-98, -282),
        new Vector2(23, -282),
        new Vector2(154, -282)
    };

    /// <summary>
    /// Keybinds of the one player allowed to drive this screen, chosen by AssingPlayer from
    /// controllerIndex; FixedUpdate reads it, so it must be set first.
    /// </summary>
    KeybindManager.Player cmd;

    private void Start()
    {
        audioAccept = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-accept.ogg");   
        audioBack = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-back.ogg");  
        audioMove = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-move.ogg");  
    }

    public void ScreenSetup()
    {
        // Does nothing unless the manager exists and is already in StageSelect, so the state must
        // change before this runs; in versus-player mode the player who readied first controls the
        // cursor, otherwise controller 0 does.
        if (StartupScreenManager.Instance != null && StartupScreenManager.Instance.currentState == StartupScreenManager.CurrentState.StageSelect)
        {
            if (StartupScreenManager.isVersusPlayer)
            {
                controllerIndex = selectScreen.firstReady;
            }
            else
            {
                controllerIndex = 0;
            }           

            cursor.transform.localPosition = cursorPosition[currentStage];
            cursorImage.sprite = cursors[controllerIndex];
            AssingPlayer();
            AssingPlayerBigPortrait(0);
            AssingPlayerBigPortrait(1);
            UpdatePlayerEmote(0, currentStage);
            UpdatePlayerEmote(1, currentStage);
        }
    }

    /// <summary>
    /// Sets the label for slots 0 to 3; slot 3 has no entry in stageBackgrounds, so the previous
    /// background stays in place.
    /// </summary>
    void UpdateStage(int stage)
    {
        if (stage == 0)
        {
            stageName.SetText("Porto City - Portugal");
        }
        else if (stage == 1)
        {
            stageName.SetText("Glasgow - Scotland");
        }
        else if (stage == 2)
        {
            stageName.SetText("Training Stage");
        }
        else if (stage == 3)
        {
            stageName.SetText("???");
        }

        if (stage != 3)
        {
            stageBackground.sprite = stageBackgrounds[stage];
        }
    }

    void AssingPlayerBigPortrait(int index)
    {
        // Index 0 is player one and any other index player two; the portrait is the sprite TAssets
        // returns for arguments 0 and 1, resized to its native size.
        string character = index == 0 ? TVersusLoader.DefaultPlayerOneCharacter : TVersusLoader.DefaultPlayerTwoCharacter;
        controllerIndexPortraits[index].sprite = TAssets.GetAnimationSprite(character, 0, 1);
        controllerIndexPortraits[index].SetNativeSize();
    }

    public void AssingPlayer()
    {
        // Only controller 1 gets player two's keybinds; every other index falls back to player
        // one's.
        if (controllerIndex == 1)
        {
            cmd = KeybindManager.Instance.p2;
        }
        else
        {
            cmd = KeybindManager.Instance.p1;
        }
    }

    void UpdatePlayerEmote(int index, int stage)
    {
        string character = index == 0 ? TVersusLoader.DefaultPlayerOneCharacter : TVersusLoader.DefaultPlayerTwoCharacter;

        // Nuno maps stages 0, 1, 2 to emotes 0, 2, 4 and Sebastian to 2, 0, 4; other characters
        // and stage 3 keep the current sprite, though its size is still reset.
        if (character == "Nuno")
        {
            if (stage == 0)
            {                
                controllerIndexEmotes[index].sprite = emotes[0];
            }
            else if (stage == 1)
            {
                controllerIndexEmotes[index].sprite = emotes[2];
            }
            else if (stage == 2)
            {
                controllerIndexEmotes[index].sprite = emotes[4];
            }
        }
        else if (character == "Sebastian")
        {
            if (stage == 0)
            {
                controllerIndexEmotes[index].sprite = emotes[2];
            }
            else if (stage == 1)
            {
                controllerIndexEmotes[index].sprite = emotes[0];
            }
            else if (stage == 2)
            {
                controllerIndexEmotes[index].sprite = emotes[4];
            }
        }
        controllerIndexEmotes[index].SetNativeSize();
    }

    /// <summary>
    /// Each call replaces the clip on the shared source, so a new sound cuts off one still playing;
    /// volume is reset on every call, defaulting to 1.
    /// </summary>
    void PlaySound(AudioClip clip, float volume = 1)
    {
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
    }

    /// <summary>
    /// Preview state for the random slot: stageLoop is the stage currently shown, advanced each
    /// time stageChangeTimer runs out.
    /// </summary>
    float stageChangeTimer;
    float stageChangeTime = 0.08f;
    int stageLoop;
    bool hasSelected;

    private void FixedUpdate()
    {
        if (StartupScreenManager.Instance.currentState == StartupScreenManager.CurrentState.StageSelect)
        {
            // While the random slot is selected, the preview cycles 0, 1, 2, 0 and so on, updating
            // both emotes, the label and the background.
            if (currentStage == 3)
            {
                // In FixedUpdate, Time.deltaTime returns the fixed step, so the preview changes
                // every stageChangeTime seconds of game time.
                stageChangeTimer -= Time.deltaTime;

                if (stageChangeTimer <= 0)
                {
                    stageChangeTimer = stageChangeTime;
                    stageLoop++;

                    if (stageLoop > 2)
                    {
                        stageLoop = 0;
                    }

                    UpdatePlayerEmote(0, stageLoop);
                    UpdatePlayerEmote(1, stageLoop);
                    UpdateStage(stageLoop);
                }
            }
            else
            {
                // Off the random slot the timer is kept full, so returning to it waits a whole
                // interval before the first change.
                stageChangeTimer = stageChangeTime;
            }

            // Once a stage is confirmed, all input here is ignored. Nothing clears hasSelected
            // again.
            if (!hasSelected)
            {               
               // Left from slot 0 wraps to 3 and right from 3 wraps to 0; cursor, emotes, label
               // and background are refreshed together.
               if (TInputDetector.GetKeyDown(controllerIndex, cmd.Controller.Left, cmd.Keyboard.Left))
                {
                    currentStage--;
                    if (currentStage < 0)
                    {
                        currentStage = cursorPosition.Length - 1;
                    }
                    cursor.transform.localPosition = cursorPosition[currentStage];
                    UpdatePlayerEmote(0, currentStage);
                    UpdatePlayerEmote(1, currentStage);
                    UpdateStage(currentStage);

                    PlaySound(audioMove);
                }
                else if (TInputDetector.GetKeyDown(controllerIndex, cmd.Controller.Right, cmd.Keyboard.Right))
                {
                    currentStage++;
                    if (currentStage >= cursorPosition.Length)
                    {
                        currentStage = 0;
                    }

                    cursor.transform.localPosition = cursorPosition[currentStage];
                    UpdatePlayerEmote(0, currentStage);
                    UpdatePlayerEmote(1, currentStage);
                    UpdateStage(currentStage);

                    PlaySound(audioMove);
                }
                else if (TInputDetector.GetKeyDown(controllerIndex, cmd.Controller.realBButton, cmd.Keyboard.lightKick) || TInputDetector.GetKeyDown(Key.Escape))
                {
                    // The character select screen is reset before the state goes back to
                    // CharacterSelect; the manager's per-step visibility update then deactivates
                    // this component.
                    PlaySound(audioBack);
                    selectScreen.RestartScreen();
                    selectScreen.ResetScreen();
                    StartupScreenManager.Instance.currentState = StartupScreenManager.CurrentState.CharacterSelect;
                }
                else if (TInputDetector.GetKeyDown(controllerIndex, cmd.Controller.realAButton, cmd.Keyboard.lightPunch) || TInputDetector.GetKeyDown(Key.Enter))
                {
                    // The random slot resolves to a real stage before the scenario is chosen;
                    // Random.Range with int bounds returns 0, 1 or 2, so the loop exits after one
                    // draw.
                    if (currentStage == 3)
                    {
                        while (currentStage == 3)
                        {
                            currentStage = Random.Range(0, 3);
                        }                       
                        UpdateStage(currentStage);
                    }

                    // Replaces the player-one character name that StageSelectSetup stored as the
                    // scenario.
                    if (currentStage == 0)
                    {
                        TVersusLoader.DefaultScenario = "Nuno";
                    }
                    else if (currentStage == 1)
                    {
                        TVersusLoader.DefaultScenario = "Sebastian";
                    }
                    else if (currentStage == 2)
                    {
                        TVersusLoader.DefaultScenario = "Training";
                    }

                    
                    cursor.gameObject.SetActive(false);
                    blink.gameObject.SetActive(true);
                    Animator flashAnimator = blink.GetComponent<Animator>();
                    flashAnimator.Play("Blink");
                    // Setting hasSelected blocks further input during the one-second delay before
                    // Versus is invoked by name.
                    hasSelected = true;

                    PlaySound(audioAccept);
                    Invoke("Versus", 1);
                }
            }
        }       
    }

    /// <summary>
    /// Target of the delayed Invoke; starts the versus screen and the Combat scene load.
    /// </summary>
    void Versus()
    {
        StartupScreenManager.Instance.VersusSetup();
    }
}
