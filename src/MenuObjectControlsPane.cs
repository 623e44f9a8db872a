/*
 * Groups the rebinding buttons for one control type and switches them on and off together.
 * Initialize wires each MenuObjectControlsButton to this pane and finds the reset-defaults button,
 * plus the aim-type selector on the keyboard pane only. EnablePane makes the pane the parent
 * screen's active one. BlockOtherButtons and UnlockAllButtons bracket a single key assignment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectControlsPane : MonoBehaviour
{
    public ControlType controlType;
    /// <summary>
    /// Filled by Initialize; EnablePane selects its first element, so a pane needs at least one
    /// controls button.
    /// </summary>
    List<MenuObjectControlsButton> controlsButtons = new List<MenuObjectControlsButton>();
    ExtendedButton resetDefaults;
    MotionButton aimType;
    MenuObjectControls controlsScreen;
    bool initialized;

    public void Initialize()
    {
        initialized = true;
        MenuObjectControlsButton[] buttons = GetComponentsInChildren<MenuObjectControlsButton>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            controlsButtons.Add(buttons[i]);
            buttons[i].Initialize(this, controlType);
        }

        ExtendedButton[] inButtons = GetComponentsInChildren<ExtendedButton>(true);
        for (int i = 0; i < inButtons.Length; i++)
        {
            // Only the first ExtendedButton whose name contains Defaults is used.
            if (inButtons[i].name.Contains("Defaults"))
            {
                resetDefaults = inButtons[i];
                break;
            }
        }

        if (controlType == ControlType.Keyboard)
        {
            aimType = GetComponentInChildren<MotionButton>(true);
            // The saved value is looked up under "Settings" plus the selector's save name.
            aimType.SetCurrentItem(SaveManager.GetInt("Settings" + aimType.inSaveName));
        }

        // The pane must be a direct child of the controls screen.
        controlsScreen = transform.parent.GetComponent<MenuObjectControls>();
    }

    public void EnablePane()
    {
        // Lets a pane be enabled before the controls screen has initialized it.
        if (!initialized)
            Initialize();

        for (int i = 0; i < controlsButtons.Count; i++)
        {
            controlsButtons[i].EnableButton();
        }
        resetDefaults.EnableButton();

        if (aimType != null)
        {
            aimType.interactable = true;
        }

        controlsScreen.SetActiveObject(controlsButtons[0].GetMenuButton());
        // Moves this pane to the sibling slot first held by panes[0], then registers it as active
        // so ChangePane and GoBack check the right pane.
        transform.SetSiblingIndex(controlsScreen.GetTopSibIndex());
        controlsScreen.SetActivePane(this);
    }

    public void DisablePane()
    {
        for (int i = 0; i < controlsButtons.Count; i++)
        {
            controlsButtons[i].DisableButton();
        }
        resetDefaults.DisableButton();

        if (aimType != null)
        {
            aimType.interactable = false;
        }
    }

    /// <summary>
    /// Leaves only the button being rebound interactive, with defaults and aim type disabled, until
    /// UnlockAllButtons runs.
    /// </summary>
    public void BlockOtherButtons(MenuObjectControlsButton ignore)
    {
        for (int i = 0; i < controlsButtons.Count; i++)
        {
            if (controlsButtons[i] != ignore)
            {
                controlsButtons[i].DisableButton();
            }
        }
        resetDefaults.DisableButton();

        if (aimType != null)
        {
            aimType.interactable = false;
        }
    }

    public void UnlockAllButtons()
    {
        for (int i = 0; i < controlsButtons.Count; i++)
        {
            controlsButtons[i].EnableButton();
            // Every label is refreshed, not just the one that was rebound.
            controlsButtons[i].UpdateButton();
        }
        resetDefaults.EnableButton();

        if (aimType != null)
        {
            aimType.interactable = true;
        }
    }

    public void UpdateAllButtons()
    {
        for (int i = 0; i < controlsButtons.Count; i++)
        {
            controlsButtons[i].UpdateButton();
        }
    }

    /// <summary>
    /// True while any button is listening for a key; the controls screen checks it before closing
    /// or switching panes.
    /// </summary>
    public bool ChangingControls()
    {
        for (int i = 0; i < controlsButtons.Count; i++)
        {
            if (controlsButtons[i].GetAssigningKey())
            {
                return true;
            }
        }
        return false;
    }
}
