/*
 * Keeps the input bindings for two local players in one shared object and persists them with Unity
 * PlayerPrefs. Each player's bindings are held in a Player object, which holds keyboard keys,
 * gamepad buttons, a shortcuts flag and eleven combo integers. The first read of Instance builds
 * the object, and its constructor calls LoadKeys, so every field is filled from stored values or
 * built-in defaults before any caller sees it. SaveKeys writes the same keys back and flushes
 * them. ResetKeys deletes one player's keys and then reloads both players. Two static helpers poll
 * the Input System and report the first key or gamepad button pressed this frame, for example
 * while capturing a new binding.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

/// <summary>
/// Holds the shared binding state for two players. LoadKeys, SaveKeys and ResetKeys use the same
/// PlayerPrefs key strings, so a key renamed in one method must be renamed in the others, or saved
/// values will no longer be found on load.
/// </summary>
public class KeybindManager
{
    /// <summary>
    /// One player's complete binding set. LoadKeys and SaveKeys read and write every field here
    /// through keys prefixed with "p1." or "p2.".
    /// </summary>
    public class Player
    {
        public Keyboard Keyboard = new Keyboard();
        public Controller Controller = new Controller();

        /// <summary>
        /// Stored as the int 1 or 0 under "&lt;player&gt;.Shortcuts". LoadKeys maps a missing key
        /// to 1, so the flag starts true.
        /// </summary>
        public bool Shortcuts = true;

        /// <summary>
        /// Plain integers with no range check here. LoadKeys defaults Combo1 to Combo9 to 1 through
        /// 9 and Combo10 and Combo11 to 0. SaveKeys stores whatever value they hold at that moment.
        /// </summary>
        public int Combo1;
        public int Combo2;
        public int Combo3;
        public int Combo4;
        public int Combo5;
        public int Combo6;
        public int Combo7;
        public int Combo8;
        public int Combo9;
        public int Combo10;
        public int Combo11;
    }

    /// <summary>
    /// Gamepad bindings for one player. The bindings are Input System GamepadButton values, which
    /// AnyGamepadDown can return directly when a new button is being captured.
    /// </summary>
    public class Controller
    {
        /// <summary>
        /// The direction and action bindings are nullable and start as null. LoadKeys gives each of
        /// them a value read from PlayerPrefs or its default, so after the first Instance access
        /// none of them is null.
        /// </summary>
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Up { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Down { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Right { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Left { get; set; } = null;

        // extra btn 
        public UnityEngine.InputSystem.LowLevel.GamepadButton UpSecondary { get; set; }
        public UnityEngine.InputSystem.LowLevel.GamepadButton DownSecondary { get; set; }
        public UnityEngine.InputSystem.LowLevel.GamepadButton RightSecondary { get; set; }
        public UnityEngine.InputSystem.LowLevel.GamepadButton LeftSecondary { get; set; }

        public UnityEngine.InputSystem.LowLevel.GamepadButton? lightKick { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? heavyKick { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? lightPunch { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? heavyPunch { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Shortcut1 { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Shortcut2 { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Shortcut3 { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Shortcut4 { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Start { get; set; } = null;
        public UnityEngine.InputSystem.LowLevel.GamepadButton? Select { get; set; } = null;

        /// <summary>
        /// Persisted as 1 or 0 under "&lt;player&gt;.New.Controller.Vibration". LoadKeys treats a
        /// missing key as 1, so vibration defaults to on.
        /// </summary>
        public bool Vibration { get; set; }

        /// <summary>
        /// These four fields start as the A, B, X and Y buttons. LoadKeys, SaveKeys and ResetKeys
        /// never read or write them, so they keep these values unless other code assigns them.
        /// </summary>
        public GamepadButton realAButton = UnityEngine.InputSystem.LowLevel.GamepadButton.A;
        public GamepadButton realBButton = UnityEngine.InputSystem.LowLevel.GamepadButton.B;
        public GamepadButton realXButton = UnityEngine.InputSystem.LowLevel.GamepadButton.X;
        public GamepadButton realYButton = UnityEngine.InputSystem.LowLevel.GamepadButton.Y;
    }

    /// <summary>
    /// Keyboard bindings for one player, held as Input System Key values. LoadKeys fills each key
    /// from PlayerPrefs with an int cast to Key, and SaveKeys writes each one back as an int.
    /// </summary>
    public class Keyboard
    {
        public Key Up { get; set; }
        public Key Down { get; set; }
        public Key Right { get; set; }
        public Key Left { get; set; }

        public Key lightKick { get; set; }
        public Key heavyKick { get; set; }
        public Key lightPunch { get; set; }
        public Key heavyPunch { get; set; }
        public Key Shortcut1 { get; set; }
        public Key Shortcut2 { get; set; }
        public Key Shortcut3 { get; set; }
        public Key Shortcut4 { get; set; }
        public Key Start { get; set; }
        public Key Select { get; set; }

        /// <summary>
        /// LoadKeys and SaveKeys never touch this flag, so it keeps its false initializer unless
        /// other code sets it.
        /// </summary>
        public bool Vibration { get; set; } = false;
    }

    /// <summary>
    /// The constructor is private so that objects come only from Instance. Calling LoadKeys here
    /// means the first access already returns bindings filled from storage.
    /// </summary>
    private KeybindManager()
    {
        LoadKeys();
    }

    /// <summary>
    /// Created lazily by the Instance getter on first access and then reused for all later calls.
    /// </summary>
    private static KeybindManager instance;
    /// <summary>
    /// Builds the manager on first access, which also loads every binding from PlayerPrefs. Later
    /// calls return the same object, so changes made through p1 or p2 are seen by every caller.
    /// </summary>
    public static KeybindManager Instance
    {
        get
        {
            if (instance == null)
                instance = new KeybindManager();
            return instance;
        }
    }

    /// <summary>
    /// Player one's data uses the "p1." key prefix and player two's the "p2." prefix. ResetKeys
    /// selects p1 with index 0 and p2 with any other index.
    /// </summary>
    public Player p1 = new Player();
    public Player p2 = new Player();

    /// <summary>
    /// Scans the keyboard for a key that went down during the current frame. It returns the first
    /// match in enum order, or Key.None when nothing was pressed.
    /// </summary>
    public static Key AnyKeyboardDown()
    {
        // Only keys whose enum value lies from 1 up to and including Key.F12 are checked. Value 0
        // is Key.None and is skipped, and keys numbered above F12 are never returned.
        for (int i = 1; i <= (int)Key.F12; i++)
        {
            // wasPressedThisFrame is true only on the frame the key goes down. A held key
            // therefore matches once, not on every frame it stays down.
            if (UnityEngine.InputSystem.Keyboard.current[(Key)i].wasPressedThisFrame)
                return (Key)i;
        }

        // Key.None tells the caller that nothing was pressed. This lets a capture loop call the
        // method once per frame until it gets a real key.
        return Key.None;
    }

    /// <summary>
    /// The list of GamepadButton values is built once, when the class is first used, and the array
    /// is then reused on every poll.
    /// </summary>
    static Array controllerKeys = Enum.GetValues(typeof(GamepadButton));
    /// <summary>
    /// Returns the first GamepadButton, in the order of controllerKeys, that went down this frame
    /// on the gamepad at position index in Gamepad.all. It returns null when none did.
    /// </summary>
    public static UnityEngine.InputSystem.LowLevel.GamepadButton? AnyGamepadDown(int index)
    {

        foreach (GamepadButton gamepadKey in controllerKeys)
        {
            // index must be a valid position in Gamepad.all, the list of currently connected
            // gamepads. With two pads connected, for example, only 0 and 1 are in range.
            if (Gamepad.all[index][gamepadKey].wasPressedThisFrame)
            {
                return gamepadKey;
            }
        }

        // Null, not a default button, means that nothing was pressed. Callers can then keep
        // polling on the following frames.
        return null;
    }

    /// <summary>
    /// Fills every field of p1 and p2 from PlayerPrefs. Each GetInt call returns the stored
    /// integer, or the default given as its second argument when the key is missing. Stored ints
    /// are cast straight to Key or GamepadButton, so whatever number was saved becomes that enum
    /// value without a check. The method also runs after ResetKeys, which is how deleted keys fall
    /// back to these defaults.
    /// </summary>
    public void LoadKeys()
    {
        //Keyboards p1 and p2
        {
            p1.Keyboard.Up = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Up", (int)Key.W);
            p1.Keyboard.Down = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Down", (int)Key.S);
            p1.Keyboard.Right = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Right", (int)Key.D);
            p1.Keyboard.Left = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Left", (int)Key.A);

            p1.Keyboard.lightPunch = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.LightPunch", (int)Key.J);
            p1.Keyboard.lightKick = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.LightKick", (int)Key.K);
            p1.Keyboard.heavyPunch = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.HeavyPunch", (int)Key.U);
            p1.Keyboard.heavyKick = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.HeavyKick", (int)Key.I);

            // Keyboard shortcuts default to Key.None. AnyKeyboardDown also uses Key.None to mean
            // that no key was pressed.
            p1.Keyboard.Shortcut1 = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Shortcut1", (int)Key.None);
            p1.Keyboard.Shortcut2 = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Shortcut2", (int)Key.None);
            p1.Keyboard.Shortcut3 = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Shortcut3", (int)Key.None);
            p1.Keyboard.Shortcut4 = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Shortcut4", (int)Key.None);

            p1.Keyboard.Start = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Start", (int)Key.Escape);
            p1.Keyboard.Select = (Key)PlayerPrefs.GetInt("p1.New.Keyboard.Select", (int)Key.Space);


            // Player two defaults to the arrow keys for movement and to numpad keys for attacks,
            // Start and Select. This keeps the two players' default keys separate on one keyboard.
            p2.Keyboard.Up = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Up", (int)Key.UpArrow);
            p2.Keyboard.Down = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Down", (int)Key.DownArrow);
            p2.Keyboard.Right = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Right", (int)Key.RightArrow);
            p2.Keyboard.Left = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Left", (int)Key.LeftArrow);

            p2.Keyboard.lightPunch = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.LightPunch", (int)Key.Numpad1);
            p2.Keyboard.lightKick = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.LightKick", (int)Key.Numpad2);
            p2.Keyboard.heavyPunch = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.HeavyPunch", (int)Key.Numpad4);
            p2.Keyboard.heavyKick = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.HeavyKick", (int)Key.Numpad5);

            p2.Keyboard.Shortcut1 = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Shortcut1", (int)Key.None);
            p2.Keyboard.Shortcut2 = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Shortcut2", (int)Key.None);
            p2.Keyboard.Shortcut3 = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Shortcut3", (int)Key.None);
            p2.Keyboard.Shortcut4 = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Shortcut4", (int)Key.None);

            p2.Keyboard.Start = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Start", (int)Key.NumpadEnter);
            p2.Keyboard.Select = (Key)PlayerPrefs.GetInt("p2.New.Keyboard.Select", (int)Key.NumpadMinus);
        }




        //Controllers p1 and p2
        {
            // Both players share the same gamepad defaults: the d-pad for movement, the four face
            // buttons for the attacks, the shoulders and triggers for the shortcuts, and Start and
            // Select.
            p1.Controller.Up = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Up", (int)GamepadButton.DpadUp);
            p1.Controller.Down = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Down", (int)GamepadButton.DpadDown);
            p1.Controller.Left = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Left", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.DpadLeft);
            p1.Controller.Right = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Right", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.DpadRight);
            p1.Controller.lightPunch = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.LightPunch", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.South);
            p1.Controller.lightKick = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.LightKick", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.East);
            p1.Controller.heavyPunch = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.HeavyPunch", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.West);
            p1.Controller.heavyKick = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.HeavyKick", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.North);
            p1.Controller.Shortcut1 = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Shortcut1", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.LeftShoulder);
            p1.Controller.Shortcut2 = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Shortcut2", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.RightShoulder);
            p1.Controller.Shortcut3 = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Shortcut3", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.LeftTrigger);
            p1.Controller.Shortcut4 = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Shortcut4", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.RightTrigger);
            p1.Controller.Start = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Start", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.Start);
            p1.Controller.Select = (GamepadButton)PlayerPrefs.GetInt("p1.New.Controller.Select", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.Select);
            // The vibration setting is stored as an int, and only the value 1 reads as true. Any
            // other stored number turns vibration off.
            p1.Controller.Vibration = PlayerPrefs.GetInt("p1.New.Controller.Vibration", 1) == 1;



            p2.Controller.Up = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Up", (int)GamepadButton.DpadUp);
            p2.Controller.Down = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Down", (int)GamepadButton.DpadDown);
            p2.Controller.Left = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Left", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.DpadLeft);
            p2.Controller.Right = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Right", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.DpadRight);
            p2.Controller.lightPunch = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.LightPunch", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.South);
            p2.Controller.lightKick = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.LightKick", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.East);
            p2.Controller.heavyPunch = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.HeavyPunch", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.West);
            p2.Controller.heavyKick = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.HeavyKick", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.North);
            p2.Controller.Shortcut1 = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Shortcut1", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.LeftShoulder);
            p2.Controller.Shortcut2 = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Shortcut2", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.RightShoulder);
            p2.Controller.Shortcut3 = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Shortcut3", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.LeftTrigger);
            p2.Controller.Shortcut4 = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Shortcut4", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.RightTrigger);
            p2.Controller.Start = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Start", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.Start);
            p2.Controller.Select = (GamepadButton)PlayerPrefs.GetInt("p2.New.Controller.Select", (int)UnityEngine.InputSystem.LowLevel.GamepadButton.Select);
            p2.Controller.Vibration = PlayerPrefs.GetInt("p2.New.Controller.Vibration", 1) == 1;

        }

        {

            // Like vibration, the shortcuts flag reads as true only when the stored value is
            // exactly 1.
            p1.Shortcuts = PlayerPrefs.GetInt("p1.Shortcuts", 1) == 1;

            // Combo defaults run from 1 to 9 in order. For example, a player with no saved data
            // gets Combo4 = 4.
            p1.Combo1 = PlayerPrefs.GetInt("p1.Combo1", 1);
            p1.Combo2 = PlayerPrefs.GetInt("p1.Combo2", 2);
            p1.Combo3 = PlayerPrefs.GetInt("p1.Combo3", 3);
            p1.Combo4 = PlayerPrefs.GetInt("p1.Combo4", 4);
            p1.Combo5 = PlayerPrefs.GetInt("p1.Combo5", 5);
            p1.Combo6 = PlayerPrefs.GetInt("p1.Combo6", 6);
            p1.Combo7 = PlayerPrefs.GetInt("p1.Combo7", 7);
            p1.Combo8 = PlayerPrefs.GetInt("p1.Combo8", 8);
            p1.Combo9 = PlayerPrefs.GetInt("p1.Combo9", 9);
            // The last two combo slots default to 0, not to 10 and 11.
            p1.Combo10 = PlayerPrefs.GetInt("p1.Combo10", 0);
            p1.Combo11 = PlayerPrefs.GetInt("p1.Combo11", 0);



            p2.Shortcuts = PlayerPrefs.GetInt("p2.Shortcuts", 1) == 1;

            p2.Combo1 = PlayerPrefs.GetInt("p2.Combo1", 1);
            p2.Combo2 = PlayerPrefs.GetInt("p2.Combo2", 2);
            p2.Combo3 = PlayerPrefs.GetInt("p2.Combo3", 3);
            p2.Combo4 = PlayerPrefs.GetInt("p2.Combo4", 4);
            p2.Combo5 = PlayerPrefs.GetInt("p2.Combo5", 5);
            p2.Combo6 = PlayerPrefs.GetInt("p2.Combo6", 6);
            p2.Combo7 = PlayerPrefs.GetInt("p2.Combo7", 7);
            p2.Combo8 = PlayerPrefs.GetInt("p2.Combo8", 8);
            p2.Combo9 = PlayerPrefs.GetInt("p2.Combo9", 9);
            p2.Combo10 = PlayerPrefs.GetInt("p2.Combo10", 0);
            p2.Combo11 = PlayerPrefs.GetInt("p2.Combo11", 0);
        }
    }

    /// <summary>
    /// Writes every binding of both players under the same keys that LoadKeys reads, then flushes
    /// them. Bool fields are stored as 1 or 0 to match the "== 1" checks in LoadKeys.
    /// </summary>
    public void SaveKeys()
    {
        //Keyboards p1 and p2
        {
            // Key values are written as their enum integers, which LoadKeys casts back to Key.
            PlayerPrefs.SetInt("p1.New.Keyboard.Up", (int)p1.Keyboard.Up);
            PlayerPrefs.SetInt("p1.New.Keyboard.Down", (int)p1.Keyboard.Down);
            PlayerPrefs.SetInt("p1.New.Keyboard.Right", (int)p1.Keyboard.Right);
            PlayerPrefs.SetInt("p1.New.Keyboard.Left", (int)p1.Keyboard.Left);
            PlayerPrefs.SetInt("p1.New.Keyboard.LightPunch", (int)p1.Keyboard.lightPunch);
            PlayerPrefs.SetInt("p1.New.Keyboard.LightKick", (int)p1.Keyboard.lightKick);
            PlayerPrefs.SetInt("p1.New.Keyboard.HeavyPunch", (int)p1.Keyboard.heavyPunch);
            PlayerPrefs.SetInt("p1.New.Keyboard.HeavyKick", (int)p1.Keyboard.heavyKick);
            PlayerPrefs.SetInt("p1.New.Keyboard.Shortcut1", (int)p1.Keyboard.Shortcut1);
            PlayerPrefs.SetInt("p1.New.Keyboard.Shortcut2", (int)p1.Keyboard.Shortcut2);
            PlayerPrefs.SetInt("p1.New.Keyboard.Shortcut3", (int)p1.Keyboard.Shortcut3);
            PlayerPrefs.SetInt("p1.New.Keyboard.Shortcut4", (int)p1.Keyboard.Shortcut4);
            PlayerPrefs.SetInt("p1.New.Keyboard.Start", (int)p1.Keyboard.Start);
            PlayerPrefs.SetInt("p1.New.Keyboard.Select", (int)p1.Keyboard.Select);


            PlayerPrefs.SetInt("p2.New.Keyboard.Up", (int)p2.Keyboard.Up);
            PlayerPrefs.SetInt("p2.New.Keyboard.Down", (int)p2.Keyboard.Down);
            PlayerPrefs.SetInt("p2.New.Keyboard.Right", (int)p2.Keyboard.Right);
            PlayerPrefs.SetInt("p2.New.Keyboard.Left", (int)p2.Keyboard.Left);
            PlayerPrefs.SetInt("p2.New.Keyboard.LightPunch", (int)p2.Keyboard.lightPunch);
            PlayerPrefs.SetInt("p2.New.Keyboard.LightKick", (int)p2.Keyboard.lightKick);
            PlayerPrefs.SetInt("p2.New.Keyboard.HeavyPunch", (int)p2.Keyboard.heavyPunch);
            PlayerPrefs.SetInt("p2.New.Keyboard.HeavyKick", (int)p2.Keyboard.heavyKick);
            PlayerPrefs.SetInt("p2.New.Keyboard.Shortcut1", (int)p2.Keyboard.Shortcut1);
            PlayerPrefs.SetInt("p2.New.Keyboard.Shortcut2", (int)p2.Keyboard.Shortcut2);
            PlayerPrefs.SetInt("p2.New.Keyboard.Shortcut3", (int)p2.Keyboard.Shortcut3);
            PlayerPrefs.SetInt("p2.New.Keyboard.Shortcut4", (int)p2.Keyboard.Shortcut4);
            PlayerPrefs.SetInt("p2.New.Keyboard.Start", (int)p2.Keyboard.Start);
            PlayerPrefs.SetInt("p2.New.Keyboard.Select", (int)p2.Keyboard.Select);

        }





        //Controllers p1 and p2
        {
            // Casting a nullable GamepadButton to int requires a value. After LoadKeys every
            // binding holds one, but a binding set to null before this call would make the cast
            // throw an InvalidOperationException.
            PlayerPrefs.SetInt("p1.New.Controller.Up", (int)p1.Controller.Up);
            PlayerPrefs.SetInt("p1.New.Controller.Down", (int)p1.Controller.Down);
            PlayerPrefs.SetInt("p1.New.Controller.Right", (int)p1.Controller.Right);
            PlayerPrefs.SetInt("p1.New.Controller.Left", (int)p1.Controller.Left);
            PlayerPrefs.SetInt("p1.New.Controller.LightPunch", (int)p1.Controller.lightPunch);
            PlayerPrefs.SetInt("p1.New.Controller.LightKick", (int)p1.Controller.lightKick);
            PlayerPrefs.SetInt("p1.New.Controller.HeavyPunch", (int)p1.Controller.heavyPunch);
            PlayerPrefs.SetInt("p1.New.Controller.HeavyKick", (int)p1.Controller.heavyKick);
            PlayerPrefs.SetInt("p1.New.Controller.Shortcut1", (int)p1.Controller.Shortcut1);
            PlayerPrefs.SetInt("p1.New.Controller.Shortcut2", (int)p1.Controller.Shortcut2);
            PlayerPrefs.SetInt("p1.New.Controller.Shortcut3", (int)p1.Controller.Shortcut3);
            PlayerPrefs.SetInt("p1.New.Controller.Shortcut4", (int)p1.Controller.Shortcut4);
            PlayerPrefs.SetInt("p1.New.Controller.Start", (int)p1.Controller.Start);
            PlayerPrefs.SetInt("p1.New.Controller.Select", (int)p1.Controller.Select);
            // Writes 1 for true and 0 for false. LoadKeys turns the 1 back into true.
            PlayerPrefs.SetInt("p1.New.Controller.Vibration", p1.Controller.Vibration ? 1 : 0);



            PlayerPrefs.SetInt("p2.New.Controller.Up", (int)p2.Controller.Up);
            PlayerPrefs.SetInt("p2.New.Controller.Down", (int)p2.Controller.Down);
            PlayerPrefs.SetInt("p2.New.Controller.Right", (int)p2.Controller.Right);
            PlayerPrefs.SetInt("p2.New.Controller.Left", (int)p2.Controller.Left);
            PlayerPrefs.SetInt("p2.New.Controller.LightPunch", (int)p2.Controller.lightPunch);
            PlayerPrefs.SetInt("p2.New.Controller.LightKick", (int)p2.Controller.lightKick);
            PlayerPrefs.SetInt("p2.New.Controller.HeavyPunch", (int)p2.Controller.heavyPunch);
            PlayerPrefs.SetInt("p2.New.Controller.HeavyKick", (int)p2.Controller.heavyKick);
            PlayerPrefs.SetInt("p2.New.Controller.Shortcut1", (int)p2.Controller.Shortcut1);
            PlayerPrefs.SetInt("p2.New.Controller.Shortcut2", (int)p2.Controller.Shortcut2);
            PlayerPrefs.SetInt("p2.New.Controller.Shortcut3", (int)p2.Controller.Shortcut3);
            PlayerPrefs.SetInt("p2.New.Controller.Shortcut4", (int)p2.Controller.Shortcut4);
            PlayerPrefs.SetInt("p2.New.Controller.Start", (int)p2.Controller.Start);
            PlayerPrefs.SetInt("p2.New.Controller.Select", (int)p2.Controller.Select);
            PlayerPrefs.SetInt("p2.New.Controller.Vibration", p2.Controller.Vibration ? 1 : 0);

        }


        {
            // Writes the shortcuts flag and all eleven combo values for both players.
            PlayerPrefs.SetInt("p1.Shortcuts", p1.Shortcuts ? 1 : 0);
            PlayerPrefs.SetInt("p1.Combo1", p1.Combo1);
            PlayerPrefs.SetInt("p1.Combo2", p1.Combo2);
            PlayerPrefs.SetInt("p1.Combo3", p1.Combo3);
            PlayerPrefs.SetInt("p1.Combo4", p1.Combo4);
            PlayerPrefs.SetInt("p1.Combo5", p1.Combo5);
            PlayerPrefs.SetInt("p1.Combo6", p1.Combo6);
            PlayerPrefs.SetInt("p1.Combo7", p1.Combo7);
            PlayerPrefs.SetInt("p1.Combo8", p1.Combo8);
            PlayerPrefs.SetInt("p1.Combo9", p1.Combo9);
            PlayerPrefs.SetInt("p1.Combo10", p1.Combo10);
            PlayerPrefs.SetInt("p1.Combo11", p1.Combo11);


            PlayerPrefs.SetInt("p2.Shortcuts", p2.Shortcuts ? 1 : 0);
            PlayerPrefs.SetInt("p2.Combo1", p2.Combo1);
            PlayerPrefs.SetInt("p2.Combo2", p2.Combo2);
            PlayerPrefs.SetInt("p2.Combo3", p2.Combo3);
            PlayerPrefs.SetInt("p2.Combo4", p2.Combo4);
            PlayerPrefs.SetInt("p2.Combo5", p2.Combo5);
            PlayerPrefs.SetInt("p2.Combo6", p2.Combo6);
            PlayerPrefs.SetInt("p2.Combo7", p2.Combo7);
            PlayerPrefs.SetInt("p2.Combo8", p2.Combo8);
            PlayerPrefs.SetInt("p2.Combo9", p2.Combo9);
            PlayerPrefs.SetInt("p2.Combo10", p2.Combo10);
            PlayerPrefs.SetInt("p2.Combo11", p2.Combo11);
        }

        // Flushes the values set above to persistent storage, so that they survive a restart.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Restores one player's stored bindings to the defaults in LoadKeys. An index of 0 selects
    /// player one, and any other value, for example 1 or -1, selects player two.
    /// </summary>
    public void ResetKeys(int index)
    {
        // Only the chosen player's keys are deleted. The other player's stored values stay as they
        // are.
        if (index == 0)
        {
            // Deleting a key makes the later GetInt call in LoadKeys return its default. For
            // example, after this line p1.Keyboard.Up reloads as W.
            PlayerPrefs.DeleteKey("p1.New.Keyboard.Up");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.Down");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.Right");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.Left");

            PlayerPrefs.DeleteKey("p1.New.Keyboard.LightPunch");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.HeavyPunch");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.LightKick");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.HeavyKick");


            PlayerPrefs.DeleteKey("p1.New.Keyboard.Shortcut1");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.Shortcut2");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.Shortcut3");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.Shortcut4");

            PlayerPrefs.DeleteKey("p1.New.Keyboard.Start");
            PlayerPrefs.DeleteKey("p1.New.Keyboard.Select");




            PlayerPrefs.DeleteKey("p1.New.Controller.Up");
            PlayerPrefs.DeleteKey("p1.New.Controller.Down");
            PlayerPrefs.DeleteKey("p1.New.Controller.Right");
            PlayerPrefs.DeleteKey("p1.New.Controller.Left");

            PlayerPrefs.DeleteKey("p1.New.Controller.LightPunch");
            PlayerPrefs.DeleteKey("p1.New.Controller.HeavyPunch");
            PlayerPrefs.DeleteKey("p1.New.Controller.LightKick");
            PlayerPrefs.DeleteKey("p1.New.Controller.HeavyKick");


            PlayerPrefs.DeleteKey("p1.New.Controller.Shortcut1");
            PlayerPrefs.DeleteKey("p1.New.Controller.Shortcut2");
            PlayerPrefs.DeleteKey("p1.New.Controller.Shortcut3");
            PlayerPrefs.DeleteKey("p1.New.Controller.Shortcut4");

            PlayerPrefs.DeleteKey("p1.New.Controller.Start");
            PlayerPrefs.DeleteKey("p1.New.Controller.Select");

            PlayerPrefs.DeleteKey("p1.New.Controller.Vibration");


            PlayerPrefs.DeleteKey("p1.Shortcuts");


            PlayerPrefs.DeleteKey("p1.Combo1");
            PlayerPrefs.DeleteKey("p1.Combo2");
            PlayerPrefs.DeleteKey("p1.Combo3");
            PlayerPrefs.DeleteKey("p1.Combo4");
            PlayerPrefs.DeleteKey("p1.Combo5");
            PlayerPrefs.DeleteKey("p1.Combo6");
            PlayerPrefs.DeleteKey("p1.Combo7");
            PlayerPrefs.DeleteKey("p1.Combo8");
            PlayerPrefs.DeleteKey("p1.Combo9");
            PlayerPrefs.DeleteKey("p1.Combo10");
            PlayerPrefs.DeleteKey("p1.Combo11");

        }
        else
        {
            PlayerPrefs.DeleteKey("p2.New.Keyboard.Up");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.Down");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.Right");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.Left");

            PlayerPrefs.DeleteKey("p2.New.Keyboard.LightPunch");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.HeavyPunch");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.LightKick");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.HeavyKick");


            PlayerPrefs.DeleteKey("p2.New.Keyboard.Shortcut1");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.Shortcut2");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.Shortcut3");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.Shortcut4");

            PlayerPrefs.DeleteKey("p2.New.Keyboard.Start");
            PlayerPrefs.DeleteKey("p2.New.Keyboard.Select");




            PlayerPrefs.DeleteKey("p2.New.Controller.Up");
            PlayerPrefs.DeleteKey("p2.New.Controller.Down");
            PlayerPrefs.DeleteKey("p2.New.Controller.Right");
            PlayerPrefs.DeleteKey("p2.New.Controller.Left");

            PlayerPrefs.DeleteKey("p2.New.Controller.LightPunch");
            PlayerPrefs.DeleteKey("p2.New.Controller.HeavyPunch");
            PlayerPrefs.DeleteKey("p2.New.Controller.LightKick");
            PlayerPrefs.DeleteKey("p2.New.Controller.HeavyKick");


            PlayerPrefs.DeleteKey("p2.New.Controller.Shortcut1");
            PlayerPrefs.DeleteKey("p2.New.Controller.Shortcut2");
            PlayerPrefs.DeleteKey("p2.New.Controller.Shortcut3");
            PlayerPrefs.DeleteKey("p2.New.Controller.Shortcut4");

            PlayerPrefs.DeleteKey("p2.New.Controller.Start");
            PlayerPrefs.DeleteKey("p2.New.Controller.Select");

            PlayerPrefs.DeleteKey("p2.New.Controller.Vibration");


            PlayerPrefs.DeleteKey("p2.Shortcuts");


            PlayerPrefs.DeleteKey("p2.Combo1");
            PlayerPrefs.DeleteKey("p2.Combo2");
            PlayerPrefs.DeleteKey("p2.Combo3");
            PlayerPrefs.DeleteKey("p2.Combo4");
            PlayerPrefs.DeleteKey("p2.Combo5");
            PlayerPrefs.DeleteKey("p2.Combo6");
            PlayerPrefs.DeleteKey("p2.Combo7");
            PlayerPrefs.DeleteKey("p2.Combo8");
            PlayerPrefs.DeleteKey("p2.Combo9");
            PlayerPrefs.DeleteKey("p2.Combo10");
            PlayerPrefs.DeleteKey("p2.Combo11");
        }
        // The deletions are flushed before the reload, so the stored data already matches what
        // LoadKeys is about to read.
        PlayerPrefs.Save();

        // Reloads both players, not only the reset one. As a result, any unsaved in-memory change
        // to the other player is replaced by that player's stored values.
        LoadKeys();
    }
}
