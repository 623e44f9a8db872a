/*
 * Maps each game action to one keyboard key and one controller button per player slot (one slot
 * here), loaded on first use from PlayerPrefs or the defaults and written back whenever a binding
 * changes. Get, GetDown and GetUp share one check that tries the key before the button and records
 * the answering device in lastWasKeyboard. Rebinding menus can find a pressed key with
 * CheckKeysDown or CheckControllers, clear it with Unbind, then store it with Set or SetJoy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rebindable game actions per player: a keyboard key and a controller button each, read from
/// Input and kept in PlayerPrefs. Codes are KeyCode values; 0 (KeyCode.None) means unbound.
/// </summary>
public static class CustomInput
{
    public enum InputIndex { Up, Down, Left, Right, Jump, LightAtk, HeavyAtk, Heal, Burst, Fireball, Dodge, Hook, Start }

    const int maxPlayers = 1;
    /// <summary>
    /// Defaults, arrays and saved keys are all indexed by InputIndex order, so the two default
    /// tables need one entry per action in that order.
    /// </summary>
    static readonly int numInputs = Enum.GetValues(typeof(InputIndex)).Length;

    static readonly KeyCode[] defaultKeys = {
        KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.Space, KeyCode.J, KeyCode.K, KeyCode.H,
        KeyCode.Q, KeyCode.E, KeyCode.LeftShift, KeyCode.L, KeyCode.Escape };
    // Directions have no default button: the left stick ("Horizontal"/"Vertical" axes) always reads.
    static readonly KeyCode[] defaultJoy = {
        KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.JoystickButton0, KeyCode.JoystickButton2,
        KeyCode.JoystickButton3, KeyCode.JoystickButton1, KeyCode.JoystickButton8, KeyCode.JoystickButton9,
        KeyCode.JoystickButton4, KeyCode.JoystickButton5, KeyCode.JoystickButton7 };

    public static bool lastWasKeyboard = true;

    static bool initialized;
    /// <summary>
    /// Indexed [player, action] and holding KeyCode values as ints so they save directly with
    /// PlayerPrefs.SetInt.
    /// </summary>
    static int[,] keys;
    static int[,] joys;
    /// <summary>
    /// Every KeyCode is split into controller and keyboard lists once, for the rebinding scans.
    /// </summary>
    static KeyCode[] keyboardCodes;
    static KeyCode[] controllerCodes;

    /// <summary>
    /// Loads the saved bindings, or the defaults where none are saved. Every read calls it lazily.
    /// </summary>
    public static void Init()
    {
        // Only the first call of any entry point runs this, since each checks the flag first.
        initialized = true;
        keys = new int[maxPlayers, numInputs];
        joys = new int[maxPlayers, numInputs];
        for (int p = 0; p < maxPlayers; p++)
        {
            for (int i = 0; i < numInputs; i++)
            {
                // A missing save key returns the default, e.g. Jump falls back to Space and
                // JoystickButton0.
                keys[p, i] = PlayerPrefs.GetInt(SaveKey(p, i, false), (int)defaultKeys[i]);
                joys[p, i] = PlayerPrefs.GetInt(SaveKey(p, i, true), (int)defaultJoy[i]);
            }
        }

        List<KeyCode> keyboard = new List<KeyCode>();
        List<KeyCode> controller = new List<KeyCode>();
        foreach (KeyCode code in Enum.GetValues(typeof(KeyCode)))
        {
            string codeName = code.ToString();
            // Names starting with Joystick are controller codes; None and mouse buttons are left
            // out so a click never becomes a keyboard binding.
            if (codeName.StartsWith("Joystick"))
                controller.Add(code);
            else if (code != KeyCode.None && !codeName.StartsWith("Mouse"))
                keyboard.Add(code);
        }
        keyboardCodes = keyboard.ToArray();
        controllerCodes = controller.ToArray();
    }

    public static bool Get(int player, InputIndex input, bool ignoreKeyboard, bool ignoreController)
    {
        return Read(player, input, ignoreKeyboard, ignoreController, Input.GetKey);
    }

    public static bool GetDown(int player, InputIndex input, bool ignoreKeyboard, bool ignoreController)
    {
        return Read(player, input, ignoreKeyboard, ignoreController, Input.GetKeyDown);
    }

    public static bool GetUp(int player, InputIndex input, bool ignoreKeyboard, bool ignoreController)
    {
        return Read(player, input, ignoreKeyboard, ignoreController, Input.GetKeyUp);
    }

    /// <summary>
    /// 0..1: a held key or button gives 1, the left stick gives its deflection in the action's direction.
    /// </summary>
    public static float GetAxis(int player, InputIndex input, bool ignoreKeyboard, bool ignoreController)
    {
        // A bound key or button held wins outright with 1, before any stick value is read.
        if (Get(player, input, ignoreKeyboard, ignoreController))
            return 1f;

        // Keyboard-only reads stop here, so the stick neither counts nor flips lastWasKeyboard.
        if (ignoreController)
            return 0f;

        float stick = 0f;
        switch (input)
        {
            case InputIndex.Up: stick = Input.GetAxis("Vertical"); break;
            case InputIndex.Down: stick = -Input.GetAxis("Vertical"); break;
            case InputIndex.Right: stick = Input.GetAxis("Horizontal"); break;
            case InputIndex.Left: stick = -Input.GetAxis("Horizontal"); break;
        }

        // Only a stick pushed toward this action marks the controller as last used.
        if (stick > 0f)
            lastWasKeyboard = false;

        // Deflection away from the action counts as zero, e.g. Vertical at -0.6 gives Up 0 and
        // Down 0.6.
        return Mathf.Max(stick, 0f);
    }

    static bool Read(int player, InputIndex input, bool ignoreKeyboard, bool ignoreController, Func<KeyCode, bool> check)
    {
        if (!initialized)
            Init();

        // The key is checked first, so when both devices fire in one frame the read credits the
        // keyboard.
        if (!ignoreKeyboard && keys[player, (int)input] != 0 && check((KeyCode)keys[player, (int)input]))
        {
            lastWasKeyboard = true;
            return true;
        }

        if (!ignoreController && joys[player, (int)input] != 0 && check((KeyCode)joys[player, (int)input]))
        {
            lastWasKeyboard = false;
            return true;
        }

        return false;
    }

    public static string ToString(int player, int input)
    {
        if (!initialized)
            Init();

        return CodeToString(keys[player, input]);
    }

    public static string JoyToString(int player, int input)
    {
        if (!initialized)
            Init();

        return CodeToString(joys[player, input]);
    }

    /// <summary>
    /// Unbound slots show as N/A; others use the KeyCode name.
    /// </summary>
    static string CodeToString(int code)
    {
        return code == 0 ? "N/A" : ((KeyCode)code).ToString();
    }

    /// <summary>
    /// The first keyboard key held now, or 0.
    /// </summary>
    public static int CheckKeysDown()
    {
        if (!initialized)
            Init();

        return FirstHeld(keyboardCodes);
    }

    /// <summary>
    /// The first controller button held now, or 0.
    /// </summary>
    public static int CheckControllers()
    {
        if (!initialized)
            Init();

        return FirstHeld(controllerCodes);
    }

    /// <summary>
    /// Scans in KeyCode enum order and returns the first held, so of two held keys the lower code
    /// wins.
    /// </summary>
    static int FirstHeld(KeyCode[] codes)
    {
        for (int i = 0; i < codes.Length; i++)
        {
            if (Input.GetKey(codes[i]))
                return (int)codes[i];
        }

        return 0;
    }

    /// <summary>
    /// Removes the code from every action it is bound to, so one key drives one action.
    /// </summary>
    public static void Unbind(int code)
    {
        if (!initialized)
            Init();

        // Clearing the code from keyboard and controller bindings alike keeps a new binding from
        // leaving a duplicate elsewhere.
        for (int p = 0; p < maxPlayers; p++)
        {
            for (int i = 0; i < numInputs; i++)
            {
                if (keys[p, i] == code)
                    Bind(keys, p, i, 0, false);
                if (joys[p, i] == code)
                    Bind(joys, p, i, 0, true);
            }
        }
        PlayerPrefs.Save();
    }

    public static void Set(int player, InputIndex input, int code)
    {
        if (!initialized)
            Init();

        Bind(keys, player, (int)input, code, false);
        PlayerPrefs.Save();
    }

    public static void SetJoy(int player, InputIndex input, int code)
    {
        if (!initialized)
            Init();

        Bind(joys, player, (int)input, code, true);
        PlayerPrefs.Save();
    }

    public static void ResetToDefault()
    {
        if (!initialized)
            Init();

        // Rewrites every action's key and button, saving defaults over any earlier binding.
        for (int p = 0; p < maxPlayers; p++)
        {
            for (int i = 0; i < numInputs; i++)
            {
                Bind(keys, p, i, (int)defaultKeys[i], false);
                Bind(joys, p, i, (int)defaultJoy[i], true);
            }
        }
        PlayerPrefs.Save();
    }

    static void Bind(int[,] bindings, int player, int input, int code, bool joy)
    {
        // Updates memory and PlayerPrefs together; the public callers then call PlayerPrefs.Save
        // once after all their changes.
        bindings[player, input] = code;
        PlayerPrefs.SetInt(SaveKey(player, input, joy), code);
    }

    static string SaveKey(int player, int input, bool joy)
    {
        // For example player 0, keyboard, Jump gives the key Input0KeyJump.
        return "Input" + player + (joy ? "Joy" : "Key") + (InputIndex)input;
    }
}
