/*
 * Base of menu screens, sharing three things: focus changes that are passed to the MenuInput
 * singleton, a list of menu-level press events in which the first match wins, and named button
 * hints. Initialize caches the Animator and EffectTrigger from the same object and records an
 * options screen in a static field. Subclasses set initialized themselves after their own setup.
 * The focus helpers need MenuInput.instance to exist before they are called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every menu screen: focus helpers, menu-level press events and the on-screen button hints.
/// </summary>
public class MenuObject : MonoBehaviour
{
    /// <summary>
    /// Static, so every screen sees the same value; each MenuObjectOptions that runs Initialize
    /// overwrites it, and the last one to run wins.
    /// </summary>
    public static MenuObjectOptions optionsScreen;
    public static MenuObjectOptions inGameOptionsScreen;

    [Tooltip("Menu-level events checked by MenuInput for the focused menu, e.g. Back or pane switching")]
    public List<PressEvent> events = new List<PressEvent>();
    [SerializeField]
    protected ControlsDisplay[] controls = new ControlsDisplay[0];

    protected bool initialized;
    protected Animator anim;
    protected EffectTrigger effectTrigger;

    /// <summary>
    /// Does not set initialized: each screen marks itself once its own lookups are done.
    /// </summary>
    public virtual void Initialize()
    {
        // GetComponent gives null when the object has no Animator or EffectTrigger, and the field
        // then stays null.
        anim = GetComponent<Animator>();
        effectTrigger = GetComponent<EffectTrigger>();

        // Any subclass of MenuObjectOptions also passes this type test.
        if (this is MenuObjectOptions)
        {
            optionsScreen = (MenuObjectOptions)this;
        }
    }

    /// <summary>
    /// Left empty, so subclasses can override Update and still call base.Update.
    /// </summary>
    protected virtual void Update()
    {
    }

    public bool IsInitialized()
    {
        return initialized;
    }

    public void SetActiveObject(Selectable newSelectable)
    {
        // Goes through MenuInput.instance, which must already be set, or this throws.
        MenuInput.instance.SetCurrentSelectedObject(newSelectable);
    }

    protected void SetActiveMenuObject(MenuObject newMenuObject)
    {
        MenuInput.instance.SetActiveMenuObject(newMenuObject);
    }

    public int GetNumberOfEvents()
    {
        return events.Count;
    }

    /// <summary>
    /// Runs the first event whose options match the pressed button, as ExtendedButton does.
    /// </summary>
    public void CheckEvents(ActivatedBy pressedButton)
    {
        // List order is priority: if two events both match A, only the earlier one runs.
        for (int i = 0; i < events.Count; i++)
        {
            if (events[i].activateOptions.CheckActivation(pressedButton))
            {
                events[i].pressEvent.Invoke();
                return;
            }
        }
    }

    /// <summary>
    /// Linear search by exact, case-sensitive name; the first match wins, and null comes back when
    /// nothing matches.
    /// </summary>
    public ControlsDisplay FindControlsByName(string controlName)
    {
        for (int i = 0; i < controls.Length; i++)
        {
            if (controls[i].name == controlName)
            {
                return controls[i];
            }
        }

        return null;
    }

    /// <summary>
    /// An on-screen button hint: icons picked from a sprite list and labels of which one is shown.
    /// </summary>
    [System.Serializable]
    public class ControlsDisplay
    {
        public string name;
        public GameObject gameObject;
        public Image[] icons = new Image[0];
        public Sprite[] sprites = new Sprite[0];
        public Text[] labels = new Text[0];

        /// <summary>
        /// Index of the visible label; it starts at 0, so ChangeControlText writes to the first
        /// label until ChangeAll picks another.
        /// </summary>
        int shownLabel;

        public void ChangeControlText(string newText)
        {
            // Needs at least one label, because an empty labels array makes this index throw.
            labels[shownLabel].text = LocalizationDictionary.Translate(newText);
        }

        public void ChangeColor(Color newColor)
        {
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].color = newColor;
            }

            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].color = newColor;
            }
        }

        public void ChangeControlSprite(int iconIndex, int spriteIndex)
        {
            // Both indexes must be in range of icons and sprites respectively.
            icons[iconIndex].sprite = sprites[spriteIndex];
        }

        public void ChangeAll(int iconIndex, int spriteIndex, string newText, int labelIndex)
        {
            ChangeControlSprite(iconIndex, spriteIndex);

            // Set before ChangeControlText so the text lands on the newly shown label; for
            // example, ChangeAll(0, 2, "Back", 1) shows only labels[1] and writes the translation
            // of "Back" into it.
            shownLabel = labelIndex;
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].gameObject.SetActive(i == labelIndex);
            }

            ChangeControlText(newText);
        }
    }
}
