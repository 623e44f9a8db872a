/*
 * Runs the options screen. It finds its sliders and buttons among its children by name, loads
 * saved volume and display choices into them, and writes the volumes back to SaveManager when the
 * screen closes. One OptionsState value decides which controls can be used: ChangeState switches
 * it, and GoBack closes whichever sub-view is open. Initialize also records the audio snapshot to
 * restore on exit. InitializeFromSplash fills only the sliders and motion buttons, so saved
 * volumes reach the mixer without opening the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class MenuObjectOptions : MenuObject {
    /// <summary>
    /// Holds a pending resolution and window mode. When its updateOnClose flag is set,
    /// ExitOptionsMenu applies it once and clears the flag.
    /// </summary>
    public static WindowSettings currentWindowSettings;
    public GameObject controlsScreen;
    public string musicVolParam;
    public string effectsVolParam;
    float[] floats = new float[] { 1 };
    AudioMixerSnapshot[] snapshots = new AudioMixerSnapshot[1];
    AudioMixer audioMixer;
    OptionsState state;
    VolumeSlider musicVol, effectsVol;
    MotionButton[] motionButtons;
    Button controlsButton, eraseSaveButton, tutorialsButton, changeUserButton;
    MenuObjectOptionsConfirm initConfirmWindow;
    MenuObject mainMenu;
    MenuObjectOptionsTutorials tutorialArea;
    /// <summary>
    /// Name of the snapshot to restore on exit, chosen from the active scene when Initialize runs.
    /// </summary>
    string prevSnapshot;
    MenuObjectOptionsConfirm currentConfirmWindow;

    /// <summary>
    /// ChangeState takes these as plain ints in declaration order: 0 BaseMenu, 1 ConfirmErase, 2
    /// ShowingControls, 3 ShowingTutorials.
    /// </summary>
    public enum OptionsState { BaseMenu, ConfirmErase, ShowingControls, ShowingTutorials };

    /// <summary>
    /// Resolves only the controls that InitializeSliders and InitializeMotionButtons need, so
    /// stored settings are applied without activating the screen or touching snapshots.
    /// </summary>
    public void InitializeFromSplash() {
        Debug.Log("Screen init");
		foreach (VolumeSlider vol in GetComponentsInChildren<VolumeSlider>(true)) {
			if (vol.name.Contains("Music")) {
				musicVol = vol;
			} else if (vol.name.Contains("Effects")) {
				effectsVol = vol;
			}
		}
		motionButtons = GetComponentsInChildren<MotionButton>(true);
		// The search includes inactive children, so buttons with Confirm in their names are
		// excluded first. A name that matches more than one keyword goes to the earliest branch.
		foreach (Button button in GetComponentsInChildren<Button>(true)) {
			if (!button.name.Contains("Confirm")) {
				if (button.name.Contains("EraseSave")) {
					eraseSaveButton = button;
				} else if (button.name.Contains("Controls")) {
					controlsButton = button;
				} else if (button.name.Contains("Tutorials")) {
					tutorialsButton = button;
				} else if (button.name.Contains("ChangeUser")) {
					changeUserButton = button;
				}
			}
		}
		audioMixer = GameManager.instance.audioMixer;
		// The sliders must be found before this call, because InitializeSliders uses them without
		// null checks.
		InitializeSliders();
        InitializeMotionButtons();
    }

    public void Initialize(GameObject mainMenu) {
        foreach (VolumeSlider vol in GetComponentsInChildren<VolumeSlider>(true)) {
            if (vol.name.Contains("Music")) {
                musicVol = vol;
            }
            else if (vol.name.Contains("Effects")) {
                effectsVol = vol;
            }
        }
       
        motionButtons = GetComponentsInChildren<MotionButton>(true);
        foreach (Button button in GetComponentsInChildren<Button>(true)) {
            if (!button.name.Contains("Confirm")) {
                if (button.name.Contains("EraseSave")) {
                    eraseSaveButton = button;
                } else if (button.name.Contains("Controls")) {
                    controlsButton = button;
                } else if (button.name.Contains("Tutorials")) {
                    tutorialsButton = button;
                } else if (button.name.Contains("ChangeUser")) {
                    changeUserButton = button;
                }
            }
        }
        audioMixer = GameManager.instance.audioMixer;
        // Any scene other than MenuMain records In Pause as the snapshot to return to. The main
        // menu records Default.
        if (GameManager.instance.GetActiveSceneName() != "MenuMain") {
            prevSnapshot = "In Pause";
        } else {
            prevSnapshot = "Default";
        }
        // While the screen is open, audio uses the Default snapshot, switched with no transition
        // time.
        snapshots[0] = audioMixer.FindSnapshot("Default");
        snapshots[0].TransitionTo(0f);
        this.mainMenu = mainMenu.GetComponent<MenuObject>();
        initConfirmWindow = GetComponentInChildren<MenuObjectOptionsConfirm>(true);
        tutorialArea = GetComponentInChildren<MenuObjectOptionsTutorials>(true);
        base.Initialize();
        InitializeSliders();
        InitializeMotionButtons();
        gameObject.SetActive(true);
        SetActiveObject(musicVol);
    }

    /// <summary>
    /// Saved volumes are stored inverted, as a distance from the slider top, and are read with a
    /// 0.1 scale. With minMaxSliderValues.y at 10 and a saved 3, the slider gets (10 - 3) * 0.1 =
    /// 0.7, and ExitOptionsMenu writes back 10 - 0.7 * 10 = 3. The mixer parameter name also serves
    /// as the save key suffix.
    /// </summary>
    void InitializeSliders() {
        musicVol.SetMixGroup(musicVolParam);
        Debug.Log(SaveManager.GetFloat(musicVolParam));
        Debug.Log(SaveManager.GetFloat(musicVolParam) * 0.1f);
        musicVol.SetSliderValue((musicVol.minMaxSliderValues.y - SaveManager.GetFloat("Settings" + musicVolParam)) * 0.1f);
        effectsVol.SetMixGroup(effectsVolParam);
        effectsVol.SetSliderValue((effectsVol.minMaxSliderValues.y - SaveManager.GetFloat("Settings" + effectsVolParam)) * 0.1f);
    }

    /// <summary>
    /// Screen resolution and window mode are read from PlayerPrefs and every other type from
    /// SaveManager, each under Settings plus inSaveName. Language values are saved one higher than
    /// the item index, so a saved 2 selects item 1.
    /// </summary>
    public void InitializeMotionButtons() {
        foreach (MotionButton but in motionButtons) {
            Debug.Log("Initializing " + but.name);
            if (but.buttonType == MotionButton.ButtonType.ScreenRes || but.buttonType == MotionButton.ButtonType.WindowMode) {
                Debug.Log("Initializing from player prefs type" + but.name);
                but.SetCurrentItem(PlayerPrefs.GetInt("Settings" + but.inSaveName));
            } else {
                but.SetCurrentItem(SaveManager.GetInt("Settings" + but.inSaveName) - (but.buttonType == MotionButton.ButtonType.Language ? 1 : 0));
            }
            
        }
    }

    /// <summary>
    /// Plays the back sound, then either leaves the options menu from BaseMenu or closes the open
    /// sub-view, returns to BaseMenu and refocuses the button that opened the view.
    /// </summary>
    public void GoBack() {
        MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.backEffect);
        switch (state) {
            case OptionsState.BaseMenu:
                ExitOptionsMenu();
                break;
            case OptionsState.ConfirmErase:
                // Passing true makes the confirm window call ChangeState(0) itself and focus the
                // erase button; the ChangeState(0) that follows repeats that reset.
                currentConfirmWindow.CloseConfirmWindow(true);
                ChangeState(0);
                break;
            case OptionsState.ShowingControls:
                if (controlsScreen != null) {
                    controlsScreen.SetActive(true);
                }
                SetActiveObject(controlsButton);
                ChangeState(0);
                break;
            case OptionsState.ShowingTutorials:
                tutorialArea.CloseTutorialArea();
                SetActiveObject(tutorialsButton);
                ChangeState(0);
                break;
        }
    }

    /// <summary>
    /// Each case sets state and the interactable flags of the sliders, motion buttons and option
    /// buttons together, and shows the control named Return only in BaseMenu. Only the tutorials,
    /// erase-save and change-user buttons are null-checked. Values outside 0 to 3 change nothing.
    /// </summary>
    public void ChangeState(int inState) {
        switch (inState) {
            case 0:
                state = OptionsState.BaseMenu;
                musicVol.interactable = true;
                effectsVol.interactable = true;
                EnableAllMotionButtons(true);
                FindControlsByName("Return").gameObject.SetActive(true);
                if (tutorialsButton != null) {
                    tutorialsButton.interactable = true;
                }
            
                if (eraseSaveButton != null) {
                    eraseSaveButton.interactable = true;
                }
                if (changeUserButton != null) {
                    changeUserButton.interactable = true;
                }
                controlsButton.interactable = true;
                if (controlsScreen != null) {
                    controlsScreen.gameObject.SetActive(false);
                }
                break;
            case 1:
                state = OptionsState.ConfirmErase;
                musicVol.interactable = false;
                effectsVol.interactable = false;
                EnableAllMotionButtons(false);
                FindControlsByName("Return").gameObject.SetActive(false);
                if (tutorialsButton != null) {
                    tutorialsButton.interactable = false;
                }

                if (eraseSaveButton != null) {
                    eraseSaveButton.interactable = false;
                }
                if (changeUserButton != null) {
                    changeUserButton.interactable = false;
                }
                controlsButton.interactable = false;
                // Opening the window makes it register as currentConfirmWindow, which GoBack later
                // closes.
                initConfirmWindow.Initialize();
             
                break;
            case 2:
                state = OptionsState.ShowingControls;
                musicVol.interactable = false;
                effectsVol.interactable = false;
                EnableAllMotionButtons(false);
                FindControlsByName("Return").gameObject.SetActive(false);
                if (tutorialsButton != null) {
                    tutorialsButton.interactable = false;
                }

                if (eraseSaveButton != null) {
                    eraseSaveButton.interactable = false;
                }
                if (changeUserButton != null) {
                    changeUserButton.interactable = false;
                }
                controlsButton.interactable = false;
                // Clears the selection so that no options control keeps focus while the controls
                // screen is shown.
                MenuInput.instance.SetCurrentSelectedObject(null);
                if (controlsScreen != null) {
                    controlsScreen.SetActive(true);
                }
                break;
            case 3:
                state = OptionsState.ShowingTutorials;
                musicVol.interactable = false;
                effectsVol.interactable = false;
                EnableAllMotionButtons(false);
                FindControlsByName("Return").gameObject.SetActive(false);
                if (tutorialsButton != null) {
                    tutorialsButton.interactable = false;
                }

                if (eraseSaveButton != null) {
                    eraseSaveButton.interactable = false;
                }
                if (changeUserButton != null) {
                    changeUserButton.interactable = true;
                }
                controlsButton.interactable = false;
                tutorialArea.Initialize();
                break;
        }
    }

    public void OptionControlsScreen() {
        MenuObjectControls menuObjectControls = GetComponentInChildren<MenuObjectControls>(true);
        if (menuObjectControls != null) {
            menuObjectControls.Initialize();
        }
    }

    /// <summary>
    /// Re-enables only buttons that are direct children of the main menu. On a pause menu, the
    /// Notebook button follows CheckCanOpenNotebook and Return stays disabled in the Tutorial Level
    /// scene. The Options button gets focus again.
    /// </summary>
    public void ExitOptionsMenu() {
        mainMenu.gameObject.SetActive(true);
        foreach (Button button in mainMenu.GetComponentsInChildren<Button>(true)) {
            if (button.transform.parent == mainMenu.transform) {
                button.interactable = true;
                if (button.name.Contains("Notebook") && mainMenu is MenuObjectPause) {
                    button.interactable = ((MenuObjectPause)mainMenu).CheckCanOpenNotebook();
                }
                if (button.name.Contains("Return") && mainMenu is MenuObjectPause) {
                    button.interactable = GameManager.instance.GetActiveSceneName() != "Tutorial Level";
                }
                if (button.name.Contains("Options")) {
                    SetActiveObject(button);
                }
            }
        }
        // Converts the slider fraction back to the inverted form that InitializeSliders reads.
        SaveManager.Set("Settings" + musicVolParam, musicVol.minMaxSliderValues.y - (musicVol.GetSliderValue() * musicVol.minMaxSliderValues.y));
        Debug.Log(musicVol.minMaxSliderValues.y - (musicVol.GetSliderValue() * musicVol.minMaxSliderValues.y));
        SaveManager.Set("Settings" + effectsVolParam, effectsVol.minMaxSliderValues.y - (effectsVol.GetSliderValue() * effectsVol.minMaxSliderValues.y));
        gameObject.SetActive(false);
        ChangeState(0);
        if (GameManager.instance.GetActiveSceneName() != "MenuMain") {
            snapshots[0] = audioMixer.FindSnapshot(prevSnapshot);
            snapshots[0].TransitionTo(0f);
        }
        if (controlsScreen != null) {
            controlsScreen.SetActive(false);
        }
        if (tutorialArea != null) {
            tutorialArea.CloseTutorialArea();
        }
        // A resolution change flagged for close is applied once here; clearing the flag stops
        // later exits from applying it again.
        if (currentWindowSettings != null && currentWindowSettings.updateOnClose) {
            currentWindowSettings.updateOnClose = false;
            Screen.SetResolution(currentWindowSettings.screenRes.width, currentWindowSettings.screenRes.height, currentWindowSettings.windowMode);
        }
        SaveManager.SaveFile(false);
       
    }

    /// <summary>
    /// ChangeState uses this to lock the motion buttons while a sub-view is open and unlock them in
    /// BaseMenu.
    /// </summary>
    public void EnableAllMotionButtons(bool enabled) {
        foreach (MotionButton button in motionButtons) {
            button.interactable = enabled;
        }
    }



    public void OpenAccountPicker() {

    }

    public AudioMixer GetAudioMixer() {
        return audioMixer;
    }

    public VolumeSlider GetMusicVol() {
        return musicVol;
    }

    public VolumeSlider GetEffectsVol() {
        return effectsVol;
    }

    public Button GetControlsButton() {
        return controlsButton;
    }

    public Button GetEraseSaveButton() {
        return eraseSaveButton;
    }

    /// <summary>
    /// Called from MenuObjectOptionsConfirm.Initialize, so GoBack knows which window to close.
    /// </summary>
    public void SetCurrentConfirmWindow(MenuObjectOptionsConfirm inWindow) {
        currentConfirmWindow = inWindow;
    }

}
