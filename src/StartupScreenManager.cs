/*
 * Drives the startup flow as a single state machine: Start sets the static Instance and picks the
 * first state, and each FixedUpdate switches every screen object on or off from currentState, then
 * handles input for that state. Screen changes that need a fade are chained through
 * ScreenTransition events, each handler setting the next state and subscribing the next step.
 * StageSelectSetup and VersusSetup store the match setup in TVersusLoader and load the Combat
 * scene. The static flags keep their values across scene loads, and StageSelect reads
 * isVersusPlayer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;

public class StartupScreenManager : MonoBehaviour
{
    public static StartupScreenManager Instance;
    /// <summary>
    /// Read only in Start: loadThankYou opens on the thank-you screen with its music, otherwise
    /// skipLogo starts at language select instead of Intro.
    /// </summary>
    public static bool loadThankYou = false;
    public static bool skipLogo = false;
    /// <summary>
    /// Set by the mode menu; isVersusPlayer is reset to true in every Start and makes StageSelect
    /// hand control to the first player who readied.
    /// </summary>
    public static bool isVersusPlayer = true;
    public static bool isTrainingMode = true;

    // this the manager of the whole game state. You can crate as many states you want with one method each
    [HideInInspector] public CurrentState currentState = CurrentState.Intro;
    /// <summary>
    /// States that FixedUpdate maps to visible screens; the fade states keep both outgoing and
    /// incoming screens active, e.g. TitleFadeIn2 shows the title and transition screens, and
    /// TitleFadeOut2 shows the transition and select screens.
    /// </summary>
    public enum CurrentState
    {
        Intro,
        LanguageSelect,
        LanguageFadeOut,
        Title,
        TitleModeSelect,
        TitleOptions,
        TitleFadeIn,
        TitleFadeIn2,
        TitleFadeOut,
        TitleFadeOut2,
        SelectFadeIn,
        SelectFadeOut,
        CharacterSelect,
        StageSelect,
        Versus,
        ThankYou
    }

    /// <summary>
    /// Seconds the thank-you screen ignores confirm input; it counts down only while in ThankYou
    /// and is not refilled by this class.
    /// </summary>
    float thankYouTimer = 3;

    [Header("Screens")]
    public GameObject drarelioIntro;
    public GameObject languageSelect;
    public GameObject titleScreen;
    public ScreenTransition transitionScreen;
    public SelectScreen selectScreen;
    public GameObject versusScreen;
    public GameObject thankyouScreen;
    public StageSelect stageSelect;

    [Header("Elements")]
    public GameObject pressStart;
    public GameObject modeSelect;
    public GameObject optionsSelect;
    public RectTransform modeSelectCursor;

    /// <summary>
    /// Loading bookkeeping: loadingTime is reset when the Combat load starts and grows in both
    /// FixedUpdate and the loading coroutine.
    /// </summary>
    bool isLoadingCombat;
    float progress;
    float loadingTime;

    public AudioSource audioSource;
    public AudioSource versusMusic;
    AudioClip audioAccept;
    AudioClip audioBack;
    AudioClip audioMove;
    AudioClip thankyouMusic;

    private void Start()
    {
        // Instance is assigned in Start, so code that runs earlier must handle it being null, as
        // StageSelect.ScreenSetup does.
        Instance = this;

        audioAccept = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-accept.ogg");
        audioBack = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-back.ogg");
        audioMove = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-move.ogg");

        // Cursor positions for the five mode-menu entries and the four options entries;
        // currentMenuOption and currentOption index these and wrap within their lengths.
        menuPosition = new Vector2[]
        {
            new Vector2(-86, -89),
            new Vector2(-62, -125),
            new Vector2(-77, -161),
            new Vector2(-72, -200),
            new Vector2(-89, -237)
        };

        optionsPosition = new Vector2[]
        {
            new Vector2(-307, 152),
            new Vector2(-307, 83),
            new Vector2(-87, -202),
            new Vector2(-87, -260)
        };

        versusMusic.clip = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/Songs/vs.ogg");
        thankyouMusic = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/Songs/nuno-piano.ogg");
        // The resolution list must exist before mode-menu entry 3 or the options screen index it.
        modeSelectCursor.localPosition = menuPosition[0];
        ReloadResolutions();

        isVersusPlayer = true;

        // With neither flag set the state stays at Intro.
        if (loadThankYou)
        {
            currentState = CurrentState.ThankYou;
            PlaySound(thankyouMusic);
        }
        else if(skipLogo)
        {
            currentState = CurrentState.LanguageSelect;
        }       
    }

    int currentMenuOption;
    Vector2[] menuPosition;
    Vector2[] optionsPosition;
    Resolution[] resolutions;
    int currentResolution;
    int currentOption;
    public OutlineText resolutionText;
    public OutlineText windowModeText;
    bool fullScreenMode = true;

    void ReloadResolutions()
    {
        // Only these two modes are offered; currentResolution becomes the index of the entry equal
        // to the current screen resolution, or keeps its previous value (0 at first) when none
        // matches.
        resolutions = new Resolution[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        for (int i = 0; i < resolutions.Length; i++)
        {
            if (Screen.currentResolution.Equals(resolutions[i]))
            {
                currentResolution = i;
            }
        }

        // Only exclusive fullscreen counts as fullscreen, so a borderless fullscreen window reads
        // as Windowed here.
        fullScreenMode = Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen;
    }

    private void OnGUI()
    {
    }

    public HUDKey[] keys;

    /// <summary>
    /// Called every FixedUpdate, so on-screen key hints follow whichever device, keyboard or
    /// joystick, TInputDetector last saw used.
    /// </summary>
    public void UpdateHudKeys()
    {
        foreach(HUDKey key in keys)
        {
            if(TInputDetector.LastIsKeyboard)
            {
                key.ApplyKeyboard();
            }
            else
            {
                key.ApplyJoystick();
            }
        }
    }

    /// <summary>
    /// Shares one AudioSource, so a new clip stops the previous one; volume is left unchanged.
    /// </summary>
    void PlaySound(AudioClip clip)
    {
        audioSource.clip = clip;
        audioSource.Play();
    }

    public void GotoPressStart()
    {
        currentState = CurrentState.Title;
    }

    public void GotoLanguage()
    {
        currentState = CurrentState.LanguageSelect;
    }

    public void GotoSelect()
    {
        currentState = CurrentState.CharacterSelect;
    }

    /// <summary>
    /// Starts no fade itself: it shows and resets the select screen under the transition and waits
    /// for transitionScreen's next onFadeOutDone to enter CharacterSelect.
    /// </summary>
    public void GotoSelectFadeOut()
    {
        ClearEvents();
        currentState = CurrentState.TitleFadeOut2;
        selectScreen.gameObject.SetActive(true);
        selectScreen.Startup();
        selectScreen.ResetScreen();
        transitionScreen.onFadeOutDone += GotoSelect;
    }

    /// <summary>
    /// Language to title: after the fade in, GotoTitleFadeOut waits for the fade out to return to
    /// Title.
    /// </summary>
    public void GotoLanguageFadeOut()
    {
        ClearEvents();
        currentState = CurrentState.LanguageFadeOut;        
        transitionScreen.onFadeInDone += GotoTitleFadeOut;
        transitionScreen.FadeInOut(0.6f, 0.6f);
    }

    /// <summary>
    /// Title to character select: FadeInOut(0.6, 0.6) fires onFadeInDone into GotoSelectFadeOut,
    /// whose onFadeOutDone handler then sets CharacterSelect.
    /// </summary>
    public void GotoTitleFadeIn2()
    {
        ClearEvents();
        currentState = CurrentState.TitleFadeIn2;        
        transitionScreen.onFadeInDone += GotoSelectFadeOut;
        transitionScreen.FadeInOut(0.6f, 0.6f);
    }

    public void GotoTitleFadeOut2()
    {
        ClearEvents();
        currentState = CurrentState.SelectFadeOut;        
        transitionScreen.onFadeOutDone += GotoPressStart;
    }

    public void GotoTitleFadeOut()
    {
        ClearEvents();
        currentState = CurrentState.TitleFadeOut;
        transitionScreen.onFadeOutDone += GotoPressStart;
    }

    /// <summary>
    /// Select to title: onFadeInDone leads to GotoTitleFadeOut2, and its onFadeOutDone handler
    /// returns to Title.
    /// </summary>
    public void GotoSelectFadeIn()
    {
        ClearEvents();
        currentState = CurrentState.SelectFadeIn;        
        transitionScreen.onFadeInDone += GotoTitleFadeOut2;
        transitionScreen.FadeInOut(0.6f, 0.6f);
    }

    /// <summary>
    /// Unsubscribes these four handlers before a new one is added, so a repeated transition does
    /// not run a step twice; removing a handler that is not subscribed does nothing.
    /// </summary>
    void ClearEvents()
    {
        transitionScreen.onFadeOutDone -= GotoSelect;
        transitionScreen.onFadeOutDone -= GotoPressStart;
        transitionScreen.onFadeInDone -= GotoSelectFadeOut;
        transitionScreen.onFadeInDone -= GotoTitleFadeOut2;
    }

    /// <summary>
    /// Stores both characters and palettes in TVersusLoader statics, with player one's name as the
    /// provisional scenario until StageSelect confirms a stage, then switches to StageSelect.
    /// </summary>
    public void StageSelectSetup(string playerOne, string playerTwo, int palIndexOne, int palIndexTwo)
    {
        TVersusLoader.DefaultPlayerOneCharacter = playerOne;
        TVersusLoader.DefaultPlayerTwoCharacter = playerTwo;
        TVersusLoader.PlayerOnePaletteIndex = palIndexOne;
        TVersusLoader.PlayerTwoPaletteIndex = palIndexTwo;

        TVersusLoader.DefaultScenario = playerOne;

        Instance.currentState = CurrentState.StageSelect;
    }

    /// <summary>
    /// The versus screen stays visible during the load because FixedUpdate ties it to the Versus
    /// state.
    /// </summary>
    public void VersusSetup()
    {
        Instance.currentState = CurrentState.Versus;
        versusMusic.Play();
        StartCoroutine(LoadYourAsyncScene());

    }

    /// <summary>
    /// Keeps the versus screen up for a minimum time: a 2 second wait, then the load, then a wait
    /// until loadingTime reaches 7.5; since FixedUpdate also adds to loadingTime, the 2 second wait
    /// already counts toward the 7.5.
    /// </summary>
    IEnumerator LoadYourAsyncScene()
    {
        loadingTime = 0;
        isLoadingCombat = true;
        yield return new WaitForSeconds(2);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Combat");

        // Unity holds an async load at 0.9 progress while allowSceneActivation is false, which is
        // why the loop below exits there.
        asyncLoad.allowSceneActivation = false;

        while (asyncLoad.progress < 0.9f)
        {
            loadingTime += Time.deltaTime;
            progress = asyncLoad.progress;
            yield return null;
        }

        while(loadingTime < 7.5f)
        {
            yield return null;
        }
        asyncLoad.allowSceneActivation = true;
    }

    /// <summary>
    /// Each button handler opens a fixed external page in the default browser.
    /// </summary>
    public void FacebookBtn()
    {
        Application.OpenURL("https://www.facebook.com/examplegame");
    }
    public void InstagramBtn()
    {
        Application.OpenURL("https://www.instagram.com/examplegame");
    }
    public void TwitterBtn()
    {
        Application.OpenURL("https://twitter.com/examplegame");
    }
    public void DiscordBtn()
    {
        Application.OpenURL("https://discord.com/invite/example");
    }
    private void FixedUpdate()
    {
        // Editor-only speed-up: holding T runs the game at ten times normal speed, and releasing
        // it restores 1.
        if (Application.isEditor)
        {
            if (Keyboard.current[Key.T].isPressed)
            {
                Time.timeScale = 10;
            }
            else
            {
                Time.timeScale = 1;
            }
        }


        loadingTime += Time.deltaTime;
        // Each screen object is set active from currentState alone every step, so setting
        // currentState is what swaps screens.
        drarelioIntro.SetActive(currentState == CurrentState.Intro);
        languageSelect.SetActive(currentState == CurrentState.LanguageSelect || currentState == CurrentState.LanguageFadeOut);
        titleScreen.SetActive(currentState == CurrentState.Title || currentState == CurrentState.TitleModeSelect || currentState == CurrentState.TitleOptions || currentState == CurrentState.TitleFadeIn || currentState == CurrentState.TitleFadeIn2 || currentState == CurrentState.TitleFadeOut || currentState == CurrentState.SelectFadeOut);
        transitionScreen.gameObject.SetActive(currentState == CurrentState.TitleFadeIn2 || currentState == CurrentState.TitleFadeOut2 || currentState == CurrentState.TitleFadeOut || currentState == CurrentState.SelectFadeIn || currentState == CurrentState.SelectFadeOut || currentState == CurrentState.LanguageFadeOut);
        selectScreen.gameObject.SetActive(currentState == CurrentState.CharacterSelect || currentState == CurrentState.TitleFadeOut2 || currentState == CurrentState.SelectFadeIn || currentState == CurrentState.StageSelect);
        versusScreen.SetActive(currentState == CurrentState.Versus);
        thankyouScreen.SetActive(currentState == CurrentState.ThankYou);
        stageSelect.gameObject.SetActive(currentState == CurrentState.StageSelect);
        pressStart.SetActive(currentState == CurrentState.Title);
        modeSelect.gameObject.SetActive(currentState == CurrentState.TitleModeSelect);
        optionsSelect.gameObject.SetActive(currentState == CurrentState.TitleOptions);
        modeSelectCursor.gameObject.SetActive(currentState == CurrentState.TitleModeSelect || currentState == CurrentState.TitleOptions);

        if (currentState == CurrentState.Intro)
        {
            TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.realAButton, KeybindManager.Instance.p1.Controller.Start, KeybindManager.Instance.p1.Keyboard.lightPunch, KeybindManager.Instance.p1.Keyboard.Start);
        }
        else if (currentState == CurrentState.Title)
        {
            // Any key leaves the press-start prompt for the mode menu.
            if (TInputDetector.DetectAnyKey())
            {
                PlaySound(audioAccept);
                currentState = CurrentState.TitleModeSelect;
            }            
        }
        else if (currentState == CurrentState.ThankYou)
        {
            thankYouTimer -= Time.deltaTime;
            // Confirm is accepted only after the timer runs out; it returns to Intro and stops the
            // thank-you music.
            if(thankYouTimer < 0)
            {
                if ((TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.realAButton, KeybindManager.Instance.p1.Controller.Start, KeybindManager.Instance.p1.Keyboard.lightPunch, KeybindManager.Instance.p1.Keyboard.Start)) || (TInputDetector.GetKeyDown(Key.Enter)))
                {
                    currentState = CurrentState.Intro;
                    audioSource.Stop();
                }
            }            
        }
        else if (currentState == CurrentState.TitleOptions)
        {
            // Up and down wrap over the four options, e.g. up from 0 goes to 3.
            if (TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.Up, KeybindManager.Instance.p1.Keyboard.Up))
            {
                currentOption--;
                if (currentOption < 0)
                {
                    currentOption = optionsPosition.Length - 1;
                }
                PlaySound(audioMove);
            }
            else if (TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.Down, KeybindManager.Instance.p1.Keyboard.Down))
            {
                currentOption++;
                if (currentOption > optionsPosition.Length - 1)
                {
                    currentOption = 0;
                }
                PlaySound(audioMove);
            }
            else if ((TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.realAButton, KeybindManager.Instance.p1.Controller.Start, KeybindManager.Instance.p1.Keyboard.lightPunch, KeybindManager.Instance.p1.Keyboard.Start)) || (TInputDetector.GetKeyDown(Key.Enter)))
            {
                // Option 2 applies the chosen resolution and window mode and refreshes both
                // labels; option 3 returns to the mode menu; confirm on 0 or 1 does nothing.
                if (currentOption == 2)
                {
                    if (fullScreenMode)
                    {
                        Screen.SetResolution(resolutions[currentResolution].width, resolutions[currentResolution].height, FullScreenMode.ExclusiveFullScreen);
                    }
                    else
                    {
                        Screen.SetResolution(resolutions[currentResolution].width, resolutions[currentResolution].height, FullScreenMode.Windowed);
                    }

                    resolutionText.SetText(resolutions[currentResolution].width + "x" + resolutions[currentResolution].height);

                    if (fullScreenMode)
                    {
                        windowModeText.SetText("FullScreen");
                    }
                    else
                    {
                        windowModeText.SetText("Windowed");
                    }
                }
                else if (currentOption == 3)
                {
                    currentState = CurrentState.TitleModeSelect;
                }
                
            }          
            else if (TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.Left, KeybindManager.Instance.p1.Keyboard.Left))
            {
                // Left and right both cycle the resolution on option 0 and both toggle the window
                // mode on option 1, changing only the labels; nothing is applied until option 2 is
                // confirmed.
                if (currentOption == 0)
                {
                    currentResolution--;
                    if (currentResolution < 0)
                    {
                        currentResolution = resolutions.Length - 1;
                    }                   
                    resolutionText.SetText(resolutions[currentResolution].width + "x" + resolutions[currentResolution].height);
                }
                else if(currentOption == 1)
                {
                    fullScreenMode = !fullScreenMode;

                    if (fullScreenMode)
                    {
                        windowModeText.SetText("FullScreen");
                    }
                    else
                    {
                        windowModeText.SetText("Windowed");
                    }
                }
            }
            else if (TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.Right, KeybindManager.Instance.p1.Keyboard.Right))
            {
                if (currentOption == 0)
                {
                    currentResolution++;
                    if (currentResolution > resolutions.Length - 1)
                    {
                        currentResolution = 0;
                    }                   
                    resolutionText.SetText(resolutions[currentResolution].width + "x" + resolutions[currentResolution].height);
                }
                else if (currentOption == 1)
                {
                    fullScreenMode = !fullScreenMode;

                    if (fullScreenMode)
                    {
                        windowModeText.SetText("FullScreen");
                    }
                    else
                    {
                        windowModeText.SetText("Windowed");
                    }
                }
            }

            // The cursor is placed every step, including steps with no input.
            modeSelectCursor.localPosition = optionsPosition[currentOption];
        }
        else if (currentState == CurrentState.TitleModeSelect)
        {
            // Up and down wrap over the five entries, e.g. down from 4 goes to 0.
            if (TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.Up, KeybindManager.Instance.p1.Keyboard.Up))
            {
                currentMenuOption--;
                if (currentMenuOption < 0)
                {
                    currentMenuOption = menuPosition.Length - 1;
                }
                PlaySound(audioMove);
            }
            else if (TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.Down, KeybindManager.Instance.p1.Keyboard.Down))
            {
                currentMenuOption++;
                if (currentMenuOption > menuPosition.Length - 1)
                {
                    currentMenuOption = 0;
                }
                PlaySound(audioMove);
            }
            else if ((TInputDetector.GetKeyDown(0, KeybindManager.Instance.p1.Controller.realAButton, KeybindManager.Instance.p1.Controller.Start, KeybindManager.Instance.p1.Keyboard.lightPunch, KeybindManager.Instance.p1.Keyboard.Start)) || (TInputDetector.GetKeyDown(Key.Enter)))
            {
                // Entries 0 to 2 start the title-to-select fade with different flags: 0 sets
                // isVersusPlayer, 1 clears both flags, 2 sets isTrainingMode; entry 3 refreshes
                // the option labels before opening options.
                if (currentMenuOption == 0)
                {
                    PlaySound(audioAccept);                    
                    GotoTitleFadeIn2();
                    isVersusPlayer = true;
                    isTrainingMode = false;
                }
                else if (currentMenuOption == 1)
                {
                    PlaySound(audioAccept);                    
                    GotoTitleFadeIn2();
                    isVersusPlayer = false;
                    isTrainingMode = false;
                }
                else if (currentMenuOption == 2)
                {
                    PlaySound(audioAccept);
                    GotoTitleFadeIn2();
                    isVersusPlayer = false;
                    isTrainingMode = true;
                }
                else if (currentMenuOption == 3)
                {
                    PlaySound(audioAccept);
                    resolutionText.SetText(resolutions[currentResolution].width + "x" + resolutions[currentResolution].height);
                    if (fullScreenMode)
                    {
                        windowModeText.SetText("FullScreen");
                    }
                    else
                    {
                        windowModeText.SetText("Windowed");
                    }

                    currentState = CurrentState.TitleOptions;
                }
                else if (currentMenuOption == 4)
                {
                    PlaySound(audioAccept);
                    GotoTitleFadeIn2();
                    // Application.Quit has no effect in the editor, so there the fade started
                    // above carries on to character select.
                    Application.Quit();
                }               
            }

            modeSelectCursor.localPosition = menuPosition[currentMenuOption];
        }

        // Key hints are refreshed at the end of every step, whatever the state.
        UpdateHudKeys();
      
    }
}
