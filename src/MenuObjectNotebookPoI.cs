/*
 * Displays one investigation object as a named portrait card with a coloured frame. Initialize
 * finds the child parts once, then fills and shows the card on every call. Uninitialize clears and
 * hides the card, and UpdateColor can recolour the frame and name without refilling them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectNotebookPoI : MonoBehaviour
{
    private bool initialized = false;
    private LocalizedText objName;
    private Image objImage;
    private Image objFrame;
    private InvestigationObject investigationObj;
    private MenuObjectNotebook notebook;

    public void Initialize(InvestigationObject inInfo, MenuColors useColor)
    {
        if(initialized == false)
        {
            Image[] tempImages = GetComponentsInChildren<Image>(true);
            foreach (Image tempImg in tempImages)
            {
                // Portrait is tested first, so an image whose name contains both words becomes the
                // portrait.
                if (tempImg.name.Contains("Portrait"))
                {
                    objImage = tempImg;
                }
                else if (tempImg.name.Contains("Frame"))
                {
                    objFrame = tempImg;
                }
            }

            objName = GetComponentInChildren<LocalizedText>(true);
            notebook = MenuController.instance.GetNotebook();
            initialized = true;
        }

        investigationObj = inInfo;
        objName.Write(investigationObj.name);
        objImage.sprite = Tools.LoadSprite(investigationObj.image, notebook.imagePath, notebook.GetLoadedSprites());
        UpdateColor(useColor);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses references cached by Initialize, so it must follow at least one Initialize call.
    /// </summary>
    public void Uninitialize()
    {
        objName.text = string.Empty;
        investigationObj = null;
        objImage.sprite = null;

        gameObject.SetActive(false);
    }

    public void UpdateColor(MenuColors inColor)
    {
        objFrame.color = inColor.outlineColor;
        // The name text and the frame share the outline colour.
        objName.GetComponent<Text>().color = inColor.outlineColor;
    }

    public bool GetInitialized()
    {
        return initialized;
    }

    public InvestigationObject GetInvestigationObject()
    {
        return investigationObj;
    }
}
