/*
 * Drives the erase-save confirmation dialog. Initialize fires the Animator's Open trigger, and
 * FinishedOpen then enables the buttons and focuses one. CloseConfirmWindow disables the buttons
 * and fires Close, and FinishedClose hides the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MenuObjectOptionsConfirm : MonoBehaviour {
    Animator anim;
    Button confirmButton, declineButton;
    MenuObjectOptions optionsScreen;
    
    bool initialized;

    /// <summary>
    /// Finds the Yes and No buttons, the parent options screen and the Animator, then registers
    /// with the options screen so that its GoBack can close this window.
    /// </summary>
    public void Initialize() {
        if (!initialized) {
            foreach (Button but in GetComponentsInChildren<Button>(true)) {
                if (but.name.Contains("Yes")) {
                    confirmButton = but;
                } else if (but.name.Contains("No")) {
                    declineButton = but;
                }
            }
            optionsScreen = GetComponentInParent<MenuObjectOptions>();
            anim = GetComponent<Animator>();
        }
        optionsScreen.SetCurrentConfirmWindow(this);
        gameObject.SetActive(true);
        anim.SetTrigger("Open");
    }

    public void CloseConfirmWindow(bool returnToMainMenu) {
        anim.SetTrigger("Close");
        confirmButton.interactable = false;
        if (declineButton != null) {
            declineButton.interactable = false;
        }
        if (returnToMainMenu) {
            optionsScreen.ChangeState((int)MenuObjectOptions.OptionsState.BaseMenu);
            optionsScreen.SetActiveObject(optionsScreen.GetEraseSaveButton());
        }
    }

    public void FinishedClose() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The No button gets focus when it is present, so the default choice does not erase.
    /// </summary>
    public void FinishedOpen() {
        confirmButton.interactable = true;
        if (declineButton != null) {
            declineButton.interactable = true;
            optionsScreen.SetActiveObject(declineButton);
        } else {
            optionsScreen.SetActiveObject(confirmButton);
        }
    }
}
