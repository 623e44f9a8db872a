/*
 * Drives the level-start panel, which shows the world and level name, types out the mission
 * objective, then hands control back and hides itself. Initialize finds child Image and Text
 * components by name once, fills in colors and localized text for the current level, and either
 * opens at once or waits startDelay. From Opening, TriggerOpen moves to WritingMissionText, where
 * Update advances the LetterText each frame. When the text is finished, the player's animation is
 * unpaused and Closing starts the level timer, then after closeDelay slides the panel off screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectStartLevel : MenuObject {

	StartScreenState state;

    /// <summary>
    /// Seconds between revealed letters, passed to LetterText when the description Text is found.
    /// </summary>
    public float timeBetweenLetters = 0.2f;

    public float startDelay;
    public float closeDelay;

    string levelID;

    WorldInfo worldUseInfo;
    LevelInfo levelUseInfo;

    LetterText missionText;

    //Components
    Image worldImage;
    Image accentImage;
    Image levelStartBackground;
    Image levelStartOutline;

    LocalizedText missionTitle;
    Text levelName;
    Text missionDescription;

    /// <summary>
    /// Shared by the start delay and the close delay, and reset before each use.
    /// </summary>
    float delayTimer;

    bool delayedStart;
    bool active;

    public void Initialize(bool delayStart = false) {
        base.Initialize ();

        // The component lookup runs once; later calls only refresh colors, text and state.
        // Children are matched by name substring in the order tested, so the first matching test
        // wins.
        if (!initialized) {
            foreach(Image thisImage in GetComponentsInChildren<Image>(true)) {
                if (thisImage.name.Contains ("Upper")) {
                    levelStartBackground = thisImage;
                } else if (thisImage.name.Contains ("Outline")) {
                    levelStartOutline = thisImage;
                } else if (thisImage.name.Contains ("WorldID")) {
                    worldImage = thisImage;
                } else if (thisImage.name.Contains ("Accent")) {
                    accentImage = thisImage;
                }
            }

            foreach (Text thisText in GetComponentsInChildren<Text>(true)) {
                if (thisText.name.Contains ("MissionTitle")) {
                    missionTitle = thisText.GetComponent<LocalizedText> ();
                } else if (thisText.name.Contains ("Description")) {
                    missionDescription = thisText;
                    missionText = new LetterText (missionDescription, timeBetweenLetters);
                } else if (thisText.name.Contains ("LevelName")) {
                    levelName = thisText;
                }
            }

            initialized = true;
        }

        UpdateColors ();
        UpdateInfo ();
        UpdateVisuals ();

        active = true;

        gameObject.SetActive (true);

        // With delayStart the panel is active but waits in Update until startDelay has passed.
        if (!delayStart) {
            SetState (StartScreenState.Opening);
        } else {
            delayedStart = true;
        }

    }

    public void UpdateInfo() {
        // Without a level manager, the previous levelID is kept.
        if (LevelManager.levelManager != null)
        {
            levelID = LevelManager.levelManager.levelName;
        }

        missionText.ResetText ();

        WorldIndex newIndex = GameManager.instance.GetWorldIndexFile ();

        // The search does not stop at a match, so if several levels share the id the last one
        // wins. If none matches, the previous world and level info stay.
        for (int i = 0; i < newIndex.worldInfo.Length; i++) {
            WorldInfo thisInfo = newIndex.worldInfo [i];

            for (int j = 0; j < thisInfo.levelInfo.Count; j++) {
                if (thisInfo.levelInfo [j].id == levelID) {
                    worldUseInfo = thisInfo;
                    levelUseInfo = thisInfo.levelInfo [j];
                }
            }
        }
    }

	public void UpdateColors() {
        MenuColors newColors = MenuController.instance.GetColorFromID (LevelManager.levelManager.world);

        missionTitle.GetComponent<Text> ().color = newColors.outlineColor;
        levelName.color = newColors.outlineColor;
        accentImage.color = newColors.tertiaryColor;
        levelStartBackground.color = newColors.backgroundColor;
        levelStartOutline.color = newColors.outlineColor;
    }

    void Update() {

        if (delayedStart) {
            if (delayTimer >= startDelay) {
                delayTimer = 0;
                delayedStart = false;
                SetState (StartScreenState.Opening);
            } else {
                // Unscaled time, so the start delay runs even while the time scale is zero; the
                // closing delay uses scaled time.
                delayTimer += Time.unscaledDeltaTime;
            }
        } else {
            UpdateState();
        }


    }

    public void UpdateVisuals() {
        // Nothing is set until localization is ready. The world sprite is loaded from a
        // per-language folder named by the language code.
        if (LocalizationDictionary.initialized) {
            missionText.SetOutputText (LocalizationDictionary.Translate (levelUseInfo.objective));

            worldImage.sprite = Tools.LoadSprite(worldUseInfo.worldName, "Sprites/GUI/LevelSelect/" + LocalizationDictionary.LangCode(LocalizationDictionary.language) + "/");

            levelName.text = LocalizationDictionary.Translate (levelUseInfo.levelName);
        }


    }

    void UpdateState() {

        switch (state) {
            case StartScreenState.None:
                break;
            case StartScreenState.Closing:
                if (delayTimer >= closeDelay) {
                    delayTimer = 0;
                    anim.SetBool ("OnScreen", false);
                    active = false;
    
                } else {
                    delayTimer += Time.deltaTime;
                }
                break;
            case StartScreenState.Opening:

                // Repeated every frame while the state is Opening.
                if (LevelManager.levelManager.levelMusic != null) {
                    LevelManager.levelManager.levelMusic.SetActive (true);
                }
                break;
            case StartScreenState.WritingMissionText:
            
                missionText.WriteText ();
            
                // Controls return as soon as the last letter is written; hiding waits a further
                // closeDelay.
                if (missionText.GetFinishedWriting ()) {
                    ReleaseControls ();
                    SetState (StartScreenState.Closing);
                }

                break;

        }

    }

	void SetState(StartScreenState newState) {
        // Setting the current state again is ignored, so entry actions such as starting the level
        // timer run once per change.
        if (newState != state) {
            state = newState;

            switch (newState) {
                case StartScreenState.None:
                    break;
                case StartScreenState.Closing:
                    delayTimer = 0;
                    LevelManager.levelManager.StartTimer ();
                    LevelManager.shownLevelStart = true;

                    LevelManager.diedInLevel = false;

                    break;
                case StartScreenState.Opening:
                    anim.SetBool ("OnScreen", true);

                    break;
                case StartScreenState.WritingMissionText:
                    break;

            }
        }
	}

    /// <summary>
    /// Hides at once, skipping the close animation and delay.
    /// </summary>
    public void CloseScreen() {
        gameObject.SetActive (false);
        SetState (StartScreenState.None);
        active = false;
    }

    public void TriggerOpen() {
        SetState (StartScreenState.WritingMissionText);
    }

	public void ReleaseControls() {
        Player.player.PauseAnim (false);
	}

    public bool GetActive() {
        return active;
    }

	/// <summary>
	/// None is the default value, so a new panel starts idle until SetState moves it.
	/// </summary>
	enum StartScreenState {
		None,
        Closing,
        Opening,
		WritingMissionText,
	}
}
