/*
 * Plays an NPC's reaction when a pairing is rejected: the localized line is typed out letter by
 * letter, and only then is a dismiss button offered. Initialize caches children once, picks the
 * text and portrait, and shows the panel. Update drives the typing each frame. DismissMessage
 * clears everything and hands the clue back to the interaction menu so selection returns to it.
 * GetReadyToExit lets the back action wait until the line is fully written.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectNotebookFail : MonoBehaviour
{
    public Sprite steamSprite;

    private Animator anim;
    private MenuObjectNotebook notebook;
    private MenuObjectNotebookInteraction interactNotebook;
    private InvestigationObject returnClue;
    private Image profileImage;
    private Text failText;
    private Text npcName;
    private LetterText outputText;
    private Button dismissFailButton;

    private bool initialized = false;

    public void Initialize(InvestigationObject profile, InvestigationObject clue)
    {
        // The lookups and the LetterText wrapper are built only once; later calls reuse them.
        if(initialized == false)
        {
            Image[] tempImages = GetComponentsInChildren<Image>(true);

            for (int i = 0; i < tempImages.Length; i++)
            {
                if (tempImages[i].name.Contains("Profile"))
                {
                    profileImage = tempImages[i];
                }
            }

            Text[] displayTexts = GetComponentsInChildren<Text>(true);

            for (int i = 0; i < displayTexts.Length; i++)
            {
                if (displayTexts[i].name.Contains("Sentence"))
                {
                    failText = displayTexts[i];
                }
                else if(displayTexts[i].name.Contains("Name"))
                {
                    npcName = displayTexts[i];
                }
            }

            dismissFailButton = GetComponentInChildren<Button>(true);
            // The LetterText writes into failText, so a child Text named with "Sentence" must have
            // been found above.
            outputText = new LetterText(failText, 0.001f);

            notebook = MenuController.instance.GetNotebook();
            interactNotebook = MenuController.instance.GetNotebookInteract();
            initialized = true;
        }

        // Applied again on each call: on any platform other than Switch, the dismiss button shows
        // steamSprite.
        if(Application.platform != RuntimePlatform.Switch)
        {
            dismissFailButton.image.sprite = steamSprite;
        }

        string failTextDisplay = LocalizationDictionary.Translate(profile.name + " + " + clue.name);
        // An unchanged return from Translate is taken to mean there is no line for this pair, so
        // the NPC's default line is used. For example, profile "A" with clue "B" looks up "A + B"
        // and then "A + default".
        if(failTextDisplay == profile.name + " + " + clue.name)
        {
            failTextDisplay = LocalizationDictionary.Translate(profile.name + " + default");
        }

        outputText.SetOutputText(failTextDisplay);
        npcName.text = LocalizationDictionary.Translate(profile.name).ToUpper();

        profileImage.sprite = Tools.LoadSprite(profile.image, notebook.imagePath, notebook.GetLoadedSprites());
        returnClue = clue;

        // Clears the current selection so no button is active while the text is being typed.
        MenuInput.instance.SetCurrentSelectedObject(null, true, false);
        gameObject.SetActive(true);
    }

    private void Update()
    {
        // Once writing has finished, the button is enabled and selected through the notebook again
        // on every frame while the panel stays active.
        if(outputText.GetFinishedWriting())
        {
            dismissFailButton.interactable = true;
            dismissFailButton.gameObject.SetActive(true);
            notebook.SetActiveObject(dismissFailButton);
        }
        else
        {
            // WriteText is called once per frame until GetFinishedWriting reports the line
            // complete.
            outputText.WriteText();
        }
    }

    public void DismissMessage(bool forClose = false)
    {
        MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.backEffect);
        outputText.ResetText();
        npcName.text = string.Empty;
        failText.text = string.Empty;

        dismissFailButton.interactable = false;
        dismissFailButton.gameObject.SetActive(false);

        gameObject.SetActive(false);
        // Called before returnClue is cleared, because the interaction menu uses it to select that
        // clue's button again.
        interactNotebook.CloseFailedWindow(returnClue);

        returnClue = null;
    }

    public bool GetReadyToExit()
    {
        return outputText.GetFinishedWriting();
    }

    public bool GetInitialized()
    {
        return initialized;
    }
}
