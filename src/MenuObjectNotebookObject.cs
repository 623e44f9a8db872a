using System;
using UnityEngine;
using UnityEngine.UI;

using GhostHunt;

/// <summary>
/// Pane button for one investigation object. It stays hidden until it holds an object whose state
/// is not unlocked.
/// </summary>
public class MenuObjectNotebookObject : ExtendedButton
{
    public Sprite[] iconSprites = new Sprite[2];

    // whether or not this object has been visited yet
    public bool used = false;
    public bool ignoreTriggers = false;

    // self explanatory...
    protected bool initialized = false;
    protected MenuObjectNotebook notebook;
    // contains info we need about this object, if we do indeed have proper info on it
    protected InvestigationObject objInfo;
    // cache owning pane for easier access (and for review)
    protected MenuObjectNotebookPane notebookPane;
    // cache the image of this object for console features
    protected Image image;
    protected Image border;
    protected Image icon;
    protected Image iconFrame;
    // cache sprite for later tweaking
    protected Sprite objSprite;
    // button pos for fixing some random bugs
    protected int buttonPos;

    public virtual void Initialize(MenuObjectNotebookPane ownerPane, InvestigationObject info = null, bool activateBtn = false)
    {
        if (!initialized)
        {
            // cache button position of this object
            buttonPos = Int32.Parse(this.gameObject.name.Split('_')[2]) - 1;

            // cache references for notebook instance (shouldn't trip as this will be the first thing to initialize in the entire notebook)
            notebook = MenuController.instance.GetNotebook();

            // cache button image
            image = GetComponent<Image>();

            // (boss profile does not have an owning pane, leave it null for safety)
            if (ownerPane != null)
            {
                // cache owning pane
                notebookPane = ownerPane;

                // start caching child stuff here
                foreach (Image item in GetComponentsInChildren<Image>(true))
                {
                    if (item.name.Contains("Frame") && !item.name.Contains("Icon"))
                    {
                        border = item;
                    }
                    else if (item.name.Contains("Icon") && !item.name.Contains("Frame"))
                    {
                        icon = item;
                        iconFrame = icon.GetComponentsInChildren<Image>(true)[1];
                    }
                }

                // set border color
                border.color = MenuController.instance.GetColorFromID(notebook.menuColors[ownerPane.GetPaneIndex()]).outlineColor;

                // set icon alphas to 0 initially for initial settings
                if (icon != null)
                {
                    icon.color = new Color(1f, 1f, 1f, 0f);
                    iconFrame.color = new Color(1f, 1f, 1f, 0f);
                }
            }

            // all done for now
            this.gameObject.SetActive(false);
        }
    }

    public virtual void UpdateObject()
    {
        // useful during section switches to update icon (just in case it's wrong)
        CheckUnlockStatus();
    }

