/*
 * Fades a full-screen image to and from black through a small state machine. FadeIn, FadeOut and
 * FadeInOut set the status, durations and timers and show the image. Update then counts the active
 * timer down each frame and writes the alpha. When the timer reaches zero, it returns to inactive,
 * raises onFadeInDone or onFadeOutDone, and for FadeInOut moves on to the fade-out. While the
 * status is inactive, Update hides the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenTransition : MonoBehaviour
{
    public Image background;
    public delegate void Delegate();

    public event Delegate onFadeInDone;
    public event Delegate onFadeOutDone;

    private enum Status
    {
        Inative,
        FadeIn,
        FadeOut
    }
    private float fadeInTime = 1.0f;
    private float fadeOutTime = 1.0f;

    public float fadeInTimer = 1.0f;
    public float fadeOutTimer = 1.0f;
    public bool fadeOutOnfadeIn = false;
    private Status status;
    private Color fadeColor = Color.black;
    void Start()
    {
        status = Status.Inative;
    }

    // Update is called once per frame
    void Update()
    {
        if (status == Status.Inative)
        {
            background.gameObject.SetActive(false);
        }
        else if (status == Status.FadeIn)
        {
            fadeInTimer -= Time.deltaTime;
            // Alpha rises from 0 to 1 as the timer falls; with a 2-second fade and 0.5 seconds
            // left, |0.25 - 1| = 0.75.
            fadeColor.a = Mathf.Abs((fadeInTimer / fadeInTime) - 1);
            background.color = fadeColor;
            if (fadeInTimer <= 0)
            {
                // The fade ends here, so the event fires once; a fade-out that follows, or one
                // the event starts, takes over the status.
                status = Status.Inative;
                if (onFadeInDone != null)
                {
                    onFadeInDone();
                }

                // Checked after the event, so a FadeInOut still moves on to its fade-out. FadeIn
                // clears this flag, so a plain fade-in stops at black.
                if (fadeOutOnfadeIn == true)
                {
                    status = Status.FadeOut;
                }
            }
        }
        else if (status == Status.FadeOut)
        {
            fadeOutTimer -= Time.deltaTime;
            // Alpha falls from 1 to 0 in step with the timer; with 1 second total and 0.25 seconds
            // left, it is 0.25.
            fadeColor.a = fadeOutTimer / fadeOutTime;
            background.color = fadeColor;
            if (fadeOutTimer <= 0)
            {
                // The fade ends here, so the event fires once and the image is hidden next frame.
                status = Status.Inative;
                if (onFadeOutDone != null)
                {
                    onFadeOutDone();
                }
            }
        }
    }

    public void FadeIn(float time = 1)
    {
        fadeColor.a = 0;
        background.color = fadeColor;
        status = Status.FadeIn;
        fadeInTime = time;
        fadeInTimer = time;
        fadeOutOnfadeIn = false;
        background.gameObject.SetActive(true);
    }

    public void FadeOut(float time = 1)
    {
        status = Status.FadeOut;
        fadeOutTime = time;
        fadeOutTimer = time;
        background.gameObject.SetActive(true);
    }

    public void FadeInOut(float _in = 1, float _out = 1)
    {
        status = Status.FadeIn;
        fadeInTime = _in;
        fadeInTimer = _in;
        fadeOutTime = _out;
        fadeOutTimer = _out;
        fadeOutOnfadeIn = true;
        background.gameObject.SetActive(true);
    }
}
