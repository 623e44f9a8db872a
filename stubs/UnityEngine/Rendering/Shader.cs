// Stand-in for UnityEngine.Shader (named shaders, property ids and global values kept in tables).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();

        public static Shader Find(string name)
        {
            Shader s;
            if (!found.TryGetValue(name, out s) || s == null)
                found[name] = s = new Shader { name = name };
            return s;
        }

        // Ids are never reset: the game caches them in static fields.
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
                ids[name] = id = ids.Count + 1;
            return id;
        }

        public static void SetGlobalFloat(string name, float value) { globalFloats[PropertyToID(name)] = value; }

        public static float GetGlobalFloat(string name)
        {
            float v;
            globalFloats.TryGetValue(PropertyToID(name), out v);
            return v;
        }

        internal static void ResetGlobals()
        {
            found.Clear();
            globalFloats.Clear();
        }
    }
}