    public void CheckUnlockStatus()
    {
        // format border to match object state
        // blue for used, green for justFound picked up
        if (objInfo == null)
        {
            UpdateSprite();
            return;
        }
        
        UpdateSprite();

        if (objInfo.state == InvestigationState.used)
        {
            if (!used)
            {
                used = true;
            }

            // update attached icon
            if (icon != null)
            {
                icon.sprite = iconSprites[1];
                // only update color alpha if the source image is faded and alpha remains enabled. else disable
                if (image.color.a == 1)
                {
                    icon.color = AddRemoveAlpha(icon.color, true);
                    iconFrame.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Green).outlineColor;
                }
                else
                {
                    icon.color = AddRemoveAlpha(icon.color, false);
                    iconFrame.color = AddRemoveAlpha(MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Green).outlineColor, false);
                }
            }
        }

        // found here is used for initial spawning, it doesn't update the state of the object later on
        if (objInfo.state == InvestigationState.found || objInfo.state == InvestigationState.justFound || objInfo.state == InvestigationState.updated)
        {
            // annoying logic but just in case, only update the icon in the event we've not seen the object or it's updated
            if (objInfo.state == InvestigationState.justFound || objInfo.state == InvestigationState.updated)
            {
                if (icon != null)
                {
                    icon.sprite = iconSprites[0];
                    if (image.color.a == 1)
                    {
                        icon.color = AddRemoveAlpha(icon.color, true);
                        iconFrame.color = border.color;
                    }
                    else
                    {
                        icon.color = AddRemoveAlpha(icon.color, false);
                        iconFrame.color = AddRemoveAlpha(border.color, false);
                    }
                }
            }
        }

        // at the end, check if we have an object we've not been informed about yet
        if (objInfo.state == InvestigationState.unlocked)
        {
            this.gameObject.SetActive(false);
            EnableButton(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    // just here to update the button if the highlighted information changes
    private void UpdateSprite()
    {
        if (objInfo != null)
        {
            objSprite = Tools.LoadSprite(objInfo.image, notebook.imagePath, notebook.GetLoadedSprites());
        }
        else
        {
            objSprite = null;
            image.color = new Color(1f, 1f, 1f, 0f);
            if (icon != null)
            {
                icon.color = new Color(1f, 1f, 1f, 0f);
                iconFrame.color = new Color(1f, 1f, 1f, 0f);
            }
        }

        image.sprite = objSprite;
    }

    public void SelectObject()
    {
        // convert active object to this one
        notebook.SetNotebookSelection(this);
    }

    public override void TriggerSelected()
    {
        // original call
        base.TriggerSelected();

        if (!ignoreTriggers)
        {
            // set selected object for information UI
            if (notebook != null)
            {
                notebook.SetHighlightedInfo(objInfo);
            }

            // tell manager we're seeing the object, if applicable (last call in both cases is normal)
            InvestigationManager.instance.SetState(objInfo.name, InvestigationState.found, false);

            // visual effects
            border.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
        }
    }

    public override void TriggerUnSelected()
    {
        // original call
        base.TriggerUnSelected();

        if (!ignoreTriggers)
        {
            // stop visual effects from working in time
            if (icon != null && icon.sprite != null && objInfo.state == InvestigationState.found)
            {

                // update attention graphic
                notebookPane.UpdateAttentionObjects();

                // update icon
                icon.color = AddRemoveAlpha(icon.color, false);
                iconFrame.color = AddRemoveAlpha(iconFrame.color, false);
                icon.sprite = null;
            }

            // This restores the pane's own border colour after the blue selection colour.
            border.color = MenuController.instance.GetColorFromID(notebook.menuColors[notebookPane.GetPaneIndex()]).outlineColor;
        }
    }

    public override void DisableButton(bool interactable = false, bool makeInvisible = false)
    {
        // original call
        base.DisableButton(interactable, makeInvisible);

        // edit visibility to make it not stared at
        if (makeInvisible)
        {
            GetMenuButton().targetGraphic.color = AddRemoveAlpha(GetMenuButton().targetGraphic.color, false);
            border.color = AddRemoveAlpha(border.color, false);
            if (icon != null)
            {
                icon.color = AddRemoveAlpha(icon.color, false);
                iconFrame.color = AddRemoveAlpha(iconFrame.color, false);
            }
        }
    }

    public override void EnableButton(bool makeVisible = true)
    {
        // original call
        base.EnableButton(makeVisible);

        // edit visibility (without this method they just stop being rendered, wow)
        if (makeVisible)
        {
            GetMenuButton().targetGraphic.color = AddRemoveAlpha(GetMenuButton().targetGraphic.color, true);
            border.color = AddRemoveAlpha(border.color, true);
            // The icon is only restored when it still has a sprite, so cleared attention icons
            // stay hidden.
            if (icon != null && icon.sprite != null)
            {
                icon.color = AddRemoveAlpha(icon.color, true);
                iconFrame.color = AddRemoveAlpha(iconFrame.color, true);
            }
        }
    }

    // externally callable InvestigationObject set method
    public void SetInvestigationObject(InvestigationObject inObj, bool forceVis = false)
    {
        // set stored value
        objInfo = inObj;
        // reset usage just in case
        used = false;
        // keep values updated in the event the button has been moved
        if (objInfo != null && objInfo.buttonIndex != buttonPos && notebookPane != null)
        {
            objInfo.buttonIndex = buttonPos;
            // The saved value packs slot and state as buttonIndex * 4 + state. For example, index
            // 2 with state 3 saves 11, which AddUnlockedObject decodes back.
            SaveManager.Set("unlock:" + objInfo.name, objInfo.buttonIndex * 4 + (int)objInfo.state);
        }
            
        // used for adding a button that is unlocked from the get go, shows immediately
        if (forceVis)
        {
            // Buttons that start unlocked are made opaque at once so the icon logic treats them as
            // visible.
            image.color = Color.white;
        }
        // update elements
        UpdateObject();
    }

    public int GetButtonPos()
    {
        return buttonPos;
    }

    public void SetButtonPos(int btnPos)
    {
        buttonPos = btnPos;
    }

    public bool GetInitialized()
    {
        return initialized;
    }

    public MenuObjectNotebookPane GetOwner()
    {
        return notebookPane;
    }

    public InvestigationObject GetInvestigationObj()
    {
        return objInfo;
    }

    // for getting button sprite primarily (used to sub in boss profile sprites)
    public Sprite GetButtonSprite()
    {
        return image.sprite;
    }

    private Color AddRemoveAlpha(Color inColor, bool add)
    {
        // switch the alpha depending on the request
        return new Color(inColor.r, inColor.g, inColor.b, add ? 1 : 0);
    }
}
