/*
 * Drives a scene change as a state machine advanced once per frame: Started, LoadEmpty, LoadNew,
 * Cleanup, NotStarted. The static transitionActive allows only one transition at a time; a second
 * one destroys itself in Start. Started keeps the object across scene loads and pauses input, and
 * only SetLoadEmpty moves it on. LoadEmpty resets per-level state and loads the Loading scene.
 * LoadNew loads the target asynchronously but holds activation until minimumLoadTime has passed,
 * and Cleanup saves and restores input; after that the object stays until DestroyObjectFromAnim.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelTransition : MonoBehaviour
{
    /// <summary>
    /// Minimum duration in scaled seconds, counted in every state except NotStarted.
    /// </summary>
    public float minimumLoadTime = 1.5f;

    private float minimumLoadTimer = 0;

    private AsyncOperation levelLoadOp;

    private Slider loadingBar;
    private Animator anim;

    public GameObject[] destroyIfNotTransition;
    /// <summary>
    /// True from Start until Cleanup; LevelManager.CanPause also reads it to block pausing.
    /// </summary>
    public static bool transitionActive = false; 

    private string levelName = "";
    /// <summary>
    /// -1 means no level number was set.
    /// </summary>
    private int levelNumber = -1;
    private string previousLevelName = "";

    private LoadingState loadingState = LoadingState.Started;

    private void Start()
    {
        if (transitionActive)
        {
            Destroy(gameObject);
        }
        else
        {
            transitionActive = true;
            if(destroyIfNotTransition == null)
            {
                destroyIfNotTransition = new GameObject[0];
            }

            transform.SetAsFirstSibling();
            loadingBar = GetComponentInChildren<Slider>();
            anim = GetComponent<Animator>();

            anim.SetBool("transition", false);

            // Recorded before loading so that LoadEmpty can tell when the same level is being
            // reloaded.
            previousLevelName = SceneManager.GetActiveScene().name;
            GameManager.instance.SetLastSceneName(previousLevelName);

        }
    }

    void Update()
    {
        CheckLoadingState();

        // The timer stops growing once it reaches minimumLoadTime.
        if (loadingState != LoadingState.NotStarted && minimumLoadTimer < minimumLoadTime)
        {
            minimumLoadTimer += Time.deltaTime;
        }
    }

    void CheckLoadingState()
    {
        switch (loadingState)
        {
            case LoadingState.NotStarted:
                break;

            case LoadingState.Started:

                // This case runs every frame until SetLoadEmpty is called, so these calls repeat
                // until then.
                DontDestroyOnLoad(gameObject);

                // When neither a name nor a number was set, the listed objects are destroyed.
                if (levelName == string.Empty && levelNumber == -1)
                {
                    for (int i = 0; i < destroyIfNotTransition.Length; i++)
                    {
                        if (destroyIfNotTransition[i] != null)
                        {
                            Destroy(destroyIfNotTransition[i]);
                        }
                    }
                }

                anim.SetBool("transition", true);
                PlayerInput.Pause();
                if (CutsceneEvent.active)
                {
                    CutsceneEvent.activeCutscene.DestroyCutsceneImmediately();
                }
                MenuInput.SetInputStatus(false);


                break;

            case LoadingState.LoadEmpty:

                if (PlayerHealthBar.instance != null)
                {
                    PlayerHealthBar.instance.ResetHealthStats();
                }

                // An empty levelName means no scene change: once minimumLoadTime has passed, the
                // state goes straight to Cleanup.
                if (levelName == string.Empty)
                {
                    if (minimumLoadTimer >= minimumLoadTime)
                    {
                        Debug.Log("Nothing to see here");
                        loadingState = LoadingState.Cleanup;
                    }
                }
                else
                {
                    // Per-level state is reset when entering a different level, or when reloading
                    // the same one while the pointOfNoReturn save flag is set. Asset bundles for
                    // the target start loading in a coroutine, and LoadNew waits for them.
                    if(previousLevelName != levelName || (previousLevelName == levelName && SaveManager.GetBool("pointOfNoReturn")))
                    {
                        LevelManager.shownLevelStart = false;
                        if (DialogueHandler.instance != null)
                        {
                            DialogueHandler.instance.ClearUnlockedObject();
                        }
                        if(ArcadeManager.scoreHolder != null)
                        {
                            ArcadeManager.scoreHolder = null;
                        }

                        Debug.Log("Reset Shown Level");

                        StartCoroutine(BundleManager.LoadBundlesForScene(levelName));
                    }

                    if(UpgradeManager.instance != null)
                    {
                        UpgradeManager.instance.DequipAll();
                    }
                    // The Loading scene stands in while the target loads; this object survives
                    // because Started marked it DontDestroyOnLoad.
                    SceneManager.LoadScene("Loading");
                    if (DialogueHandler.instance != null)
                    {
                        DialogueHandler.instance.ClearAllDialogues();
                    }
                    DialogueHandler.dialogueInProgress = false;

                    if (MenuPopUpHandler.instance != null)
                    {
                        MenuPopUpHandler.instance.ClearAllByType(PopupType.Arcade);
                        MenuPopUpHandler.instance.ClearAllByType(PopupType.Timer);
                    }
                    
                    // Cleanup depends on the destination: menus reset on return to MenuMain unless
                    // coming from ThankYou; ThankYou also clears collected orbs, equipment,
                    // checkpoints and a tutorial flag; two other levels set save flags.
                    if (levelName == "MenuMain" && previousLevelName != "ThankYou")
                    {
                        MenuController.instance.CleanUpMenus(true);
                    }
                    else if(levelName == "ThankYou")
                    {
                        MenuController.instance.CleanUpMenus(true);
                        UpgradeOrb.orbsCollected.Clear();
                        UpgradeManager.instance.DequipAll();
                        CheckpointManager.Instance.ClearEverything();
                        SaveManager.Set("tutorial Upgrades", false);
                    }
                    else if(levelName == "Boss Rush Level")
                    {
                        SaveManager.Set("invasionStart!RB", true);
                    }
                    else if(levelName == "DoubleDashFight")
                    {
                        SaveManager.Set("update:Dash Sterling:6!RB", true);
                    }

                    // Only a non-empty levelName reaches LoadNew.
                    loadingState = LoadingState.LoadNew;
                }
                break;

            case LoadingState.LoadNew:

                // The async load does not start until bundle loading has finished.
                if (BundleManager.IsLoading())
                {
                    break;
                }
                // The async load is started once; later frames only poll its progress.
                if (levelLoadOp == null)
                {
                    levelLoadOp = SceneManager.LoadSceneAsync(levelName);
                }
                else
                {
                    
                    // Once progress reaches 0.95, activation is allowed only after
                    // minimumLoadTime. Cleanup follows at 0.99 progress with the minimum time met.
                    // Example: with 1.5 s and a load finished at 0.4 s, the switch waits until 1.5
                    // s.
                    if (levelLoadOp.progress >= .95f)
                    {
                        if (minimumLoadTimer >= minimumLoadTime)
                        {
                            levelLoadOp.allowSceneActivation = true;                            
                        }
                        else
                        {
                            levelLoadOp.allowSceneActivation = false;                            
                        }
                    }

                    if (levelLoadOp.progress >= .99f && minimumLoadTimer >= minimumLoadTime)
                    {                       
                        loadingState = LoadingState.Cleanup;
                    }

                    if(loadingBar != null && levelLoadOp != null)
                    {
                        loadingBar.value = levelLoadOp.progress;
                    }
                }
                break;

            case LoadingState.Cleanup:

                // Clearing the flag lets a new transition start and lets LevelManager pause again.
                transitionActive = false;

                 // The post-processing child is found even when inactive, then reactivated.
                 GetComponentInChildren<UnityEngine.PostProcessing.PostProcessingBehaviour>(true).gameObject.SetActive(true);

                // Progress is saved after each completed transition unless this is a demo build.
                if (!GameManager.instance.demoBuild)
                {
                    SaveManager.SaveFile(false);
                }

                anim.SetBool("transition", false);
                // Input is restored unless a dialogue other than InLevelNoPause is in progress.
                if (!DialogueHandler.dialogueInProgress || DialogueHandler.dialogueInProgress && DialogueHandler.instance.GetActiveDialogueBox().GetDialogueBox().type == DialogueHandler.BoxType.InLevelNoPause)
                {
                    PlayerInput.Unpause();
                }
                // NotStarted also stops the load timer from counting.
                loadingState = LoadingState.NotStarted;

                break;
        }
    }

    public void DestroyObjectFromAnim()
    {
        Debug.Log("Destroyed the Level Transition");
        Destroy(gameObject);
    }

    public void SetLoadEmpty()
    {
        loadingState = LoadingState.LoadEmpty;
    }

    public void SetLevelTransition(string lName)
    {
        levelName = lName;
    }

    /// <summary>
    /// Within these classes, only the -1 check in Started reads the number.
    /// </summary>
    public void SetLevelTransition(int lNum)
    {
        levelNumber = lNum;
    }

    public static string GetActiveSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    private enum LoadingState { NotStarted, Started, LoadEmpty, LoadNew, Cleanup}
}
