/*
 * Keeps a camera at a fixed target aspect ratio by shrinking and centring its viewport rect,
 * leaving bars on the unused sides. Start derives the height/width and width/height ratios from
 * screenWidth and screenHeight, then Update reruns AdjustAspect every frame while liveUpdate is
 * set, or otherwise only when the window size differs from the last size recorded. With
 * resizeToScreen on, the rect is fitted to full height or full width; with it off, the rect
 * matches the target size in pixels. Awake also publishes the component through the static
 * instance and caps the frame rate at 60.
 */
using UnityEngine;

public class KeepScreenAspect : MonoBehaviour
{

    public static KeepScreenAspect instance;
    public int ResizeType;

    void Awake()
    {
        instance = this;
        Application.targetFrameRate = 60;
    }

    // Use this for initialization
    void Start()
    {
        // For the default 1280x720 this gives 0.5625, and gameK_WbyH gives about 1.778.
        gameK_HbyW = (float)screenHeight / screenWidth;
        gameK_WbyH = (float)screenWidth / screenHeight;
        AdjustAspect();
    }

    // Update is called once per frame
    void Update()
    {
        // Screen.width and Screen.height are compared to the float copies that AdjustAspect
        // stores, so a change in either dimension triggers a refit.
        if (liveUpdate == true || Screen.width != currentScreenW || Screen.height != currentScreenH)
            AdjustAspect();
    }

    protected float currentScreenW;
    protected float currentScreenH;

    public Camera currentGameCamera;

    /// <summary>
    /// Inspector values set here are replaced in Start by the ratios of screenWidth and
    /// screenHeight, so change those two fields to set the target aspect.
    /// </summary>
    public float gameK_HbyW = 1.0f;
    public float gameK_WbyH = 1.0f;
    public int screenWidth= 1280;
    public int screenHeight = 720;
    public bool liveUpdate = true;
    public bool resizeToScreen = true;
    public void AdjustAspect()
    {
        if (resizeToScreen)
        {
            // ResizeType values other than 0 or 1 leave the camera rect as it was.
            if (ResizeType == 0)
            {
                currentScreenW = Screen.width;
                currentScreenH = Screen.height;

                // viewport is the width the target aspect needs at full height, as a fraction of
                // the screen width.
                float viewport = (currentScreenH / gameK_HbyW) / currentScreenW;

                // At 2560x1080, viewport = (1080/0.5625)/2560 = 0.75, giving side bars with
                // x = 0.125 and width 0.75.
                if (viewport <= 1)
                {
                    // A missing camera skips the rect, but the screen size has already been
                    // recorded, so with liveUpdate off no retry happens until the window size
                    // changes.
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect((1.0f - viewport) / 2.0f, 0, viewport, 1.0f);
                    }
                }
                else
                {
                    // At 1920x1200 the first viewport is about 1.11, so height is fitted instead:
                    // viewport = (1920/1.778)/1200 = 0.9, y = 0.05.
                    viewport = (currentScreenW / gameK_WbyH) / currentScreenH;
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect(0, (1.0f - viewport) / 2.0f, 1.0f, viewport);
                    }
                }
            }
            else if (ResizeType == 1)
            {
                currentScreenW = Screen.width;
                currentScreenH = Screen.height;

                float viewport = (currentScreenH / gameK_HbyW) / currentScreenW;

                if (viewport <= 1)
                {
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect((1.0f - viewport) / 2.0f, 0, viewport, 1.0f);
                    }
                }
                else
                {
                    viewport = (currentScreenW / gameK_WbyH) / currentScreenH;
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect(0, (1.0f - viewport) / 2.0f, 1.0f, viewport);
                    }
                }

                viewport = (currentScreenH / gameK_HbyW) / currentScreenW;

                if (viewport >= 1)
                {
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect((1.0f - viewport) / 2.0f, 0, viewport, 1.0f);
                    }
                }
                else
                {
                    viewport = (currentScreenW / gameK_WbyH) / currentScreenH;
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect(0, (1.0f - viewport) / 2.0f, 1.0f, viewport);
                    }
                }
            }
            
        }
        else
        {
            // These are the fractions of the screen that the target pixel size covers: 1280x720 on
            // a 1920x1080 screen gives width = height = 0.667 and x = y = 0.167, which centres the
            // rect.
            float width = (float)screenWidth / Screen.width;
            float height = (float)screenHeight / Screen.height;

            float x = (1.0f - width) / 2.0f;
            float y = (1.0f - height) / 2.0f;

            if (currentGameCamera != null)
            {
                currentGameCamera.rect = new Rect(x, y, width, height);
            }
        }
    }
}
