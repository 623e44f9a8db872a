/*
 * Runs the pause screen. Initialize binds the buttons, the level-info texts and the numbered
 * upgradium images by searching the names of child objects. Activate switches the audio to the
 * pause snapshot, labels and gates the buttons, and fills the level panel. Deactivate undoes those
 * steps and unpauses the level. GoBack closes the innermost open layer, and QuitGame leaves the
 * scene using the same conditions, in the same order, that Activate uses to label the return
 * button. A MenuObjectPauseConfirm child locks and restores these buttons through
 * EnableAllButtons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MEC;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class MenuObjectPause : MenuObject
{
    public GameObject levelInfoArea;

    public string pauseEffect;
    public string unpauseEffect;
    public string pauseMenuSnapshot;

    Button notebook;
    Image notebookAttentionIcon;
    Button quit;
    Button options;
    Button manual;
    Button resume;

    Text levelName;
    Text levelDescription;
    Text timeSpent;
    Text upgradiumCount;
    List<Text> variousTitles = new List<Text>();
    /// <summary>
    /// There are always 15 slots, filled by Initialize from image names, so the panel can show at
    /// most 15 orbs.
    /// </summary>
    Image[] upgradium = new Image[15];
    /// <summary>
    /// Read once from slot 0 during Initialize, before any alpha has been changed. Uncollected orbs
    /// reuse this colour with alpha set to 0.
    /// </summary>
    Color upgradiumFillColor;

    MenuObjectPauseConfirm confirmWindow;
    MenuObjectOptionsTutorials tutorialArea;

    float[] audioFloats = new float[] { 0, 1 };
    AudioMixerSnapshot[] snapshots = new AudioMixerSnapshot[2];

    public override void Initialize()
    {
        // The guard makes the binding run only once, even though Activate calls Initialize
        // whenever it has not yet run.
        if (!initialized)
        {
            base.Initialize();

            // Passing true includes inactive children, so buttons in hidden sub-panels are found.
            // Matching is by substring, and a name that contains several keys goes to the first
            // branch that matches.
            Button[] buttons = GetComponentsInChildren<Button>(true);

            foreach (Button button in buttons)
            {
                if (button.name.Contains("Return"))
                    quit = button;
                else if (button.name.Contains("Notebook"))
                {
                    notebook = button;

                    // If several child images contain "Attention", the last one found is kept.
                    Image[] notebookGizmos = notebook.GetComponentsInChildren<Image>(true);
                    foreach (Image imag in notebookGizmos)
                    {
                        if (imag.name.Contains("Attention"))
                        {
                            notebookAttentionIcon = imag;
                        }
                    }
                }
                else if (button.name.Contains("Resume"))
                    resume = button;
                else if (button.name.Contains("Options"))
                    options = button;
                else if (button.name.Contains("Manual"))
                    manual = button;
            }

            // Order matters. LevelName and Description are tested before Title, and Title before
            // Time and Upgradium. A text named "TimeTitle" therefore becomes a title, which
            // UpdateLevelInfoArea later toggles by its name.
            Text[] levelParts = levelInfoArea.GetComponentsInChildren<Text>(true);
            foreach (Text textObject in levelParts)
            {
                if (textObject.name.Contains("LevelName"))
                    levelName = textObject;
                else if (textObject.name.Contains("Description"))
                    levelDescription = textObject;
                else if (textObject.name.Contains("Title"))
                    variousTitles.Add(textObject);
                else if (textObject.name.Contains("Time"))
                    timeSpent = textObject;
                else if (textObject.name.Contains("Upgradium"))
                    upgradiumCount = textObject;
            }

            Image[] upgradiumObjects = levelInfoArea.GetComponentsInChildren<Image>(true);
            foreach (Image image in upgradiumObjects)
            {
                if (image.name.Contains("Upgradium") && !image.name.Contains("Frame"))
                {
                    // The slot is the one-based number after the last underscore, so "Upgradium_3"
                    // goes to upgradium[2]. Each name must end in a number from 1 to 15, or
                    // int.Parse or the array index throws.
                    int lastUnderscore = image.name.LastIndexOf('_');
                    upgradium[int.Parse(image.name.Substring(lastUnderscore + 1)) - 1] = image;
                }
            }

            tutorialArea = GetComponentInChildren<MenuObjectOptionsTutorials>(true);
            confirmWindow = GetComponentInChildren<MenuObjectPauseConfirm>(true);

            // Slot 0 must have been bound above, because its colour becomes the filled colour.
            upgradiumFillColor = upgradium[0].color;

            initialized = true;
        }
    }

    /// <summary>
    /// With autoActivateNotebook set, the notebook opens at once and the pause panel's own
    /// GameObject is not activated.
    /// </summary>
    public void Activate(bool autoActivateNotebook = false)
    {
        if (!initialized)
            Initialize();

        if (effectTrigger != null)
        {
            effectTrigger.PlayEffect(pauseEffect, null, Vector2.zero, Vector2.zero);
        }

        MenuInput.SetInputStatus(true);

        // The first child button found, inactive ones included, gets the initial focus.
        SetActiveObject(GetComponentInChildren<Button>(true));
        Debug.Log("Selecting a button");

        SetActiveMenuObject(this);

        CheckNotebookButton();

        // Without a level manager, the quit label and the level panel keep whatever state they had
        // before.
        LevelManager levelManager = LevelManager.levelManager;
        if (levelManager != null)
        {
            // The pointOfNoReturn flag takes priority over the scene. In HubWorld the label
            // depends on the mainLoop flag, and elsewhere on whether this is a demo build.
            // QuitGame branches in the same order.
            if (SaveManager.GetBool("pointOfNoReturn"))
                quit.GetComponentInChildren<Text>(true).text = LocalizationDictionary.Translate("Roll Back").ToUpper();
            else if (GameManager.instance.GetActiveSceneName() == "HubWorld")
            {
                if (!SaveManager.GetBool("mainLoop"))
                    quit.GetComponentInChildren<Text>(true).text = LocalizationDictionary.Translate("Exit").ToUpper();
                else
                    quit.GetComponentInChildren<Text>(true).text = LocalizationDictionary.Translate("Save and Quit").ToUpper();
            }
            else if (!GameManager.instance.demoBuild)
                quit.GetComponentInChildren<Text>(true).text = LocalizationDictionary.Translate("Return To Rift").ToUpper();
            else
                quit.GetComponentInChildren<Text>(true).text = LocalizationDictionary.Translate("Reset Demo").ToUpper();

            levelInfoArea.gameObject.SetActive(true);
            UpdateLevelInfoArea();
        }

        // A transition time of 0 switches the mixer to the pause snapshot immediately. Deactivate
        // returns to "Default" the same way.
        snapshots[0] = GameManager.instance.audioMixer.FindSnapshot("In Pause");
        snapshots[0].TransitionTo(0.0f);

        if (autoActivateNotebook)
        {
            MenuController.instance.GetNotebook().CallInitialize(true);
        }
        else
        {
            // Button states are set only on this path. When the notebook opens instead, these
            // buttons keep whatever state they had.
            quit.interactable = CheckReturnButton();
            options.interactable = CheckOptionsButton();

            gameObject.SetActive(true);
        }
    }

    public void Deactivate()
    {
        if (gameObject != null)
        {
            // FinishedClose re-enables the buttons, and if a quit was pending it calls QuitGame,
            // which calls Deactivate again.
            if (confirmWindow.GetInitialized())
                confirmWindow.FinishedClose();

            LevelManager.levelManager.UnpauseGame();
            MenuInput.SetInputStatus(false);
            MenuInput.instance.ClearMenuInput(true);
            gameObject.SetActive(false);

            if (effectTrigger != null)
            {
                effectTrigger.PlayEffect(unpauseEffect, null, Vector2.zero, Vector2.zero);
            }

            snapshots[0] = GameManager.instance.audioMixer.FindSnapshot("Default");
            snapshots[0].TransitionTo(0.0f);

            if (tutorialArea.gameObject.activeSelf)
                tutorialArea.CloseTutorialArea();
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Looks up the current world by name and the level by id, both case-insensitively, in the
    /// world index. If either is missing, the whole panel is hidden and nothing else is updated.
    /// </summary>
    private void UpdateLevelInfoArea()
    {
        WorldIndex worldIndexFile = GameManager.instance.GetWorldIndexFile();

        WorldInfo levelWorld = null;
        LevelInfo levelInQuestion = null;

        MenuColors colors = MenuController.instance.GetColorFromID(LevelManager.levelManager.world);

        for (int i = 0; i < worldIndexFile.worldInfo.Length; i++)
        {
            if (worldIndexFile.worldInfo[i].worldName.ToLower() == LevelManager.levelManager.world.ToString().ToLower())
            {
                levelWorld = worldIndexFile.worldInfo[i];
                break;
            }
        }

        if (levelWorld == null)
        {
            levelInfoArea.gameObject.SetActive(false);
            return;
        }

        foreach (LevelInfo level in levelWorld.levelInfo)
        {
            if (level.id.ToLower() == LevelManager.levelManager.levelName.ToLower())
            {
                levelInQuestion = level;
                break;
            }
        }

        if (levelInQuestion == null)
        {
            levelInfoArea.gameObject.SetActive(false);
            return;
        }

        levelName.text = LocalizationDictionary.Translate(levelWorld.worldName).ToUpper() + ": " + LocalizationDictionary.Translate(levelInQuestion.levelName).ToUpper();
        levelName.color = colors.outlineColor;

        levelDescription.text = LocalizationDictionary.Translate(levelInQuestion.description);

        // The hq and tutorial levels show no timer.
        if (levelInQuestion.id != "hq" && levelInQuestion.id != "tutorial")
        {
            timeSpent.gameObject.SetActive(true);

            // For example, 125.7 seconds gives minutes = 2 and seconds = floor(5.7) = 5, shown as
            // "2:05". Seconds under 10 get a leading zero.
            float minutes = Mathf.FloorToInt(LevelManager.levelManager.GetCurrentTime() / 60.0f);
            float seconds = Mathf.FloorToInt(LevelManager.levelManager.GetCurrentTime() - (minutes * 60.0f));

            timeSpent.text = minutes.ToString() + ":" + (seconds < 10.0f ? "0" : string.Empty) + seconds.ToString();
        }
        else
            timeSpent.gameObject.SetActive(false);

        List<UpgradeOrb> upgradiumObjects = LevelManager.levelManager.GetUpgradeOrbs();

        int upgradiumFoundCount = 0;

        // A slot is shown only if the level has an orb at that index. An orb counts as found if it
        // was collected in this run or if its save flag is set; the flag name is "Upgradium" +
        // level name + one-based index. Orbs not found keep their slot but become fully
        // transparent.
        for (int i = 0; i < upgradium.Length; i++)
        {
            if (i < upgradiumObjects.Count)
            {
                upgradium[i].gameObject.SetActive(true);

                if (upgradiumObjects[i].GetCollected() || SaveManager.GetBool("Upgradium" + LevelManager.levelManager.levelName + (i + 1)))
                {
                    upgradium[i].color = upgradiumFillColor;
                    upgradiumFoundCount += 1;
                }
                else
                {
                    upgradium[i].color = new Color(upgradiumFillColor.r, upgradiumFillColor.g, upgradiumFillColor.b, 0);
                }
            }
            else
                upgradium[i].gameObject.SetActive(false);
        }

        // Shows found/total, such as "3/5", and is hidden when the level has no orbs.
        if (upgradiumObjects.Count > 0)
        {
            upgradiumCount.gameObject.SetActive(true);
            upgradiumCount.text = upgradiumFoundCount + "/" + upgradiumObjects.Count;
        }
        else
            upgradiumCount.gameObject.SetActive(false);

        // Titles take the world's outline colour. The time title follows the timer's hq/tutorial
        // rule, and the upgradium title is hidden in hq or when the level has no orbs.
        for (int i = 0; i < variousTitles.Count; i++)
        {
            variousTitles[i].color = colors.outlineColor;

            if (variousTitles[i].name.Contains("Time"))
            {
                variousTitles[i].gameObject.SetActive(levelInQuestion.id != "hq" && levelInQuestion.id != "tutorial");
            }
            else if (variousTitles[i].name.Contains("Upgradium"))
            {
                variousTitles[i].gameObject.SetActive(levelInQuestion.id != "hq" && upgradiumObjects.Count > 0);
            }
        }
    }

    public void GoBack()
    {
        // Back closes only the innermost layer. A visible confirm window closes first, then the
        // tutorial area (restoring the buttons and focusing the manual button), and only then the
        // pause screen itself.
        if (confirmWindow.gameObject.activeSelf)
        {
            confirmWindow.CloseConfirmWindow(false);
        }
        else if (tutorialArea.gameObject.activeInHierarchy)
        {
            tutorialArea.CloseTutorialArea();
            EnableAllButtons(true);
            SetActiveObject(manual);
        }
        else
            Deactivate();
    }

    public void QuitGame()
    {
        // Deactivate runs first, so the level is unpaused and the menu hidden before any scene
        // transition is created.
        Deactivate();

        if (SaveManager.GetBool("pointOfNoReturn"))
        {
            // After the point of no return, dialogue variables are rolled back and every objective
            // is rechecked before returning to the hub.
            DialogueHandler.instance.RollBackVariables();

            if (ObjectiveManager.instance != null)
            {
                foreach (ObjectiveManager.Objective obj in ObjectiveManager.instance.objectives)
                    obj.CheckCompleted();
            }

            GameManager.instance.CreateTransition("HubWorld", false);
        }
        else if (GameManager.instance.GetActiveSceneName() == "HubWorld")
        {
            // Leaving the hub for the main menu clears all dialogue variables unless the save
            // conditions hold.
            if (!SaveManager.CheckSaveConditions())
                DialogueHandler.instance.ResetAndClearallDialogueVariables();
            GameManager.instance.CreateTransition("MenuMain", false);
        }
        else
        {
            // When leaving a level, an object unlocked through dialogue is set back to notFound
            // and detached from its notebook entry.
            if (DialogueHandler.instance.GetUnlockedObject() != null)
            {
                Debug.Log("Removing a clue from here.");
                InvestigationManager.instance.SetState(DialogueHandler.instance.GetUnlockedObject().name, InvestigationState.notFound, false);

                if (MenuController.instance != null && MenuController.instance.GetNotebook() != null)
                {
                    MenuObjectNotebookObject negm = MenuController.instance.GetNotebook().GetObjectFromName(DialogueHandler.instance.GetUnlockedObject().name);
                    if (negm != null)
                    {
                        negm.SetInvestigationObject(null, false);
                    }
                }
            }

            // Orbs collected during this run are cleared everywhere except the Rift world.
            if (LevelManager.levelManager.world != World.Rift)
                UpgradeOrb.orbsCollected.Clear();

            if (!GameManager.instance.demoBuild)
            {
                GameManager.instance.CreateTransition("HubWorld", false);
            }
            else
                GameManager.instance.CreateTransition("MenuMain", false);
        }
    }

    /// <summary>
    /// With no profiles returned, the notebook button is disabled and the attention icon is left
    /// untouched. Otherwise the icon shows if any profile, boss profile, clue or evidence is
    /// justFound or updated. It is hidden when the loop reaches the last entry without a match.
    /// </summary>
    public void CheckNotebookButton()
    {
        List<InvestigationObject> checkerList = new List<InvestigationObject>();

        checkerList.AddRange(InvestigationManager.instance.GetObjectsOfType(InvestigationType.profile, true));

        if (checkerList.Count < 1)
        {
            notebook.interactable = false;
            return;
        }
        else
        {
            if (InvestigationManager.instance.GetObjectsOfType(InvestigationType.profile, true).Count < 1 && notebook.interactable == true)
            {
                notebook.interactable = false;
                return;
            }
            else
                notebook.interactable = true;
        }

        checkerList.AddRange(InvestigationManager.instance.GetObjectsOfType(InvestigationType.bossProfile, true));
        checkerList.AddRange(InvestigationManager.instance.GetObjectsOfType(InvestigationType.clue, true));
        checkerList.AddRange(InvestigationManager.instance.GetObjectsOfType(InvestigationType.evidence, true));

        for (int i = 0; i < checkerList.Count; i++)
        {
            if (checkerList[i].state == InvestigationState.justFound || checkerList[i].state == InvestigationState.updated)
            {
                notebookAttentionIcon.gameObject.SetActive(true);
                break;
            }
            else if (i + 1 == checkerList.Count)
                notebookAttentionIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Return is disabled in "Tutorial Level" and in any scene whose name contains "Interlevel". It
    /// is allowed everywhere else, demo builds included.
    /// </summary>
    public bool CheckReturnButton()
    {
        if (GameManager.instance.GetActiveSceneName() == "Tutorial Level")
            return false;
        if (GameManager.instance.GetActiveSceneName() == "HubWorld")
            return true;
        else if (GameManager.instance.GetActiveSceneName().Contains("Interlevel"))
            return false;
        else
            if (GameManager.instance.demoBuild)
            return true;

        return true;
    }

    /// <summary>
    /// Options are unavailable in demo builds.
    /// </summary>
    public bool CheckOptionsButton()
    {
        if (GameManager.instance.demoBuild)
            return false;
        return true;
    }

    /// <summary>
    /// Uses the same profile test as CheckNotebookButton. EnableAllButtons calls it when it
    /// re-enables the buttons.
    /// </summary>
    public bool CheckCanOpenNotebook()
    {
        if (InvestigationManager.instance.GetObjectsOfType(InvestigationType.profile, true).Count < 1)
        {
            Debug.Log("Go Away no one is home");
            return false;
        }
        else
        {
            Debug.Log("Come on in the water's fine");
            return true;
        }
    }

    public void EnableAllButtons(bool enable)
    {
        // The notebook stays locked without a profile, and return where the return check disables
        // it, even when all buttons are enabled.
        notebook.interactable = CheckCanOpenNotebook() && enable;
        // In demo builds the options button is left as it was, which keeps the disabled state that
        // CheckOptionsButton gave it in Activate.
        if (!GameManager.instance.demoBuild)
            options.interactable = enable;
        quit.interactable = CheckReturnButton() && enable;
        resume.interactable = enable;
        manual.interactable = enable;
    }

    /// <summary>
    /// The confirm window uses this to put focus back on the return button after it closes.
    /// </summary>
    public Selectable GetReturnButton()
    {
        return quit;
    }
}
