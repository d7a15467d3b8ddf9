using UnityEngine;

public class KeepScreenAspect : MonoBehaviour
{

    public static KeepScreenAspect instance;
    public int ResizeType;

    void Awake()
    {
        instance = this;
        // Set once when this object wakes; it caps the frame rate for the whole application.
        Application.targetFrameRate = 60;
    }

    // Use this for initialization
    void Start()
    {
        // For the default 1280x720 this gives 0.5625, and the value at line 445 gives about 1.778.
        gameK_HbyW = (float)screenHeight / (float)screenWidth;
        gameK_WbyH = (float)screenWidth / (float)screenHeight;
        AdjustAspect();
    }

    // Update is called once per frame
    void Update()
    {
        // With liveUpdate on, the viewport is recalculated every frame even if the screen size did
        // not change.
        if (liveUpdate == true || Screen.width != currentScreenW || Screen.height != currentScreenH)
            AdjustAspect();
    }

    protected float currentScreenW;
    protected float currentScreenH;

    public Camera currentGameCamera;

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
            if (ResizeType == 0)
            {
                currentScreenW = Screen.width;
                currentScreenH = Screen.height;

                // k3 is the width the target aspect needs at full height, as a fraction of the
                // screen width.
                float k3 = ((float)currentScreenH / (float)gameK_HbyW) / (float)currentScreenW;

                // At 2560x1080, k3 = (1080/0.5625)/2560 = 0.75, giving side bars with x = 0.125
                // and width 0.75.
                if (k3 <= 1)
                {
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect((1.0f - k3) / 2.0f, 0, k3, 1.0f);
                    }
                }
                else
                {
                    // At 1920x1200 the first k3 is about 1.11, so height is fitted instead: k3 =
                    // (1920/1.778)/1200 = 0.9, y = 0.05.
                    k3 = ((float)currentScreenW / (float)gameK_WbyH) / (float)currentScreenH;
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect(0, (1.0f - k3) / 2.0f, 1.0f, k3);
                    }
                }
            }
            else if (ResizeType == 1)
            {
                currentScreenW = Screen.width;
                currentScreenH = Screen.height;

                float k3 = ((float)currentScreenH / (float)gameK_HbyW) / (float)currentScreenW;

                if (k3 <= 1)
                {
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect((1.0f - k3) / 2.0f, 0, k3, 1.0f);
                    }
                }
                else
                {
                    k3 = ((float)currentScreenW / (float)gameK_WbyH) / (float)currentScreenH;
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect(0, (1.0f - k3) / 2.0f, 1.0f, k3);
                    }
                }

                k3 = ((float)currentScreenH / (float)gameK_HbyW) / (float)currentScreenW;

                if (k3 >= 1)
                {
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect((1.0f - k3) / 2.0f, 0, k3, 1.0f);
                    }
                }
                else
                {
                    k3 = ((float)currentScreenW / (float)gameK_WbyH) / (float)currentScreenH;
                    if (currentGameCamera != null)
                    {
                        currentGameCamera.rect = new Rect(0, (1.0f - k3) / 2.0f, 1.0f, k3);
                    }
                }
            }
            
        }
        else
        {
            // Without resizing, the game keeps its fixed pixel size centered; at 1920x1080 the
            // rect is x 0.167, y 0.167, width 0.667, height 0.667.
            float K4 = (float)screenWidth / (float)Screen.width;
            float K5 = (float)screenHeight / (float)Screen.height;

            float K6 = (1.0f - (float)K4) / 2.0f;
            float K7 = (1.0f - (float)K5) / 2.0f;

            if (currentGameCamera != null)
            {
                currentGameCamera.rect = new Rect(K6, K7, K4, K5);
            }
        }
    }
}
