/*
 * Drives one case-file entry in the notebook. It shows a picture, a border that marks whether the
 * case can be handed in, a status icon and the evidence slots its correct accusation lists. The
 * first Initialize finds the border and icon by name and binds slots by position to the
 * accusation's evidence names. Later calls refresh the look and rebind the kept slots in order.
 * Enabling or disabling the case also updates or turns off its slots, and unselecting a new or
 * updated case marks it found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectNotebookCaseFile : MenuObjectNotebookObject
{
    private List<MenuObjectNotebookEvidence> evidenceSlots = new List<MenuObjectNotebookEvidence>();

    public string caseName;
    private CorrectAccusation correctAccusation;

    public override void Initialize(MenuObjectNotebookPane ownerPane, InvestigationObject info, bool activateBtn = false)
    {
        this.objInfo = info;
        // Looked up on every call, since the case-file pane can hand the same entry a different
        // case.
        correctAccusation = InvestigationManager.instance.GetAccusationFromCase(info.name);
        if (!initialized)
        {
            this.notebookPane = ownerPane;

            this.notebook = MenuController.instance.GetNotebook();
            this.image = base.GetComponent<Image>();

            Image[] childImages = this.GetComponentsInChildren<Image>(true);
            foreach (Image childImage in childImages)
            {
                if(childImage.name.Contains("Frame") && !childImage.name.Contains("Icon") && childImage.transform.parent.gameObject == base.gameObject)
                {
                    this.border = childImage;
                }
                else if (childImage.name.Contains("Icon") && !childImage.name.Contains("Frame") && !childImage.name.Contains("Clue"))
                {
                    this.icon = childImage;
                    // GetComponentsInChildren includes the icon's own Image at index 0, so index 1
                    // is the first image below it, which is used as the icon frame.
                    this.iconFrame = this.icon.GetComponentsInChildren<Image>(true)[1];
                }
            }

            // InitializeBaseCase replaces this pane color at once with green or magenta.
            this.border.color = MenuController.instance.GetColorFromID(notebook.menuColors[ownerPane.GetPaneIndex()]).outlineColor;
            if (this.icon != null)
            {
                this.icon.color = new Color(1f, 1f, 1f, 0f);
                this.iconFrame.color = new Color(1f, 1f, 1f, 0f);
            }


            InitializeEvidenceSlots(this.GetComponentsInChildren<MenuObjectNotebookEvidence>(true));
            InitializeBaseCase();

            initialized = true;
        }
        else
        {
            InitializeBaseCase();
            SetInvestigationSlots();
        }
    }

    private void InitializeBaseCase()
    {
        this.image.sprite = Tools.LoadSprite(objInfo.image, notebook.imagePath, notebook.GetLoadedSprites());
        // Green marks a case that is ready to hand in and not yet used. Every other case,
        // including used ones, gets magenta.
        if (InvestigationManager.instance.GetCaseReadyToHandIn(objInfo.name) && objInfo.state != InvestigationState.used)
        {
            border.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Green).outlineColor;
        }
        else
        {
            border.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Magenta).outlineColor;
        }
        // Sprite 0 with a magenta frame marks a new or updated case, and sprite 1 with a green
        // frame marks a used one. Any other state hides the icon.
        if(objInfo.state == InvestigationState.justFound || objInfo.state == InvestigationState.updated)
        {
            this.icon.gameObject.SetActive(true);
            this.icon.sprite = this.iconSprites[0];
            this.iconFrame.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Magenta).outlineColor;
        }
        else if(objInfo.state == InvestigationState.used)
        {
            this.icon.gameObject.SetActive(true);
            this.icon.sprite = this.iconSprites[1];
            this.iconFrame.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Green).outlineColor;
        }
        else
        {
            this.icon.gameObject.SetActive(false);
        }
    }

    private void InitializeEvidenceSlots(MenuObjectNotebookEvidence[] inSlots)
    {
        // Slot i belongs to evidence name i, so the child slots must be in the same order and at
        // least as many as the names. For names A, NO, B, slots 0 and 2 get A and B and are kept,
        // while slot 1 is hidden.
        for(int i = 0; i < correctAccusation.evidenceNames.Length; i++)
        {
            if (correctAccusation.evidenceNames[i] != "NO")
            {
                this.evidenceSlots.Add(inSlots[i]);
                inSlots[i].SetInvestigationObject(InvestigationManager.instance.FindByName(correctAccusation.evidenceNames[i]));
            }
            else
            {
                inSlots[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The list has only non-"NO" slots, so they are filled in order and "NO" entries are
    /// skipped.
    /// </summary>
    private void SetInvestigationSlots()
    {
        int slot = 0;
        for (int i = 0; i < correctAccusation.evidenceNames.Length; i++)
        {
            if (correctAccusation.evidenceNames[i] != "NO" && slot < evidenceSlots.Count)
            {
                evidenceSlots[slot].SetInvestigationObject(InvestigationManager.instance.FindByName(correctAccusation.evidenceNames[i]));
                slot++;
            }
        }
        // Kept slots beyond the current number of non-NO names are hidden. For example, two kept
        // slots and one name hide the second slot.
        for (; slot < evidenceSlots.Count; slot++)
        {
            evidenceSlots[slot].gameObject.SetActive(false);
        }
    }
    
    public override void EnableButton(bool makeVisible = true)
    {
        // An undiscovered case hides itself and leaves its slots untouched.
        if(objInfo.state == InvestigationState.undiscovered)
        {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);
        base.EnableButton(true);
        //Enable the buttons of the evidence within!
        foreach(MenuObjectNotebookEvidence button in evidenceSlots)
        {
            button.UpdateSlot();
        }
    }

    public override void DisableButton(bool interactable = false, bool makeInvisible = false)
    {
        base.DisableButton(interactable, makeInvisible);
        foreach (MenuObjectNotebookEvidence button in evidenceSlots)
        {
            button.EnableDisableSlot(false);
        }
    }

    /// <summary>
    /// Opens this case's bio the same way SetNotebookSelection does, but the notebook's
    /// prevSelectedClue is not set. The bio still keeps this button for CloseBio.
    /// </summary>
    public void ViewInfo()
    {
        notebook.bioArea.Initialize(this.objInfo, this.GetMenuButton());
        this.notebookPane.DeactivatePane(true);
        notebook.SetSubState(MenuObjectNotebook.NotebookSubState.ViewingBio);
    }

    public List<MenuObjectNotebookEvidence> GetEvidenceSlots()
    {
        return evidenceSlots;
    }

    public override void TriggerUnSelected()
    {
        base.TriggerUnSelected();
        // Leaving a new or updated case marks it found and hides its icon. A used case keeps its
        // icon.
        if(objInfo.state == InvestigationState.justFound || objInfo.state == InvestigationState.updated)
        {
            InvestigationManager.instance.SetState(objInfo.name, InvestigationState.found, false);
            this.icon.gameObject.SetActive(false);
        }
    }
}
