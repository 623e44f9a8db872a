/*
 * Drives one evidence slot button in the notebook's case files. It caches its images once, takes
 * an InvestigationObject, and then sets its colors, its icon and whether it can be clicked from
 * that object's state. Selecting the slot passes its object to the notebook's highlighted info.
 * Leaving a newly found or updated slot marks it found, refreshes the pane's attention count and
 * redraws the slot. ViewInfo hands the object to the notebook's bio area and switches the notebook
 * to its bio sub state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using GhostHunt;

public class MenuObjectNotebookEvidence : ExtendedButton
{
    private MenuObjectNotebook notebook;
    private MenuObjectNotebookCaseFiles notebookPane;

    private InvestigationObject info;
    private Image evidenceImage;
    private Image evidenceFrame;

    private Image icon;
    private Image iconFrame;

    // field for my own tracking
    private int evidenceNum;
    private bool initialized = false;

    public void Initialize()
    {
        // The flag turns later calls into no-ops, so SetInvestigationObject can call this without
        // checking first.
        if (!initialized)
        {
            evidenceImage = this.gameObject.GetComponent<Image>();

            foreach (Image item in GetComponentsInChildren<Image>(true))
            {
                // Child names decide roles: Icon without Frame is the icon, and Frame without Icon
                // is the frame. Inactive children are searched too.
                if (item.name.Contains("Icon") && !item.name.Contains("Frame"))
                {
                    icon = item;
                }
                else if (item.name.Contains("Frame") && !item.name.Contains("Icon"))
                {
                    evidenceFrame = item;
                }
            }

            // cache evidence frame image reference
            evidenceFrame = this.gameObject.GetComponentsInChildren<Image>(true)[1];
            // cache notebook reference for convenience (instance *shouldn't* be null at this point)
            notebook = MenuController.instance.GetNotebook();
            notebookPane = notebook.GetComponentInChildren<MenuObjectNotebookCaseFiles>(true);

            initialized = true;
        }
    }

    public void SetInvestigationObject(InvestigationObject inInfo)
    {
        // Lazy initialization lets a slot be filled before anything has called Initialize.
        if (!initialized)
        {
            Initialize();
        }

        info = inInfo;
        // The sprite is loaded from the notebook's image path, using the notebook's shared
        // collection of loaded sprites.
        evidenceImage.sprite = Tools.LoadSprite(info.image, MenuController.instance.GetNotebook().imagePath, MenuController.instance.GetNotebook().GetLoadedSprites());

        UpdateSlot();
    }

    public void UpdateSlot()
    {
        // set visual states based on InvestigationState
        if (info.state == InvestigationState.unlocked) // <- completely dull and transparent
        {
            evidenceImage.color = Color.clear;
            // All three branches take frame colors from notebook.menuColors[2], so slot frames
            // follow that fixed entry rather than the active pane.
            evidenceFrame.color = MenuController.instance.GetColorFromID(notebook.menuColors[2]).tertiaryColor;
            icon.gameObject.SetActive(false);

            EnableDisableSlot(false);
        }
        else if (info.state == InvestigationState.justFound || info.state == InvestigationState.updated) // <- active bright bg with bright frame, also updates icon
        {
            evidenceImage.color = Color.white;
            evidenceFrame.color = MenuController.instance.GetColorFromID(notebook.menuColors[2]).outlineColor;
            icon.gameObject.SetActive(true);

            EnableDisableSlot(true);
        }
        else // <- bg is dimmed slightly, frame is dark, no icon shown
        {
            evidenceImage.color = Color.white;
            evidenceFrame.color = MenuController.instance.GetColorFromID(notebook.menuColors[2]).outlineColor;
            icon.gameObject.SetActive(false);

            EnableDisableSlot(true);
        }
    }

    public void ViewInfo()
    {
        // The bio area receives this slot's button along with the object before the pane is
        // deactivated and the sub state changes.
        notebook.bioArea.Initialize(info, GetMenuButton());
        notebookPane.DeactivatePane(true);
        notebook.SetSubState(MenuObjectNotebook.NotebookSubState.ViewingBio);
    }

    public void EnableDisableSlot(bool enable)
    {
        if (notebook.GetActivePane() != null)
        {
            // A slot is clickable only while the active pane is a boss profile pane. With enable
            // true and an evidence pane active, interactable still ends up false.
            this.GetMenuButton().interactable = notebook.GetActivePane().investigationType == InvestigationType.bossProfile ? enable : false;
        }
        else
        {
            this.GetMenuButton().interactable = false;
        }
    }

    public override void TriggerSelected()
    {
        base.TriggerSelected();

        // set highlighted information
        notebook.SetHighlightedInfo(info);
    }

    public override void TriggerUnSelected()
    {
        base.TriggerUnSelected();

        if (info.state == InvestigationState.justFound || info.state == InvestigationState.updated)
        {
            // UpdateSlot runs after SetState, so the slot is redrawn from the state the manager
            // has just written.
            InvestigationManager.instance.SetState(info.name, InvestigationState.found, false);
            // update attention graphic
            notebookPane.UpdateAttentionObjects();
            // update visuals
            UpdateSlot();
        }
    }

    public InvestigationObject GetInvestigationObject()
    {
        return info;
    }
}
