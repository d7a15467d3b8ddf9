// Stand-in for the Unity engine: the input system (keyboard, gamepads, layouts); the host presses and releases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>The keyboard keys, with the input system's values (None 0, Space 1 ... F12 105).</summary>
    public enum Key
    {
        None = 0,
        Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete,
        CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        OEM1, OEM2, OEM3, OEM4, OEM5, IMESelected,
        AltGr        = RightAlt,
        LeftWindows  = LeftMeta,
        LeftApple    = LeftMeta,
        LeftCommand  = LeftMeta,
        RightWindows = RightMeta,
        RightApple   = RightMeta,
        RightCommand = RightMeta,
    }

    public class InputControl
    {
        internal virtual float Value => 0f;
    }

    public static class InputControlExtensions
    {
        /// <summary>Pressed when the control's value reaches buttonPressPoint (0.5 when 0 is given).</summary>
        public static bool IsPressed(this InputControl control, float buttonPressPoint = 0f)
        {
            return control.Value >= (buttonPressPoint > 0f ? buttonPressPoint : 0.5f);
        }
    }

    public class InputDevice : InputControl
    {
    }

    public class Keyboard : InputDevice
    {
        static Keyboard keyboard;
        readonly KeyControl[] keys = Enumerable.Range(0, (int)Key.IMESelected + 1).Select(i => new KeyControl((Key)i)).ToArray();

        /// <summary>
        /// Created on first use, so it is never null here, unlike Unity, where Keyboard.current is
        /// null when no keyboard is connected.
        /// </summary>
        public static Keyboard current => keyboard ??= new Keyboard();

        public KeyControl this[Key key] => keys[(int)key];

        internal static void Reset()
        {
            keyboard = null;
        }
    }

    public class Gamepad : InputDevice
    {
        internal static readonly List<Gamepad> pads = new List<Gamepad>();
        readonly ButtonControl[] buttons = Enumerable.Range(0, (int)GamepadButton.RightTrigger + 1).Select(i => new ButtonControl()).ToArray();

        public static ReadOnlyArray<Gamepad> all => new ReadOnlyArray<Gamepad>(pads.ToArray());

        public ButtonControl this[GamepadButton button] => buttons[(int)button];
    }

    public static class InputSystem
    {
        static readonly Dictionary<string, (Type type, InputDeviceMatcher? matches)> layouts = new Dictionary<string, (Type, InputDeviceMatcher?)>();

        /// <summary>Records the layout under name (the type's name when null).</summary>
        public static void RegisterLayout<T>(string name = null, InputDeviceMatcher? matches = null) where T : InputControl
        {
            layouts[name ?? typeof(T).Name] = (typeof(T), matches);
        }


        /// <summary>The registered layout whose matcher fits the device's description, or null.</summary>
        internal static Type MatchLayout(string interfaceName, int vendorId)
        {
            return layouts.Values.FirstOrDefault(l => l.matches.HasValue && l.matches.Value.Matches(interfaceName, vendorId)).type;
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>Down or up as the host sets it; the press and release are seen in the first frame after them.</summary>
    public class ButtonControl : InputControl
    {
        bool down;
        int pressFrame   = -1;
        int releaseFrame = -1;

        public bool isPressed            => down;
        public bool wasPressedThisFrame  => pressFrame == Time.frameCount;
        public bool wasReleasedThisFrame => releaseFrame == Time.frameCount;

        internal override float Value => down ? 1f : 0f;

        internal void Press()
        {
            if (down)
                return;
            down       = true;
            pressFrame = Time.frameCount + 1;
        }

        internal void Release()
        {
            if (!down)
                return;
            down         = false;
            releaseFrame = Time.frameCount + 1;
        }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(Key key)
        {
            keyCode = key;
        }

        public Key keyCode { get; }
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    /// <summary>Aliases share values, as in Unity: A = South, B = East, X = West, Y = North, and the PlayStation names.</summary>
    public enum GamepadButton
    {
        DpadUp        = 0,
        DpadDown      = 1,
        DpadLeft      = 2,
        DpadRight     = 3,
        North         = 4,
        East          = 5,
        South         = 6,
        West          = 7,
        LeftStick     = 8,
        RightStick    = 9,
        LeftShoulder  = 10,
        RightShoulder = 11,
        Start         = 12,
        Select        = 13,
        LeftTrigger   = 32,
        RightTrigger  = 33,
        X             = West,
        Y             = North,
        A             = South,
        B             = East,
        Cross         = South,
        Square        = West,
        Triangle      = North,
        Circle        = East,
    }

    /// <summary>A four-character code naming a state format, such as "HID ".</summary>
    public struct FourCC
    {
        readonly int code;

        public FourCC(int code)
        {
            this.code = code;
        }

        public FourCC(char a, char b = ' ', char c = ' ', char d = ' ')
        {
            code = (a << 24) | (b << 16) | (c << 8) | d;
        }

        public FourCC(string str) : this(str[0], str.Length > 1 ? str[1] : ' ', str.Length > 2 ? str[2] : ' ', str.Length > 3 ? str[3] : ' ')
        {
        }

        public static implicit operator int(FourCC fourCC) => fourCC.code;
        public static implicit operator FourCC(int code) => new FourCC(code);

        public static bool operator ==(FourCC a, FourCC b) => a.code == b.code;
        public static bool operator !=(FourCC a, FourCC b) => a.code != b.code;

        public override bool Equals(object obj) => obj is FourCC f && f.code == code;
        public override int GetHashCode()       => code;

        public override string ToString()
        {
            return new string(new[] { (char)(code >> 24), (char)((code >> 16) & 0xff), (char)((code >> 8) & 0xff), (char)(code & 0xff) });
        }
    }

    public interface IInputStateTypeInfo
    {
        FourCC format { get; }
    }
}

namespace UnityEngine.InputSystem.Layouts
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public class InputControlLayoutAttribute : Attribute
    {
        public Type stateType { get; set; }
        public string displayName { get; set; }
    }

    /// <summary>Describes one control of a state struct: where its bits are and what it is.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class InputControlAttribute : Attribute
    {
        public string name { get; set; }
        public string layout { get; set; }
        public string format { get; set; }
        public string displayName { get; set; }
        public string usage { get; set; }
        public uint offset { get; set; } = uint.MaxValue;
        public uint bit { get; set; } = uint.MaxValue;
        public uint sizeInBits { get; set; }
    }

    /// <summary>The devices a layout is for: pairs of a description path and the value it must have.</summary>
    public struct InputDeviceMatcher
    {
        KeyValuePair<string, object>[] m_Patterns;

        public IEnumerable<KeyValuePair<string, object>> patterns => m_Patterns ?? new KeyValuePair<string, object>[0];

        InputDeviceMatcher With(string path, object value)
        {
            return new InputDeviceMatcher { m_Patterns = patterns.Append(new KeyValuePair<string, object>(path, value)).ToArray() };
        }

        /// <summary>
        /// supportRegex is ignored: Matches compares the pattern to the interface name as plain
        /// text in any case, unlike Unity, which treats the pattern as a regular expression by
        /// default.
        /// </summary>
        public InputDeviceMatcher WithInterface(string pattern, bool supportRegex = true) => With("interface", pattern);

        /// <summary>
        /// Matches checks only the path "capabilities/vendorId", so a matcher with any other
        /// capability never fits a device here, unlike Unity, which reads that capability from the
        /// device's description.
        /// </summary>
        public InputDeviceMatcher WithCapability<TValue>(string path, TValue value) => With("capabilities/" + path, value);

        /// <summary>Every pattern holds for the description: its interface name (any case) and its vendor id.</summary>
        internal bool Matches(string interfaceName, int vendorId)
        {
            // A matcher with no patterns fits no device, so MatchLayout passes over layouts
            // registered without a matcher.
            return patterns.Any() && patterns.All(p => p.Key == "interface" ? string.Equals((string)p.Value, interfaceName, StringComparison.OrdinalIgnoreCase)
                                                                            : p.Key == "capabilities/vendorId" && Equals(p.Value, vendorId));
        }
    }
}

namespace UnityEngine.InputSystem.HID
{
    /// <summary>The base of devices read through HID reports.</summary>
    public class HID : InputDevice
    {
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] m_Array;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        public int Count => m_Array?.Length ?? 0;

        public TValue this[int index] => m_Array[index];

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(m_Array ?? new TValue[0])).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
