/*
 * Runs the in-game notebook menu. It rebuilds unlocked investigation entries from save keys and
 * hands each one to the pane whose type matches. It then switches between browsing panes and
 * reading one entry's bio. Initialize does its one-time setup on the first call and only rebuilds
 * on later calls. In the Base state, BuildNotebook turns every pane off and
 * SetSubState(ViewingObjects) activates the stored pane, or pane 0. Opening an entry stores its
 * button in prevSelectedClue, hides the pane and opens bioArea. GoBack then closes the bio and
 * reactivates the pane with that button selected again.
 */
using InControl;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectNotebook : MenuObject
{
    public static MenuObjectNotebook instance;

    public enum NotebookStartState
    {
        Base,
        Deduction,
        CaseFile
    }

    public enum NotebookSubState
    {
        ViewingObjects,
        ViewingBio,
        SelectingClue,
        ConfirmingSelection,
        ViewingPerson,
        FailedPhrase,
        SelectingCase,
        SelectingEvidence,
        SelectingEvidenceSlot,
        None
    }

    public static List<InvestigationObject> storedObjects = new List<InvestigationObject>();

    public float paneChangeCooldown = 0.3f;

    /// <summary>
    /// Initialize sets this again on its first call; the bio and case-file entries pass it to
    /// Tools.LoadSprite as the folder for entry pictures.
    /// </summary>
    public string imagePath = "Sprites/GUI/Investigation/Notebook/";

    /// <summary>
    /// Sprite cache handed to Tools.LoadSprite through GetLoadedSprites by the bio and the
    /// case-file entries.
    /// </summary>
    private Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();

    [Header("Sound Effects")]
    public string switchPageEffect;

    private MenuObjectNotebookPane activePane;

    public MenuObjectNotebookPane[] panes;

    public bool organizePaneObjects;

    public MenuObjectNotebookHighlighted highlightObject;

    public MenuObjectNotebookBio bioArea;

    private MenuObjectNotebook.NotebookStartState notebookState;

    /// <summary>
    /// Starts at None so that the first SetSubState(ViewingObjects) is not skipped by that method's
    /// same-state check.
    /// </summary>
    private MenuObjectNotebook.NotebookSubState subState = MenuObjectNotebook.NotebookSubState.None;

    /// <summary>
    /// Sibling position of pane 0 at setup. SetSubState activates panes at this position.
    /// </summary>
    private int topSiblingIndex;

    /// <summary>
    /// Indexed by pane index. The bio, the case-file entries and the case-file pane all read their
    /// colors from here.
    /// </summary>
    public MenuColors.ColorIdentifier[] menuColors;

    private MenuObject.ControlsDisplay select;
    private MenuObject.ControlsDisplay bumper;
    private MenuObject.ControlsDisplay back;

    /// <summary>
    /// Button to reselect when returning from a bio to the object view. Cleared once it has been
    /// used.
    /// </summary>
    private Selectable prevSelectedClue;

    /// <summary>
    /// Set by CallInitialize. When true, CloseNotebook unpauses the game even when it is called
    /// with unpauseGame false.
    /// </summary>
    private bool openedByMinus;

    /// <summary>
    /// notebookState is stored on every call. The first call registers instance, initializes the
    /// highlight object and every pane with its index, records pane 0's sibling position and loads
    /// the save unlocks. It builds only when stayOff is false. Later calls go straight to
    /// UpdateNotebook, which always shows the notebook, so stayOff matters only on the first call.
    /// </summary>
    public void Initialize(MenuObjectNotebook.NotebookStartState newState, NPC selectedNPC = null, bool stayOff = false)
    {
        this.notebookState = newState;
        if (!this.initialized)
        {
            MenuObjectNotebook.instance = this;

            this.imagePath = "Sprites/GUI/Investigation/Notebook/";
            this.highlightObject.Initialize(this);

            select = FindControlsByName("Select");
            bumper = FindControlsByName("Change Pane");

            for (int i = 0; i < this.panes.Length; i++)
            {
                this.panes[i].Initialize(i);
                if (i == 0)
                {
                    this.topSiblingIndex = this.panes[i].GetSiblingPosition();
                }
            }

            LoadNotebookObjects();

            if(!stayOff)
            {
                this.gameObject.SetActive(true);
                this.BuildNotebook(selectedNPC);
            }

            this.initialized = true;
            base.Initialize();
        }
        else
        {
            this.UpdateNotebook(selectedNPC);
        }
    }

    public void LoadNotebookObjects()
    {
        List<KeyValuePair<string, byte>> interactionstate = SaveManager.Search("update");

        string[] op = new string[3];
        InvestigationObject unlockObject = null;

        foreach (KeyValuePair<string, byte> temp in SaveManager.Search("unlock"))
        {
            op = temp.Key.Split(new char[]
            {
                ':'
            });
            // The part after the first colon names the object. Names the investigation manager
            // does not find are skipped, along with their update keys.
            unlockObject = InvestigationManager.instance.FindByName(op[1]);
            if (unlockObject != null)
            {
                foreach (KeyValuePair<string, byte> alsoTemp in interactionstate)
                {
                    op = alsoTemp.Key.Split(new char[]
                    {
                        ':'
                    });
                    // Matching is on whole colon-separated parts, so an upper-cased name that is part
                    // of another name does not match that other name's update keys.
                    if (System.Array.IndexOf(op, unlockObject.name.ToUpper()) >= 0)
                    {

                        // A last part such as 3!RB is cut at the '!' so that only the number
                        // remains.
                        if (op[op.Length - 1].Contains("!RB"))
                        {
                            string tempString = op[op.Length - 1];
                            tempString = tempString.Split(new char[]
                            {
                                '!'
                            })[0];
                            op[op.Length - 1] = tempString;
                        }

                        // The last part is a 1-based progress index, and a saved value above zero
                        // sets the flag true. For example, parts X, NAME and 3!RB set progress[2].
                        unlockObject.description.progress[int.Parse(op[op.Length - 1]) - 1] = ((alsoTemp.Value > 0)? true : false);
                    }
                }

                // The saved byte goes back in as unlockPos. UnlockNewItem wrote it as buttonIndex
                // * 4 + state, or as the state alone for evidence, and the matching pane's
                // AddUnlockedObject decodes it.
                UnlockNewItem(unlockObject, (int)temp.Value);
            }
        }
    }

    /// <summary>
    /// Reopening path. It shows and rebuilds the notebook, then has each pane refresh its objects
    /// so that unlocks and state changes since the last open appear.
    /// </summary>
    private void UpdateNotebook(NPC selectedNPC = null)
    {
        this.gameObject.SetActive(true);
        this.BuildNotebook(selectedNPC);
        foreach (MenuObjectNotebookPane pane in panes)
        {
            pane.UpdateObjects();
        }
    }

    /// <summary>
    /// Every pane is turned off first so that only the one the sub-state activates is shown. The
    /// Deduction and CaseFile start states activate nothing here.
    /// </summary>
    public void BuildNotebook(NPC selectedNPC = null)
    {
        for (int i = 0; i < this.panes.Length; i++)
        {
            this.panes[i].DeactivatePane(true);
        }
     
        switch (this.notebookState)
        {
            case NotebookStartState.Base:
                this.StartBaseNotebook();
                break;
        }
    }

    private void Update()
    {
        base.Update();
    }
    
    public void SetHighlightedInfo(InvestigationObject info)
    {
        this.highlightObject.UpdateInformation(info);
    }

    public void StartBaseNotebook()
    {
        this.SetSubState(MenuObjectNotebook.NotebookSubState.ViewingObjects);
    }

    /// <summary>
    /// Returns early when the state is unchanged. ViewingObjects shows both prompts and reactivates
    /// the last active pane, restoring prevSelectedClue and then clearing it. If no pane has been
    /// active yet, it opens pane 0 with no chosen button. ViewingBio hides the pane-change prompt
    /// and relabels select as Return. Any other state only updates subState.
    /// </summary>
    public void SetSubState(MenuObjectNotebook.NotebookSubState newState)
    {
        if (newState == subState)
            return;

        switch (newState)
        {
            case NotebookSubState.ViewingObjects:
                bumper.gameObject.SetActive(true);
                select.gameObject.SetActive(true);
                select.ChangeAll(0, 0, "View Info", 0);
                if (this.activePane != null)
                {
                    activePane.ActivatePane(this.topSiblingIndex, prevSelectedClue);
                    prevSelectedClue = null;
                }
                else
                {
                    this.panes[0].ActivatePane(this.topSiblingIndex, null);
                }
                break;
            case NotebookSubState.ViewingBio:
                bumper.gameObject.SetActive(false);
                select.ChangeAll(0, 1, "Return", 1);
                break;
        }

        subState = newState;
    }

    /// <summary>
    /// Plays the back sound first. From the object view, or from None, it closes to the pause menu
    /// unless the notebook was opened by minus. From a bio, it takes back the button that opened
    /// the bio and returns to the object view with it selected.
    /// </summary>
    public void GoBack()
    {
        MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.backEffect);
        switch (subState)
        {
            case NotebookSubState.None:
                this.CloseNotebook(false);
                break;
            case NotebookSubState.ViewingObjects:
                this.CloseNotebook(false);
                break;
            case NotebookSubState.ViewingBio:
                prevSelectedClue = bioArea.CloseBio();
                SetSubState(NotebookSubState.ViewingObjects);
                break;
        }
    }

    /// <summary>
    /// Only in the Base state. The bio reads activePane's index for its color, so a pane must be
    /// active here. The entry's button is stored so GoBack can reselect it.
    /// </summary>
    public void SetNotebookSelection(MenuObjectNotebookObject selectedObj)
    {
        if (notebookState == NotebookStartState.Base)
        {

            prevSelectedClue = selectedObj.GetMenuButton();

            this.bioArea.Initialize(selectedObj.GetInvestigationObj(), selectedObj.GetMenuButton());
            this.activePane.DeactivatePane(true);
            SetSubState(NotebookSubState.ViewingBio);
        }
    }

    /// <summary>
    /// The new pane takes the old pane's sibling position. With a single argument, C# picks this
    /// overload over the one with optional parameters.
    /// </summary>
    public void ChangeActiveHolder(MenuObjectNotebookPane newPane)
    {
        activePane.DeactivatePane(true);
        newPane.ActivatePane(activePane.GetSiblingPosition(), null);
    }

    public void ChangeActiveHolder(MenuObjectNotebookPane newPane, bool activateTabs = true, MenuObjectNotebookObject newSelect = null)
    {
        activePane.DeactivatePane(true);
        // Passes newSelect's button to the new pane as its selection, or null to let the pane
        // choose.
        newPane.ActivatePane(activePane.GetSiblingPosition(), (newSelect != null) ? newSelect.GetMenuButton() : null);
    }

    /// <summary>
    /// Dir = -1 or +1. Act accordingly.
    /// </summary>
    /// <param name="dir"></param>
    public void SelectNextPane(int dir)
    {
        // The current selection is kept only if it is a notebook object's button. It is offered to
        // the new pane, which may still choose its own.
        if (notebookState == NotebookStartState.Base && subState == NotebookSubState.ViewingObjects)
        {
            MenuObjectNotebookObject safety = null;
            MenuButton tempButton;

            if (MenuInput.instance.GetCurrentSelectedObject() is MenuButton)
            {
                tempButton = (MenuButton)MenuInput.instance.GetCurrentSelectedObject();
                if (tempButton.GetButtonBehavior() is MenuObjectNotebookObject)
                {
                    safety = (MenuObjectNotebookObject)tempButton.GetButtonBehavior();
                }
            }

            if (effectTrigger != null)
            {
                effectTrigger.PlayEffect(switchPageEffect);
            }

            // Indexes wrap around. With 3 panes, index 2 and dir +1 give 3, which is past the end,
            // so pane 0 opens. Index 0 and dir -1 give -1, so pane 2 opens.
            if (activePane.GetPaneIndex() + dir >= panes.Length)
            {
                activePane.DeactivatePane(true);
                panes[0].ActivatePane(activePane.GetSiblingPosition(), (safety != null) ? safety.GetMenuButton() : null);
            }
            else if (activePane.GetPaneIndex() + dir < 0)
            {
                activePane.DeactivatePane(true);
                panes[panes.Length - 1].ActivatePane(activePane.GetSiblingPosition(), (safety != null) ? safety.GetMenuButton() : null);
            }
            else
            {
                activePane.DeactivatePane(true);
                panes[(activePane.GetPaneIndex() + dir)].ActivatePane(activePane.GetSiblingPosition(), (safety != null) ? safety.GetMenuButton() : null);
            }
        }
    }

    /// <summary>
    /// Recolors the highlight panel and the shared menu selector. The case-file pane calls this
    /// with its own color when it activates.
    /// </summary>
    public void UpdateAllColors(MenuColors inColor)
    {
        highlightObject.UpdateColors(inColor);
        MenuController.instance.GetMenuSelector().UpdateColors(inColor);
    }

    /// <summary>
    /// Closes any open bio and resets the selector, then drops the stored selection and the active
    /// pane. With unpauseGame, or when opened by minus, it hands input back, unpauses the level if
    /// one exists and returns audio to the Default snapshot. Otherwise it reopens the pause menu
    /// and selects the first button whose name contains Notebook.
    /// </summary>
    public void CloseNotebook(bool unpauseGame = true)
    {
        if (this.bioArea.GetInitialized())
        {
            this.bioArea.CloseBio();
        }

        MenuController.instance.GetMenuSelector().Reset();
        prevSelectedClue = null;

        if (activePane != null)
        {
            activePane.DeactivatePane(true);
        }

        activePane = null;

        this.gameObject.SetActive(false);

        if (unpauseGame || openedByMinus)
        {
            MenuInput.SetInputStatus(false);
            if (LevelManager.levelManager != null)
            {
                LevelManager.levelManager.UnpauseGame();
            }
            GameManager.instance.audioMixer.FindSnapshot("Default").TransitionTo(0f);
        }
        else
        {
            MenuController.instance.GetPauseMenu().Activate(false);
            foreach(Button thisButton in MenuController.instance.GetPauseMenu().GetComponentsInChildren<Button>(true))
            {
                if(thisButton.name.Contains("Notebook"))
                {
                    SetActiveObject(thisButton);
                    break;
                }
            }
        }

        // Reset so that the next SetSubState(ViewingObjects) is not skipped as a same-state call.
        subState = NotebookSubState.None;
    }

    /// <summary>
    /// Looks the name up and, when found, unlocks it as the overload below does. An unknown name
    /// changes nothing.
    /// </summary>
    public void UnlockNewItem(string itemName, int unlockPos = -1)
    {
        InvestigationObject newInv = InvestigationManager.instance.FindByName(itemName);

        if (newInv != null)
        {
            foreach (MenuObjectNotebookPane pane in panes)
            {
                if (pane.investigationType == newInv.type || (pane.investigationType == InvestigationType.bossProfile && newInv.type == InvestigationType.evidence))
                {
                    pane.AddUnlockedObject(newInv, unlockPos);
                    if (newInv.type != InvestigationType.evidence)
                    {
                        SaveManager.Set("unlock:" + newInv.name, (newInv.buttonIndex * 4) + (int)newInv.state);
                    }
                    else
                    {
                        SaveManager.Set("unlock:" + newInv.name, (int)newInv.state);
                    }
                    break;
                }//end if invType corresponds with pane type
            }//end foreach loop
        }
    }

    public void UnlockNewItem(InvestigationObject itemObject, int unlockPos = -1)
    {
        foreach (MenuObjectNotebookPane pane in panes)
        {
            // The first matching pane takes the object. A bossProfile pane also takes evidence if
            // it comes first. No save key is written when no pane matches.
            if (pane.investigationType == itemObject.type || (pane.investigationType == InvestigationType.bossProfile && itemObject.type == InvestigationType.evidence))
            {
                pane.AddUnlockedObject(itemObject, unlockPos);
                // The save is written after AddUnlockedObject, which may change the state. For
                // example, buttonIndex 2 and state 3 save 2 * 4 + 3 = 11, while evidence saves its
                // state alone.
                if (itemObject.type != InvestigationType.evidence)
                {
                    SaveManager.Set("unlock:" + itemObject.name, (itemObject.buttonIndex * 4) + (int)itemObject.state);
                }
                else
                {
                    SaveManager.Set("unlock:" + itemObject.name, (int)itemObject.state);
                }
                break;
            }//end if invType corresponds with pane type
        }//end foreach loop
    }

    /// <summary>
    /// Uses the last pane whose type equals the object's type, with no bossProfile mapping for
    /// evidence. Returns null if the name or the pane is not found.
    /// </summary>
    public MenuObjectNotebookObject GetObjectFromName(string name)
    {
        InvestigationObject info = InvestigationManager.instance.FindByName(name);

        if (info != null)
        {
            MenuObjectNotebookPane tempPane = null;

            foreach (MenuObjectNotebookPane pane in panes)
            {
                // check to see if the thing in question is even in
                if (pane.investigationType == info.type)
                {
                    tempPane = pane;
                }
            }

            if (tempPane != null)
            {
                return tempPane.GetObjectByID(name);
            }
        }

        return null;
    }

    public MenuObjectNotebookPane GetActivePane()
    {
        return this.activePane;
    }

    public MenuObjectNotebook.NotebookStartState GetNotebookState()
    {
        return this.notebookState;
    }

    public void SetActivePane(MenuObjectNotebookPane newActivePane)
    {
        this.activePane = newActivePane;
    }

    /// <summary>
    /// Records how the notebook was opened for CloseNotebook, then always opens in the Base state.
    /// </summary>
    public void CallInitialize(bool openedByMin)
    {
        this.openedByMinus = openedByMin;
        this.Initialize(MenuObjectNotebook.NotebookStartState.Base);
    }

    public Dictionary<string, Sprite> GetLoadedSprites()
    {
        return loadedSprites;
    }
}
