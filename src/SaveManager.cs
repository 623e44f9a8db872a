using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The save file: named numbers kept under upper-case keys, so keys match whatever their casing,
/// written to an XML file under Application.persistentDataPath.
/// </summary>
public static class SaveManager
{
    const string fileName = "save.xml";

    public static bool fileLoaded = false;

    static Dictionary<string, double> values = new Dictionary<string, double>();

    public class SaveValue
    {
        [XmlAttribute("key")]
        public string key;

        [XmlAttribute("value")]
        public double value;
    }

    /// <summary>
    /// Search results, readable as key/byte pairs or as SaveValues.
    /// </summary>
    public class SearchResult : List<KeyValuePair<string, byte>>
    {
        public List<SaveValue> values = new List<SaveValue>();

        public static implicit operator List<SaveValue>(SearchResult result)
        {
            return result.values;
        }
    }

    static string FilePath()
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    static XmlSerializer Serializer()
    {
        return new XmlSerializer(typeof(List<SaveValue>), new XmlRootAttribute("save"));
    }

    public static void LoadFile()
    {
        values.Clear();
        string path = FilePath();
        if (File.Exists(path))
        {
            using (StreamReader reader = new StreamReader(path))
            {
                foreach (SaveValue v in (List<SaveValue>)Serializer().Deserialize(reader))
                {
                    values[v.key] = v.value;
                }
            }
        }
        fileLoaded = true;
        Debug.Log("Save loaded: " + values.Count + " values");
    }

    public static void SaveFile(bool showPopup)
    {
        List<SaveValue> list = new List<SaveValue>();
        foreach (KeyValuePair<string, double> v in values)
        {
            list.Add(new SaveValue { key = v.Key, value = v.Value });
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        using (StreamWriter writer = new StreamWriter(FilePath()))
        {
            Serializer().Serialize(writer, list);
        }

        if (showPopup && MenuPopUpHandler.instance != null)
        {
            MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.Saving));
        }
    }

    static double Get(string key)
    {
        double value;
        values.TryGetValue(key.ToUpperInvariant(), out value);
        return value;
    }

    public static bool GetBool(string key) { return Get(key) != 0; }

    public static int GetInt(string key) { return (int)Get(key); }

    public static float GetFloat(string key) { return (float)Get(key); }

    public static void Set(string key, bool value) { values[key.ToUpperInvariant()] = value ? 1 : 0; }

    public static void Set(string key, int value) { values[key.ToUpperInvariant()] = value; }

    public static void Set(string key, float value) { values[key.ToUpperInvariant()] = value; }

    /// <summary>
    /// Every value whose key contains the text, whatever its casing; keys come back upper case and
    /// values as bytes (the -1 a new case or evidence saves comes back as 255).
    /// </summary>
    public static SearchResult Search(string text)
    {
        string upper = text.ToUpperInvariant();
        SearchResult result = new SearchResult();
        foreach (KeyValuePair<string, double> v in values)
        {
            if (v.Key.Contains(upper))
            {
                result.Add(new KeyValuePair<string, byte>(v.Key, unchecked((byte)(long)v.Value)));
                result.values.Add(new SaveValue { key = v.Key, value = v.Value });
            }
        }
        return result;
    }

    /// <summary>
    /// The story's main loop has started, the point from which quitting the hub keeps progress.
    /// </summary>
    public static bool CheckSaveConditions()
    {
        return GetBool("mainLoop");
    }
}
