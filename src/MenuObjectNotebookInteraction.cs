/*
 * Runs the notebook screen opened from an NPC. It has one window for giving clues and one for
 * handing in boss case files, with the confirm, failed and no-return dialogs layered over it.
 * Initialize builds both InteractionWindow wrappers once, opens the one matching the requested
 * type and stores it as currentlyActiveWindow, which the other methods and the slot buttons all
 * read. Choosing an item disables the slots and opens the confirm dialog; closing confirm or
 * failed enables them again and selects the item. SubmitCase either ends a case, by marking it and
 * its evidence used, playing its conversation and updating objectives, or passes the rift case to
 * the no-return dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-case data: caseFileName is matched against the submitted item's name ignoring case,
/// conversationID is the dialogue played, completedObjective is completed and followupObjective is
/// activated when it is not empty.
/// </summary>
[System.Serializable]
public class CaseFileDialogue
{
    public string caseFileName;
    public bool secondCase;
    public string conversationID;
    public string completedObjective;
    public string followupObjective;
}

public class MenuObjectNotebookInteraction : MenuObject
{
    /// <summary>
    /// Wraps one window GameObject, whose parts are found by child names, and fills its twelve item
    /// slots from InvestigationManager when opened.
    /// </summary>
    public class InteractionWindow
    {
        public GameObject gameObject;
        public InvestigationType type;
        public MenuColors menuColor;

        private Text PoIName;
        private Image PoIImage;
        private Image PoIFrame;
        /// <summary>
        /// Set by OpenMenu and cleared by Close; the confirm and failed dialogs read it through
        /// GetPoI to get the NPC's profile.
        /// </summary>
        private NPC PoIObject;

        private Text highlightName;
        private Text highlightDescriptions;

        /// <summary>
        /// Fixed at twelve slots, ordered by the trailing number in each slot's name rather than by
        /// hierarchy order.
        /// </summary>
        private MenuObjectNotebookInterObject[] items = new MenuObjectNotebookInterObject[12];

        public InteractionWindow(GameObject inGameObject, InvestigationType inType)
        {
            gameObject = inGameObject;
            type = inType;

            // Clue windows use orange and boss windows use the colour tied to World.Funderdome;
            // any other type leaves menuColor unset.
            if (type == InvestigationType.clue)
            {
                menuColor = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Orange);
            }
            else if (type == InvestigationType.bossProfile)
            {
                menuColor = MenuController.instance.GetColorFromID(World.Funderdome);
            }

            // Only direct children are scanned, and each one goes to the first of Items, PoI or
            // Highlight that its name contains.
            foreach (Transform child in gameObject.transform)
            {
                if (child.name.Contains("Items"))
                {
                    OrganizeInitItems(child.gameObject);
                }
                else if (child.name.Contains("PoI"))
                {
                    BuildPoIArea(child.gameObject);
                }
                else if (child.name.Contains("Highlight"))
                {
                    BuildHighlightArea(child.gameObject);
                }
            }
        }

        private void BuildPoIArea(GameObject PoIObject)
        {
            // The name is the first Text below the area, while the portrait Image sits on the area
            // object itself.
            PoIName = PoIObject.GetComponentInChildren<Text>();
            PoIImage = PoIObject.GetComponent<Image>();

            Image[] tempImages = PoIObject.GetComponentsInChildren<Image>(true);

            for (int i = 0; i < tempImages.Length; i++)
            {
                // If several images contain "Frame", the last one found is kept.
                if (tempImages[i].name.Contains("Frame"))
                {
                    PoIFrame = tempImages[i];
                }
            }
        }

        private void BuildHighlightArea(GameObject highlightObject)
        {
            Text[] testText = highlightObject.GetComponentsInChildren<Text>(true);

            for(int i = 0; i < testText.Length; i++)
            {
                if(testText[i].name.Contains("Name"))
                {
                    highlightName = testText[i];
                }
                else if(testText[i].name.Contains("Description"))
                {
                    highlightDescriptions = testText[i];
                }
            }
        }

        //This is done specifically because I want to have the places function 1-to-1 with the values.
        private void OrganizeInitItems(GameObject itemsHolder)
        {
            MenuObjectNotebookInterObject[] tempObjectList = itemsHolder.GetComponentsInChildren<MenuObjectNotebookInterObject>(true);

            string[] tempSplitName = new string[3];

            for(int i = 0; i < tempObjectList.Length; i++)
            {
                tempSplitName = tempObjectList[i].name.Split('_');
                // Slot names end in a 1-based number after the last underscore, so "Item_3" fills
                // items[2]. A non-numeric suffix makes int.Parse throw, and a number outside 1 to
                // 12 falls outside the array.
                items[int.Parse(tempSplitName[tempSplitName.Length - 1]) - 1] = tempObjectList[i];
            }
        }

        #region Initializations
        public void OpenMenu(NPC inNPC)
        {
            // Unused objects are collected first and used ones are appended, each group in manager
            // order. For example, [A used, B, C used, D] becomes [B, D, A, C].
            List<InvestigationObject> allObjectsOfType = new List<InvestigationObject>();
            List<InvestigationObject> usedObjectsOfType = new List<InvestigationObject>();

            //Organize and sort used items to the back so that we can utilize the list easier.
            foreach(InvestigationObject inObj in InvestigationManager.instance.GetObjectsOfType(type))
            {
                if(inObj.state == InvestigationState.used)
                {
                    usedObjectsOfType.Add(inObj);
                    continue;
                }

                allObjectsOfType.Add(inObj);
            }
            allObjectsOfType.AddRange(usedObjectsOfType);

            if (type == InvestigationType.clue)
            {
                // Fills the slots in list order. Objects past the twelfth are not shown, and
                // leftover slots are hidden.
                for (int i = 0; i < items.Length; i++)
                {
                    if (i < allObjectsOfType.Count && allObjectsOfType[i] != null)
                    {
                        items[i].gameObject.SetActive(true);
                        items[i].SetInvestigationObject(allObjectsOfType[i]);
                    }
                    else
                    {
                        items[i].gameObject.SetActive(false);
                    }
                }
            }

            else if (type == InvestigationType.bossProfile)
            {
                // Keeps only cases that are unused and ready to hand in. The i-- after RemoveAt
                // re-checks the element that shifted into the removed index.
                for(int i = 0; i < allObjectsOfType.Count; i++)
                {
                    if(allObjectsOfType[i].state == InvestigationState.used || InvestigationManager.instance.GetCaseReadyToHandIn(allObjectsOfType[i].name) == false)
                    {
                        allObjectsOfType.RemoveAt(i);
                        i--;
                    }
                }

                // TrimExcess only shrinks capacity; the count and order stay the same.
                allObjectsOfType.TrimExcess();

                for (int i = 0; i < items.Length; i++)
                {
                    // Boss slots also skip array entries that no child filled.
                    if (items[i] != null && i < allObjectsOfType.Count)
                    {
                        items[i].gameObject.SetActive(true);
                        items[i].SetInvestigationObject(allObjectsOfType[i]);
                    }
                    else if(items[i] != null)
                    {
                        items[i].gameObject.SetActive(false);
                    }
                }
            }

            gameObject.SetActive(true);

            // Enables only the slots activated above, then starts selection on the first slot.
            EnableAllButtons();
            MenuInput.instance.SetCurrentSelectedObject(items[0].GetMenuButton(), true, false);
            // The shared menu selector takes this window's colour until CloseInteractionWindow
            // resets it.
            MenuController.instance.GetMenuSelector().UpdateColors(menuColor);
            SetPersonOfIntrest(inNPC);
        }

        private void SetPersonOfIntrest(NPC inNPC)
        {
            PoIObject = inNPC;
            // The NPC's name is localized and upper-cased, and the portrait comes through the
            // notebook's sprite loader.
            PoIName.text = LocalizationDictionary.Translate(inNPC.GetInvestigationInfo().name).ToUpper();
            PoIImage.sprite = Tools.LoadSprite(inNPC.GetInvestigationInfo().image, MenuController.instance.GetNotebook().imagePath, MenuController.instance.GetNotebook().GetLoadedSprites());
        }
        #endregion

        #region Object Display Functions
        /// <summary>
        /// Rebuilds the text from scratch. Only descriptions whose matching progress flag is true
        /// are translated and added, each followed by a newline, so progress must be at least as
        /// long as descriptions.
        /// </summary>
        public void UpdateHighlightArea(InvestigationObject inInfo)
        {
            highlightName.text = LocalizationDictionary.Translate(inInfo.name).ToUpper();

            string tempDescriptions = string.Empty;

            for (int i = 0; i < inInfo.description.descriptions.Length; i++)
            {
                if (inInfo.description.progress[i])
                {
                    tempDescriptions += LocalizationDictionary.Translate(inInfo.description.descriptions[i]) + "\n";
                }
            }
            highlightDescriptions.text = tempDescriptions;
        }
        #endregion

        #region Window Controls
        /// <summary>
        /// Only active slots are touched, so hidden slots keep whatever interactable state they
        /// had.
        /// </summary>
        public void DisableAllButtons()
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null && items[i].gameObject.activeSelf)
                {
                    items[i].GetMenuButton().interactable = false;
                }
            }
        }

        public void EnableAllButtons()
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null && items[i].gameObject.activeSelf)
                {
                    items[i].GetMenuButton().interactable = true;
                }
            }
        }

        /// <summary>
        /// Also clears the active menu object and the PoI, so GetPoI returns null until the window
        /// is opened again.
        /// </summary>
        public void Close()
        {
            DisableAllButtons();
            MenuInput.instance.SetActiveMenuObject(null);
            gameObject.SetActive(false);
            PoIObject = null;
        }
        #endregion

        #region Getters
        public NPC GetPoI()
        {
            return PoIObject;
        }

        /// <summary>
        /// Matches by name rather than by reference and returns the first hit, or null if none
        /// matches. Every array entry is queried, so every slot must exist.
        /// </summary>
        public MenuObjectNotebookInterObject GetButtonFromObject(InvestigationObject inObj)
        {
            foreach(MenuObjectNotebookInterObject tempObject in items)
            {
                if(tempObject.GetInvestigationObject() != null && tempObject.GetInvestigationObject().name == inObj.name)
                {
                    return tempObject;
                }
            }

            return null;
        }
        #endregion
    }

    /// <summary>
    /// interactionWindows[0] must be the clue window and [1] the boss-profile window, matching the
    /// order in which Initialize builds them.
    /// </summary>
    public GameObject[] interactionWindows;
    public MenuObjectNotebookConfirm confirmWindow;
    public MenuObjectNotebookFail failedWindow;
    public MenuObjectNotebookNoReturn noReturnWindow;
    public DialogueSpawner caseFilesSpawnOptions;
    public CaseFileDialogue[] caseFileDialogue;

    /// <summary>
    /// Null whenever the menu is closed, while the slot buttons and the dialog methods read it as
    /// if it were set.
    /// </summary>
    private InteractionWindow currentlyActiveWindow;
    private List<InteractionWindow> builtWindows = new List<InteractionWindow>();

    #region Initializations
    public  void Initialize(InvestigationType interactionType, NPC interactedObject)
    {
        // Both windows are built only on the first call, before base.Initialize runs.
        if (initialized == false)
        {
            builtWindows.Add(new InteractionWindow(interactionWindows[0], InvestigationType.clue));
            builtWindows.Add(new InteractionWindow(interactionWindows[1], InvestigationType.bossProfile));
            base.Initialize();
        }

        if(interactionType == InvestigationType.clue)
        {
            currentlyActiveWindow = builtWindows[0];
            builtWindows[0].OpenMenu(interactedObject);
            // The submit prompt's label depends on the window: "Give Item" for clues and "Build
            // Case" for boss cases.
            FindControlsByName("Submit").ChangeControlText(LocalizationDictionary.Translate("Give Item"));
        }
        else if(interactionType == InvestigationType.bossProfile)
        {
            currentlyActiveWindow = builtWindows[1];
            builtWindows[1].OpenMenu(interactedObject);
            FindControlsByName("Submit").ChangeControlText(LocalizationDictionary.Translate("Build Case"));
        }

        // Both control prompts take the active window's outline colour.
        FindControlsByName("Submit").ChangeColor(currentlyActiveWindow.menuColor.outlineColor);
        FindControlsByName("Return").ChangeColor(currentlyActiveWindow.menuColor.outlineColor);

        // Shows again any controls that CloseInteractionWindow or OpenFailedWindow hid.
        for(int i = 0; i < controls.Length; i++)
        {
            controls[i].gameObject.SetActive(true);
        }

        gameObject.SetActive(true);
    }
    #endregion

    #region Window Controls
    public InteractionWindow GetCurrentlyActiveWindow()
    {
        return currentlyActiveWindow;
    }

    public void OpenConfirmWindow(InvestigationObject item)
    {
        // The slots are disabled so only the confirm dialog takes input; CloseConfirmWindow or
        // CloseFailedWindow enables them again.
        currentlyActiveWindow.DisableAllButtons();
        // The NPC's own investigation info is passed as the profile. The profile frame is green
        // and the clue frame uses this window's colour.
        confirmWindow.Initialize(currentlyActiveWindow.GetPoI().GetInvestigationInfo(), item, MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Green), currentlyActiveWindow.menuColor);
    }

    public void CloseConfirmWindow(InvestigationObject item)
    {
        currentlyActiveWindow.EnableAllButtons();
        // The item must still sit in a slot, because GetMenuButton is called directly on the
        // lookup result.
        SetActiveObject(currentlyActiveWindow.GetButtonFromObject(item).GetMenuButton());
    }

    public void OpenFailedWindow(InvestigationObject item)
    {
        failedWindow.Initialize(currentlyActiveWindow.GetPoI().GetInvestigationInfo(), item);
        // Controls stay hidden until CloseFailedWindow shows them again.
        for (int i = 0; i < controls.Length; i++)
        {
            controls[i].gameObject.SetActive(false);
        }
    }

    public void CloseFailedWindow(InvestigationObject item)
    {
        currentlyActiveWindow.EnableAllButtons();
        SetActiveObject(currentlyActiveWindow.GetButtonFromObject(item).GetMenuButton());

        for (int i = 0; i < controls.Length; i++)
        {
            controls[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Checks confirm, then failed, then no-return; only when none of them is open does back close
    /// the whole menu. While the failed text is still typing, back does nothing.
    /// </summary>
    public void GoBack()
    {
        if(confirmWindow.gameObject.activeSelf)
        {
            confirmWindow.Return();
        }
        else if(failedWindow.gameObject.activeSelf)
        {
            if(failedWindow.GetReadyToExit())
            {
                failedWindow.DismissMessage();
            }
        }
        else if(noReturnWindow.gameObject.activeSelf)
        {
            noReturnWindow.ReturnToGame();
        }
        else
        {
            CloseInteractionWindow();
        }
    }

    public void SubmitCase(InvestigationObject item)
    {
        string tempConversationID = string.Empty;
        string tempObjectiveCompleteName = string.Empty;
        string tempObjectiveActivateName = string.Empty;

        bool hasSecondDialogue = false;

        //Find the case file we are using.
        foreach(CaseFileDialogue tempDialog in caseFileDialogue)
        {
            // Uses the first case file whose name matches the item ignoring case; the loop stops
            // there.
            if(tempDialog.caseFileName.ToLower() == item.name.ToLower())
            {
                //Rift check.
                if(item.name.ToLower() == "Rift case".ToLower())
                {
                    // The rift case does not end here. Its four values go to the no-return dialog
                    // in the order conversation, completed objective, follow-up objective, case
                    // name, and CommitToEnd reads them by indices 0 to 3.
                    hasSecondDialogue = true;
                    noReturnWindow.Initialize(new string[]{ tempDialog.conversationID, tempDialog.completedObjective, tempDialog.followupObjective, item.name});
                }
                else
                {
                    // Only the first world name in this chain that the item name contains unlocks
                    // an achievement; Contains is case-sensitive.
                    if(item.name.Contains("RIFT"))
                    {
                        AchievementsManager.instance.UnlockAchievement("This Too??");
                    }
                    else if(item.name.Contains("Reptarria"))
                    {
                        AchievementsManager.instance.UnlockAchievement("Clever Girl");
                    }
                    else if(item.name.Contains("Gootopia"))
                    {
                        AchievementsManager.instance.UnlockAchievement("Slimy Agent");
                    }
                    else if(item.name.Contains("Funderdome"))
                    {
                        AchievementsManager.instance.UnlockAchievement("Gotcha!");
                    }

                    // The case and every evidence name in its accusation are marked used, so
                    // OpenMenu filters the case out of later boss windows.
                    InvestigationManager.instance.SetState(item.name, InvestigationState.used);
                    InvestigationAccusation tempAccusation = InvestigationManager.instance.GetAccusationFromCase(item.name);
                    foreach(string statement in tempAccusation.evidenceNames)
                    {
                        InvestigationManager.instance.SetState(statement, InvestigationState.used);
                    }

                    tempConversationID = tempDialog.conversationID;
                    tempObjectiveCompleteName = tempDialog.completedObjective;
                    tempObjectiveActivateName = tempDialog.followupObjective;
                }

                break;
            }
        }

        // With no matching case file, the three values stay empty, so the dialogue is spawned with
        // an empty ID and the completion lookup runs on an empty name.
        if(hasSecondDialogue == false)
        {
            caseFilesSpawnOptions.CallSpawnDialogue(tempConversationID);
            MenuInput.instance.SetCurrentSelectedObject(null, true, false);
            // The objective is completed only if it is found and not yet completed; the follow-up
            // is activated only when a name was given and it is not already active.
            ObjectiveManager.Objective tempObjective = ObjectiveManager.instance.FindByName(tempObjectiveCompleteName);
            if (tempObjective != null && tempObjective.GetCompleted() == false)
            {
                ObjectiveManager.instance.CompleteObjective(tempObjective);
            }

            if (tempObjectiveActivateName != string.Empty)
            {
                tempObjective = ObjectiveManager.instance.FindByName(tempObjectiveActivateName);
                if (tempObjective != null && tempObjective.GetActive() == false)
                {
                    ObjectiveManager.instance.ActivateByName(tempObjective.name, true);
                }
            }
        }
    }
    #endregion

    #region Exits
    /// <summary>
    /// unpauseGame defaults to true, which also clears the selection and calls
    /// SetInputStatus(false). ConfirmSelection passes false after starting a dialogue or submitting
    /// a case.
    /// </summary>
    public void CloseInteractionWindow(bool unpauseGame = true)
    {
        MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.backEffect);

        // The null check lets this run even when no window is open, for example when it is called
        // twice in a row.
        if (currentlyActiveWindow != null)
        {
            currentlyActiveWindow.Close();
        }
        currentlyActiveWindow = null;

        for (int i = 0; i < controls.Length; i++)
        {
            controls[i].gameObject.SetActive(false);
        }

        if (unpauseGame)
        {
            MenuInput.instance.SetCurrentSelectedObject(null, true, false);
            MenuInput.SetInputStatus(false);
        }
        // The selector is reset whether or not the game is unpaused.
        MenuController.instance.GetMenuSelector().Reset();
    }
    #endregion
}
