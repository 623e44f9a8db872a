/*
 * Shows a confirmation panel that pairs the current NPC's profile with the item or case the player
 * picked, then carries out that choice. Initialize looks up child references on its first call
 * only, and fills and shows the panel on every call. ConfirmSelection and Return both end in
 * Reset, so profile and clue hold values only between Initialize and one of those two calls. For a
 * clue, the deduction is checked: either the failed window opens, or the clue is spent and the
 * NPC's deduction dialogue starts. For a boss profile, the case goes to the interaction menu's
 * SubmitCase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectNotebookConfirm: MonoBehaviour
{
    private MenuObjectNotebook notebook;
    private MenuObjectNotebookInteraction interactNotebook;
    private Image profileImg;
    private Image profileFrame;
    private Image clueImg;
    private Image clueFrame;
    private Button confirm;
    private Button back;

    private InvestigationObject profile;
    private InvestigationObject clue;

    private bool initialized = false;

    public void Initialize(InvestigationObject inProfile, InvestigationObject inClue, MenuColors profileColor, MenuColors clueColor)
    {
        // Child lookup runs only on the first call; later calls reuse the cached images and
        // buttons.
        if(initialized == false)
        {
            Image[] tempImages = GetComponentsInChildren<Image>(true);

            for (int i = 0; i < tempImages.Length; i++)
            {
                // Frame images are skipped here and are reached instead through their parent
                // picture below.
                if (tempImages[i].name.Contains("Frame"))
                {
                    continue;
                }

                if (tempImages[i].name.Contains("Objective"))
                {
                    clueImg = tempImages[i];
                    // GetComponentsInChildren puts the Image on the object itself at index 0, so
                    // index 1 is the first Image beneath it, which is used as that picture's
                    // frame.
                    clueFrame = tempImages[i].GetComponentsInChildren<Image>(true)[1];
                }
                else if(tempImages[i].name.Contains("Profile"))
                {
                    profileImg = tempImages[i];
                    profileFrame = tempImages[i].GetComponentsInChildren<Image>(true)[1];
                }
            }

            Button[] confirmButtons = GetComponentsInChildren<Button>(true);

            for (int i = 0; i < confirmButtons.Length; i++)
            {
                // A name containing "Button" becomes confirm, and "Return" is only tested when
                // that fails, so a name with both words counts as confirm.
                if(confirmButtons[i].name.Contains("Button"))
                {
                    confirm = confirmButtons[i];
                }
                else if(confirmButtons[i].name.Contains("Return"))
                {
                    back = confirmButtons[i];
                }
            }

            initialized = true;
        }

        notebook = MenuController.instance.GetNotebook();
        interactNotebook = MenuController.instance.GetNotebookInteract();

        profile = inProfile;
        clue = inClue;
        profileImg.sprite = Tools.LoadSprite(profile.image, notebook.imagePath, notebook.GetLoadedSprites());
        clueImg.sprite = Tools.LoadSprite(clue.image, notebook.imagePath, notebook.GetLoadedSprites());
        // Colours are passed clue first to match UpdateColors. When opened from OpenConfirmWindow,
        // the profile colour is Green and the clue colour is the active window's colour, so the
        // profile frame turns green and the clue frame takes the window colour.
        UpdateColors(clueColor, profileColor);

        // Moves selection onto the confirm button so input lands on this panel.
        notebook.SetActiveObject(confirm);

        gameObject.SetActive(true);
    }

    public void ConfirmSelection()
    {
        if(clue.type == InvestigationType.clue)
        {
            // Runs before the deduction check, so achievement progress counts pairings that turn
            // out wrong as well.
            CheckAchievementCombos(profile.name, clue.name);
            if(InvestigationManager.instance.CheckDeductionLite(profile.name, clue.name))
            {
                // A correct pairing with a clue already used still goes to the failed window, so a
                // clue can be spent only once.
                if(clue.state == InvestigationState.used)
                {
                    interactNotebook.OpenFailedWindow(clue);
                }
                else
                {
                    InvestigationManager.instance.Utilize(clue.name);
                    interactNotebook.GetCurrentlyActiveWindow().GetPoI().GetDeductionDialogue().CallSpawnDialogue(string.Empty);
                    // Passing false skips the deselect and SetInputStatus(false) steps of closing
                    // after the deduction dialogue has been started.
                    interactNotebook.CloseInteractionWindow(false);
                }
            }
            else
            {
                interactNotebook.OpenFailedWindow(clue);
            }
        }
        else if(clue.type == InvestigationType.bossProfile)
        {
            interactNotebook.SubmitCase(clue);
            interactNotebook.CloseInteractionWindow(false);
        }
        // Reached for every clue type, including types that neither branch handles.
        gameObject.SetActive(false);
        Reset();
    }

    public void Return()
    {
        MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.backEffect);
        // Must run before Reset, which nulls clue; CloseConfirmWindow uses clue to put selection
        // back on that item's button.
        interactNotebook.CloseConfirmWindow(clue);
        gameObject.SetActive(false);
        Reset();
    }

    private void UpdateColors(MenuColors inClueColor, MenuColors inProfileColor)
    {
        clueFrame.color = inClueColor.outlineColor;
        profileFrame.color = inProfileColor.outlineColor;
    }

    /// <summary>
    /// Clears sprites and references and also hides the panel, so it works as a full close when
    /// called on its own.
    /// </summary>
    public void Reset()
    {
        profileImg.sprite = null;
        profile = null;

        clueImg.sprite = null;
        clue = null;

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs three independent checks, and one pairing can advance more than one of them.
    /// </summary>
    private void CheckAchievementCombos(string characterName, string itemName)
    {
        //Maitre
        if(characterName == "Sgt Swole" && itemName == "Mysterious goo")
        {
            AchievementsManager.instance.UnlockAchievement("Maitre");
        }

        //Matchmaker
        if(itemName == "Love letter")
        {
            // Each pairing is saved under a key built as character + "+" + item. The achievement
            // unlocks once the search for the shared suffix returns ten or more entries.
            SaveManager.Set(characterName + "+" + itemName, true);
            List<SaveManager.SaveValue> tempSave = SaveManager.Search("+LOVE LETTER");
            if(tempSave.Count >= 10)
            {
                AchievementsManager.instance.UnlockAchievement("Matchmaker");
            }
        }

        //Stop wasting my time
        if(characterName == "Boss")
        {
            // Uses the same counting scheme for items shown to the character named Boss, with "&"
            // as the separator and ten as the threshold.
            SaveManager.Set(characterName + "&" + itemName, true);
            List<SaveManager.SaveValue> tempSave = SaveManager.Search("BOSS&");
            if(tempSave.Count >= 10)
            {
                AchievementsManager.instance.UnlockAchievement("Stop Wasting My Time");
            }
        }
    }

    public bool GetInitialized()
    {
        return initialized;
    }
}
