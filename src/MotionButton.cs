using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
public class MotionButton : Selectable
{
    public enum ButtonType
    {
        Fun,
        ScreenRes,
        WindowMode,
        Language,
        AimType
    }

    public MotionDirection motionDir = MotionDirection.LeftRight;
    public ButtonType buttonType;
    public float motionCooldown = 0f;

    public string inSaveName;

    public List<string> options = new List<string>();
    public bool outputToCaps = true;

    Text selectionText;
    LocalizedText localizedText;

    List<Resolution> resolutions = new List<Resolution>();
    int currentlySelectedItem = 0;

    float motionCooldownTimer;
    bool initialized = false; // This is being used here to tell if we have initialized this button or not, no worries

    
    /// <summary>
    /// Sets up the button's options and loads its saved selection.
    /// </summary>
    void Initialize()
    {
        Debug.Log("At the start of initialize");
        if (!initialized)
        {
            Debug.Log("Not initialized at all!");
            // Set before any work because SetCurrentItem and UpdateSelectionText call back into
            // Initialize.
            initialized = true; // This needs to be set here because the UpdateSettings functions can call this and that will create a forever loop
            selectionText = GetComponentInChildren<Text>(true);
            localizedText = GetComponentInChildren<LocalizedText>(true);

            Debug.Log("the button type of " + gameObject.name + " is " + buttonType);

            if (buttonType == ButtonType.ScreenRes)
            {
                Debug.Log("We are definitely a screen res button");
                options.Clear();

                Resolution[] possibleResolutions = Screen.resolutions;
                string stringToCheck = string.Empty;

                for (int i = 0; i < possibleResolutions.Length; i++) // This is to check for any resolutions that have a repeat in width and height but a different refresh rate.
                {
                    // Resolutions are deduplicated by width and height, so options and resolutions
                    // stay index-aligned and the first refresh rate listed wins.
                    stringToCheck = string.Empty + possibleResolutions[i].width + "x" + possibleResolutions[i].height; // We need to use the string opperator as the ints carry the refresh rate
                    Debug.Log(stringToCheck);
                    if (!options.Contains(stringToCheck))
                    {
                        options.Add(stringToCheck);
                        resolutions.Add(possibleResolutions[i]);
                    }
                    stringToCheck = string.Empty;
                }
            }
            else if (buttonType == ButtonType.WindowMode)
            {
                // Window mode is stored as 1 when windowed and 0 when fullscreen, matching the
                // current screen state, before loading.
                if (PlayerPrefs.GetInt("Settings" + inSaveName) != Tools.BoolToInt(!Screen.fullScreen)) // This is to fix a bug present in the first run of the game
                {
                    PlayerPrefs.SetInt("Settings" + inSaveName, Tools.BoolToInt(!Screen.fullScreen));    
                }
            }

            // Video settings use PlayerPrefs while the other types use SaveManager.
            if (buttonType == ButtonType.ScreenRes || buttonType == ButtonType.WindowMode) // This is so we don't keep the locally set values and just load what is saved, dono what it does to changes in video that are made within the game otherwise
            {
                SetCurrentItem(PlayerPrefs.GetInt("Settings" + inSaveName));
            }
            else if (buttonType == ButtonType.Language) // We have to offset the setting of language for this one because no language is also an option
            {
                int loadedInt = SaveManager.GetInt("Settings" + inSaveName) - 1;
                // The stored language is one higher than the option index; a negative value is
                // clamped to index 0.
                if (loadedInt < 0) loadedInt = 0; // When loaded active language will become -1, but there is no such thing as -1 in the options list, so we change to english
                SetCurrentItem(loadedInt);
            }
            else
            {
                SetCurrentItem(SaveManager.GetInt("Settings" + inSaveName));
            }
        }
        else
        {
            Debug.Log(gameObject.name + " is already initialized! Who dun it?!");
        }
        
    }

    void Update()
    {
        if (motionCooldownTimer < motionCooldown)
        {
            motionCooldownTimer += Time.unscaledDeltaTime;
        }
    }

    void SelectNextItem(bool forward) // This is used to change options up and down, we can then handle int conversions right after we set the setting
    {
        if (forward)
        {
            GetComponent<Animator>().SetTrigger("Forward");

            // Cycling wraps both ways, e.g. with 3 options, forward from 2 goes to 0 and backward
            // from 0 goes to 2.
            if (currentlySelectedItem + 1 >= options.Count)
            {
                currentlySelectedItem = 0;
            }
            else
            {
                currentlySelectedItem += 1;
            }
        }
        else
        {
            GetComponent<Animator>().SetTrigger("Backward");
            if (currentlySelectedItem - 1 < 0)
            {
                currentlySelectedItem = options.Count - 1;
            }
            else
            {
                currentlySelectedItem -= 1;
            }
        }
        UpdateSettings();
        UpdateSelectionText(); // We do this after the settings as it includes settings updates
    }

