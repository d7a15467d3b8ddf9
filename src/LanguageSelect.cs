/*
 * Runs the language picker on the startup screen. While the startup manager is in its
 * LanguageSelect state, player one's left and right input moves a cursor between fixed positions
 * with wraparound and updates the legend. The accept button or Enter stores the chosen language
 * and asks the manager to fade out. Start must run first, because it loads the two UI sounds and
 * binds player one's commands.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

public class LanguageSelect : MonoBehaviour
{
    public RectTransform cursor;
    private int currentLanguage = 0;
    private KeybindManager.Player cmd;
    public OutlineText legend;
    private AudioClip audioAccept;
    private AudioClip audioMove;
    public AudioSource audioSource;

    void Start()
    {
        audioAccept = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-accept.ogg");
        audioMove = TFileSystem.LoadSound(TDefaults.SoundsFolder + "/UI/cursor-move.ogg");

        cmd = KeybindManager.Instance.p1;
        // Shows the first choice, index 0, so the cursor and legend match before any input
        // arrives.
        cursor.localPosition = cursorPosition[currentLanguage];
        legend.SetText(languages[currentLanguage]);
    }

    private void PlaySound(AudioClip clip, float volume = 1)
    {
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
    }

    /// <summary>
    /// cursorPosition and languages are parallel arrays indexed by currentLanguage, and the
    /// wraparound uses cursorPosition.Length, so both arrays need the same count.
    /// </summary>
    private Vector2[] cursorPosition = new Vector2[]{
        new Vector2(-468, 46),
        new Vector2(-305, 46)
    };

    private string[] languages = new string[]{
        "English",
        "Português"
    };

    private void FixedUpdate()
    {
        if (StartupScreenManager.Instance.currentState == StartupScreenManager.CurrentState.LanguageSelect)
        {
            if (TInputDetector.GetKeyDown(0, cmd.Controller.Left, cmd.Keyboard.Left))
            {
                currentLanguage--;
                // Wraps from the first entry to the last; with two entries, pressing left at 0
                // gives 1.
                if (currentLanguage < 0)
                {
                    currentLanguage = cursorPosition.Length - 1;
                }

                cursor.localPosition = cursorPosition[currentLanguage];
                legend.SetText(languages[currentLanguage]);
                PlaySound(audioMove);
            }
            else if (TInputDetector.GetKeyDown(0, cmd.Controller.Right, cmd.Keyboard.Right))
            {
                currentLanguage++;
                if (currentLanguage >= cursorPosition.Length)
                {
                    currentLanguage = 0;
                }

                cursor.localPosition = cursorPosition[currentLanguage];
                legend.SetText(languages[currentLanguage]);
                PlaySound(audioMove);
            }
            else if (TInputDetector.GetKeyDown(0, cmd.Controller.realAButton, cmd.Keyboard.lightPunch) ||
            TInputDetector.GetKeyDown(Key.Enter))
            {
                // Maps the index to a language by position: 0 is English and 1 is Portuguese. An
                // index with no case leaves the default language unchanged.
                switch (currentLanguage)
                {
                    case 0:
                        TVersusLoader.DefaultLanguage = Languages.English;
                    break;

                    case 1:
                        TVersusLoader.DefaultLanguage = Languages.Portuguese;
                    break;
                }

                PlaySound(audioAccept);
                StartupScreenManager.Instance.GotoLanguageFadeOut();

            }
        }
    }
}
