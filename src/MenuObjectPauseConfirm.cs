/*
 * Runs the yes/no confirmation over the pause screen. Initialize opens it, locks the pause buttons
 * and picks the warning text. CloseConfirmWindow starts the close animation and records whether to
 * quit. FinishedOpen and FinishedClose complete the two animations: the first enables and focuses
 * the buttons, the second hides the window and, if asked, calls the pause screen's QuitGame.
 */
using UnityEngine;
using UnityEngine.UI;

using MEC;

public class MenuObjectPauseConfirm : MonoBehaviour
{
    Animator anim;
    Button confirmButton;
    Button declineButton;
    Text warningText;

    MenuObjectPause pauseScreen;

    bool initialized = false;
    bool waitingToQuitLevel = false;

    public void Initialize()
    {
        if (!initialized)
        {
            Button[] buttons = GetComponentsInChildren<Button>(true);
            foreach (Button button in buttons)
            {
                if (button.name.Contains("Yes"))
                    confirmButton = button;
                else if (button.name.Contains("No"))
                    declineButton = button;
            }

            Text[] words = GetComponentsInChildren<Text>(true);

            foreach (Text word in words)
            {
                if (word.name.Contains("Warning"))
                    warningText = word;
            }

            pauseScreen = GetComponentInParent<MenuObjectPause>();

            anim = GetComponent<Animator>();
        }

        // Everything from here on runs on every call, so each call reopens the window and locks
        // the pause buttons again.
        gameObject.SetActive(true);

        // The warning is blank when the skipArrested dialogue variable is set, in HubWorld, or in
        // a demo build.
        if (DialogueHandler.instance.CheckDialogueVariable("skipArrested"))
        {
            warningText.text = string.Empty;
        }
        else if (GameManager.instance.GetActiveSceneName() == "HubWorld" || GameManager.instance.demoBuild)
            warningText.text = string.Empty;
        else
            warningText.text = LocalizationDictionary.Translate("unsaved will be lost");

        pauseScreen.EnableAllButtons(false);

        anim.SetTrigger("Open");
    }

    public void CloseConfirmWindow(bool quitLevel)
    {
        // The buttons are locked at once so no second choice can be made during the close
        // animation. The quit itself waits for FinishedClose.
        anim.SetTrigger("Close");
        confirmButton.interactable = false;
        if (declineButton != null)
            declineButton.interactable = false;

        waitingToQuitLevel = quitLevel;
    }

    public void FinishedClose()
    {
        gameObject.SetActive(false);
        pauseScreen.EnableAllButtons(true);
        pauseScreen.SetActiveObject(pauseScreen.GetReturnButton());

        if (waitingToQuitLevel)
        {
            waitingToQuitLevel = false;
            pauseScreen.QuitGame();
        }
    }

    public void FinishedOpen()
    {
        confirmButton.interactable = true;
        // Focus goes to the decline button when one exists, and otherwise to the confirm button.
        if (declineButton != null)
        {
            declineButton.interactable = true;
            pauseScreen.SetActiveObject(declineButton);
        }
        else
            pauseScreen.SetActiveObject(confirmButton);
    }

    public bool GetInitialized()
    {
        return initialized;
    }
}
