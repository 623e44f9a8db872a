/*
 * A slot button in the notebook's interaction window that holds one investigation object and draws
 * it according to the kind of window currently open. It initializes itself lazily on the first
 * SetInvestigationObject. It redraws through UpdateVisuals whenever an object is set or the button
 * loses selection. Selecting the button fills the window's highlight area, and using it opens the
 * confirm window for its object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectNotebookInterObject : ExtendedButton
{
    private Image objImage;
    private Image objFrame;
    private Image objIcon;

    private InvestigationObject attachedObject;
    private MenuObjectNotebookInteraction interactNotebook;

    private bool initialized = false;

    public void Initialize()
    {
        objImage = GetComponent<Image>();
        Image[] tempImages = GetComponentsInChildren<Image>(true);
        foreach(Image img in tempImages)
        {
            // Frame and icon are matched by name; an image whose name contains both words is used
            // for neither.
            if(img.name.Contains("Frame") && img.name.Contains("Icon") == false)
            {
                objFrame = img;
            }
            else if(img.name.Contains("Icon") && img.name.Contains("Frame") == false)
            {
                objIcon = img;
            }
        }

        interactNotebook = MenuController.instance.GetNotebookInteract();
        initialized = true;
    }

    /// <summary>
    /// Initializes on first use, so a slot can be filled before anything else has set it up.
    /// </summary>
    public void SetInvestigationObject(InvestigationObject inObject)
    {
        if(initialized == false)
        {
            Initialize();
        }

        attachedObject = inObject;
        GetMenuButton().interactable = true;
        UpdateVisuals();
    }

    /// <summary>
    /// Reads the interaction menu's active window, so it depends on a window being open. For a
    /// window type other than clue or bossProfile, nothing is redrawn.
    /// </summary>
    private void UpdateVisuals()
    {
        if(interactNotebook.GetCurrentlyActiveWindow().type == InvestigationType.clue)
        {
            // In a clue window, a used item is dimmed to 0.2 grey, gets the orange tertiary frame
            // and shows its icon. An unused item is full white with the orange outline and no
            // icon.
            if(attachedObject.state == InvestigationState.used)
            {
                objImage.color = new Color(0.2f, 0.2f, 0.2f, 1.0f);
                objFrame.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Orange).tertiaryColor;
                objIcon.gameObject.SetActive(true);
            }
            else
            {
                objImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                objFrame.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Orange).outlineColor;
                objIcon.gameObject.SetActive(false);
            }

            objImage.sprite = Tools.LoadSprite(attachedObject.image, MenuController.instance.GetNotebook().imagePath, MenuController.instance.GetNotebook().GetLoadedSprites());
        }

        else if(interactNotebook.GetCurrentlyActiveWindow().type == InvestigationType.bossProfile)
        {
            // In a boss window, a case that can be handed in gets the green outline at full
            // brightness; any other case is dimmed with the magenta tertiary frame.
            if(InvestigationManager.instance.GetCaseReadyToHandIn(attachedObject.name))
            {
                objFrame.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Green).outlineColor;
                objImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else
            {
                objFrame.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Magenta).tertiaryColor;
                objImage.color = new Color(0.2f, 0.2f, 0.2f, 1.0f);
            }
            objImage.sprite = Tools.LoadSprite(attachedObject.image, MenuController.instance.GetNotebook().imagePath, MenuController.instance.GetNotebook().GetLoadedSprites());
        }
    }

    #region Triggers
    public override void TriggerSelected()
    {
        base.TriggerSelected();
        // The blue frame set here lasts until TriggerUnSelected redraws the normal frame through
        // UpdateVisuals.
        interactNotebook.GetCurrentlyActiveWindow().UpdateHighlightArea(attachedObject);
        objFrame.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
    }

    public override void TriggerUnSelected()
    {
        UpdateVisuals();
        base.TriggerUnSelected();
    }
    #endregion

    #region OnUsed Events
    public void SelectItem()
    {
        interactNotebook.OpenConfirmWindow(attachedObject);
    }
    #endregion

    public InvestigationObject GetInvestigationObject()
    {
        return attachedObject;
    }
}
