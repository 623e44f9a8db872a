// Stand-in for UnityEngine.Shader (named shaders and property ids kept in tables; nothing reads global values back).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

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

        public static void SetGlobalFloat(string name, float value) { }

        internal static void ResetGlobals()
        {
            found.Clear();
        }
    }
}
