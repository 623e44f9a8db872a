/*
 * Holds the persistent menu root: a single MenuController instance keeps its parent UI camera
 * alive across scene loads and hands out references to each menu screen. On start it keeps only
 * the options screen meant for the current platform, publishes it to MenuObject and then
 * initializes the notebook. It also maps worlds and colour ids to MenuColors entries and parses
 * world names. CleanUpMenus tears every open menu down and destroys the whole root. MenuColors is
 * plain serialized colour data keyed either by world or by colour id.
 */
using UnityEngine;
using UnityEngine.UI;

#region Colors
[System.Serializable]
public class MenuColors
{
    public World worldId;
    public ColorIdentifier id;
    /// <summary>
    /// Selects which lookup an entry answers: entries with useColor false are found by worldId,
    /// those with true by id.
    /// </summary>
    public bool useColor;
    public Color outlineColor;
    public Color secondaryColor;
    public Color tertiaryColor;
    public Color backgroundColor;

    public enum ColorIdentifier { Yellow, Orange, Green, Magenta, Blue, NeonRed, NeonBlue };
}
#endregion

public class MenuController : MonoBehaviour 
{
    public static MenuController instance;
    public Camera particleCamera;

    [Header("Menu Objects")]
    public MenuObjectPause pauseMenu;
    public MenuObjectNotebook notebook;
    public MenuObjectNotebookInteraction notebookInteract;
    public MenuObjectUpgrade upgradeMenu;
    public MenuObjectStartLevel startLevel;
    public MenuObjectLevelEnd endLevel;
    public MenuObjectOptions optionsScreen;
    public MenuObjectObjectives objectives;
    public MenuObjectLevelSelect levelSelect;
    public MenuObjectTutorial tutorial;
    public InteractablePopupHolder interactables;
    public MenuPopUpHandler popups;
    public DialogueHandler dialogue;
    public MenuSelector selector;
    public MenuColors[] menuColors;

    Camera UICam;

    LevelManager currentlyActiveLevelManager;

    void Awake()
    {
        // A second copy destroys its own object and returns before touching the stored instance or
        // the camera.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        // The parent, not this object, is kept across scene loads because it carries the UI camera
        // read below.
        DontDestroyOnLoad(transform.parent.gameObject);

        UICam = transform.parent.GetComponent<Camera>();
        // Only z changes, to -10; x and y are kept.
        UICam.transform.position = new Vector3(UICam.transform.position.x, UICam.transform.position.y, -10);
    }

	void Start () 
    {
        // Runs before the notebook set-up so optionsScreen already points at the platform's
        // screen.
        SetPlatformSpecificOptions();

        notebook.Initialize(MenuObjectNotebook.NotebookStartState.Base, null, true);
        
	}

