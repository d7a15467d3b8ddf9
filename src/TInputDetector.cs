using System.Collections.Generic;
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
/// Presses come from wasPressedThisFrame, which holds for the whole frame, so every caller polling
/// in that frame sees the same press. Releases are found by remembering, per key, whether it was
/// down in the frame it was last polled.
/// </summary>
public static class TInputDetector
{
    #region Fields

    /// <summary>
    /// Which device the last press that was asked about came from: true for the keyboard, false
    /// for a gamepad. The HUD shows the keys of that device.
    /// </summary>
    public static bool LastIsKeyboard { get; private set; } = true;

    /// <summary>
    /// The held state of one key or button in the last two frames it was polled.
    /// </summary>
    private class KeyMemory
    {
        public int  Frame = -1;
        public bool Held;
        public bool HeldBefore;
    }

    /// <summary>
    /// Keyed by (gamepad index, button) and, for the keyboard, (-1, key).
    /// </summary>
    private static readonly Dictionary<(int, int), KeyMemory> memory = new Dictionary<(int, int), KeyMemory>();

    private const int KeyboardIndex = -1;

    #endregion

    #region Down

    public static bool GetKeyDown(Key key)
    {
        return KeyDown(key);
    }

    /// <summary>
    /// axis names a direction by its arrow key (Key.LeftArrow, ...): the pad's directional pad
    /// answers it too, whatever button the direction is bound to. Every control is polled (| and
    /// not ||), so each one's memory is kept up to date for GetKeyUp.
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
        return IsHeld(KeyboardControl(key)) | IsHeld(PadControl(pad, button)) | IsHeld(PadControl(pad, AxisButton(axis)));
    }

    /// <summary>
    /// The action went up this frame: one of its controls was down when last polled, and none is
    /// down now.
    /// </summary>
    public static bool GetKeyUp(int pad, GamepadButton? button, Key key, Key axis = Key.None)
    {
        var keyboard = KeyboardControl(key);
        var pressed  = PadControl(pad, button);
        var axisPad  = PadControl(pad, AxisButton(axis));
        var wasHeld  = WasHeld(keyboard) | WasHeld(pressed) | WasHeld(axisPad);
        return wasHeld && !(IsHeld(keyboard) || IsHeld(pressed) || IsHeld(axisPad));
    }

    #endregion

    #region Controls

    /// <summary>
    /// A control of the keyboard or of a gamepad, with the memory of its held state.
    /// </summary>
    private struct Control
    {
        public ButtonControl Button;
        public KeyMemory     Memory;
    }

    private static Control KeyboardControl(Key key)
    {
        if (key == Key.None)
            return default(Control);
        return Poll(Keyboard.current[key], KeyboardIndex, (int)key);
    }

    private static Control PadControl(int pad, GamepadButton? button)
    {
        if (!button.HasValue || pad < 0 || pad >= Gamepad.all.Count)
            return default(Control);
        return Poll(Gamepad.all[pad][button.Value], pad, (int)button.Value);
    }

    /// <summary>
    /// The first poll of a frame moves the key's held state one frame back and reads it anew.
    /// </summary>
    private static Control Poll(ButtonControl button, int device, int code)
    {
        KeyMemory entry;
        if (!memory.TryGetValue((device, code), out entry))
        {
            entry = new KeyMemory();
            memory.Add((device, code), entry);
        }

        if (entry.Frame != Time.renderedFrameCount)
        {
            entry.HeldBefore = entry.Held;
            entry.Held       = button.isPressed;
            entry.Frame      = Time.renderedFrameCount;
        }

        return new Control { Button = button, Memory = entry };
    }

    private static bool IsHeld(Control control)
    {
        return control.Button != null && control.Memory.Held;
    }

    private static bool WasHeld(Control control)
    {
        return control.Button != null && control.Memory.HeldBefore;
    }

    private static bool KeyDown(Key key)
    {
        var control = KeyboardControl(key);
        if (control.Button == null || !control.Button.wasPressedThisFrame)
            return false;
        LastIsKeyboard = true;
        return true;
    }

    private static bool PadDown(int pad, GamepadButton? button)
    {
        var control = PadControl(pad, button);
        if (control.Button == null || !control.Button.wasPressedThisFrame)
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
