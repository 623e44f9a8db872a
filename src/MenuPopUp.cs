/*
 * Runs one popup instance from setup to removal. Initialize finds the child UI elements once, by
 * matching parts of their names, and keeps the PopupInformation. It then runs a setup for the
 * popup type, which takes slide positions from MenuPopUpHandler.instance and fills in the texts.
 * Each frame, Update advances timers and refreshes the live arcade or countdown text. It also
 * plays countdown sounds and moves localPosition between startingPos and endingPos by
 * progressToPosition. DismissPopup and DismissPopupFromButton clear onScreen and set
 * exitingFromScreen. ResetStartingPos and MovedOffScreen let outside code move the start point or
 * destroy the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuPopUp : MonoBehaviour
{
    [SerializeField]
    private PopupType type;
    /// <summary>
    /// Held by reference. Timer popups decrement its totalTime in place, so the caller's
    /// PopupInformation object changes too.
    /// </summary>
    private MenuPopUpHandler.PopupInformation popInfo;
    private LocalizedText nameText;
    private LocalizedText descriptionText;
    private Image imageDisplay;
    private Button dismissButton;
    /// <summary>
    /// Put on the dismiss button only when running in the Windows editor or player.
    /// </summary>
    public Sprite steamDismissSprite;

    private Text currentOrbCount;
    private Text totalOrbCount;

    //Arcade variables
    private Text currentScore;
    private Text currentTime;
    /// <summary>
    /// Last score and rounded second that were acted on, so each sound plays once per change. The
    /// arcade and timer sound methods share prevTime.
    /// </summary>
    private int prevScore;
    private int prevTime;

    //Monster Closet Variables
    private Text currentWaveCount;
    private Text totalWaveCount;
    private Text splitWaveCount;
    private Image waveCounterBackground;
    private Image waveCounterFrame;
    private Image enemyIcon;
    private Image enemyIconBig;

    //Exit Game Variables
    private Text returnTo;

    //Controller Popup System
    private UserSignedOutStatus signInStats;
    /// <summary>
    /// Passed in through UpdateSignInPopup and kept in signInStats.
    /// </summary>
    public enum UserSignedOutStatus
    {
        ControllerDC,
        SameUser,
        NewUser,
        NoUser
    }
    private UserSignedOutStatus prevSignInStats;

    //Game Timer Variables
    private Text timeRemaining;

    private Animator anim;
    private EffectTrigger effectTrigger;

    //Position Variables
    public float progressToPosition;
    /// <summary>
    /// Endpoints for the Vector3.Lerp in Update. Each setup method picks them from the handler's
    /// position lists.
    /// </summary>
    private Vector3 startingPos;
    private Vector3 endingPos;

    /// <summary>
    /// Reported through GetInUse. MenuPopUpHandler uses it to decide whether this instance may be
    /// reused or whether a new request is refused.
    /// </summary>
    private bool inUse;
    private bool initialized;
    /// <summary>
    /// Sent to the Animator's "On Screen" bool every frame.
    /// </summary>
    private bool onScreen;
    private bool activatedMenuInput;
    private bool userChanged;
    /// <summary>
    /// Starts true, so the dismiss button stays locked until Update has counted 0.5 unscaled
    /// seconds.
    /// </summary>
    private bool blockAdvance = true;
    /// <summary>
    /// Keeps Update's timer and position code running after dismissal, while onScreen is already
    /// false.
    /// </summary>
    private bool exitingFromScreen;
    private float advanceTimer;
    /// <summary>
    /// If zero or negative at Initialize, it is replaced by the handler's autoAdvanceTime.
    /// </summary>
    public float autoAdvanceTime;
    private bool waitForLevelTransition;

    private Selectable prevSelected;

    public void Initialize(MenuPopUpHandler.PopupInformation info)
    {
        // Components are found only on the first call and kept for reuse. Lookup depends on child
        // names: a name containing both "Name" and "Description" ends up as nameText.
        if (!initialized)
        {
            anim = GetComponent<Animator>();
            effectTrigger = GetComponent<EffectTrigger>();

            //Get Texts
            foreach (LocalizedText txt in GetComponentsInChildren<LocalizedText>(true))
            {
                if (txt.name.Contains("Name"))
                {
                    nameText = txt;
                }
                else if (txt.name.Contains("Description"))
                {
                    descriptionText = txt;
                }
            }

            // The background Image sits on this object itself, not on a child.
            waveCounterBackground = GetComponent<Image>();

            //Get Images
            foreach (Image img in GetComponentsInChildren<Image>(true))
            {
                // The checks run in order, so a name can match only one field. For example,
                // "IconBig" goes to enemyIconBig, "FrameIcon" matches nothing, and "Frame" goes to
                // waveCounterFrame.
                if (img.name.Contains("Main"))
                {
                    imageDisplay = img;
                }
                else if (img.name.Contains("Frame") && !img.name.Contains("Icon"))
                {
                    waveCounterFrame = img;
                }
                else if (img.name.Contains("Icon") && !img.name.Contains("Frame") && !img.name.Contains("Big"))
                {
                    enemyIcon = img;
                }
                else if (img.name.Contains("Icon") && img.name.Contains("Big"))
                {
                    enemyIconBig = img;
                }
            }

            // "Current" and "Total" are tested before "Timer". So a Text named "CurrentTimer"
            // becomes currentTime, not timeRemaining, and "TotalTime" is not stored at all.
            foreach (Text txt in GetComponentsInChildren<Text>(true))
            {
                if (txt.name.Contains("Current"))
                {
                    if (txt.name.Contains("Orb"))
                    {
                        currentOrbCount = txt;
                    }
                    else if (txt.name.Contains("Time"))
                    {
                        currentTime = txt;
                    }
                    else if (txt.name.Contains("Score"))
                    {
                        currentScore = txt;
                    }
                    else if (txt.name.Contains("Wave"))
                    {
                        currentWaveCount = txt;
                    }
                }
                else if (txt.name.Contains("Total"))
                {
                    if (txt.name.Contains("Orb"))
                    {
                        totalOrbCount = txt;
                    }
                    else if (txt.name.Contains("Wave"))
                    {
                        totalWaveCount = txt;
                    }
                }
                else if (txt.name.Contains("Split"))
                {
                    splitWaveCount = txt;
                }
                else if (txt.name.Contains("Timer"))
                {
                    timeRemaining = txt;
                }
                else if(txt.name.Contains("BackToMain"))
                {
                    returnTo = txt;
                }
            }

            // Takes the first Button found among the children, or null if there is none.
            dismissButton = GetComponentInChildren<Button>();

            initialized = true;
        }

        // Reactivated on every call, because ResetStartingPos may have deactivated a popup that is
        // now being reused.
        gameObject.SetActive(true);

        type = info.type;
        popInfo = info;

        // ControllerDisconnect and UserChanged have empty setups. Any other value does nothing
        // here.
        switch (type)
        {
            case PopupType.Upgrade:
            case PopupType.Clue:
                InitFullScreenPopup(info);
                break;
            case PopupType.NotebookNotif:
                InitNotebookNotification();
                break;
            case PopupType.Upgradium:
                InitUpgradiumNotification();
                break;
            case PopupType.Arcade:
                InitArcadeNotification();
                break;
            case PopupType.MonsterCloset:
                InitMonsterClosetCounter();
                break;
            case PopupType.Counter:
                InitObjectCounter();
                break;
            case PopupType.Achievement:
                InitAchievementNotificaiton();
                break;
            case PopupType.Timer:
                InitTimerPopup();
                break;
            case PopupType.UpgradeLocked:
                InitUpgradeLocked();
                break;
            case PopupType.Saving:
                InitSaveIcon();
                break;
            case PopupType.ControllerDisconnect:
                InitControllerDisconnected();
                break;
            case PopupType.UserChanged:
                InitUserChanged();
                break;
            default:
                break;
        }
        // During a level transition onScreen stays false, and Update turns it on after the
        // transition ends. Setups that already set onScreen, such as MonsterCloset, Counter,
        // UpgradeLocked and Saving, show at once anyway.
        if (LevelTransition.transitionActive)
        {
            waitForLevelTransition = true;
        }
        else
        {
            onScreen = true;
        }

        // Only a non-positive value is replaced. A value set in the inspector is kept, and once
        // copied the handler's value stays for later reuses.
        if (autoAdvanceTime <= 0f)
        {
            autoAdvanceTime = MenuPopUpHandler.instance.autoAdvanceTime;
        }

        inUse = true;
	}

    private void InitFullScreenPopup(MenuPopUpHandler.PopupInformation info)
    {
        Sprite s = null;

        // Index 0 is the off-screen start and 1 the resting place. DismissPopupFromButton later
        // slides from 1 to 2, so this list needs three entries.
        startingPos = MenuPopUpHandler.instance.popUpPositionFullScreen[0];
        endingPos = MenuPopUpHandler.instance.popUpPositionFullScreen[1];

        nameText.Write(info.popupName, false);
        descriptionText.Write(info.popupDescription, false);

        // Clues load their sprite by path from the notebook folder, using the notebook's loaded
        // sprites. Upgrades carry the Sprite directly. If the result is null, the previous image
        // stays on a reused popup.
        if (info.type == PopupType.Clue)
        {
            s = Tools.LoadSprite(info.imagePath, "Sprites/GUI/Investigation/Notebook/", MenuController.instance.GetNotebook().GetLoadedSprites());
        }
        else if (info.type == PopupType.Upgrade)
        {
            s = info.image;
        }

        if(s != null)
        {
            imageDisplay.sprite = s;
        }

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            dismissButton.image.sprite = steamDismissSprite;
        }

        MenuInput.SetInputStatus(true);
    }

    private void InitNotebookNotification()
    {
        startingPos = MenuPopUpHandler.instance.popUpPositionSmall[0];
        endingPos = MenuPopUpHandler.instance.popUpPositionSmall[1];
    }

    private void InitUpgradiumNotification()
    {
        // The timer is reset so that each new orb pickup restarts the countdown on a reused popup.
        // The slide is restarted only when the popup is not already visible, so it does not jump
        // back.
        advanceTimer = 0f;
        if (!onScreen)
        {
            progressToPosition = 0f;
            startingPos = MenuPopUpHandler.instance.popUpPositionSmall[0];
            endingPos = MenuPopUpHandler.instance.popUpPositionSmall[1];
        }

        int totalOrbs = LevelManager.levelManager.GetUpgradeOrbs().Count;
        int collectedOrbs = 0;

        //Check for how many orbs we have
        for (int i = 0; i < LevelManager.levelManager.GetUpgradeOrbs().Count; i++)
        {
            if (LevelManager.levelManager.GetUpgradeOrbs()[i].GetCollected() || SaveManager.GetBool(LevelManager.levelManager.GetUpgradeOrbs()[i].GetUID()))
            {
                collectedOrbs++;
            }
        }

        totalOrbCount.text = totalOrbs.ToString();
        currentOrbCount.text = collectedOrbs.ToString();
    }

    private void InitArcadeNotification()
    {
        startingPos = MenuPopUpHandler.instance.popUpPositionSmall[0];
        endingPos = MenuPopUpHandler.instance.popUpPositionSmall[1];
    }

    private void InitMonsterClosetCounter()
    {
        totalWaveCount.text = popInfo.totalWaves.ToString();
        // Here the type is always MonsterCloset, so the wave text starts at "1".
        if (type == PopupType.Counter)
        {
            currentWaveCount.text = totalWaveCount.text;
        }
        else
        {
            currentWaveCount.text = 1.ToString();
        }

        // Colours follow the current world.
        MenuColors c = MenuController.instance.GetColorFromID(LevelManager.levelManager.world);

        enemyIcon.color = c.secondaryColor;
        enemyIconBig.color = c.outlineColor;
        splitWaveCount.color = c.outlineColor;
        totalWaveCount.color = c.outlineColor;
        currentWaveCount.color = c.outlineColor;
        waveCounterFrame.color = c.outlineColor;
        waveCounterBackground.color = c.backgroundColor;

        // Shown at once. Update never moves MonsterCloset popups, so they stay where their layout
        // puts them.
        onScreen = true;
    }

    private void InitObjectCounter()
    {
        // For Counter the current value starts equal to the total and counts down through
        // RemoveCounterObjects.
        totalWaveCount.text = popInfo.totalWaves.ToString();
        if (type == PopupType.Counter)
        {
            currentWaveCount.text = totalWaveCount.text;
        }
        else
        {
            currentWaveCount.text = 1.ToString();
        }

        onScreen = true;
    }

    private void InitAchievementNotificaiton()
    {
        nameText.Write(popInfo.unlockedAchievement.name, false);
        enemyIcon.sprite = popInfo.unlockedAchievement.icon;
    }

    private void InitTimerPopup()
    {
        if(popInfo.totalTime <= 0f)
        {
            DismissPopup(true);
        }
        // The first value is written without formatting. Update rewrites it each frame with the
        // "n" format.
        timeRemaining.text = popInfo.totalTime.ToString();

        MenuColors c = MenuController.instance.GetColorFromID(LevelManager.levelManager.world);
        waveCounterBackground.color = c.backgroundColor;
        waveCounterFrame.color = c.outlineColor;
        timeRemaining.color = c.outlineColor;

        inUse = true;
    }

    private void InitUpgradeLocked()
    {
        nameText.Write("Unlocks at level 1", false);
        onScreen = true;
    }

    private void InitSaveIcon()
    {
        // Starts two seconds in, so it stays up for autoAdvanceTime minus two seconds. With
        // autoAdvanceTime of two or less, it is dismissed on the first frame that counts.
        advanceTimer = 2f;
        onScreen = true;
    }

    private void InitControllerDisconnected()
    {
        
    }

    private void InitUserChanged()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Waits until no transition is active before showing.
        if(waitForLevelTransition)
        {
            if(!onScreen && !LevelTransition.transitionActive)
            {
                onScreen = true;
                waitForLevelTransition = false;
            }
        }

        if (onScreen || exitingFromScreen)
        {
            // Auto-dismissing types. Unscaled time keeps counting while timeScale is zero, but
            // pauses during level transitions and in the scene named "Loading".
            if (type == PopupType.NotebookNotif || type == PopupType.Upgradium || type == PopupType.Achievement || type == PopupType.Saving || type == PopupType.UpgradeLocked)
            {
                if (advanceTimer >= autoAdvanceTime)
                {
                    DismissPopup();
                }
                else if (advanceTimer < autoAdvanceTime && !LevelTransition.transitionActive && GameManager.instance.GetActiveSceneName() != "Loading")
                {
                    advanceTimer += Time.unscaledDeltaTime;
                }
            }
            else if (type == PopupType.Timer)
            {
                // Counts down with scaled deltaTime, so it freezes when timeScale is zero. The "n"
                // format uses the current culture's number format.
                if (popInfo.totalTime <= 0f)
                {
                    DismissPopup();
                }
                else
                {
                    popInfo.totalTime -= Time.deltaTime;
                    timeRemaining.text = popInfo.totalTime.ToString("n");
                }
            }
            else if(type != PopupType.Arcade)
            {
                if(advanceTimer >= 0.5f && blockAdvance)
                {
                    blockAdvance = false;
                    if(dismissButton != null)
                    {
                        dismissButton.interactable = true;
                    }
                    MenuInput.instance.SetCurrentSelectedObject(dismissButton, true, false);
                }
                else
                {
                    advanceTimer += Time.unscaledDeltaTime;
                }
            }

            if (type == PopupType.Arcade)
            {
                // Shows the ceiling of the remaining time, clamped at zero. For example, 3.2 shows
                // "4" and -0.5 shows "0".
                currentTime.text = Mathf.CeilToInt(Mathf.Max(popInfo.currentGame.activeTimer, 0f)).ToString();
                currentScore.text = popInfo.currentGame.activeScore.ToString();

                PlayArcadeSounds();
            }

            if(type == PopupType.Timer)
            {
                PlayTimerSounds();
            }

            if(type != PopupType.MonsterCloset)
            {
                // progressToPosition 0 gives startingPos and 1 gives endingPos. For example, 0.5
                // puts the popup halfway between them.
                transform.localPosition = Vector3.Lerp(startingPos, endingPos, progressToPosition);
            }
        }
        // Runs every frame, even when the popup is neither on screen nor exiting.
        if(anim != null)
        {
            anim.SetBool("On Screen", onScreen);
        }
    }

    private void PlayArcadeSounds()
    {
        // Fires only in the last five seconds, and only when the rounded second changes. For
        // example, 4.4 rounds to 4 and plays "countDown 5", while 5.0 rounds to 5 and plays
        // nothing.
        if(Mathf.Max(popInfo.currentGame.activeTimer, 0f) <= 5f && prevTime != Mathf.RoundToInt(Mathf.Max(popInfo.currentGame.activeTimer, 0f)))
        {
            prevTime = Mathf.RoundToInt(Mathf.Max(popInfo.currentGame.activeTimer, 0f));
            if (prevTime == 4)
            {
                effectTrigger.PlayEffect("countDown 5");
                Debug.Log("5");
            }
            else if(prevTime == 3)
            {
                effectTrigger.PlayEffect("countDown 4");
                Debug.Log("4");
            }
            else if (prevTime == 2)
            {
                effectTrigger.PlayEffect("countDown 3");
                Debug.Log("3");
            }
            else if (prevTime == 1)
            {
                effectTrigger.PlayEffect("countDown 2");
                Debug.Log("2");
            }
            else if (prevTime == 0)
            {
                effectTrigger.PlayEffect("countDown 1");
                Debug.Log("1");
            }
        }

        // Plays on any change of the score, up or down.
        if(popInfo.currentGame.activeScore != prevScore)
        {
            prevScore = popInfo.currentGame.activeScore;
            effectTrigger.PlayEffect("scoreUp");
        }
    }

    private void PlayTimerSounds()
    {
        // Uses the same mapping as the arcade countdown, applied to popInfo.totalTime, and shares
        // prevTime with it.
        if (popInfo.totalTime <= 5f && prevTime != Mathf.RoundToInt(popInfo.totalTime))
        {
            prevTime = Mathf.RoundToInt(popInfo.totalTime);
            if (prevTime == 4)
            {
                effectTrigger.PlayEffect("countDown 5");
                Debug.Log("5");
            }
            else if (prevTime == 3)
            {
                effectTrigger.PlayEffect("countDown 4");
                Debug.Log("4");
            }
            else if (prevTime == 2)
            {
                effectTrigger.PlayEffect("countDown 3");
                Debug.Log("3");
            }
            else if (prevTime == 1)
            {
                effectTrigger.PlayEffect("countDown 2");
                Debug.Log("2");
            }
            else if (prevTime == 0)
            {
                effectTrigger.PlayEffect("countDown 1");
                Debug.Log("1");
            }
        }
    }

    public void DismissPopup(bool overrideAll=false)
    {
        if (anim != null)
        {
            // Only with an Animator do the small notebook and orb popups swap their endpoints, so
            // the lerp runs back toward the off-screen point.
            if(type == PopupType.NotebookNotif || type == PopupType.Upgradium)
            {
                startingPos = MenuPopUpHandler.instance.popUpPositionSmall[1];
                endingPos = MenuPopUpHandler.instance.popUpPositionSmall[0];
            }
        }

        if(type == PopupType.Arcade)
        {
            // Arcade texts are blanked and the remembered values zeroed, so the next game starts
            // its sounds fresh.
            if(currentScore != null)
            {
                currentScore.text = "-";
            }
            if(currentTime != null)
            {
                currentTime.text = "-";
            }
            prevScore = 0;
            prevTime = 0;
        }

        onScreen = false;
        exitingFromScreen = true;
    }

    public void DismissPopupFromButton()
    {
        // Ignored until Update has unlocked the button after half a second.
        if (!blockAdvance)
        {
            // Exits from the resting place (index 1) to the third fullscreen position (index 2).
            endingPos = MenuPopUpHandler.instance.popUpPositionFullScreen[2];
            startingPos = MenuPopUpHandler.instance.popUpPositionFullScreen[1];
            MenuInput.instance.SetCurrentSelectedObject((Selectable)null, true, false);
            dismissButton.interactable = false;
            if (type == PopupType.Upgrade)
            {
                // Upgrade popups notify the level-end info, and Clue popups advance the active
                // dialogue box.
                MenuController.instance.GetLevelEndInfo().ClearActivePopup();
            }
            else if (type == PopupType.Clue)
            {
                DialogueHandler.instance.GetActiveDialogueBox().TriggerNextSentence();
            }

            Debug.Log("What?");

            onScreen = false;
            exitingFromScreen = true;
        }
    }

    IEnumerator WaitForNewControllerAssignment()
    {
        // Waits until the end of the current frame, then only logs.
        yield return new WaitForEndOfFrame();

        Debug.Log("Waiting a frame and then checking the controller IDs");
    }

    public void DismissControllerPopup()
    {
        
    }

    public void UpdateSignInPopup(UserSignedOutStatus status)
    {
        Debug.Log("Status changed to " + status);
        signInStats = status;
    }

    public void ResetStartingPos()
    {
        // Moves the start to where the last slide ended and zeroes progress and timer. A popup
        // that is off screen is deactivated until Initialize turns it on again.
        startingPos = endingPos;
        progressToPosition = 0f;
        advanceTimer = 0f;
        if (!onScreen)
        {
            gameObject.SetActive(false);
        }
    }

    public void MovedOffScreen()
    {
        inUse = false;
        // The handler's list keeps the destroyed entry. CleanUp skips such entries through its
        // null check.
        Destroy(gameObject);
    }

    public void UpdateCurrentWave(int inWave)
    {
        // Values above the total are ignored. For example, with 5 total waves, 6 leaves the text
        // unchanged.
        if(inWave <= popInfo.totalWaves)
        {
            currentWaveCount.text = inWave.ToString();
        }
    }

    public void RemoveCounterObjects(int numToRemove)
    {
        // Reads the count back from the displayed text, so the text must stay an integer.
        int objectsRemaining = int.Parse(currentWaveCount.text);

        // Never goes below zero. For example, 3 remaining minus 4 would give -1, so nothing
        // changes, while minus 3 shows "0".
        if (objectsRemaining - numToRemove > -1)
        {
            currentWaveCount.text = (objectsRemaining - numToRemove).ToString();
        }
    }

    public bool GetInUse()
    {
        return inUse;
    }

    public PopupType GetPopupType()
    {
        return type;
    }
}
