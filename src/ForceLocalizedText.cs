/*
 * Replaces the text of a UI Text or TextMesh on this object with one inspector-set string, picked
 * by the saved language setting, and does so only in the Windows editor or player; on any other
 * platform the object is deactivated at once. Word and DictionaryIndex map an XML dictionary of
 * key attributes and values.
 */
#define USE_STREAMING_ASSETS

using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

#region XML File
public class Word//Word
{
    [XmlAttribute("key")]
    public string key;

    public string value;
}
[XmlRoot("dictionaryRoot")]
public class DictionaryIndex
{
    [XmlArray("dictionaryItems"), XmlArrayItem("dictionaryItem")]
    public List<Word> words = new List<Word>();
}
#endregion

public class ForceLocalizedText : MonoBehaviour {

    public string[] languages;
    public bool disableAfterRunning;
    int lang = 0;
    TextMesh texMesh;
    Text text;

    // Use this for initialization
    void Start () {

        //Only use this script if the platform is the Windows editor or player!
        if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer) {
            gameObject.SetActive(false);
            return;
        }

        text = GetComponent<Text>();
        texMesh = GetComponent<TextMesh>();
        // The saved setting is shifted by one, so a stored 0 selects languages[1]; the array needs
        // at least setting + 2 entries.
        lang = SaveManager.GetInt("SettingsLanguage") + 1;
        string localized = languages[lang];
        localized = localized.Replace("<br>", "\n");

        // If both components are present, Text wins and the TextMesh is left alone.
        if(text != null) {
            text.text = localized;
        } else if(texMesh != null) {
            texMesh.text = localized;
        }

        if(disableAfterRunning) {
            gameObject.SetActive(false);
        }
    }
}
