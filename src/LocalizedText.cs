using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the translation of a key on the Text beside it. The key is the Text's own text unless
/// Write gives another; the translation is redone when the language changes.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    public string key;
    public bool upper = true;

    Text uiText;
    Language shownLanguage;

    /// <summary>
    /// The text shown; setting it shows the string as it is, untranslated.
    /// </summary>
    public string text
    {
        get { Initialize(); return uiText.text; }
        set { Initialize(); key = string.Empty; uiText.text = value; }
    }

    void Start()
    {
        Refresh();
    }

    void OnEnable()
    {
        if (uiText != null && shownLanguage != LocalizationDictionary.language)
        {
            Refresh();
        }
    }

    public void Initialize()
    {
        if (uiText != null)
        {
            return;
        }
        uiText = GetComponent<Text>();
        if (string.IsNullOrEmpty(key))
        {
            key = uiText.text;
        }
    }

    public void Write(string newKey, bool toUpper = true)
    {
        Initialize();
        key = newKey;
        upper = toUpper;
        Refresh();
    }

    public void Refresh()
    {
        Initialize();
        shownLanguage = LocalizationDictionary.language;
        if (!string.IsNullOrEmpty(key))
        {
            uiText.text = LocalizationDictionary.Translate(key, true, upper);
        }
        LocalizationDictionary.CheckFontSwap(uiText);
    }
}
