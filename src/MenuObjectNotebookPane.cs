using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using GhostHunt;

/// <summary>
/// Pane holding the object buttons for one InvestigationType. paneIndex selects its entry in
/// notebook.menuColors.
/// </summary>
public class MenuObjectNotebookPane : MonoBehaviour
{
    // basic object information, or notebooks passed to us by MenuObjectNotebook
    public InvestigationType investigationType;
    // objects in owning pane, hide for proper function
    [HideInInspector]
    public MenuObjectNotebookObject[] noteObjects;
    // animator for our UI to move instantly
    [HideInInspector]
    public Animator anim;
    // cached owning object (for one level up data)
    protected MenuObjectNotebook notebook;
    protected RectTransform rect;
    protected Text paneName;
    protected Image paneFrame;

    protected GameObject attentionIcon;

    // self reference for sibling positioning
    protected int paneIndex;
    // for keeping track of pending objects that don't have attention icons
    protected int attentionObjects;
    // container for display colors
    protected MenuColors paneColor;

    // tied in with a bool in notebook to prevent constant needless border color changes
    protected bool locked;

    // initialize any necessary values at the start
    // overloading happens in subclasses to account for quirks
    public virtual void Initialize(int index)
    {
        // prepare objects
        noteObjects = GetComponentsInChildren<MenuObjectNotebookObject>(true);
        // grab pane name for potential localization updating
        paneName = GetComponentInChildren<Text>(true);
        // set index for self reference in editing sibling positions
        paneIndex = index;

        // cache owning notebook object (not upset about the style of the caching, it literally works)
        notebook = MenuController.instance.GetNotebook();
        // apply proper coloring
        paneColor = MenuController.instance.GetColorFromID(notebook.menuColors[index]);

        // cache frame image on this pane
        foreach (Image item in GetComponentsInChildren<Image>(true))
        {
            if (item.name.Contains("Attention") && !item.name.Contains("Frame"))
            {
                // this is the attention icon
                attentionIcon = item.gameObject;
            }
            else if (item.name.Contains("Frame") && item.name.Contains("BG"))
            {
                // this is the frame + bg
                paneFrame = item;
            }
        }

        // This runs last because it needs noteObjects and investigationType in place.
        InitializeInvestigationObjects();
    }

    private void InitializeInvestigationObjects()
    {
        // initial table to store information
        List<InvestigationObject> manager_set = new List<InvestigationObject>();
        // temporary storage value for manipulation
        MenuObjectNotebookObject tempButton = null;
        // object count for comparison to prevent accidents
        int objCount = 0;

        // this is absurd lmao
        manager_set = InvestigationManager.instance.GetObjectsOfType(investigationType, false);

        // initialize all children objects (this is also horrible)
        for (int objSlot = 0; objSlot < noteObjects.Length; objSlot++)
        {
            tempButton = noteObjects[objSlot];
            // this should prevent errors
            if (objCount >= manager_set.Count)
            {
                // kill the button
                Destroy(tempButton.gameObject);
                continue;
            }

            // initialize buttons, pass a null InvestigationObject to keep things dim for now
            // don't start buttons as active, wait for investigation objects to verify
            tempButton.Initialize(this, null);
        }
    }

    public virtual void ActivatePane(int sibIndex, Selectable buttonToSelect = null)
    {
        // set proper active menu object
        EnableAllButtons();

        // set coloring
        notebook.UpdateAllColors(MenuController.instance.GetColorFromID(notebook.menuColors[paneIndex]));

        // logistically move pane to the top
        this.transform.SetSiblingIndex(sibIndex);

        // silly shared variable
        Button firstObj = null;

        // largely game breaking code that somehow works and I have no idea why but it does, hahahah
        if (buttonToSelect != null)
        {
            // The casts assume the requested selectable is a MenuButton whose behaviour is a
            // notebook object button.
            int requestedButton = ((MenuObjectNotebookObject)((MenuButton)buttonToSelect).GetButtonBehavior()).GetButtonPos();
            // Fall back if the requested slot is out of range, not interactable or hidden.
            if (requestedButton < noteObjects.Length && noteObjects[requestedButton].GetMenuButton().interactable && noteObjects[requestedButton].gameObject.activeInHierarchy)
            {
                firstObj = noteObjects[requestedButton].GetMenuButton();
            }
        }

        // firstObj may stay null when slot 0 is not interactable.
        if (firstObj == null && noteObjects[0].GetMenuButton().interactable)
        {
            firstObj = noteObjects[0].GetMenuButton();
        }

        // self explanatory
        notebook.SetActiveObject(firstObj);
        notebook.SetActivePane(this);
    }

    public virtual void DeactivatePane(bool turnOffButtons = true)
    {
        DisableAllButtons(false, turnOffButtons);
    }

