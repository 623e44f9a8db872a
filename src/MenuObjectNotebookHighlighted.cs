/*
 * Fills the notebook's highlighted-info panel for the selected investigation object: portrait,
 * name, the unlocked description lines and, for boss profiles, a hand-in status strip. Initialize
 * must run first. It finds each child widget by name, stores the owning notebook and starts the
 * panel empty. UpdateInformation is then called with each new selection and falls back to
 * ResetData for null or still-unlocked objects. UpdateColors recolors the panel to a given
 * palette.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using GhostHunt;

public class MenuObjectNotebookHighlighted : MonoBehaviour
{
    // visible objects in this part of the notebook
    private Image icon;
    private Image iconFrame;
    private Image background;
    private Image frame;

    private Image handInBackground;
    private Image handInFrame;

    private LocalizedText objName;
    private Text descriptions;

    private Text handInText;
    private Animator handInAnim;

    private bool initialized = false;
    private MenuObjectNotebook notebook;

    public void Initialize(MenuObjectNotebook owner)
    {
        // The flag is set before any caching, so repeat calls return at once and keep the
        // references from the first call.
        if (initialized)
        {
            return;
        }
        initialized = true;

        // cache references for owning object and used values for localization
        notebook = owner;

        // cache name and description text references
        LocalizedText[] shownInformation = GetComponentsInChildren<LocalizedText>(true);
        // 0 is object name, 1 is description
        foreach (LocalizedText item in shownInformation)
        {
            // A LocalizedText whose name contains Name becomes the title. One containing
            // Description supplies the Text component that shows the description lines.
            if (item.name.Contains("Name"))
            {
                objName = item;
            }
            else if (item.name.Contains("Description"))
            {
                descriptions = item.GetComponent<Text>();
            }
            
        }

        // cache image references
        Image[] images = GetComponentsInChildren<Image>(true);
        // 0 is the portrait/icon, 1 is the frame, 2 is bg, 3 is hand in stuff
        foreach (Image item in images)
        {
            // GetComponentsInChildren lists the portrait's own Image first, so index 1 is taken as
            // the portrait's frame.
            if (item.name.Contains("Portrait") && !item.name.Contains("Frame"))
            {
                icon = item;
                iconFrame = icon.GetComponentsInChildren<Image>(true)[1];
            }
            else if (item.name.Contains("Frame") && !item.name.Contains("Portrait") && !item.name.Contains("HandIn"))
            {
                // Frame without Portrait or HandIn marks the panel frame, which keeps the portrait
                // and hand-in frames out of this slot.
                frame = item;
            }
            else if (item.name.Contains("HandIn") && !item.name.Contains("Frame"))
            {
                // The hand-in object carries the strip background, its frame at child index 1, its
                // label and the animator used for the status flashes.
                handInBackground = item;
                handInFrame = handInBackground.GetComponentsInChildren<Image>(true)[1];
                handInText = handInBackground.GetComponentInChildren<Text>(true);
                handInAnim = item.GetComponent<Animator>();
            }
        }

        background = GetComponent<Image>();
        // Passing null clears the panel through ResetData, so the panel starts with no sprite,
        // name or description.
        UpdateInformation(null);
    }

    public void UpdateInformation(InvestigationObject info)
    {
        if (info != null)
        {
            // Unlocked objects are treated like a null selection and reset, so no text or image
            // from them shows.
            if (info.state != InvestigationState.unlocked)
            {
                // load icon image from sprite folder
                Sprite objIcon = Tools.LoadSprite(info.image, notebook.imagePath, notebook.GetLoadedSprites());
                if (objIcon != null)
                {
                    icon.sprite = objIcon;
                    icon.color = Color.white;
                }
                else
                {
                    // If no sprite is found, the icon goes fully transparent instead of keeping
                    // the previous selection's sprite.
                    icon.color = new Color(0, 0, 0, 0);
                }
                
                // write name
                objName.Write(info.name, false);

                // write description
                InvestigationDescription descStorage = info.description;
                string convertedStringDescript = string.Empty;

                // Only lines whose matching progress flag is true are shown, so progress needs at
                // least as many entries as descriptions. Example: three descriptions with progress
                // true, false, true give the first and third translated lines, each as "• text"
                // followed by a blank line.
                for (int i = 0; i < descStorage.descriptions.Length; i++)
                {
                    if (descStorage.progress[i])
                    {
                        // Japanese text drops the bullet but keeps the blank-line separator after
                        // each line.
                        if (LocalizationDictionary.language == Language.Japanese)
                        {
                            convertedStringDescript += $"{LocalizationDictionary.Translate(descStorage.descriptions[i], false, false)}\n\n";
                        }
                        else
                        {
                            convertedStringDescript += $"• {LocalizationDictionary.Translate(descStorage.descriptions[i], false, false)}\n\n";
                        }
                    }
                }

                descriptions.text = convertedStringDescript;

                // check if currently parsing a boss profile for the hand in portion of this pane
                if (info.type == InvestigationType.bossProfile)
                {
                    handInBackground.gameObject.SetActive(true);

                    // write correct description for char
                    if (info.state == InvestigationState.used)
                    {
                        handInText.text = LocalizationDictionary.Translate("Case Accepted", false, false).ToUpper();

                        // make things blue
                        UpdateHandInColors(MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue));
                        // play new animation
                        handInAnim.StopPlayback();
                        handInAnim.Play("Flash Blue");
                    }
                    else if (InvestigationManager.instance.GetCaseReadyToHandIn(info.name))
                    {
                        handInText.text = LocalizationDictionary.Translate("Ready To Submit", false, false).ToUpper();

                        // make things green
                        UpdateHandInColors(MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Green));
                        // play new set of animations
                        handInAnim.StopPlayback();
                        handInAnim.Play("Flash Green");
                    }
                    else
                    {
                        handInText.text = LocalizationDictionary.Translate("More evidence required", false, false).ToUpper();

                        // make things red
                        UpdateHandInColors(MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.NeonRed));
                        // play appropriate animations
                        handInAnim.StopPlayback();
                        handInAnim.Play("Flash Red");
                    }
                }
                else
                {
                    // Objects that are not boss profiles hide the hand-in strip entirely.
                    handInBackground.gameObject.SetActive(false);
                }
            }
            else
            {
                // for unveiled entries reset data to prevent seeing lingering data
                ResetData();
            }
        }
        else
        {
            ResetData();
        }
    }

    private void ResetData()
    {
        // just remove stuff from the notebook completely
        icon.sprite = null;
        icon.color = new Color(0, 0, 0, 0);
        // The name is cleared on its Text component directly rather than through
        // LocalizedText.Write. The hand-in strip is left as it is.
        objName.GetComponent<Text>().text = string.Empty;
        descriptions.text = string.Empty;
    }

    public void UpdateColors(MenuColors inColor)
    {
        // Frame, portrait frame and both texts take the outline color, and only the panel
        // background takes the background color. The hand-in strip keeps the status colors set by
        // UpdateHandInColors.
        frame.color = inColor.outlineColor;
        iconFrame.color = inColor.outlineColor;
        objName.GetComponent<Text>().color = inColor.outlineColor;
        descriptions.color = inColor.outlineColor;
        background.color = inColor.backgroundColor;
    }

    private void UpdateHandInColors(MenuColors inColor)
    {
        // The label and strip frame use the outline color and the strip takes the background
        // color, matching the status that UpdateInformation chose.
        handInText.color = inColor.outlineColor;
        handInBackground.color = inColor.backgroundColor;
        handInFrame.color = inColor.outlineColor;
    }
}
