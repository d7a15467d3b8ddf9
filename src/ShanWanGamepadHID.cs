/*
 * Registers this Gamepad subclass as the Input System layout for HID devices with vendorId 0x2563,
 * read through ShanWanInputReport.
 */
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.Scripting;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.HID;
using UnityEngine;

// Enable this layout to the input system
[InputControlLayout(stateType = typeof(ShanWanInputReport))]
public class ShanWanGamepadHID : Gamepad
{

    /// <summary>
    /// Invoking this empty method on load forces the static constructor below to run.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {

    }
    static ShanWanGamepadHID()
    {
        InputSystem.RegisterLayout<ShanWanGamepadHID>(matches: new InputDeviceMatcher().WithInterface("HID").WithCapability("vendorId", 0x2563));
    }
}
