using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

/// <summary>
/// Edge checks over the keyboard and the gamepads, for the menus and the fighters. An action is
/// asked for by the gamepad index of its player (the position in Gamepad.all; a pad that is not
/// connected answers nothing), the gamepad button bound to it and the keyboard key bound to it
/// (the one keyboard answers for every player). Key.None and a null button are unbound and answer
/// nothing.
/// Presses and releases come from wasPressedThisFrame and wasReleasedThisFrame, which hold for the
/// whole frame, so every caller polling in that frame sees the same edge.
/// </summary>
public static class TInputDetector
{
    #region Fields

    /// <summary>
    /// Which device the last press that was asked about came from: true for the keyboard, false
    /// for a gamepad. The HUD shows the keys of that device.
    /// </summary>
    public static bool LastIsKeyboard { get; private set; } = true;

    #endregion

    #region Down

    public static bool GetKeyDown(Key key)
    {
        return KeyDown(key);
    }

    /// <summary>
    /// axis names a direction by its arrow key (Key.LeftArrow, ...): the pad's directional pad
    /// answers it too, whatever button the direction is bound to. Every control is asked (| and
    /// not ||), so LastIsKeyboard follows the pad when both went down together.
    /// </summary>
    public static bool GetKeyDown(int pad, GamepadButton? button, Key key, Key axis = Key.None)
    {
        return KeyDown(key) | PadDown(pad, button) | PadDown(pad, AxisButton(axis));
    }

    public static bool GetKeyDown(int pad, GamepadButton? button)
    {
        return PadDown(pad, button);
    }

    /// <summary>
    /// The keyboard answers for every player, whatever the pad.
    /// </summary>
    public static bool GetKeyDown(int pad, Key key)
    {
        return KeyDown(key);
    }

    /// <summary>
    /// Either of two buttons or either of two keys.
    /// </summary>
    public static bool GetKeyDown(int pad, GamepadButton? button, GamepadButton? otherButton, Key key, Key otherKey)
    {
        return KeyDown(key) | KeyDown(otherKey) | PadDown(pad, button) | PadDown(pad, otherButton);
    }

    /// <summary>
    /// Any key of the keyboard or any button of a connected gamepad went down this frame.
    /// </summary>
    public static bool DetectAnyKey()
    {
        if (KeybindManager.AnyKeyboardDown() != Key.None)
        {
            LastIsKeyboard = true;
            return true;
        }

        for (var i = 0; i < Gamepad.all.Count; i++)
        {
            if (KeybindManager.AnyGamepadDown(i) != null)
            {
                LastIsKeyboard = false;
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Held and up

    /// <summary>
    /// The key, the button or the axis direction is down.
    /// </summary>
    public static bool GetKey(int pad, GamepadButton? button, Key key, Key axis = Key.None)
    {
        return IsHeld(KeyboardControl(key)) || IsHeld(PadControl(pad, button)) || IsHeld(PadControl(pad, AxisButton(axis)));
    }

    /// <summary>
    /// The action went up this frame: one of its controls was released, and none is down now.
    /// </summary>
    public static bool GetKeyUp(int pad, GamepadButton? button, Key key, Key axis = Key.None)
    {
        var keyboard = KeyboardControl(key);
        var pressed  = PadControl(pad, button);
        var axisPad  = PadControl(pad, AxisButton(axis));
        var released = WasReleased(keyboard) || WasReleased(pressed) || WasReleased(axisPad);
        return released && !(IsHeld(keyboard) || IsHeld(pressed) || IsHeld(axisPad));
    }

    #endregion

    #region Controls

    /// <summary>
    /// The keyboard's control of a key; null when unbound or when no keyboard is present.
    /// </summary>
    private static ButtonControl KeyboardControl(Key key)
    {
        return key == Key.None ? null : Keyboard.current?[key];
    }

    /// <summary>
    /// A gamepad's control of a button; null when unbound or when the pad is not connected.
    /// </summary>
    private static ButtonControl PadControl(int pad, GamepadButton? button)
    {
        if (!button.HasValue || pad < 0 || pad >= Gamepad.all.Count)
            return null;
        return Gamepad.all[pad][button.Value];
    }

    private static bool IsHeld(ButtonControl control)
    {
        return control != null && control.isPressed;
    }

    private static bool WasReleased(ButtonControl control)
    {
        return control != null && control.wasReleasedThisFrame;
    }

    private static bool KeyDown(Key key)
    {
        var control = KeyboardControl(key);
        if (control == null || !control.wasPressedThisFrame)
            return false;
        LastIsKeyboard = true;
        return true;
    }

    private static bool PadDown(int pad, GamepadButton? button)
    {
        var control = PadControl(pad, button);
        if (control == null || !control.wasPressedThisFrame)
            return false;
        LastIsKeyboard = false;
        return true;
    }

    /// <summary>
    /// The directional pad button of a direction named by its arrow key; null for any other key.
    /// </summary>
    private static GamepadButton? AxisButton(Key axis)
    {
        switch (axis)
        {
            case Key.LeftArrow:
                return GamepadButton.DpadLeft;
            case Key.RightArrow:
                return GamepadButton.DpadRight;
            case Key.UpArrow:
                return GamepadButton.DpadUp;
            case Key.DownArrow:
                return GamepadButton.DpadDown;
            default:
                return null;
        }
    }

    #endregion
}
