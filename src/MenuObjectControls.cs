/*
 * Runs the controls rebinding screen, which owns a set of panes and shows one at a time.
 * Initialize builds the panes once, rebuilds them when the language changes, and always opens on
 * the first pane. Panes register themselves as active through SetActivePane. GoBack and ChangePane
 * do nothing while that pane is waiting for a key.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectControls : MenuObject
{
    public MenuObjectControlsPane[] panes;
    MenuObjectControlsPane activePane;
    int activePaneSibIndex;
    int currentLanguage;

    public void Initialize()
    {
        // Re-entry after a language switch makes the panes rebuild their labels; currentLanguage
        // holds the enum as an int for this comparison.
        if (!initialized || currentLanguage != (int)LocalizationDictionary.language)
        {
            if (!initialized)
            {
                // Recorded once, before any pane is moved, so every pane enabled later is placed
                // at the first pane's original sibling index.
                activePaneSibIndex = panes[0].transform.GetSiblingIndex();
            }

            initialized = true;
            currentLanguage = (int)LocalizationDictionary.language;

            for (int i = 0; i < panes.Length; i++)
            {
                panes[i].Initialize();
            }
            
            base.Initialize();
        }

        gameObject.SetActive(true);
        // The screen always reopens on panes[0]; a different pane left active from last time is
        // disabled first.
        if (activePane != null && activePane != panes[0])
        {
            activePane.DisablePane();
        }
        panes[0].EnablePane();
    }

    public void GoBack()
    {
        Debug.Log("are we here?");
        if (!activePane.ChangingControls())
        {
            CloseControlsScreen();
        }
    }

    public void CloseControlsScreen()
    {
        gameObject.SetActive(false);

        MenuObjectOptions inGameOptionsScreen = GetComponentInParent<MenuObjectOptions>();

        if (inGameOptionsScreen != null)
        {
            inGameOptionsScreen.ChangeState((int)MenuObjectOptions.OptionsState.BaseMenu);
            // Inactive children are included; focus goes to the first selectable whose name
            // contains Controls.
            Selectable[] sel = inGameOptionsScreen.GetComponentsInChildren<Selectable>(true);
            for (int i = 0; i < sel.Length; i++)
            {
                if (sel[i].name.Contains("Controls"))
                {
                    SetActiveObject(sel[i]);
                    break;
                }
            }
        }
    }

    public void ChangePane()
    {
        if (!activePane.ChangingControls())
        {
            activePane.DisablePane();
            // Enables the first pane that is not the active one, so with two panes this swaps
            // between them.
            foreach (MenuObjectControlsPane pane in panes)
            {
                if (pane != activePane)
                {
                    pane.EnablePane();
                    break;
                }
            }
        }
    }

    public void ResetControls()
    {
        // After the bindings are reset, every pane's labels are refreshed to show the defaults.
        CustomInput.ResetToDefault();
        for (int i = 0; i < panes.Length; i++)
        {
            panes[i].UpdateAllButtons();
        }
    }

    public void SetActivePane(MenuObjectControlsPane newActive)
    {
        activePane = newActive;
    }

    public int GetTopSibIndex()
    {
        return activePaneSibIndex;
    }
}
