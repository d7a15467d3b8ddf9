/*
 * Picks one of four sprites for this object's Image from two public flags, on/off and highlighted,
 * and resizes the Image to fit. Callers set isOn and isHightlight, then call Redraw; Start draws
 * once with whatever flags were set beforehand.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDOnOff : MonoBehaviour
{
    private Image image;

    public Sprite on;
    public Sprite off;
    public Sprite onHightlight;
    public Sprite offHightlight;
    public bool isOn;
    public bool isHightlight;

    void Start()
    {
        image = GetComponent<Image>();
        Redraw();
    }
    public void Redraw()
    {
        // Before Start has run this does nothing; Start then draws the state set so far.
        if(image != null)
        {
            if (isOn)
            {
                if (isHightlight)
                {
                    image.sprite = onHightlight;
                }
                else
                {
                    image.sprite = on;
                }
            }
            else
            {
                if (isHightlight)
                {
                    image.sprite = offHightlight;
                }
                else
                {
                    image.sprite = off;
                }

            }
            // Resizing after every swap keeps the Image matching the chosen sprite's dimensions.
            image.SetNativeSize();
        }
    }
}
