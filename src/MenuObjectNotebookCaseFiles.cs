/*
 * Runs the notebook pane that lists case files. Initialize gathers the pane's case entries, title
 * text, color, attention icon and frame. It then binds each entry to its case and counts new or
 * updated cases and evidence slots to show the attention icon. Activation registers this pane as
 * the notebook's active pane, enables its entries, recolors the notebook and moves the pane to the
 * given sibling position. UpdateObjects redoes the binding and the count on each reopen.
 */
using UnityEngine;
using UnityEngine.UI;
public class MenuObjectNotebookCaseFiles : MenuObjectNotebookPane
{
    public override void Initialize(int index)
    {
        this.noteObjects = this.GetComponentsInChildren<MenuObjectNotebookCaseFile>(true);
        this.paneName = this.GetComponentInChildren<Text>(true);
        this.paneIndex = index;

        this.notebook = MenuController.instance.GetNotebook();
        this.paneColor = MenuController.instance.GetColorFromID(this.notebook.menuColors[index]);

        foreach (Image image in this.GetComponentsInChildren<Image>(true))
        {
            // Attention without Frame is the attention marker, and a name with both Frame and BG
            // is the pane frame.
            if (image.name.Contains("Attention") && !image.name.Contains("Frame"))
            {
                this.attentionIcon = image.gameObject;
            }
            else if (image.name.Contains("Frame") && image.name.Contains("BG"))
            {
                this.paneFrame = image;
            }
        }

        InitializeCaseFileObjects();
    }

    private void InitializeCaseFileObjects()
    {
        MenuObjectNotebookCaseFile curCase = null;
        for(int i = 0; i < noteObjects.Length; i++)
        {
            if(noteObjects[i] is MenuObjectNotebookCaseFile)
            {
                curCase = (MenuObjectNotebookCaseFile)noteObjects[i];
            }

            if (curCase != null)
            {
                // Rift entries show the tutorial case until its state is used, then the main Rift
                // case. If the tutorial case is not found, the entry is not rebound.
                if (curCase.caseName.Contains("Rift"))
                {
                    // check the NEW RIFT
                    InvestigationObject riftTest = null;
                    riftTest = InvestigationManager.instance.FindByName("Rift tutorial case");
                    if (riftTest != null && riftTest.state == InvestigationState.used)
                    {
                        curCase.Initialize(this, InvestigationManager.instance.FindByName("Rift case"), false);
                    }
                    else if (riftTest != null)
                    {
                        curCase.Initialize(this, riftTest, false);
                    }
                }
                else
                {
                    curCase.Initialize(this, InvestigationManager.instance.FindByName(curCase.caseName), false);
                }
            }
        }

        CountAttentionObjects();
        UpdateAttentionIcon();
    }

    private void CountAttentionObjects()
    {
        attentionObjects = 0;

        for(int i = 0; i < noteObjects.Length; i++)
        {
            if(noteObjects[i].GetInvestigationObj().state == InvestigationState.justFound || noteObjects[i].GetInvestigationObj().state == InvestigationState.updated)
            {
                ++attentionObjects;
            }

            // Each entry is cast to a case file here, and each slot's object must be set before
            // its state can be read.
            foreach(MenuObjectNotebookEvidence evidenceObj in ((MenuObjectNotebookCaseFile)noteObjects[i]).GetEvidenceSlots())
            {
                if (evidenceObj.GetInvestigationObject().state == InvestigationState.justFound || evidenceObj.GetInvestigationObject().state == InvestigationState.updated)
                {
                    ++attentionObjects;
                }
            }
        }
    }

    public override void UpdateAttentionIcon()
    {
        if (this.attentionObjects > 0)
        {
            this.attentionIcon.SetActive(true);
        }
        else
        {
            this.attentionIcon.SetActive(false);
        }
    }

    public override void ActivatePane(int sibIndex, Selectable buttonToSelect)
    {
        notebook.SetActivePane(this);

        EnableAllButtons();

        notebook.UpdateAllColors(MenuController.instance.GetColorFromID(notebook.menuColors[this.paneIndex]));

        // SetSubState passes the notebook's top sibling index, and pane switches pass the previous
        // pane's position, so this pane draws where the last one did.
        base.transform.SetSiblingIndex(sibIndex);

        MenuButton tempButton = (MenuButton)buttonToSelect;

        // A given button is reselected only if it belongs to a case file or an evidence slot.
        // Otherwise, or when none is given, the first case is selected.
        if (buttonToSelect != null)
        {
            if (tempButton.GetButtonBehavior() is MenuObjectNotebookCaseFile || tempButton.GetButtonBehavior() is MenuObjectNotebookEvidence)
            {
                this.notebook.SetActiveObject(buttonToSelect);
            }
            else
            {
                this.notebook.SetActiveObject(this.noteObjects[0].GetMenuButton());
            }
        }
        else
        {
            this.notebook.SetActiveObject(this.noteObjects[0].GetMenuButton());
        }
    }

    public override void DeactivatePane(bool turnOffButtons = true)
    {
        DisableAllButtons();
    }

    private void EnableAllButtons()
    {
        foreach (MenuObjectNotebookCaseFile thisObj in noteObjects)
        {
            thisObj.EnableButton(true);
        }
    }

    private void DisableAllButtons()
    {
        foreach (MenuObjectNotebookCaseFile thisObj in noteObjects)
        {
            thisObj.DisableButton(false, false);
        }
    }

    public override void UpdateObjects()
    {
        InitializeCaseFileObjects();
    }

    public override void AddUnlockedObject(InvestigationObject inObj, int setSlot)
    {
        // Woo! Fun little hack.
        if(inObj.type == InvestigationType.bossProfile)
        {
            // Boss profiles recover the state part of a saved buttonIndex * 4 + state. For
            // example, 11 = 2 * 4 + 3 gives 1 + 10 % 4 = 3. This holds for states 1 to 4. Other
            // types take the value as the state directly.
            inObj.state = (InvestigationState)((1 + (setSlot-1)%4));
        }
        else
        {
            inObj.state = (InvestigationState)setSlot;
        }
    }
}
