/*
 * Shows one investigation entry's bio: its portrait, its upper-cased translated name and the
 * unlocked parts of its description, in a window scrolled with up and down input. Initialize finds
 * its child images and texts by name once, and records the window's world-space top and bottom and
 * the text's start position. Each call then colors the panel from the active pane, fills the text
 * and clears the menu selection. CheckConstraints compares the text with the recorded limits to
 * stop scrolling and to set the arrows. CloseBio restores the text position and returns the button
 * that opened the bio.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectNotebookBio : MonoBehaviour
{
    private Animator anim;

    private Selectable prevSelectedButton;

    private InvestigationObject info;
    private MenuObjectNotebook notebook;

    private MenuColors extraColor;

    public Image scrollUp;
    public Image scrollDown;
    private Image background;
    private Image frame;
    private Image investImage;
    private Image investFrame;
    private Image scrollArea;
    private Text investName;
    private Text investDescription;
    private Vector2 descriptionStartPos;
    private Vector2 topScrollHeight;
    private Vector2 botScrollHeight;

    private bool initialized;

    public void Initialize(InvestigationObject inObj, Selectable prevSelected)
    {
        if (!initialized)
        {
            notebook = MenuController.instance.GetNotebook();
            anim = GetComponent<Animator>();
            var list = GetComponentsInChildren<Image>(true);
            foreach (var i in list)
            {
                // Matched by name: Extra is the background, Frame without Portrait is the panel
                // frame, Portrait without Frame is the picture, and names with both are the
                // picture's frame. A later match replaces an earlier one.
                if (i.name.Contains("Extra"))
                {
                    background = i;
                }
                else if (i.name.Contains("Frame") && !i.name.Contains("Portrait"))
                {
                    frame = i;
                }
                else if (i.name.Contains("Portrait") && !i.name.Contains("Frame"))
                {
                    investImage = i;
                }
                else if (i.name.Contains("Frame") && i.name.Contains("Portrait"))
                {
                    investFrame = i;
                }
            }
            Text[] childObjects = GetComponentsInChildren<Text>(true);
            foreach (var i in childObjects)
            {
                if (i.name.Contains("Name"))
                {
                    investName = i;
                }
                else if (i.name.Contains("Description"))
                {
                    investDescription = i;
                    // The description's parent image is the visible scroll window.
                    scrollArea = investDescription.transform.parent.GetComponent<Image>();
                }
            }
            if (scrollArea != null)
            {
                // World height of the window is sizeDelta scaled by the canvas, and half of it
                // above and below the window's position gives the limits. For example, 400 at
                // scale 0.01 gives 4 units, so the limits lie 2 above and 2 below.
                float temp = scrollArea.canvas.transform.localScale.y * scrollArea.rectTransform.sizeDelta.y;
                topScrollHeight = scrollArea.transform.position;
                botScrollHeight = scrollArea.transform.position;
                topScrollHeight.y = scrollArea.transform.position.y + temp / 2f;
                botScrollHeight.y = scrollArea.transform.position.y - temp / 2f;
            }
            if (investDescription != null)
            {
                descriptionStartPos = investDescription.transform.position;
            }
            initialized = true;
        }

        // Indexes the notebook's colors by the active pane, so a pane must be active when a bio
        // opens.
        this.extraColor = MenuController.instance.GetColorFromID(notebook.menuColors[notebook.GetActivePane().GetPaneIndex()]);
        this.UpdateColors(extraColor);

        this.prevSelectedButton = prevSelected;
        this.info = inObj;

        this.UpdateInformation();

        // Clears the menu's selection while the bio is open. CloseBio hands back the earlier
        // button.
        MenuInput.instance.SetCurrentSelectedObject(null, true, false);
        this.gameObject.SetActive(true);
        // Arrow state is computed after the frame ends, once the resized text layout is in place.
        this.StartCoroutine("WaitUpdateScrollColors");
    }

    void Update()
    {
        // Up moves the text down by 0.05 world units on each frame the input reports, and down
        // moves it up. Each direction stops once CheckConstraints reports that end reached.
        if (InputParser.Up(1, false) && !CheckConstraints(true))
        {
            Vector2 temp = investDescription.transform.position;
            temp.y -= 0.05f;
            investDescription.transform.position = temp;
            UpdateScrollColors();
        }
        else if (InputParser.Down(1, false) && !CheckConstraints(false))
        {
            Vector2 temp = investDescription.transform.position;
            temp.y += 0.05f;
            investDescription.transform.position = temp;
            UpdateScrollColors();
        }
    }

    private bool CheckConstraints(bool up)
    {
        // The code takes the text's position as its top and position minus its scaled height as
        // its bottom. An end counts as reached within 0.05 of its limit, which is one scroll step.
        // Text no taller than the window reports both ends reached, so it never scrolls.
        float height = investDescription.rectTransform.sizeDelta.y * investDescription.canvas.transform.localScale.y;
        if (up)
        {
            if (Tools.QuickDist(topScrollHeight, investDescription.transform.position) < 0.05f)
            {
                Debug.Log("Returning True UP");
                return true;
            }
        }
        else if (Tools.QuickDist(botScrollHeight, new Vector2(investDescription.transform.position.x, (investDescription.transform.position.y) - height)) < 0.05f)
        {
            Debug.Log("Returning True DOWN");
            return true;
        }
        if (investDescription.rectTransform.sizeDelta.y <= scrollArea.rectTransform.sizeDelta.y)
        {
            Debug.Log("Returning True too small");
            return true;
        }

        return false;
    }

    private IEnumerator WaitUpdateScrollColors()
    {
        yield return new WaitForEndOfFrame();
        UpdateScrollColors();
        yield break;
    }

    private void UpdateScrollColors()
    {
        // Each arrow gets the tertiary color at its end and the outline color otherwise. Both
        // arrows are hidden only when both ends are reached, as with text that fits the window.
        bool turnOff = false;
        if (CheckConstraints(true))
        {
            scrollUp.color = extraColor.tertiaryColor;
            turnOff = true;
        }
        else
        {
            scrollUp.color = extraColor.outlineColor;
        }
        if (CheckConstraints(false))
        {
            scrollDown.color = extraColor.tertiaryColor;
        }
        else
        {
            scrollDown.color = extraColor.outlineColor;
            turnOff = false;
        }
        if (turnOff)
        {
            scrollDown.gameObject.SetActive(false);
            scrollUp.gameObject.SetActive(false);
        }
        else
        {
            scrollDown.gameObject.SetActive(true);
            scrollUp.gameObject.SetActive(true);
        }
        return;
    }

    private void UpdateInformation()
    {
        //Grab the port image
        investImage.sprite = Tools.LoadSprite(info.image, notebook.imagePath, notebook.GetLoadedSprites());
        //Grab name
        investName.text = LocalizationDictionary.Translate(info.name).ToUpper();
        //Grab the description
        InvestigationDescription tempDesc = info.description;
        string newString = string.Empty;
        // Joins each description entry whose progress flag is set, translated with a " bio"
        // suffix, with blank lines between the entries.
        for (int i = 0; i < tempDesc.descriptions.Length; i++)
        {
            if (tempDesc.progress[i])
            {
                if (i == tempDesc.descriptions.Length - 1)
                {
                    newString = newString + "\n\n" + LocalizationDictionary.Translate(tempDesc.descriptions[i] + " bio");
                }
                else if (newString == string.Empty)
                {
                    newString = LocalizationDictionary.Translate(tempDesc.descriptions[i] + " bio");
                }
                else
                {
                    newString = newString + "\n\n" + LocalizationDictionary.Translate(tempDesc.descriptions[i] + " bio");
                }
            }
        }

        // A "<n>" marker becomes a line break. The following space, if present, is removed with
        // it.
        newString = newString.Replace("<n> ", "\n");
        newString = newString.Replace("<n>", "\n");

        investDescription.text = newString;
        // Resizes the text and forces a canvas update so that CheckConstraints sees the new
        // height.
        investDescription.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Puts the text back at its start position so the next bio opens unscrolled.
    /// </summary>
    public Selectable CloseBio()
    {
        Selectable newSelect = prevSelectedButton;
        investDescription.transform.position = descriptionStartPos;
        this.gameObject.SetActive(false);
        ResetBioArea();
        return newSelect;
    }

    private void ResetBioArea()
    {
        this.prevSelectedButton = null;
        this.info = null;
    }

    /// <summary>
    /// Needs the parts found by the first Initialize. The scroll arrows are colored separately in
    /// UpdateScrollColors.
    /// </summary>
    public void UpdateColors(MenuColors inColor)
    {
        investFrame.color = inColor.outlineColor;
        investDescription.color = inColor.outlineColor;
        investName.color = inColor.outlineColor;
        background.color = inColor.backgroundColor;
        frame.color = inColor.outlineColor;
    }

    public bool GetInitialized()
    {
        return this.initialized;
    }
}
