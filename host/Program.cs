using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part of the start: builds the splash scene as it stands in the game, then runs frames
// until the game itself has brought up the main menu.
public static class Program
{
    const int frameCap = 60 * 60;

    public static int Main()
    {
        SceneManager.LoadScene("Openning");
        Engine.Step();

        // The GameManager object starts inactive; IntroController switches it on after preloading.
        GameObject gmObject = MakeGameManagerObject();

        GameObject intro = new GameObject("IntroController");
        IntroController introController = intro.AddComponent<IntroController>();
        introController.anim = intro.AddComponent<Animator>();
        introController.gameManager = gmObject;

        int frames = 0;
        while (SceneManager.GetActiveScene().name != "MenuMain" && frames < frameCap)
        {
            Engine.Step();
            frames++;
        }

        bool reached = SceneManager.GetActiveScene().name == "MenuMain";
        Console.WriteLine(reached
            ? "MenuMain active after " + frames + " frames (" + Time.unscaledTime.ToString("0.00") + " s)"
            : "MenuMain not reached after " + frames + " frames");
        Console.WriteLine("GameManager initialized: " + GameManager.Initialized() + ", save loaded: " + SaveManager.fileLoaded
            + ", worlds: " + GameManager.instance.GetWorldIndexFile().worldInfo.Length + ", language: " + LocalizationDictionary.language);
        return reached ? 0 : 1;
    }

    // The inactive GameManager object with its mixer and loading screen prefab.
    public static GameObject MakeGameManagerObject()
    {
        GameObject gmObject = new GameObject("GameManager");
        gmObject.SetActive(false);
        GameManager gm = gmObject.AddComponent<GameManager>();
        gm.audioMixer = new AudioMixer { name = "MainMixer" };
        gm.audioMixer.outputAudioMixerGroup = gm.audioMixer.AddGroup("Master");
        gm.audioMixer.AddGroup("Music");
        gm.audioMixer.AddGroup("Effects");
        gm.audioMixer.AddSnapshot("Default");
        gm.audioMixer.AddSnapshot("In Pause");
        gm.audioMixer.AddSnapshot("In Dialogue");
        gm.levelTransition = MakeLevelTransition();
        return gmObject;
    }

    // The loading screen prefab: Animator, progress Slider and the post-processing child it wakes.
    static GameObject MakeLevelTransition()
    {
        GameObject prefab = Engine.MakePrefab("LevelTransition");
        prefab.AddComponent<Animator>();
        prefab.AddComponent<LevelTransition>();
        GameObject bar = new GameObject("LoadingBar");
        bar.transform.SetParent(prefab.transform);
        bar.AddComponent<Slider>();
        GameObject effects = new GameObject("PostProcessing");
        effects.transform.SetParent(prefab.transform);
        effects.AddComponent<PostProcessingBehaviour>();
        effects.SetActive(false);
        return prefab;
    }
}
