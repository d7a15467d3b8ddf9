using System.Runtime.InteropServices;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

/// <summary>
/// The input report the ShanWan gamepad sends over HID, read as the state of ShanWanGamepadHID:
/// a report id, the buttons one bit each, the directional pad as a hat switch and the two sticks
/// one byte per axis (0 left/up, 0x80 centred, 0xFF right/down).
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
public struct ShanWanInputReport : IInputStateTypeInfo
{
    #region Format

    /// <summary>
    /// The state is a raw HID report.
    /// </summary>
    public FourCC format => new FourCC('H', 'I', 'D');

    #endregion

    #region Report

    [FieldOffset(0)] public byte reportId;

    /// <summary>
    /// Bit 0 west, 1 south, 2 east, 3 north, 4 left shoulder, 5 right shoulder, 6 left trigger,
    /// 7 right trigger, 8 select, 9 start, 10 left stick press, 11 right stick press.
    /// </summary>
    [FieldOffset(1)] public ushort buttons;

    /// <summary>
    /// 0 up, then clockwise in eighths to 7 up-left; 8 or more when no direction is held.
    /// </summary>
    [FieldOffset(3)] public byte hatSwitch;

    [FieldOffset(4)] public byte leftStickX;
    [FieldOffset(5)] public byte leftStickY;
    [FieldOffset(6)] public byte rightStickX;
    [FieldOffset(7)] public byte rightStickY;

    #endregion
}