    public virtual void UpdateObjects()
    {
        // as we loop through the objects it's possible that we might need to track
        // # of new objects on the case objects and update the icon
        attentionObjects = 0;
        List<InvestigationObject> manager_set = new List<InvestigationObject>();
        // sort objects to ensure they are put in the right spot
        if (notebook.organizePaneObjects)
        {
            List<InvestigationObject> found = new List<InvestigationObject>();
            List<InvestigationObject> used = new List<InvestigationObject>();

            for (int i = 0; i < noteObjects.Length; i++)
            {
                // if we don't have infoz skip it so we don't screw anything up
                if (noteObjects[i].GetInvestigationObj() == null)
                {
                    continue;
                }

                if (noteObjects[i].GetInvestigationObj().state == InvestigationState.justFound || noteObjects[i].GetInvestigationObj().state == InvestigationState.updated)
                {
                    manager_set.Add(noteObjects[i].GetInvestigationObj());
                    // cache value
                    attentionObjects++;
                }
                else if (noteObjects[i].GetInvestigationObj().state == InvestigationState.found)
                {
                    found.Add(noteObjects[i].GetInvestigationObj());
                }
                else if (noteObjects[i].GetInvestigationObj().state == InvestigationState.used)
                {
                    used.Add(noteObjects[i].GetInvestigationObj());
                }
            }

            manager_set.AddRange(found);
            manager_set.AddRange(used);
        }
        else
        {
            for (int i = 0; i < noteObjects.Length; i++)
            {
                if (noteObjects[i].GetInvestigationObj() != null)
                {
                    if (noteObjects[i].GetInvestigationObj().state == InvestigationState.justFound || noteObjects[i].GetInvestigationObj().state == InvestigationState.updated)
                    {
                        // cache value
                        attentionObjects++;
                    }
                }
                manager_set.Add(noteObjects[i].GetInvestigationObj());
            }
        }

        // logic for updating the objects in the event they're edited
        for (int i = 0; i < noteObjects.Length; i++)
        {
            // make sure that the object in our list is the same or has been requested to be.. different
            if (i < manager_set.Count && noteObjects[i].GetInvestigationObj() != manager_set[i])
            {
                noteObjects[i].SetInvestigationObject(manager_set[i]);
            }
            else
            {
                noteObjects[i].UpdateObject();
            }
        }

        // While locked, the count is still recomputed but the icon is left alone.
        if (!locked)
        {
            UpdateAttentionIcon();
        }
    }

    public virtual void UpdateAttentionIcon()
    {
        // make the little exclamation point guy activate or disappear if the shit ain't there no more
        if (attentionObjects > 0)
        {
            attentionIcon.SetActive(true);
        }
        else
        {
            attentionIcon.SetActive(false);
        }
    }

    public void EnableAllButtons()
    {
        for (int i = 0; i < noteObjects.Length; i++)
        {
            // if we don't have an ID just don't bother
            if (noteObjects[i].GetInvestigationObj() != null)
            {
                noteObjects[i].EnableButton();
            }
        }
    }

    public void DisableAllButtons(bool interactable, bool makeInvis)
    {
        for (int i = 0; i < noteObjects.Length; i++)
        {
            noteObjects[i].DisableButton(interactable, makeInvis);
        }
    }

    public virtual void AddUnlockedObject(InvestigationObject inObj, int setSlot)
    {
        // A setSlot of 0 or -1 means no saved position, so the first free slot is used. Otherwise
        // 11 decodes to button 2 with state 3 for non-evidence objects, while evidence takes
        // setSlot as its state.
        if (setSlot != -1 && setSlot != 0)
        {
            // state is found, it's just the first slot position in smallest chunk
            if (inObj.type != InvestigationType.evidence)
            {
                inObj.state = (InvestigationState)(1 + (setSlot - 1) % 4);
            }
            else
            {
                inObj.state = (InvestigationState)setSlot;
            }

            // forget finding slots, just edit array directly
            inObj.buttonIndex = Mathf.FloorToInt((setSlot - 1) / 4f);
            // update visual settings
            noteObjects[inObj.buttonIndex].SetInvestigationObject(inObj, true);

            return;
        }

        foreach (MenuObjectNotebookObject availableSlot in noteObjects)
        {
            // A slot whose object is still unlocked counts as free and is overwritten.
            if (availableSlot.GetInvestigationObj() == null || (availableSlot.GetInvestigationObj() != null && availableSlot.GetInvestigationObj().state == InvestigationState.unlocked))
            {
                availableSlot.SetInvestigationObject(inObj);
                inObj.buttonIndex = availableSlot.GetButtonPos();
                break;
            }
        }
    }

    public MenuObjectNotebookObject GetObjectByID(string id)
    {
        for (int btnIndex = 0; btnIndex < noteObjects.Length; btnIndex++)
        {
            // Slots without an object are skipped.
            if (noteObjects[btnIndex].GetInvestigationObj() != null && noteObjects[btnIndex].GetInvestigationObj().name == id)
            {
                // return it in a readable format
                return noteObjects[btnIndex];
            }
        }

        return null;
    }

    // array of functions for helping position this pane better
    public void ChangeSiblingPosition(int newPos)
    {
        this.transform.SetSiblingIndex(newPos);
    }

    public int GetSiblingPosition()
    {
        return this.transform.GetSiblingIndex();
    }

    public int GetPaneIndex()
    {
        return paneIndex;
    }

    public void UpdateAttentionObjects()
    {
        // This is called once per object leaving the attention state. The count has no floor, and
        // the icon hides at zero or below.
        attentionObjects--;
        UpdateAttentionIcon();
    }
}