    void UpdateSelectionText()
    {
        Debug.Log("Updating Selection Text for " + gameObject.name);
        if (!initialized)
        {
            Initialize();
            Debug.Log("Initializing from update selection" + gameObject.name);
        }

        if (localizedText != null)
        {
            Debug.Log("Writing a localized text" + options[currentlySelectedItem]);
            localizedText.Write(options[currentlySelectedItem]);
        }
        else
        {
            Debug.Log("Running a translate function" + LocalizationDictionary.Translate(options[currentlySelectedItem], false, false));
            selectionText.text = LocalizationDictionary.Translate(options[currentlySelectedItem], true, false);

            if (outputToCaps)
            {
                selectionText.text = selectionText.text.ToUpper();
            }
        }

        if (buttonType == ButtonType.ScreenRes || buttonType == ButtonType.WindowMode)
        {
            // Every text refresh also saves the value, including the one in OnSelect.
            PlayerPrefs.SetInt("Settings" + inSaveName, currentlySelectedItem);
        }
        else if (buttonType == ButtonType.Language) // We are adding one here because no language is also an option
        {
            // Saved as index plus one, e.g. option 0 is stored as 1.
            SaveManager.Set("Settings" + inSaveName, currentlySelectedItem + 1);
        }
        else
        {
            SaveManager.Set("Settings" + inSaveName, currentlySelectedItem);
        }
    }

    public void SetCurrentItem(int newSelect)
    {
        if (!initialized) // If the button hasn't initialized we do that now in order to set the item
        {
            Initialize();
        }

        // Indices beyond the list are ignored and the previous item kept; negative values are not
        // checked.
        if (newSelect < options.Count)
        {
            currentlySelectedItem = newSelect; // We can use this to let other parts of the game manually change things, like launching the game for the first time based off specific system settings.
            UpdateSelectionText();
        }
    }

    public int GetCurrentItemIndex()
    {
        return currentlySelectedItem;
    }

    public string GetCurrentItem()
    {
        return options[currentlySelectedItem];
    }

    /// <summary>
    /// Updates our settings
    /// </summary>
    protected virtual void UpdateSettings()
    {
        switch (buttonType)
        {
            case ButtonType.Fun:
                break;
            case ButtonType.Language:
                LocalizationDictionary.ChangeLanguage(LocalizationDictionary.ConvertIntToLang(currentlySelectedItem));    
                break;
            case ButtonType.AimType:
                Cursor.aimWithMouse = currentlySelectedItem == 0 ? false : true; // 0 = false, 1 = true
                break;
            case ButtonType.WindowMode:
                if (MenuObjectOptions.currentWindowSettings != null)
                {
                    // Index 0 sets windowMode to true and index 1 to false; the change is applied
                    // only when the options menu closes.
                    MenuObjectOptions.currentWindowSettings.windowMode = currentlySelectedItem == 0 ? true : false; // 0 = true, 1 = false
                    MenuObjectOptions.currentWindowSettings.updateOnClose = true;
                }
                break;
            case ButtonType.ScreenRes:
                if (MenuObjectOptions.currentWindowSettings != null)
                {
                    MenuObjectOptions.currentWindowSettings.screenRes = resolutions[currentlySelectedItem];
                    MenuObjectOptions.currentWindowSettings.updateOnClose = true;
                }
                break;
        }
    }

    public bool IntToBool(int inInt)
    {
        return inInt > 0;
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        UpdateSelectionText();
    }

    public override Selectable FindSelectableOnLeft()
    {
        if (motionDir == MotionDirection.LeftRight || motionDir == MotionDirection.RightLeft)
        {
            if (motionCooldownTimer >= motionCooldown)
            {
                motionCooldownTimer = 0f;
                MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.changeSelectionEffect);
                SelectNextItem(motionDir == MotionDirection.LeftRight ? false : true);
            }  
            // Returning null keeps focus on this button after a left or right press cycles its
            // value.
            return null; // We use this so it doesn't actually swap objects on us
        }
        else
        {
            return base.FindSelectableOnLeft();
        }
    }

    public override Selectable FindSelectableOnRight()
    {
        if (motionDir == MotionDirection.LeftRight || motionDir == MotionDirection.RightLeft)
        {
            if (motionCooldownTimer >= motionCooldown)
            {
                motionCooldownTimer = 0f;
                MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.changeSelectionEffect);
                SelectNextItem(motionDir == MotionDirection.LeftRight ? true : false);
            } 
            return null;
        }
        else
        {
            return base.FindSelectableOnRight();
        }
    }

    public override Selectable FindSelectableOnUp()
    {
        return base.FindSelectableOnUp();
    }

    public override Selectable FindSelectableOnDown()
    {
        return base.FindSelectableOnDown();
    }
}
