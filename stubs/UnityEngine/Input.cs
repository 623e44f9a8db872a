// Stand-in for UnityEngine.Input (device state set by the host or a test; Down/Up against the previous frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && previousKeys.Contains(key); }

        /// <summary>
        /// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis not set up in the input manager.
        /// </summary>
        public static float GetAxis(string name)
        {
            float value;
            return axes.TryGetValue(name, out value) ? value : 0f;
        }

        internal static void EndFrame()
        {
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
        }

        internal static void ResetState()
        {
            keys.Clear();
            previousKeys.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
