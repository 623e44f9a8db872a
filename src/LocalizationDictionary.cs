using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Translates keys through the chosen language's dictionary file, Resources/XML/Dictionary/&lt;code&gt;.
/// A key the dictionary lacks translates to itself.
/// </summary>
public static class LocalizationDictionary
{
    public static Language language = Language.None;
    public static bool initialized = false;

    static Dictionary<string, string> words = new Dictionary<string, string>();
    static Dictionary<Text, Font> swappedFonts = new Dictionary<Text, Font>();
    static Font japaneseFont;

    /// <summary>
    /// Loads the dictionary of the current language.
    /// </summary>
    public static void PrepareDictionaries()
    {
        words.Clear();
        TextAsset xml = Resources.Load<TextAsset>("XML/Dictionary/" + LangCode(language));
        if (xml != null && !string.IsNullOrEmpty(xml.text))
        {
            using (StringReader reader = new StringReader(xml.text))
            {
                DictionaryIndex index = (DictionaryIndex)new XmlSerializer(typeof(DictionaryIndex)).Deserialize(reader);
                foreach (Word word in index.words)
                {
                    words[word.key] = word.value;
                }
            }
        }
        initialized = true;
        Debug.Log("Dictionary " + language + ": " + words.Count + " words");
    }

    /// <summary>
    /// Once the dictionaries are prepared, a change reloads them and rewrites every LocalizedText.
    /// </summary>
    public static void ChangeLanguage(Language newLanguage)
    {
        language = newLanguage;
        if (initialized)
        {
            PrepareDictionaries();
            foreach (LocalizedText text in UnityEngine.Object.FindObjectsOfType<LocalizedText>())
            {
                text.Refresh();
            }
        }
    }

    public static Language ConvertSysToLang(SystemLanguage systemLanguage)
    {
        switch (systemLanguage)
        {
            case SystemLanguage.French: return Language.French;
            case SystemLanguage.German: return Language.German;
            case SystemLanguage.Spanish: return Language.Spanish;
            case SystemLanguage.Japanese: return Language.Japanese;
            default: return Language.English;
        }
    }

    /// <summary>
    /// Options list index to language: the list has no entry for "none".
    /// </summary>
    public static Language ConvertIntToLang(int optionIndex)
    {
        return (Language)(optionIndex + 1);
    }

    public static string LangCode(Language lang)
    {
        switch (lang)
        {
            case Language.French: return "fr";
            case Language.German: return "de";
            case Language.Spanish: return "es";
            case Language.Japanese: return "ja";
            default: return "en";
        }
    }

    public static string Translate(string key)
    {
        return Translate(key, true, false);
    }

    /// <summary>
    /// lineBreaks turns a literal "&lt;br&gt;" into a new line; upper returns the text in upper case.
    /// </summary>
    public static string Translate(string key, bool lineBreaks, bool upper)
    {
        if (key == null)
        {
            return string.Empty;
        }
        string value;
        if (!words.TryGetValue(key, out value))
        {
            value = key;
        }
        if (lineBreaks)
        {
            value = value.Replace("<br>", "\n");
        }
        return upper ? value.ToUpper() : value;
    }

    /// <summary>
    /// Japanese needs its own font: the text gets it while Japanese is chosen and its own font back
    /// afterwards.
    /// </summary>
    public static void CheckFontSwap(Text text)
    {
        if (text == null)
        {
            return;
        }
        Font original;
        bool swapped = swappedFonts.TryGetValue(text, out original);
        if (language == Language.Japanese && !swapped)
        {
            if (japaneseFont == null)
            {
                japaneseFont = Resources.Load<Font>("Fonts/Japanese");
            }
            swappedFonts[text] = text.font;
            text.font = japaneseFont;
        }
        else if (language != Language.Japanese && swapped)
        {
            text.font = original;
            swappedFonts.Remove(text);
        }
    }
}
