// Stand-in for UnityEngine.Input (device state set by the host or a test; Down/Up against the previous frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        static readonly HashSet<string> buttons = new HashSet<string>();
        static readonly HashSet<string> previousButtons = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joystickNames = new string[0];

        public static Vector3 mousePosition { get; private set; }

        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetJoystickNames(string[] names) { joystickNames = names ?? new string[0]; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && previousKeys.Contains(key); }
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static bool GetButtonDown(string name) { return buttons.Contains(name) && !previousButtons.Contains(name); }
        public static bool GetButtonUp(string name) { return !buttons.Contains(name) && previousButtons.Contains(name); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static string[] GetJoystickNames() { return (string[])joystickNames.Clone(); }

        public static float GetAxis(string name)
        {
            float value;
            return axes.TryGetValue(name, out value) ? value : 0f;
        }

        public static float GetAxisRaw(string name) { return GetAxis(name); }

        public static bool anyKey { get { return keys.Count > 0 || buttons.Count > 0; } }
        public static bool anyKeyDown { get { return !previousKeys.IsSupersetOf(keys) || !previousButtons.IsSupersetOf(buttons); } }

        internal static void EndFrame()
        {
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
            previousButtons.Clear();
            previousButtons.UnionWith(buttons);
        }

        internal static void ResetState()
        {
            keys.Clear();
            previousKeys.Clear();
            buttons.Clear();
            previousButtons.Clear();
            axes.Clear();
            joystickNames = new string[0];
            mousePosition = Vector3.zero;
        }
    }
}
