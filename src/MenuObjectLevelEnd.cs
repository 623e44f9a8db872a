/*
 * Runs the end-of-level results screen as a state machine. Initialize finds the UI parts by the
 * names of its child objects, snapshots the player level and orb count, and enters
 * InitializeScreen, which fills in the level details and the experience bar and starts the
 * on-screen animation. Update then does the per-frame work for the current state: it waits for the
 * animation flag, shows the time and writes the clue text, counts orbs through ObjectCountArea,
 * fills the bar, pauses for level-ups and shows the queued unlock popups. Once the forward button
 * appears, TriggerCloseEndScreen saves completion, checks achievements, resets all fields and
 * text, and hands off to follow-up dialogue or a scene transition chosen by EvaluateToLevel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectLevelEnd : MenuObject
{
    /// <summary>
    /// Slider units per second the bar moves in ShowExperience. The slider runs from 0 to 1, so a
    /// step of 0.5 fills an empty bar in 2 seconds.
    /// </summary>
    public float levelSliderStep;
    /// <summary>
    /// Seconds a full bar is held before the level goes up. It is counted with unscaled delta time,
    /// so it still advances when the time scale is zero.
    /// </summary>
    public float levelUpPauseTime;

    [Header("Sound Effects")]
    public string levelUpEffect;
    public string levelBarFillEffect;

    /// <summary>
    /// Starts at None because SetNewState ignores a request for the state already held; that lets
    /// the first InitializeScreen run its enter actions.
    /// </summary>
    LevelEndState state = LevelEndState.None;

    string strLevelName;

    LocalizedText levelName;
    Image worldImage;

    LevelInfo levelInfo;
    WorldInfo worldInfo;

    #region Text Display

    Text timeDisplay;
    Text timeTitle;

    Slider levelSlider;
    [HideInInspector]
    public Image sliderBackground;

    Text levelDisplay;
    Text currentOutOfTotalDisplay;

    float levelUpPauseTimer;

    /// <summary>
    /// Copied from UpgradeManager.playerLevel on open and raised by one at each PauseForLevelUp.
    /// The label and the thresholds used for the bar therefore follow the animation, not the stored
    /// level.
    /// </summary>
    int internalLevel; // Determine actual level up at the correct time
    /// <summary>
    /// Target slider value in the 0 to 1 range, set by CalculateNewSliderValue. ShowExperience
    /// moves the slider toward it every frame.
    /// </summary>
    float levelEndValue;

    DialogueSpawner followupDialogue;

    Image clueSplit;

    Image clueOverlay;
    Image clueFrame;
    Image clueImage;

    Text clueDescription;
    Text clueTitle;

    InvestigationObject clueObject;

    #endregion

    #region Area Sections
    
    // Area Titles
    Text levelAreaName;

    // Collectables Count
    ObjectCountArea orbDisplay;
    ObjectCountArea cardDisplay;

    int orbsCollected;
    int internalOrbCount;

    #endregion

    /// <summary>
    /// Text writers for the clue panel, rebuilt by SetClueInformation. When the level has no clue
    /// the list stays empty, so ShowCollectedClue finishes on its first frame.
    /// </summary>
    List<LetterText> clueWrites = new List<LetterText>();

    MenuPopUp activePopup;

    /// <summary>
    /// Queue of unlock popups filled by CheckNewUpgrades. ShowUnlocks takes from the front and
    /// opens one popup at a time.
    /// </summary>
    List<MenuPopUpHandler.PopupInformation> heldPopups = new List<MenuPopUpHandler.PopupInformation>();

    /// <summary>
    /// Index of the last orb icon whose count has been handled. The value -1 means none, so
    /// CountOrbs starts with icon 0. UpdateLevelSlider sets it from holdOrbNum.
    /// </summary>
    int currentStopObject = -1;

    Button forwardButton;

    MenuColors worldColor;

    /// <summary>
    /// Set through UpdateAnimBool. AnimOnScreen waits until it is true before moving on to
    /// ShowTime.
    /// </summary>
    bool completedOnScreen = false;

    public enum EndObjectType
    {
        Upgradium,
        Card
    }
    /// <summary>
    /// May be called again on each level end. The child lookup runs only while initialized is
    /// false, but level, orb count, level name and the active state are refreshed on every call. A
    /// null dSpawner keeps the earlier followupDialogue.
    /// </summary>
    public void Initialize(DialogueSpawner dSpawner)
    {
        base.Initialize();

        if (MenuController.instance.GetNotebook().gameObject.activeSelf)
            MenuController.instance.GetNotebook().CloseNotebook(true);

        // Fetched before the child lookup because InitializeExperienceBar tints the area name with
        // this colour.
        worldColor = MenuController.instance.GetColorFromID(LevelManager.levelManager.world);

        if (!initialized)
        {
            // Only direct children are visited, each matched by a name substring in the order of
            // these checks. A child whose name holds both "Time" and "Count" goes to
            // InitializeTime alone.
            foreach(Transform a in this.transform)
            {
                if (a.name.Contains("Time"))
                {
                    InitializeTime(a.gameObject);
                }
                else if (a.name.Contains("Count"))
                {
                    InitializeCounters(a.gameObject);
                }
                else if (a.name.Contains("ExperienceBar"))
                {
                    InitializeExperienceBar(a.gameObject);
                }
                else if (a.name.Contains("LevelInformation"))
                {
                    InitializeLevelInformation(a.gameObject);
                }
                else if (a.name.Contains("ClueFound"))
                {
                    InitializeClue(a.gameObject);
                }
            }

            // The close control is kept hidden and non-interactable until ReadyToExit turns it on.
            forwardButton = FindControlsByName("CloseMenu").gameObject.GetComponent<Button>();

            effectTrigger = this.GetComponent<EffectTrigger>();
            anim = this.GetComponent<Animator>();

            initialized = true;
        }

        // Snapshot of the stored progress. The animation counts up from these values without
        // touching UpgradeManager.
        internalLevel = UpgradeManager.playerLevel;
        internalOrbCount = UpgradeManager.orbCount;

        strLevelName = LevelManager.levelManager.levelName;

        gameObject.SetActive(true);

        if (dSpawner != null)
            followupDialogue = dSpawner;

        MenuInput.SetInputStatus(true);

        Debug.Log(timeTitle.color);
        Debug.Log(worldColor.outlineColor);

        // Entering InitializeScreen runs the setup chain through SetNewState, which goes straight
        // on to AnimOnScreen.
        SetNewState(LevelEndState.InitializeScreen);
	}

    #region Initialization

    /// <summary>
    /// The first Image found becomes a fallback worldImage. It is replaced if an image named
    /// "WorldImage" exists, and an image named "Accent" becomes clueSplit.
    /// </summary>
    void InitializeLevelInformation(GameObject levelInfoHolder)
    {
        worldImage = levelInfoHolder.GetComponentInChildren<Image>(true);

        LocalizedText[] levelInformation = levelInfoHolder.GetComponentsInChildren<LocalizedText>(true);

        foreach (LocalizedText a in levelInformation)
        {
            if (a.name.Contains("LevelName"))
                levelName = a;
        }

        Image[] imageInformation = levelInfoHolder.GetComponentsInChildren<Image>(true);
        foreach (Image a in imageInformation)
        {
            if (a.name.Contains("WorldImage"))
                worldImage = a;

			else if (a.name.Contains("Accent"))
				clueSplit = a;
        }
    }

    /// <summary>
    /// Text names containing "Numbers" hold the time value; other names containing "Name" hold its
    /// title.
    /// </summary>
    void InitializeTime(GameObject timeHolder)
    {
        Debug.Log("Found Time Area");

        Text[] textComponents = timeHolder.GetComponentsInChildren<Text>(true);

        foreach(Text a in textComponents)
        {
            if (a.name.Contains("Numbers"))
                timeDisplay = a;
            else if (a.name.Contains("Name"))
                timeTitle = a;
        }
    }

    /// <summary>
    /// The "Level" check skips names containing "Next", so the "NextLevel" text goes to the
    /// progress label and not to the level label.
    /// </summary>
    void InitializeExperienceBar(GameObject expHolder)
    {
        levelSlider = expHolder.GetComponentInChildren<Slider>(true);

        Text[] text = expHolder.GetComponentsInChildren<Text>(true);

        foreach(Text a in text)
        {
            if (a.name.Contains("Level") && !a.name.Contains("Next"))
                levelDisplay = a;
            else if (a.name.Contains("NextLevel"))
                currentOutOfTotalDisplay = a;
            else if (a.name.Contains("Name"))
            {
                levelAreaName = a;
                levelAreaName.color = worldColor.outlineColor;
            }
        }

        // Only the slider's own children are searched. GetSliderEndPos measures the background
        // found here.
        Image[] imageComponents = levelSlider.GetComponentsInChildren<Image>(true);

        foreach (Image a in imageComponents)
        {
            if (a.name.Contains("Background"))
                sliderBackground = a;
        }
    }

	/// <summary>
	/// Images are sorted by "Overlay", "Border" and "Icon" in that priority, and texts by
	/// "Description" before "Title".
	/// </summary>
	void InitializeClue(GameObject clueHolder)
	{
		Image[] imageInformation = clueHolder.GetComponentsInChildren<Image>(true);

		foreach (Image a in imageInformation)
		{
			if (a.name.Contains("Overlay"))
				clueOverlay = a;
			else if (a.name.Contains("Border"))
				clueFrame = a;
			else if (a.name.Contains("Icon"))
				clueImage = a;
		}

		Text[] textInformation = clueHolder.GetComponentsInChildren<Text>(true);

		foreach (Text a in textInformation)
		{
			if (a.name.Contains("Description"))
				clueDescription = a;
			else if (a.name.Contains("Title"))
				clueTitle = a;
		}
	}

	/// <summary>
	/// Children named with "Count" become a row of collectable icons. "Orb" rows count Upgradium,
	/// "Card" rows count cards, and any other name is ignored.
	/// </summary>
	void InitializeCounters(GameObject inCounter)
    {
        if (inCounter.name.Contains("Orb"))
        {
            orbDisplay = new ObjectCountArea(inCounter, this, EndObjectType.Upgradium);
        }
        else if (inCounter.name.Contains("Card"))
        {
            cardDisplay = new ObjectCountArea(inCounter, this, EndObjectType.Card);
        }
    }

    #endregion

    /// <summary>
    /// Every world and level in the index is scanned for an id equal to the current level name, and
    /// the last match wins. If nothing matches, levelInfo and worldInfo keep their earlier values.
    /// </summary>
    void SetLevelInformation()
    {
        WorldIndex loadedWorldIndex = GameManager.instance.GetWorldIndexFile();

        for(int i = 0; i < loadedWorldIndex.worldInfo.Length; i++)
        {
            WorldInfo wInfo = loadedWorldIndex.worldInfo[i];
            for(int j = 0; j < wInfo.levelInfo.Count; j++)
            {
                if (wInfo.levelInfo[j].id == LevelManager.levelManager.levelName)
                {
                    levelInfo = wInfo.levelInfo[j];
                    worldInfo = wInfo;
                }
            }
        }

        levelName.Write(levelInfo.levelName);
        // The world picture is loaded by world name from a folder chosen by the current language
        // code.
        worldImage.sprite = Tools.LoadSprite(worldInfo.worldName, "Sprites/GUI/LevelSelect/" + LocalizationDictionary.LangCode(LocalizationDictionary.language) + "/");
        levelName.GetComponent<Text>().color = worldColor.outlineColor;

		clueSplit.color = worldColor.outlineColor;

		timeTitle.color = worldColor.outlineColor;

        levelAreaName.color = worldColor.outlineColor;

        orbDisplay.areaTitle.color = worldColor.outlineColor;
    }

    /// <summary>
    /// Looks up the clue named by the level's clueUnlock. When none is found, clueWrites stays
    /// empty and the clue panel is not shown.
    /// </summary>
    void SetClueInformation()
    {
        clueWrites.Clear();
        clueObject = InvestigationManager.instance.FindByName(LevelManager.levelManager.clueUnlock);
		if (clueObject != null)
		{
			clueImage.sprite = Tools.LoadSprite(clueObject.image, MenuController.instance.GetNotebook().imagePath, MenuController.instance.GetNotebook().GetLoadedSprites());

            // Both writers use the same 0.01 value and upper-cased translated strings.
            // ShowCollectedClue steps them until both report finished.
            clueWrites.Add(new LetterText(clueDescription, .01f, LocalizationDictionary.Translate("Check your Notebook").ToUpper()));
			clueWrites.Add(new LetterText(clueTitle, .01f, LocalizationDictionary.Translate("Notebook Updated").ToUpper()));

            clueOverlay.gameObject.SetActive(true);
            // The panel's own animator, on the overlay's parent, brings the clue section on
            // screen.
            clueOverlay.transform.parent.GetComponent<Animator>().SetBool("OnScreen", true);
            clueTitle.color = worldColor.outlineColor;
		}
    }

    #region Updating Display States

    private void Update()
    {
        UpdateStates();
    }

    /// <summary>
    /// Only five states do work each frame. The others wait for a SetNewState call from an enter
    /// action or from outside code.
    /// </summary>
    void UpdateStates()
    {
        switch (state)
        {
            case LevelEndState.AnimOnScreen:
                if (completedOnScreen)
                    SetNewState(LevelEndState.ShowTime);

                break;

            case LevelEndState.ShowExperience:

                // MoveTowards never overshoots, so the approximate check below is reached. For
                // example, with a step of 0.5, moving from 0.2 to 0.3 takes about 0.2 seconds.
                levelSlider.value = Mathf.MoveTowards(levelSlider.value, levelEndValue, levelSliderStep * Time.deltaTime);

                if (Mathf.Approximately(levelSlider.value, levelEndValue))
                {
                    // A target of 0.98 or more counts as a full bar, and CalculateNewSliderValue
                    // clamps it at 1. Both branches go back to CountOrbs, which starts the next
                    // icon.
                    if (levelSlider.value >= .98f)
                        SetNewState(LevelEndState.PauseForLevelUp);
                    else
                        SetNewState(LevelEndState.CountOrbs);
                }

                break;

            case LevelEndState.PauseForLevelUp:

                if (levelUpPauseTimer >= levelUpPauseTime)
                {
                    // The level goes up only after the pause. The bar restarts at 0 for the next
                    // level, and CheckNewUpgrades queues the popups for the level just reached.
                    internalLevel += 1;
                    levelUpPauseTimer = 0.0f;
                    levelSlider.value = 0.0f;

                    levelDisplay.text = LocalizationDictionary.Translate("LVL") + " " + internalLevel;

					CheckNewUpgrades();

                    SetNewState(LevelEndState.CountOrbs);
                }
                else
                {
                    levelUpPauseTimer += Time.unscaledDeltaTime;
                }

                break;

            case LevelEndState.ShowUnlocks:

                // A new popup opens only after ClearActivePopup has cleared the previous one. When
                // the queue is empty and nothing is open, the screen moves to ReadyToExit.
                if (heldPopups.Count > 0 && activePopup == null)
                {
                    activePopup = MenuPopUpHandler.instance.SpawnPopUp(heldPopups[0]);

					heldPopups.RemoveAt(0);
                    heldPopups.TrimExcess();
                }
                else if (heldPopups.Count <= 0 && activePopup == null)
                {
                    SetNewState(LevelEndState.ReadyToExit);
                }

                break;

            case LevelEndState.ShowCollectedClue:
                // Each frame, every unfinished writer is stepped. canExit stays true only when all
                // writers are finished, and then orb counting begins.
                bool canExit = true;
                for (int i = 0; i < clueWrites.Count; i++)
                {
                    if (!clueWrites[i].GetFinishedWriting())
                    {
                        clueWrites[i].WriteText();
                        canExit = false;
                    }
                }

                if (canExit)
                    SetNewState(LevelEndState.CountOrbs);

                break;
        }
    }

    #endregion

	#region State Healpers

    /// <summary>
    /// Usual flow: InitializeScreen, AnimOnScreen, ShowTime, ShowCollectedClue, then CountOrbs
    /// alternating with ShowExperience or PauseForLevelUp, then ShowUnlocks and ReadyToExit.
    /// CountCards has no actions.
    /// </summary>
    public enum LevelEndState
    {
        None,

        InitializeScreen,

        ShowTime,

        CountOrbs,
		ShowExperience,
		PauseForLevelUp,

        ShowUnlocks,

        CountCards,

        ShowCollectedClue,

		ReadyToExit,

        AnimOnScreen
    }

    /// <summary>
    /// Enter actions run once per change, and a request for the current state does nothing. Several
    /// cases call this method again to chain states in one call, such as InitializeScreen to
    /// AnimOnScreen and ShowTime to ShowCollectedClue.
    /// </summary>
    public void SetNewState(LevelEndState newState)
    {
        if (newState != state)
        {
            state = newState;

            switch (newState)
            {
                case LevelEndState.InitializeScreen:

                    MusicManager.Play("Dialogue/Triumphant");
                    SetLevelInformation();

					// A transition time of 0 switches the mixer snapshot at once.
					GameManager.instance.audioMixer.FindSnapshot("In Dialogue").TransitionTo(0.0f);

                    // Called without animate, so the label and bar show the stored progress before
                    // counting starts.
                    UpdateLevelSlider();

                    SetNewState(LevelEndState.AnimOnScreen);

                    break;

                case LevelEndState.AnimOnScreen:

                    anim.SetBool("OnScreen", true);

                    break;

                case LevelEndState.ShowTime:
                    timeDisplay.text = UpdateTimerDisplay();

                    SetNewState(LevelEndState.ShowCollectedClue);

                    break;

                case LevelEndState.CountOrbs:

                    orbDisplay.UpdateObjectArea();

                    // Starts the next icon if one remains. For example, with 3 orbs and
                    // currentStopObject at 2, the test 3 < 3 fails and the screen moves to
                    // ShowUnlocks. A level with no orbs goes there at once.
                    if (currentStopObject + 1 < orbDisplay.GetMaxObjects())
                        orbDisplay.objectDisplay[currentStopObject + 1].UpdateAnimator(true);
                    else
                        SetNewState(LevelEndState.ShowUnlocks);

                    break;

                case LevelEndState.PauseForLevelUp:

                    // The level-up effect plays only when an EffectTrigger component was found.
                    if (effectTrigger != null)
                        effectTrigger.PlayEffect(levelUpEffect);

                    break;

                case LevelEndState.CountCards:

                    break;

                case LevelEndState.ShowCollectedClue:

                    SetClueInformation();

                    break;

                case LevelEndState.ReadyToExit:

                    // The button is shown, made interactable and given input focus so the player
                    // can close the screen.
                    forwardButton.gameObject.SetActive(true);
                    forwardButton.interactable = true;
                    MenuInput.instance.SetCurrentSelectedObject(forwardButton);

                    break;
            }
        }
    }

    string UpdateTimerDisplay()
    {
        float timeInSeconds = LevelManager.levelManager.GetCurrentTime();

        // minutes holds whole minutes as a float, and seconds keeps the fraction. For example,
        // 75.456 gives 1 and 15.456.
        float minutes = Mathf.FloorToInt(timeInSeconds / 60.0f);
        float seconds = timeInSeconds - (minutes * 60.0f);

        // Best times are stored under two keys built from the level name, one for minutes and one
        // for seconds.
        float minuteRecord = SaveManager.GetFloat("TimeMin" + strLevelName);
        float secondRecord = SaveManager.GetFloat("TimeSec" + strLevelName);

        // A stored record of 0:00 is read as no record yet, so any time is saved on first completion;
        // with a record of 2 minutes, a finish at 1 minute saves straight away, while a finish at
        // 2 minutes only saves if its seconds are lower.
        if (minutes <= minuteRecord || (minuteRecord == 0 && secondRecord == 0))
        {
            if (minutes == minuteRecord)
            {
                if (seconds < secondRecord || secondRecord == 0)
                {
                    SaveManager.Set("TimeMin" + strLevelName, minutes);
                    SaveManager.Set("TimeSec" + strLevelName, seconds);
                }
            }
            else
            {
                SaveManager.Set("TimeMin" + strLevelName, minutes);
                SaveManager.Set("TimeSec" + strLevelName, seconds);
            }
        }

        // Seconds under ten get a leading zero, so 62.5 shows as "1:02.50" and 75.456 as
        // "1:15.46". The "n2" format follows the current culture's separators.
        return minutes + ":" + (seconds < 10.0f ? "0" : string.Empty) + seconds.ToString("n2");
    }

    // For Updating Level Slider
    public void UpdateLevelSlider(bool animate = false, int holdOrbNum = 0)
    {
        // Bounds are measured from the previous threshold. With thresholds [5, 12, 20], level 1
        // and 8 orbs, upperBound is 7 and lowerBound is 3, so the label reads "3/7" and the bar
        // sits near 0.43. At level 0 with 3 orbs the label reads "3/5" and the bar sits at 0.6.
        int upperBound = 0;
        int lowerBound = 0;

        // When the player level has reached the end of levelThresholds both bounds stay 0, the
        // label reads "0/0" and the slider stays empty.
        if (UpgradeManager.instance.levelThresholds.Length > UpgradeManager.playerLevel)
        {
            if (UpgradeManager.playerLevel > 0)
            {
                upperBound = UpgradeManager.instance.levelThresholds[UpgradeManager.playerLevel] - UpgradeManager.instance.levelThresholds[UpgradeManager.playerLevel - 1];

                lowerBound = (UpgradeManager.orbCount - UpgradeManager.instance.levelThresholds[UpgradeManager.playerLevel - 1]);
            }
            else
            {
                upperBound = UpgradeManager.instance.levelThresholds[UpgradeManager.playerLevel];
                lowerBound = UpgradeManager.orbCount;
            }
        }

        currentOutOfTotalDisplay.text = lowerBound + "/" + upperBound;

        if (lowerBound == 0)
            Debug.Log("Wat");

        if (!animate)
        {
            levelDisplay.text = LocalizationDictionary.Translate("LVL") + " " + internalLevel;
            // The upperBound check avoids dividing by zero when no threshold is left.
            levelSlider.value = upperBound > 0 ? (float)lowerBound / upperBound : 0.0f;
        }
        else
        {
            // With animate set, the bar is not jumped to a value. The caller's icon index is
            // recorded and the bar moves one orb's worth in ShowExperience.
            currentStopObject = holdOrbNum;
            CalculateNewSliderValue();

            SetNewState(LevelEndState.ShowExperience);
        }
    }

    /// <summary>
    /// Adds one orb's worth, 1 divided by the width of the current level, to the present slider
    /// value. With thresholds [5, 12] at level 1, each orb adds about 0.143, so 0.857 reaches 1 and
    /// triggers a level-up. Equal consecutive thresholds give a width of 0; float division then
    /// yields infinity, which the clamp turns into a full bar.
    /// </summary>
    void CalculateNewSliderValue()
    {
        // At the highest level there is no next threshold, so the bar stays empty.
        if (internalLevel >= UpgradeManager.instance.levelThresholds.Length)
        {
            levelSlider.value = 0.0f;
            levelEndValue = 0.0f;
            return;
        }

        int differenceBetweenLevels = 0;

        if (internalLevel > 0)
        {
            differenceBetweenLevels = UpgradeManager.instance.levelThresholds[internalLevel] - UpgradeManager.instance.levelThresholds[internalLevel - 1];
        }
        else
        {
            differenceBetweenLevels = UpgradeManager.instance.levelThresholds[internalLevel];
        }

        levelEndValue = Mathf.Clamp01(levelSlider.value + (1.0f / differenceBetweenLevels));
    }

    #endregion

    /// <summary>
    /// Lets ShowUnlocks open the next queued popup, or finish when the queue is empty.
    /// </summary>
    public void ClearActivePopup()
    {
        activePopup = null;
    }

    /// <summary>
    /// The level label is not cleared because UpdateLevelSlider rewrites it on the next open.
    /// </summary>
    public void ResetAllText()
    {
        timeDisplay.text = string.Empty;

        currentOutOfTotalDisplay.text = string.Empty;
		clueDescription.text = string.Empty;
		clueTitle.text = string.Empty;

        foreach (LetterText a in clueWrites)
        {
            a.ResetText();
        }
    }

    // Save everything and move onto next level
    public void TriggerCloseEndScreen()
    {
        // Save if this level is unlocked for the tally up
        if (!SaveManager.GetBool("LevelComplete " + levelInfo.id))
        {
            // Read before the completion flag is saved below, so finalDialogueInLevel is set only
            // the first time this level is completed.
            followupDialogue.finalDialogueInLevel = true;
        }

        SaveManager.Set("LevelComplete " + levelInfo.id, true);

        CheckAchievements();

        // Clear Everything
        UpgradeOrb.orbsCollected.Clear();
        // Reset everything
        gameObject.SetActive(false);
        // Clears the counting state so the next Initialize starts from a full reset. Entering None
        // has no enter action.
        levelUpPauseTimer = 0.0f;
        internalLevel = 0;
        levelEndValue = 0.0f;
        currentStopObject = -1;
        forwardButton.interactable = false;
        forwardButton.gameObject.SetActive(false);
        
        SetNewState(LevelEndState.None);

        MenuInput.instance.SetCurrentSelectedObject(null);

        orbDisplay.Reset();

        ResetAllText();

        // The spawner's endOfLevelLocation is the default destination. Because completion was
        // saved above, the count in EvaluateToLevel includes this level.
        string location = EvaluateToLevel(followupDialogue.endOfLevelLocation);

        // With no dialogue file the scene transition starts directly. Otherwise the chosen
        // location is stored on the spawner and the dialogue spawns first.
        if (followupDialogue.XMLName == string.Empty)
        {
            GameManager.instance.CreateTransition(location);
        }
        else
        {
            followupDialogue.endOfLevelLocation = location;
            followupDialogue.CallSpawnDialogue(string.Empty);
        }

        // The animation flag is cleared so the next open waits for UpdateAnimBool again.
        anim.SetBool("OnScreen", false);
        completedOnScreen = false;
        anim.Play("Off Screen");

        LevelManager.levelManager.ClearCurrentTime();
    }

	// On Dialogue end, Determine where to go
	string EvaluateToLevel(string defaultLevel = "")
	{
		// Counts the saved keys found by searching "LevelComplete", skipping the three boss level
		// keys. At counts 1, 3, 5, 7 and 9 the destination may become an interlevel scene if the
		// matching dialogue variable is unset. For example, the first standard level completed
		// gives 1.
		string strLevelsComplete = "LevelComplete";
		string strSearch = defaultLevel;

		// An empty default falls back to the hub scene.
		if (strSearch == string.Empty)
			strSearch = "HubWorld";

		int currentLevel = 0;

		List<KeyValuePair<string, byte>> validLevel = SaveManager.Search(strLevelsComplete);
		foreach (KeyValuePair<string, byte> kp in validLevel)
		{
			if (kp.Key.Contains("HANCHO") || kp.Key.Contains("FREYA") || kp.Key.Contains("RIPJAW"))
				continue;
			else
				currentLevel++;
		}

		switch (currentLevel)
		{
			case 1:
				if (!DialogueHandler.instance.CheckDialogueVariable("unlock:Rogue Zahra"))
				{
					// The world enum name picks the scene. A world matching none of the three
					// names keeps the default destination.
					string world = LevelManager.levelManager.world.ToString();

					if (world.Contains("Funderdome"))
						strSearch = "Interlevel RZ Funderdome";
					if (world.Contains("Gootopia"))
						strSearch = "Interlevel RZ Gootopia";
					if (world.Contains("Reptarria"))
						strSearch = "Interlevel RZ Reptarria";
				}
				break;
			case 3:
				if (!DialogueHandler.instance.CheckDialogueVariable("having fun"))
					strSearch = "Interlevel Stranger1";
				break;
			case 5:
				if (!DialogueHandler.instance.CheckDialogueVariable("update:Rogue Zahra:3"))
				{
					string world = LevelManager.levelManager.world.ToString();

					if (world.Contains("Funderdome"))
						strSearch = "Interlevel RZ Funderdome";
					if (world.Contains("Gootopia"))
						strSearch = "Interlevel RZ Gootopia";
					if (world.Contains("Reptarria"))
						strSearch = "Interlevel RZ Reptarria";
				}
				break;
			case 7:
				if (!DialogueHandler.instance.CheckDialogueVariable("update:Rogue Zahra:4"))
				{
					string world = LevelManager.levelManager.world.ToString();

					if (world.Contains("Funderdome"))
						strSearch = "Interlevel RZ Funderdome";
					if (world.Contains("Gootopia"))
						strSearch = "Interlevel RZ Gootopia";
					if (world.Contains("Reptarria"))
						strSearch = "Interlevel RZ Reptarria";
				}
				break;
			case 9:
				if (!DialogueHandler.instance.CheckDialogueVariable("overkill"))
					strSearch = "Interlevel Stranger2";
				break;
		}

		return strSearch;
	}

	#region Notebook + Levels Complete Integrations

	void CheckAchievements()
	{
        // Speed demon - All maps normal time, must be less than insane time (rank)
        if (LevelManager.levelManager.GetCurrentTime() < LevelManager.levelManager.achievementTime && LevelManager.levelManager.GetCurrentTime() > 10.0f)
        {
            if (levelInfo.levelName == "factory")
                AchievementsManager.instance.UnlockAchievement("Reptarria Speed Demon I");
            else if (levelInfo.levelName == "scrapyard")
                AchievementsManager.instance.UnlockAchievement("Reptarria Speed Demon II");
            else if (levelInfo.levelName == "caravan")
                AchievementsManager.instance.UnlockAchievement("Reptarria Speed Demon III");
            else if (levelInfo.levelName == "swamp")
                AchievementsManager.instance.UnlockAchievement("Gootopia Speed Demon I");
            else if (levelInfo.levelName == "cave")
                AchievementsManager.instance.UnlockAchievement("Gootopia Speed Demon II");
            else if (levelInfo.levelName == "lab")
                AchievementsManager.instance.UnlockAchievement("Gootopia Speed Demon III");
            else if (levelInfo.levelName == "strip")
                AchievementsManager.instance.UnlockAchievement("Funderdome Speed Demon I");
            else if (levelInfo.levelName == "underground")
                AchievementsManager.instance.UnlockAchievement("Funderdome Speed Demon II");
        }

        // Dino-Might! - does not die to finish Ripjaw's challenge on Insane+
        // Behind Bars - does not die to finish Freya's challenge on Insane+
        // Dealt a Tough Hand - does not die to finish Hancho's challenge on Insane+
        if (levelInfo.levelName == "ripjaw level")
            AchievementsManager.instance.UnlockAchievement("Dino-Might!");
        else if (levelInfo.levelName == "freya level")
            AchievementsManager.instance.UnlockAchievement("Behind Bars");
        else if (levelInfo.levelName == "hancho level")
            AchievementsManager.instance.UnlockAchievement("Dealt a Tough Hand");

        // Invincible Agent - does not die to finish the 8 standard story levels into insane ranking
        // set bool if level complete and not dead, search for and count number of bools, if equal to # of main levels, earn achievement
        if (levelInfo.levelName != "ripjaw level" && levelInfo.levelName != "freya level" && levelInfo.levelName != "hancho level" && levelInfo.levelName != "arcade")
        {
            // A per-level flag is saved for each standard level finished without dying. Earlier
            // flags are never removed here, and the achievement unlocks once at least 8 keys match
            // "invincible".
            if (!LevelManager.diedInLevel)
            {
                SaveManager.Set("invincible " + levelInfo.id, true);
            }

            if(SaveManager.Search("invincible").Count >= 8)
            {
                AchievementsManager.instance.UnlockAchievement("Invincible Agent");
            }
        }
    }

    /// <summary>
    /// Queues a popup for every upgrade prefab and every permanent upgrade whose unlockLevel equals
    /// the level just reached. Several level-ups in one screen queue several sets.
    /// </summary>
    void CheckNewUpgrades()
	{
        // Upgrade - "A lot of power, but limited use"
        for (int i = 0; i < UpgradeManager.instance.upgradePrefabs.Count; i++)
        {
            Upgrade u = UpgradeManager.instance.upgradePrefabs[i].GetComponent<Upgrade>();
            if (u.unlockLevel == internalLevel)
            {
                heldPopups.Add(new MenuPopUpHandler.PopupInformation(PopupType.Upgrade, u.image, u.name, "Activate a Terminal"));
            }
        }
        
        // Upgrade Permanent - "A longstanding upgrade"
        for (int i = 0; i < UpgradePermanentsHolder.instance.upgrades.Count; i++)
        {
            PermanentUpgradeInfo up = UpgradePermanentsHolder.instance.upgrades[i];

            if (up.unlockLevel == internalLevel)
            {
                heldPopups.Add(new MenuPopUpHandler.PopupInformation(PopupType.Upgrade, up.image, up.name, "Activate a Terminal"));
            }
        }
    }

    #endregion

    #region Object Area Information

    /// <summary>
    /// Returns null for any other type. cardDisplay is null when no child name held both "Count"
    /// and "Card".
    /// </summary>
    public ObjectCountArea GetObjectCountArea(EndObjectType inType)
    {
        if (inType == EndObjectType.Card)
            return cardDisplay;
        else if (inType == EndObjectType.Upgradium)
            return orbDisplay;

        return null;
    }

    /// <summary>
    /// One row of collectable icons with a connecting line and an "x/y" counter. It is built by
    /// InitializeCounters and called back by the icons' owner through TriggerNextObject.
    /// </summary>
    public class ObjectCountArea
    {
        public GameObject objectContainer;
        public Text areaTitle;

        public List<MenuObjectLevelEndObject> objectDisplay = new List<MenuObjectLevelEndObject>();

        EndObjectType holderType;

        Image line;
        Text objectCount;

        int maxObjects = 0;
        int collectedObjects = 0;

        MenuObjectLevelEnd levelEnd;

        bool initialized = false;

        public ObjectCountArea(GameObject objectArea, MenuObjectLevelEnd holder, EndObjectType objectType)
        {
            objectContainer = objectArea;
            levelEnd = holder;
            holderType = objectType;

            SetOrbDisplay(objectArea.GetComponentsInChildren<MenuObjectLevelEndObject>(true));

            Image[] images = objectArea.GetComponentsInChildren<Image>(true);

            foreach (Image image in images)
            {
                if (image.name.Contains("Line"))
                    line = image;
            }

            Text[] text = objectArea.GetComponentsInChildren<Text>(true);

            foreach (Text word in text)
            {
                // A text is treated as the counter only if its name has "Count" and lacks "Name".
                // Names containing "Name" become the row title.
                if (word.name.Contains("Count") && !word.name.Contains("Name"))
                {
                    objectCount = word;
                }
                else if (word.name.Contains("Name"))
                {
                    areaTitle = word;
                }
            }
        }

        /// <summary>
        /// Each icon's name must split on '_' into at least three parts, the third a number from 1
        /// upward; for example, "Orb_Icon_3" gets index 2. Insertion keeps the list sorted by
        /// index. Found order 3, 1, 2 builds [3], then [1, 3], then [1, 2, 3]. A duplicate index
        /// goes after the existing one.
        /// </summary>
        void SetOrbDisplay(MenuObjectLevelEndObject[] objectVisuals)
        {
            string[] splitIndex = new string[3];
            int index = 0;

            MenuObjectLevelEndObject toScreen = null;

            // Sort through every one found in the inspector
            for (int i = 0; i < objectVisuals.Length; i++)
            {
                // Split Name and get number at end
                splitIndex = objectVisuals[i].name.Split('_');

                // subtract to match array index size real quick
                index = int.Parse(splitIndex[2]) - 1;

                // Set the screen position for this object
                toScreen = objectVisuals[i];
                toScreen.Initialize(index, holderType);

                // Check against any index before and after it
                if (objectDisplay.Count < 1)
                {
                    objectDisplay.Add(toScreen);
                }
                else
                {
                    for (int j = 0; j < objectDisplay.Count; j++)
                    {
                        //If the index in the array is higher, then this object goes before that, else at the end if thats not true
                        if (objectDisplay[j].GetIndex() > index)
                        {
                            objectDisplay.Insert(j, toScreen);
                            break;
                        }
                        else if (j == objectDisplay.Count - 1)
                        {
                            objectDisplay.Add(toScreen);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once until Reset. For Upgradium rows, icons are bound in order to the level's orbs
        /// and extra icons are hidden. For other types maxObjects stays 0.
        /// </summary>
        public void UpdateObjectArea()
        {
            if (!initialized)
            {
                if (holderType == EndObjectType.Upgradium)
                {
                    // Get orbs in this level
                    List<UpgradeOrb> orbs = LevelManager.levelManager.GetUpgradeOrbs();

                    // Max obbjects is equal to the number of orbs in this level
                    maxObjects = orbs.Count;

                    // For every object
                    for (int i = 0; i < objectDisplay.Count; i++)
                    {
                        // If the object is smaller then the amount of orbs in this level, then it can assign itself away
                        if (i < orbs.Count)
                        {
                            objectDisplay[i].SetConnectedCollectable(orbs[i]);
                        }
                        else
                        // If not, then turn off the object
                        {
                            objectDisplay[i].gameObject.SetActive(false);
                        }
                    }

                }

                // Line length matches the amount of orbs
                float objectLine = objectDisplay[0].GetVisualXSize() * maxObjects;

                line.rectTransform.sizeDelta = new Vector2(objectLine, line.rectTransform.sizeDelta.y);

                objectCount.text = "0/" + maxObjects;
                initialized = true;
            }
        }

        public void TriggerNextObject(MenuObjectLevelEndObject prevObject)
        {
            // Counts the icon if its orb was collected in this run or saved as collected under its
            // UID earlier.
            if (prevObject.GetConnecedObject().GetCollected() || SaveManager.GetBool(prevObject.GetConnecedObject().GetUID()))
            {
                collectedObjects++;
                objectCount.text = collectedObjects + "/" + maxObjects;
            }

            // Check if we are out of orbs, if the orb was not collected -> pause
            if (prevObject.GetIndex() + 1 < maxObjects && !prevObject.GetConnecedObject().GetCollected())
            {
                objectDisplay[prevObject.GetIndex() + 1].UpdateAnimator(true);
            }
            else if (prevObject.GetIndex() + 1 >= maxObjects)
            {
                Debug.Log("We are out of objects");
                levelEnd.SetNewState(LevelEndState.ShowUnlocks);
            }
        }

        // Reset text boxes on closing
        public void Reset()
        {
            // Counts and the initialized flag are cleared, so the next UpdateObjectArea binds the
            // icons again.
            foreach (MenuObjectLevelEndObject a in objectDisplay)
            {
                a.Reset();
            }

            objectCount.text = string.Empty;
            maxObjects = 0;
            collectedObjects = 0;
            initialized = false;
        }

        public int GetMaxObjects()
        {
            return maxObjects;
        }
    }

    #endregion

    public Vector3 GetSliderEndPos()
    {
        // Treats the background's position as the middle of the bar and scales its width by the
        // canvas scale. With width 400, scale 0.5 and value 0.25, the x position is centre minus
        // 100 plus 50.
        Vector2 endPos = sliderBackground.transform.position;
        float sliderWidth = sliderBackground.rectTransform.sizeDelta.x * sliderBackground.canvas.transform.localScale.x;
        endPos.x += -(sliderWidth / 2.0f) + (sliderWidth * levelSlider.value);

        return endPos;
    }

    public void UpdateAnimBool(int onScreen)
    {
        // Any positive value means the on-screen animation has finished, which releases
        // AnimOnScreen.
        completedOnScreen = onScreen > 0 ? true : false;
    }

    public EffectTrigger GetEffectTrigger()
    {
        return effectTrigger;
    }

    public LevelEndState GetState()
	{
		return state;
	}
}
