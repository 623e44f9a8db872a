/*
 * Per-level controller reached through the static levelManager. On Awake it cleans and initializes
 * the orb list, registers with GameManager and creates a LevelTimer; if the level start was
 * already shown, it also starts the timer and music. Each frame it reads the pause and notebook
 * buttons, applies pause and unpause after a short delay, runs global hitstop by lowering the time
 * scale, and advances the timer. Pausing takes two steps: PauseGame and UnpauseGame only set a
 * flag and reset a timer, and Update changes the time scale about 0.01 seconds later.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in LevelQuit, so the most recently awoken manager is the one
    /// referenced.
    /// </summary>
    public static LevelManager levelManager = null;
    public static bool diedInLevel = false;
    /// <summary>
    /// Read here and by LevelTimer; LevelTransition sets it back to false when entering another
    /// level.
    /// </summary>
    public static bool shownLevelStart = false;
    public Animator transitionAnimator;

    [Tooltip("This must match the XML document so that the level start can populate properly.")]
    public World world;
    public string levelName;
    private Checkpoint registeredCheckpoint;
    public string clueUnlock;
    
    public GameObject levelMusic;

    public float achievementTime = 600.0f;
    private bool pauseGame = false;
    
    //Upgrade Orbs
    public List<UpgradeOrb> levelOrbs = new List<UpgradeOrb>();

    private LevelTimer timer;
    public bool waitForSpawn = false;

    /// <summary>
    /// Remaining real-time seconds of hitstop; while positive and not paused, the time scale is
    /// held at globalHitstopAmount.
    /// </summary>
    private float globalHitstop;
    private float globalHitstopAmount = 0.1f;

    /// <summary>
    /// prePauseTimer and preUnpauseTimer count up to 0.01 s before the time scale changes;
    /// postPauseTimer blocks the pause buttons for 0.01 unscaled seconds after each PauseGame.
    /// </summary>
    private float prePauseTimer = 0.0f;
    private float postPauseTimer = 0.0f;
    private float preUnpauseTimer = 0.0f;
    private bool prePause;
    private bool preUnpause;

    private float frameTimerForAnimPause;

    void Awake()
    {
        levelManager = this;

        // Removes null entries in place; i-- keeps the index on the element that slid into the
        // removed slot. Example: [A, null, B] removes index 1, i returns to 1, and B is
        // initialized next.
        for (int i = 0; i < levelOrbs.Count; i++)
        {
            if(levelOrbs[i] == null)
            {
                levelOrbs.RemoveAt(i);
                i--;
            }
            else
            {
                levelOrbs[i].ForceInit();
            }
        }
        levelOrbs.TrimExcess();

        if(GameManager.instance != null)
        {
            GameManager.instance.SetCurrentLevelManager(this);
        }

        // Input stays paused while a dialogue is holding the player.
        if (!DialogueHandler.DialoguePausingPlayer())
        {
            PlayerInput.Unpause();
        }

        Debug.Log("Create Timer");
        timer = new LevelTimer();

        if(shownLevelStart)
        {
            Debug.Log("Start Timer");
            timer.StartTimer();
            if(levelMusic != null)
            {
                levelMusic.SetActive(true);
            }
        }
    }

    private void Start()
    {

    }

    private void Update()
    {
        // waitForSpawn is cleared only after at least 0.01 unscaled seconds have built up and only
        // while the level start has not been shown; the frame timer is reset only here.
        if (waitForSpawn && frameTimerForAnimPause >= .01f && !shownLevelStart)
        {
            frameTimerForAnimPause = 0.0f; 
            waitForSpawn = false;
        }
        else
        {
            frameTimerForAnimPause += Time.unscaledDeltaTime;
        }

        // The buttons are ignored until 0.01 unscaled seconds after the last PauseGame, so a new
        // pause cannot be requested right after one.
        if (postPauseTimer > .01f)
        {
            if(InputParser.PlusDown(1))
            {
                if (CanPause())
                {
                    PauseGame();
                }
            }

            else if (InputParser.MinusDown(1))
            {
                Debug.Log("Ding");
                // The minus button opens the pause menu straight into the notebook, and only when
                // the notebook can be opened.
                if (CanPause() && MenuController.instance.GetPauseMenu().CheckCanOpenNotebook())
                {
                    PauseGame(true, true);
                }
            }
        }
        else
        {
            postPauseTimer += Time.unscaledDeltaTime;
        }
        if (prePause)
        {
            // Scaled Time.deltaTime still advances here because the time scale is not yet 0.
            if (prePauseTimer >= .01f)
            {
                pauseGame = true;
                prePause = false;
                Tools.SetTimeScale(0.0f, true);
            }
            else
            {
                prePauseTimer += Time.deltaTime;
            }
        }
        if (preUnpause)
        {
            // Unscaled time is needed because the time scale is 0 while paused; scaled deltaTime
            // would never let this timer reach 0.01.
            if (preUnpauseTimer >= .01f)
            {
                pauseGame = false;
                preUnpause = false;
                Tools.SetTimeScale(1.0f, true);
            }
            else
            {
                preUnpauseTimer += Time.unscaledDeltaTime;
            }
        }

        // Hitstop is skipped while paused. When the countdown crosses zero the time scale returns
        // to 1. Example: SetGlobalHitstop(0.2) holds time at 0.1 for about 0.2 real seconds.
        if (!pauseGame && globalHitstop > 0)
        {
            Tools.SetTimeScale(globalHitstopAmount, false);
            globalHitstop -= Time.unscaledDeltaTime;
            if (globalHitstop <= 0)
            {
                Tools.SetTimeScale(1.0f, false);
            }
        }

        if (timer != null)
        {
            timer.UpdateTimer();
        }
    }

    /// <summary>
    /// Only starts the pause, because Update sets the time scale; it also resets postPauseTimer.
    /// When spawnPauseMenu is false, the game pauses without showing the menu.
    /// </summary>
    public void PauseGame(bool spawnPauseMenu = true, bool autoActivateNotebook = false)
    {
           
        if(MenuController.instance.pauseMenu != null && spawnPauseMenu)
        {
            MenuController.instance.pauseMenu.Activate(autoActivateNotebook);
        }
              
        prePause = true;
        prePauseTimer = 0.0f;
        postPauseTimer = 0.0f;
    }

    /// <summary>
    /// Update restores time scale 1 once 0.01 unscaled seconds have passed.
    /// </summary>
    public void UnpauseGame()
    {
        preUnpause = true;
        preUnpauseTimer = 0.0f;
    }

    /// <summary>
    /// Stops the level timer and hands the optional dialogue spawner to the level-end screen.
    /// </summary>
    public void LevelEnd(DialogueSpawner dSpawner = null)
    {
        timer.PauseTimer();
        MenuController.instance.GetLevelEndInfo().Initialize(dSpawner);
    }

    //Checks Paused and MenuActive
    public bool CanPause()
    {
        // Pausing is allowed only when not paused or about to pause, menu input is inactive, any
        // dialogue is of the InLevelNoPause type, no menu or level transition is active, and more
        // than 5 frames have passed since menu input was last active.
        if (!pauseGame && !MenuInput.instance.active && !prePause)
        {
            if (!DialogueHandler.dialogueInProgress || (DialogueHandler.dialogueInProgress && DialogueHandler.instance.GetActiveDialogueBox().GetInfo().boxType == DialogueHandler.BoxType.InLevelNoPause))
            {
                if (!MenuController.instance.CheckAnyMenuActive() && !LevelTransition.transitionActive && Time.frameCount - MenuInput.instance.GetLastActiveFrame() > 5)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void LevelQuit()
    {
        // The static reference is cleared before the object is destroyed.
        levelManager = null;
        Destroy(gameObject);
    }

    //Level Transition Animation Functions
    public void StartTransition()
    {
        transitionAnimator.SetBool("transition", true);
    }

    public void EndTransition()
    {
        transitionAnimator.SetBool("transition", false);
    }

    //Global Hitstop Functions
    public void SetGlobalHitstop(float newHitstop)
    {
        // Keeps the larger of the new and remaining hitstop, so a shorter request never cuts an
        // ongoing one: 0.05 remaining plus a 0.2 request gives 0.2.
        globalHitstop = Mathf.Max(newHitstop, globalHitstop);
    }

    public bool CheckGlobalHitstop()
    {
        return globalHitstop > 0;
    }


    //Upgrade Orbs
    public void AddLevelOrb(UpgradeOrb orb)
    {
        // Keeps levelOrbs sorted by ascending orbID with no duplicate references. A new orb is
        // inserted before the first orb with a larger ID, or appended when the loop reaches the
        // last index. Example: IDs [2, 5] plus 3 inserts at index 1, while plus 7 appends. Equal
        // IDs go after the existing ones.
        if (!levelOrbs.Contains(orb))
        {
            if(levelOrbs.Count < 1)
            {
                levelOrbs.Add(orb);
            }
            else
            {
                for(int i = 0; i < levelOrbs.Count; i++)
                {
                    if (levelOrbs[i].orbID > orb.orbID)
                    {
                        levelOrbs.Insert(i, orb);
                        return;
                    }
                    else if(i == levelOrbs.Count - 1)
                    {
                        levelOrbs.Add(orb);
                        return;
                    }
                }

            }
        }
        
    }

    public List<UpgradeOrb> GetUpgradeOrbs()
    {
        // Returns the live list, so changes made by a caller affect this manager.
        return levelOrbs;
    }

    //Timer Functions 
    public void StartTimer()
    {
        timer.StartTimer();
    }

    public void PauseTimer()
    {
        timer.PauseTimer();
    }

    public float GetCurrentTime()
    {
        return timer.GetCurrentTime();
    }

    public void ClearCurrentTime()
    {
        timer.ClearTimer();
    }

    /// <summary>
    /// True only while the animator's base layer is in DuringTransition; false without an animator.
    /// </summary>
    public bool IsOnTransition()
    {
        if (transitionAnimator == null)
        {
            return false;
        }

        return transitionAnimator.GetCurrentAnimatorStateInfo(0).IsName("DuringTransition");
    }

    /// <summary>
    /// A missing animator counts as the transition being over.
    /// </summary>
    public bool TransitionIsOver()
    {
        if(transitionAnimator == null)
        {
            return true;
        }

        return transitionAnimator.GetCurrentAnimatorStateInfo(0).IsName("NoTransition");
    }

    public bool GetPaused()
    {
        return pauseGame;
    }
}
