/*
 * A persistent singleton that starts global systems and runs scene transitions. Awake keeps the
 * first instance, destroys duplicates and runs start-up either in one call or as a coroutine
 * spread over frames; Initialized reports when this has finished. CreateTransition resets pause,
 * UI and objective state, then spawns the LevelTransition prefab. ResetGame resets progress
 * managers before moving to the main menu. Callbacks registered for loading run once through
 * InvokeCallbacks and are then dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.Events;

public class GameManager : MonoBehaviour {
    public static GameManager instance;
    public GameObject levelTransition;
    public AudioMixer audioMixer;
    public AudioMixer bundleMixer;
    public bool initWithCoroutine;
    public bool forceSwitchMenus;
    private WorldIndex worldIndex;
    private string lastScene = string.Empty;
    private LevelManager levelManager;
    private UnityAction loadedCallback;
    private bool initialized = false;
    public bool demoBuild;

    private void Awake() {
        // A copy arriving with a reloaded scene destroys itself and returns before start-up can
        // run a second time.
        if (instance != null) { 
            Destroy(gameObject); 
            return; 
        } 
        instance = this;
        Debug.Log("Made an instance of the gamemanager");

        DontDestroyOnLoad(gameObject);

        if(!initWithCoroutine) Initialize();
        else StartCoroutine(InitializeAsync());
    }

    /// <summary>
    /// Runs start-up again by the same path as Awake; nothing here checks whether it has already
    /// run.
    /// </summary>
    public void RunInitialize() {
        if(!initWithCoroutine) Initialize();
        else StartCoroutine(InitializeAsync());
    }

    private void Initialize() {
        Debug.Log("Initialize");
        // The save file is read first because the volumes and language below come from its
        // settings.
        SaveManager.LoadFile();
        UpgradeManager.CheckInstance();
        MixerSwap.Init();
        // Applies the saved music and effects volumes to the mixer parameters.
        audioMixer.SetFloat("SettingsMusicVol", SaveManager.GetFloat("SettingsMusicVol"));
        audioMixer.SetFloat("SettingsEffectsVol", SaveManager.GetFloat("SettingsEffectsVol"));

        worldIndex = XMLReader.InitializeWorldXMLFile("WOR_MainData");
        Application.targetFrameRate = 60;

        // Sound stuff
        StartCoroutine(BundleManager.LoadBundle("sounds"));
        SoundManager.Init();

        SetLanguage();
        LocalizationDictionary.PrepareDictionaries();

        initialized = true;
    }

    /* This exists so that you can load all the major scripts in individually while theres a loading bar on screen */
    private IEnumerator InitializeAsync() {
        SaveManager.LoadFile();
        // Waits until SaveManager reports the file is loaded, checking at the end of each frame.
        while(!SaveManager.fileLoaded) {
            yield return new WaitForEndOfFrame();
        }
        // Each yield moves the next step to a later frame, so a loading screen can redraw between
        // steps.
        yield return new WaitForEndOfFrame();
        UpgradeManager.CheckInstance();
        yield return new WaitForEndOfFrame();
        MixerSwap.Init();
        audioMixer.SetFloat("SettingsMusicVol", SaveManager.GetFloat("SettingsMusicVol"));
        audioMixer.SetFloat("SettingsEffectsVol", SaveManager.GetFloat("SettingsEffectsVol"));
        
        yield return new WaitForEndOfFrame();
        worldIndex = XMLReader.InitializeWorldXMLFile("WOR_MainData");
        yield return new WaitForEndOfFrame();
        Application.targetFrameRate = 60;
        yield return new WaitForEndOfFrame();
        InitBundleMixer();
        yield return new WaitForEndOfFrame();
        SetLanguage();
        LocalizationDictionary.PrepareDictionaries();
        yield return new WaitForEndOfFrame();

        initialized = true;
        yield return null;
    }

    private void SetLanguage() {
        Debug.Log("Lang setting is set to " + SaveManager.GetInt("SettingsLanguage"));
        // 0 means no language is stored yet, so the system language is converted, saved and then
        // applied.
        if(SaveManager.GetInt("SettingsLanguage") == 0) {
            SaveManager.Set("SettingsLanguage", (int)LocalizationDictionary.ConvertSysToLang(Application.systemLanguage));
        }
        LocalizationDictionary.ChangeLanguage((Language)SaveManager.GetInt("SettingsLanguage"));
    }

    public void InitBundleMixer() {

    }
    private void Update() {
        // Shaders receive time unaffected by timeScale, so they keep animating while the game is
        // paused.
        Shader.SetGlobalFloat("_UnscaledTime", Time.unscaledTime);
    }

    public void CreateTransition(string transitionToName = "", bool killGM = false) {
        // Only one transition can run at a time; further requests are dropped.
        if(LevelTransition.transitionActive) return;

        GameObject t = Instantiate(levelTransition);
        LevelTransition transition = t.GetComponent<LevelTransition>();

        Debug.Log(Time.frameCount + ": Spawn Transition");

        // Before any transitions, ensure the game is unpaused
        if(!DialogueHandler.DialoguePausingPlayer()) PlayerInput.Unpause();

        // Clear all the heal bars
        if(EnemyHPBarSpawner.instance != null) EnemyHPBarSpawner.instance.ClearAllHealthBars();

        // Any named target, including the current scene, clears the conditionals.
        if(transitionToName != string.Empty) ConditionalManager.instance.ClearAll();

        // Objectives are cleared only when moving to a different named scene, not when reloading
        // the current one.
        if(MenuController.instance != null) {
            // If there is an instance of the pause menu, unpause the game and deactivate it
            if(MenuController.instance.GetPauseMenu().gameObject.activeInHierarchy) LevelManager.levelManager.UnpauseGame();

            // If theres an instance of the ObjectivesScreen AND this transition is leaving the area, clear all objectives
            if(MenuController.instance.GetObjectivesScreen() != null && transitionToName != GetActiveSceneName() && transitionToName != string.Empty) MenuController.instance.GetObjectivesScreen().ClearAllObjectives();

            // If theres an instance of the Popups script, clear all MonsterCloset popups
            if(MenuController.instance.popups != null) MenuController.instance.popups.ClearAllByType(PopupType.MonsterCloset);
        }

        // The prefab starts the transition only after the pause and UI reset above is done.
        transition.SetLevelTransition(transitionToName);

        // If this flag is true, the active scene could be a dialogue hub, which must be destroyed upon a transition
        if(killGM) Destroy(gameObject);
    }

    // Fresh reset
    public void ResetGame() {
        // A reset requested during a transition is ignored.
        if(LevelTransition.transitionActive) return;

        UpgradeManager.ResetOrbsAndLevel();

        InvestigationManager.instance.ResetInvestigation();
        DialogueHandler.ClearAllDialogueVariables();
        // Destroys the menu hierarchy and nulls the static references, so the main menu sets up
        // new ones.
        Destroy(MenuController.instance.transform.parent.gameObject);
        MenuController.instance = null;
        levelManager = null;
        LevelManager.levelManager = null;

        // Resets time scale to 1 so the transition is not frozen by a pause.
        Tools.SetTimeScale(1f, false);
        CreateTransition("MenuMain");
    }

    public WorldIndex GetWorldIndexFile() { return worldIndex; }

    public void SetCurrentLevelManager(LevelManager currLevelManager) { levelManager = currLevelManager; }

    public void ResetScene() { CreateTransition(GetActiveSceneName()); }
    public string GetActiveSceneName() { return LevelTransition.GetActiveSceneName(); }
    public string GetLastSceneName() { return lastScene; }
    public void SetLastSceneName(string last) { lastScene = last; }

    /// <summary>
    /// Callbacks accumulate in one delegate.
    /// </summary>
    public void RegisterLoadingCallback(UnityAction cb) { loadedCallback += cb; }

    /// <summary>
    /// Clearing the delegate after invoking means each registered callback runs once.
    /// </summary>
    public void InvokeCallbacks() { 
        if (loadedCallback != null) { 
            Debug.Log("CALLBACK");
            loadedCallback.Invoke(); 
            loadedCallback = null; 
        } 
    }

    private void ClearCallbacks(Scene scene) {
        SceneManager.sceneUnloaded -= ClearCallbacks; // unsub early

        // Drop any stale registrations
        loadedCallback = null;
    }

    /// <summary>
    /// Without an instance, start-up is reported as not done.
    /// </summary>
    public static bool Initialized() { 
        // No instance means the early scene (Openning) is active
        if(instance == null) return false;
        return instance.initialized;
    }
}
