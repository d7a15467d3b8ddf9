/*
 * Shows a keyboard or joystick sprite on this object's Image, resized to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDKey : MonoBehaviour
{
    private Image image;

    public Sprite keyboard;
    public Sprite joystick;


    void Start()
    {
        image = GetComponent<Image>();
    }
    public void ApplyKeyboard()
    {
        // Either apply method may run before Start, so it fetches the Image itself.
        if(image == null)
        {
            image = GetComponent<Image>();
        }
        image.sprite = keyboard;
        image.SetNativeSize();
    }
    public void ApplyJoystick()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        image.sprite = joystick;
        image.SetNativeSize();
    }
}
