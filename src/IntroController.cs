/*
 * Drives the startup screen: it applies a saved or native window resolution, plays the platform
 * intro animation, preloads the menu and sound bundles, and then holds the MenuMain scene load
 * until everything is ready. Start starts the Preload coroutine, and its preloadDone flag lets
 * Update activate the game manager and begin an async load with activation held back. Each frame
 * Update counts waitTime down and polls CheckReady. The scene is released only once the timer has
 * run out, the game manager reports initialized, the load has reached Unity's 0.9 hold point and
 * the save file is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroController : MonoBehaviour
{
    public Animator anim;
    public GameObject gameManager;
    public GameObject xboxInteractionScreen;
    public float waitTime = 5f;
    public float additionalSteamWaitTime = 5f;
    AsyncOperation levelLoadOp;
    bool preloadDone;
    

    void Start()
    {
        SetWindowSettings();

        // Runs alongside the global bundle load below; Preload's own loads wait on
        // BundleManager.IsLoading before moving on.
        StartCoroutine(Preload());

        StartCoroutine(BundleManager.LoadBundle("global"));
        Debug.Log(Application.platform);
        anim.enabled = true;
        // Both flags are set from the running platform so the animator can pick its branch; on any
        // other platform both are false.
        anim.SetBool("isSteam", (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor));
        anim.SetBool("isXbox", (Application.platform == RuntimePlatform.XboxOne));
        // Every platform except Switch gets the extra wait, so with the defaults the intro lasts
        // at least 10 s there and 5 s on Switch.
        if (Application.platform != RuntimePlatform.Switch)
        {
            waitTime += additionalSteamWaitTime;
        }
    }

    IEnumerator Preload()
    {
        StartCoroutine(BundleManager.LoadBundlesForScene("MenuMain"));

        // Polls once per frame until BundleManager reports no load in progress, so the sounds
        // bundle only starts after the MenuMain bundles finish.
        while (BundleManager.IsLoading())
        {
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(BundleManager.LoadBundle("sounds"));

        while (BundleManager.IsLoading())
        {
            yield return new WaitForEndOfFrame();
        }

        preloadDone = true;
    }
    void Update()
    {
        waitTime -= Time.deltaTime;

        // The null check makes this run once: after the first pass levelLoadOp is set, so the game
        // manager is activated and the scene load started a single time.
        if (preloadDone && levelLoadOp == null)
        {
            gameManager.SetActive(true);
            levelLoadOp = SceneManager.LoadSceneAsync("MenuMain");
            // With activation held back, the async load stops at progress 0.9 until
            // allowSceneActivation is set true in the block below.
            levelLoadOp.allowSceneActivation = false;
        }

        if (CheckReady())
        {
            levelLoadOp.allowSceneActivation = true;
        }
    }
    
    bool CheckReady()
    {
        // All five conditions must hold; until preload finishes levelLoadOp is null and this stays
        // false whatever the timer says.
        if (waitTime <= 0 && GameManager.Initialized() && levelLoadOp != null && levelLoadOp.progress >= 0.9f && SaveManager.fileLoaded)
        {
            return true;
        }
        return false;
    }
    void SetWindowSettings()
    {
        Debug.Log("Setting window settings");
        if (MenuObjectOptions.currentWindowSettings == null)
        {
            MenuObjectOptions.currentWindowSettings = new WindowSettings();
        }

        Resolution[] rs = Screen.resolutions;
        List<Resolution> resolutions = new List<Resolution>();
        // Screen.resolutions can list an equal entry more than once; List.Contains keeps only the
        // first of any equal values, so indices into resolutions stay stable.
        for (int i = 0; i < rs.Length; i++)
        {
            if (!resolutions.Contains(rs[i]))
            {
                // CRAPPY FIX FOR RESOLUTION DOUBLE LISTS
                resolutions.Add(rs[i]);
            }
        }

        // Set default resolution
        int defaultRes = 0;

        // On first run no flag is stored, so the branch below picks the entry matching the desktop
        // size, saves its index and sets the flag; later runs reuse the saved index.
        if (PlayerPrefs.GetInt("changedDefaultRes") > 0)
        {
            defaultRes = PlayerPrefs.GetInt("SettingsScreenRes");
        }
        else
        {
            PlayerPrefs.SetInt("changedDefaultRes", 1);

            // Example: resolutions [1280x720, 1920x1080] on a 1920x1080 desktop gives defaultRes
            // 1; with no match it stays 0.
            for (int i = 0; i < resolutions.Count; i++)
            {
                if (resolutions[i].width == Display.main.systemWidth)
                {
                    if (resolutions[i].height == Display.main.systemHeight)
                    {
                        defaultRes = i;
                        break;
                    }
                }
            }

            PlayerPrefs.SetInt("SettingsScreenRes", defaultRes);
        }

        // A saved index can point past the list end when fewer resolutions are reported now than
        // when it was saved; the desktop-size search is then repeated, falling back to 0.
        if (defaultRes >= resolutions.Count)
        {
            defaultRes = 0;
            for (int i = 0; i < resolutions.Count; i++)
            {
                if (resolutions[i].width == Display.main.systemWidth)
                {
                    if (resolutions[i].height == Display.main.systemHeight)
                    {
                        defaultRes = i;
                        break;
                    }
                }
            }
        }

        // Fullscreen unless SettingsWinMode is stored as a positive value.
        Screen.SetResolution(resolutions[defaultRes].width, resolutions[defaultRes].height, !(PlayerPrefs.GetInt("SettingsWinMode") > 0));
        MenuObjectOptions.currentWindowSettings.screenRes = Screen.currentResolution;
        MenuObjectOptions.currentWindowSettings.windowMode = Screen.fullScreen;

        Debug.Log("Window settings set");
    }

    public void DebugLog(string inLog)
    {
        Debug.Log(inLog);
    }

    public void EnableInteractionScreen()
    {
    }

    public bool CheckPreLoad()
    {
        return preloadDone;
    }
}