    public bool CheckAnyMenuActive()
    {
        // Only these four screens count; options, level end, objectives and the others are not
        // checked.
        if (pauseMenu.gameObject.activeSelf || notebook.gameObject.activeSelf || upgradeMenu.gameObject.activeSelf || startLevel.gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Popups and dialogues are cleared first, then each screen that reports itself initialized is
    /// closed, and finally the whole root object is destroyed, ending this singleton.
    /// </summary>
    public void CleanUpMenus(bool destroyObject)
    {
        interactables.ClearAllPopups();
        dialogue.ClearAllDialogues();
        popups.CleanUp();

        if (endLevel.IsInitialized() && endLevel.gameObject.activeSelf)
        {
            endLevel.TriggerCloseEndScreen();
        }

        if (startLevel.IsInitialized() && startLevel.GetActive())
        {
            startLevel.CloseScreen();
        }

        if (notebook != null && notebook.IsInitialized())
        {
            notebook.CloseNotebook(true);
        }

        if (upgradeMenu.IsInitialized())
        {
            upgradeMenu.CloseUpgradeMenu();
        }

        if (transform != null && transform.root != null && transform.root.gameObject != null)
        {
            Destroy(transform.root.gameObject);
        }
    }

    public MenuColors GetColorFromID(World worldID)
    {
        // Returns the first world-keyed entry for worldID, or null when none matches, so callers
        // must handle null.
        foreach (MenuColors menColor in menuColors)
        {
            if (worldID == menColor.worldId && !menColor.useColor)
            {
                return menColor;
            }
        }
        return null;
    }

    public MenuColors GetColorFromID(MenuColors.ColorIdentifier colorID)
    {
        foreach (MenuColors menColor in menuColors)
        {
            if (colorID == menColor.id && menColor.useColor)
            {
                return menColor;
            }
        }
        // Unlike the world lookup this never returns null: an unmatched id falls back to the first
        // array entry, which needs menuColors to have at least one element.
        return menuColors[0];
    }

    public World GetWorldFromString(string inString)
    {
        // Case-insensitive match on enum names, e.g. "RIFT" gives World.Rift; any unmatched string
        // also yields World.Rift.
        foreach(World world in System.Enum.GetValues(typeof(World)))
        {
            if (world.ToString().ToLower() == inString.ToLower())
            {
                return world;
            }
        }
        return World.Rift;
    }

    void SetPlatformSpecificOptions()
    {
        // Includes inactive children so every platform variant is found before the unwanted ones
        // are destroyed.
        MenuObjectOptions[] oldScreens = transform.root.GetComponentsInChildren<MenuObjectOptions>(true);

        for (int i = 0; i < oldScreens.Length; i++)
        {
            // The Switch layout wins when running on Switch or when the game manager forces it;
            // continue skips the PC and Xbox checks for that screen.
            if (Application.platform == RuntimePlatform.Switch || (GameManager.instance != null && GameManager.instance.forceSwitchMenus))
            {
                if (oldScreens[i] != null)
                {
                    if (oldScreens[i].name.Contains("Switch"))
                    {
                        optionsScreen = oldScreens[i];
                    }
                    else
                    {
                        Destroy(oldScreens[i].gameObject);
                    }
                    continue;
                }
            }

            // On Windows or Xbox the variant with the matching name is kept and the rest
            // destroyed. On any other platform without forced Switch menus nothing is removed and
            // optionsScreen keeps its assigned value. If several names match, the last one found
            // is kept.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (oldScreens[i].name.Contains("PC"))
                {
                    optionsScreen = oldScreens[i];
                }
                else
                {
                    Destroy(oldScreens[i].gameObject);
                }
            }
            else if (Application.platform == RuntimePlatform.XboxOne)
            {
                if (oldScreens[i].name.Contains("Xbox"))
                {
                    optionsScreen = oldScreens[i];
                }
                else
                {
                    Destroy(oldScreens[i].gameObject);
                }
            }
        }

        // Published statically so MenuObject code can reach the surviving in-game options screen.
        MenuObject.inGameOptionsScreen = optionsScreen;
    }


    #region Getters
    public MenuObjectPause GetPauseMenu()
    {
        return pauseMenu;
    }

    public MenuObjectNotebook GetNotebook()
    {
        return notebook;
    }

    public MenuObjectNotebookInteraction GetNotebookInteract()
    {
        return notebookInteract;
    }

    public MenuObjectUpgrade GetUpgradeScreen()
    {
        return upgradeMenu;
    }

    public MenuObjectStartLevel GetLevelStartInfo()
    {
        return startLevel;
    }

    public MenuObjectLevelEnd GetLevelEndInfo()
    {
        return endLevel;
    }

    public MenuObjectOptions GetOptionsScreen()
    {
        return optionsScreen;
    }

    public MenuObjectObjectives GetObjectivesScreen()
    {
        return objectives;
    }

    public MenuObjectLevelSelect GetLevelSelect()
    {
        return levelSelect;
    }

    public MenuObjectTutorial GetTutorialScreen()
    {
        return tutorial;
    }

    public Camera GetCanvasCamera()
    {
        return UICam;
    }

    public MenuSelector GetMenuSelector()
    {
        return selector;
    }
    #endregion
}
