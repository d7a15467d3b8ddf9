/*
 * Gathers keyboard shortcuts as static properties that read Keyboard.current each time they are
 * accessed, so each value reflects the current frame's input. Properties using wasPressedThisFrame
 * are true only on the frame a key goes down, and those using isPressed stay true for as long as
 * it is held. Most developer shortcuts are ANDed with DeveloperMode, which is
 * Application.isEditor, so they always read false in a built player. The info keys at the end are
 * Key constants that callers test themselves.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class TShortcuts : TSingleton<TShortcuts>
{
	#region Internals
	private void FixedUpdate()
	{
		if (Keyboard.current[Key.Space].wasPressedThisFrame)
		{
			_ = RightControl;
		}
	}
	#endregion
	#region Developer Checks
	/// <summary>
	/// Application.isEditor is true when running inside the Unity Editor, including its play mode.
	/// </summary>
	public static bool DeveloperMode => Application.isEditor;

	// Keep in sync at DeveloperCommands
#pragma warning disable IDE1006, CA1707
	public static bool Shift => Keyboard.current[Key.LeftShift].isPressed || Keyboard.current[Key.RightShift].isPressed;
	public static bool LeftControl => Keyboard.current[Key.LeftCtrl].isPressed;
	public static bool RightControl => Keyboard.current[Key.RightCtrl].isPressed;
	public static bool Pause => Keyboard.current[Key.Space].wasPressedThisFrame;
	public static bool AdvanceFrame1 => Keyboard.current[Key.Period].wasPressedThisFrame && DeveloperMode;
	public static bool AdvanceFrame2 => Keyboard.current[Key.Comma].wasPressedThisFrame && DeveloperMode;
	public static bool AdvanceFrame3 => Keyboard.current[Key.Slash].wasPressedThisFrame && DeveloperMode;
	public static bool AdvanceFrameContinuous => Keyboard.current[Key.RightAlt].wasPressedThisFrame && DeveloperMode;
	public static bool ToogleSolidBoxes => Keyboard.current[Key.F1].wasPressedThisFrame && DeveloperMode;
	public static bool OpenConsole => Keyboard.current[Key.F2].wasPressedThisFrame && DeveloperMode;
	public static bool Slowdown => Keyboard.current[Key.F3].wasPressedThisFrame && DeveloperMode;
	public static bool HideHud => Keyboard.current[Key.F4].wasPressedThisFrame && DeveloperMode;
	public static bool FillHealthP1 => Keyboard.current[Key.F5].wasPressedThisFrame && DeveloperMode;
	public static bool FillHealthP2 => Keyboard.current[Key.F6].wasPressedThisFrame && DeveloperMode;
	public static bool DoubleDamage => Keyboard.current[Key.F7].wasPressedThisFrame && DeveloperMode;
	public static bool FillGana => Keyboard.current[Key.F8].wasPressedThisFrame && DeveloperMode;
	public static bool MuteAudio => Keyboard.current[Key.F9].wasPressedThisFrame && DeveloperMode;
	public static bool KillSoundsAndSparks => Keyboard.current[Key.F10].wasPressedThisFrame && DeveloperMode;
	public static bool HideScenario => Keyboard.current[Key.F11].wasPressedThisFrame && DeveloperMode;
	public static bool ReloadAssets => Keyboard.current[Key.F12].wasPressedThisFrame && DeveloperMode;
	public static bool ToogleDebugDraw => Keyboard.current[Key.Quote].wasPressedThisFrame && DeveloperMode;
	public static bool TestSpark1 => Keyboard.current[Key.Digit7].wasPressedThisFrame && DeveloperMode;
	public static bool TestSpark2 => Keyboard.current[Key.Digit8].wasPressedThisFrame && DeveloperMode;
	public static bool TestEffect1 => Keyboard.current[Key.Digit9].wasPressedThisFrame && DeveloperMode;
	public static bool TestEffect2 => Keyboard.current[Key.Digit0].wasPressedThisFrame && DeveloperMode;
	/// <summary>
	/// These four AI and health-stage keys are not gated by DeveloperMode and work in builds too.
	/// </summary>
	public static bool PreviousAI => Keyboard.current[Key.PageUp].wasPressedThisFrame;
	public static bool NextAI => Keyboard.current[Key.PageDown].wasPressedThisFrame;
	public static bool PreviousHealthStage => Keyboard.current[Key.Home].wasPressedThisFrame;
	public static bool NextHealthStage => Keyboard.current[Key.End].wasPressedThisFrame;
	/// <summary>
	/// Reads the same Home key as PreviousHealthStage, so in the editor one press makes both true.
	/// </summary>
	public static bool BotInfo => Keyboard.current[Key.Home].wasPressedThisFrame && DeveloperMode;
	/// <summary>
	/// These combos use isPressed, so they stay true on every frame while Shift and the letter are
	/// held.
	/// </summary>
	public static bool ResetScene => Shift && Keyboard.current[Key.R].isPressed && DeveloperMode;
	public static bool MoveP1 => Shift && Keyboard.current[Key.Q].isPressed && DeveloperMode;
	public static bool MoveP2 => Shift && Keyboard.current[Key.W].isPressed && DeveloperMode;
	public static bool MoveCamera => Shift && Keyboard.current[Key.E].isPressed && DeveloperMode;
	// Info keys
	public const Key PlayerInfo = Key.Digit1;
	public const Key PlayerControllerInfo = Key.Digit2;
	public const Key CameraInfo = Key.Digit3;
	public const Key CollidersInfo = Key.Digit4;
	public const Key SparksInfo = Key.Digit5;
	public const Key AIInfo = Key.Digit6;
#pragma warning restore IDE1006, CA1707
	#endregion
}
