// Stand-in for UnityEngine.Resources and TextAsset (text files from the output's Resources folder, else blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // Untyped loads give the text file when there is one, else a placeholder prefab.
        public static Object Load(string path)
        {
            return Load(path, typeof(TextAsset)) ?? Load(path, typeof(GameObject));
        }

        static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object found;
            if (loaded.TryGetValue(key, out found) && found != null)
                return found;
            found = Make(path, type);
            if (found != null)
                loaded[key] = found;
            return found;
        }

        static Object Make(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(TextAsset))
            {
                string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                foreach (string ext in new[] { ".xml", ".txt" })
                    if (File.Exists(baseName + ext))
                        return new TextAsset(File.ReadAllText(baseName + ext)) { name = name };
                return null;
            }
            // A missing prefab or component still gives a fresh placeholder here, while Unity's
            // Resources.Load returns null for a path with no asset.
            if (type == typeof(GameObject))
                return Engine.MakePrefab(name);
            if (typeof(Component).IsAssignableFrom(type))
                return Engine.MakePrefab(name).AddComponent(type);
            Object asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }

        internal static void ResetState()
        {
            loaded.Clear();
        }
    }
}
