/*
 * Checks the game's start-up through Program.Main and its shared services: the save file, scene
 * transitions, localized text, music, sounds and ambience, LevelManager's pause, hitstop and
 * timer, and achievements. Each test builds its objects with the Scene helpers, advances the game
 * with Step and checks state between steps. Values that must come from the file are changed in
 * memory after saving and read back after LoadFile.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start, the save, scene changes, text, audio, level control and achievements.
public class BootTests : GameTest
{
	[Fact]
	public void SplashInitializesTheGameAndActivatesTheMainMenu()
	{
		// Main returns 0, and by then the game is already in MenuMain with the save loaded, as the
		// asserts that follow show without any Step.
		Assert.Equal(0, Program.Main());

		Assert.Equal("MenuMain", SceneManager.GetActiveScene().name);
		Assert.True(GameManager.Initialized());
		Assert.True(SaveManager.fileLoaded);
		Assert.Equal(4, GameManager.instance.GetWorldIndexFile().worldInfo.Length);
		Assert.Equal(Language.English, LocalizationDictionary.language);
		Assert.Equal((int)Language.English, SaveManager.GetInt("SettingsLanguage"));
		Assert.True(GameManager.instance.gameObject.activeInHierarchy);
	}

	[Fact]
	public void SavedValuesSurviveSaveAndLoad()
	{
		SaveManager.LoadFile();
		Assert.True(SaveManager.fileLoaded);
		Assert.False(SaveManager.GetBool("LevelComplete factory"));
		Assert.Empty(SaveManager.Search(""));

		SaveManager.Set("LevelComplete factory", true);
		SaveManager.Set("ArcadeScore0", 70000);
		SaveManager.Set("TimeSec factory", 12.5f);
		SaveManager.Set("update:Dash Sterling:6!rb", true);
		SaveManager.SaveFile(false);
		// Overwritten in memory after the save, so the 70000 read below can only come from
		// LoadFile.
		SaveManager.Set("ArcadeScore0", 1);
		SaveManager.LoadFile();

		Assert.True(SaveManager.GetBool("LEVELCOMPLETE FACTORY"));
		Assert.Equal(70000, SaveManager.GetInt("ArcadeScore0"));
		Assert.Equal(12.5f, SaveManager.GetFloat("TimeSec factory"));
		// Keys are stored and returned upper-cased, lookups ignore case, and Search matches inside
		// the key, since "!RB" is found at its end.
		Assert.Equal("UPDATE:DASH STERLING:6!RB", Assert.Single(SaveManager.Search("!RB")).Key);
		Assert.Single(SaveManager.Search("levelcomplete"));
	}

	[Fact]
	public void TransitionLoadsTheSceneAndSaves()
	{
		GameManager gm = Scene.Game();
		SaveManager.Set("marker", 7);
		// CreateTransition alone is not enough; only after one Step does the LevelTransition exist
		// with its animator's transition flag on.
		gm.CreateTransition("X");
		Step();
		LevelTransition transition = Object.FindObjectOfType<LevelTransition>();
		Assert.True(LevelTransition.transitionActive);
		Assert.True(transition.GetComponent<Animator>().GetBool("transition"));

		// After SetLoadEmpty the loop steps until transitionActive clears, giving up after 300
		// steps so that a stuck transition fails the asserts instead of hanging.
		transition.SetLoadEmpty();
		for (int i = 0; i < 300 && LevelTransition.transitionActive; i++) Step();

		Assert.Equal("X", SceneManager.GetActiveScene().name);
		Assert.False(transition.GetComponent<Animator>().GetBool("transition"));
		Assert.True(transition.GetComponentInChildren<PostProcessingBehaviour>().gameObject.activeSelf);
		// Zeroed in memory, so reading 7 after LoadFile shows that the transition saved the file.
		SaveManager.Set("marker", 0);
		SaveManager.LoadFile();
		Assert.Equal(7, SaveManager.GetInt("marker"));

		transition.DestroyObjectFromAnim();
		Step();
		Assert.True(transition == null);
	}

	[Fact]
	public void TextShowsTheSavedLanguageAndFollowsAChange()
	{
		// French is saved before Scene.Game, and the asserts show that the game starts in it.
		SaveManager.Set("SettingsLanguage", (int)Language.French);
		SaveManager.SaveFile(false);
		Scene.Game();
		GameObject label = new GameObject("Label");
		label.AddComponent<Text>().text = "Exit";
		label.AddComponent<LocalizedText>();
		// LocalizedText translates its Text after a Step, and the result is upper-case, as
		// "QUITTER" and "EXIT" show.
		Step();

		Assert.Equal(Language.French, LocalizationDictionary.language);
		Assert.Equal("QUITTER", label.GetComponent<Text>().text);
		Assert.Equal("unknown key", LocalizationDictionary.Translate("unknown key"));

		// Changing the language retranslates an existing label at once, with no Step, and int 0
		// converts to the language that gives "EXIT".
		LocalizationDictionary.ChangeLanguage(LocalizationDictionary.ConvertIntToLang(0));
		Assert.Equal("EXIT", label.GetComponent<Text>().text);
	}

	[Fact]
	public void MusicCrossfadesAndSoundsPlayAndStop()
	{
		GameManager gm = Scene.Game();
		MusicManager.Play("SongA");
		Step();
		Assert.Equal("SongA", MusicManager.GetActiveSong());
		MusicPlayer first = MusicManager.ActiveMP();

		// Playing SongB with 1f gives a new MusicPlayer. After 30 steps the first is still playing
		// at partial volume, and after 40 more it has stopped.
		MusicManager.Play("SongB", 1f);
		Step(30);
		MusicPlayer second = MusicManager.ActiveMP();
		Assert.NotSame(first, second);
		Assert.True(first.source.isPlaying && first.source.volume > 0f && first.source.volume < 1f);
		Step(40);
		Assert.False(first.source.isPlaying);
		Assert.Equal("SongB", MusicManager.GetActiveSong());
		Assert.Equal(1f, second.source.volume);
		Assert.Equal("Music", second.source.outputAudioMixerGroup.name);

		// Played by its path but found and stopped by the clip's bare name "Hook Charge".
		SoundManager.Play("Zahra/Hook/Hook Charge", 1f, true, 1f, null);
		AudioSource charge = System.Array.Find(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "Hook Charge");
		Assert.NotNull(charge);
		Assert.Same(gm.audioMixer, charge.outputAudioMixerGroup.audioMixer);
		SoundManager.Stop("Hook Charge");
		Assert.False(charge.isPlaying);
		float pitch = SoundManager.GetPitch(-0.2f);
		Assert.InRange(pitch, 0.8f, 1.2f);

		// An ambience made with another mixer's group is moved onto the game's mixer and fades in.
		AudioMixer other = new AudioMixer();
		GameObject ambienceObject = new GameObject("Ambience");
		AudioSource loop = ambienceObject.AddComponent<AudioSource>();
		loop.clip = new AudioClip { name = "Wind" };
		loop.outputAudioMixerGroup = other.AddGroup("Effects");
		AmbienceManager ambience = ambienceObject.AddComponent<AmbienceManager>();
		ambience.loopSource = loop;
		ambience.audioCues = new[] { new AmbienceManager.AudioCue { clip = new AudioClip { name = "Bird" } } };
		Step(70);
		Assert.Same(gm.audioMixer, loop.outputAudioMixerGroup.audioMixer);
		Assert.True(loop.isPlaying && loop.volume > 0.2f);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == "Bird");

		// An ambience of cues only, with no loop source, still plays its cues.
		AmbienceManager cuesOnly = new GameObject("Cues Only").AddComponent<AmbienceManager>();
		cuesOnly.audioCues = new[] { new AmbienceManager.AudioCue { clip = new AudioClip { name = "Cricket" }, frequency = new Vector2(0.1f, 0.2f) } };
		Step(30);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == "Cricket" && s.isPlaying);
	}

	[Fact]
	public void LevelManagerPausesHitStopsAndTimes()
	{
		Step();
		Scene.Menus();
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
		Step();

		// Each pause and unpause waits 0.01 s before it takes effect, the second time as the first.
		for (int round = 0; round < 2; round++)
		{
			level.PauseGame(false);
			Step();
			Assert.False(level.GetPaused());
			Step();
			Assert.True(level.GetPaused());
			Assert.Equal(0f, Time.timeScale);
			level.UnpauseGame();
			Step();
			Assert.True(level.GetPaused());
			Step();
			Assert.False(level.GetPaused());
			Assert.Equal(1f, Time.timeScale);
		}

		// A hitstop of 0.2 sets timeScale to 0.1 after one Step, and within 15 more Steps it ends
		// and timeScale is back to 1.
		level.SetGlobalHitstop(0.2f);
		Step();
		Assert.True(level.CheckGlobalHitstop());
		Assert.Equal(0.1f, Time.timeScale, 3);
		Step(15);
		Assert.False(level.CheckGlobalHitstop());
		Assert.Equal(1f, Time.timeScale);

		// Sixty Steps must read about one second on the timer, which holds when each Step is close
		// to 1/60 s.
		level.StartTimer();
		Step(60);
		Assert.InRange(level.GetCurrentTime(), 0.95f, 1.05f);
	}

	[Fact]
	public void UnlockingAnAchievementSavesAndQueuesIt()
	{
		AchievementsManager manager = Scene.Achievements("Maitre", "Matchmaker", "Top Notch Agent");

		// Lower-case "maitre" still unlocks "Maitre", which saves "Achievement Maitre" and puts
		// one entry on the hold list.
		manager.UnlockAchievement("maitre");

		Assert.True(SaveManager.GetBool("Achievement Maitre"));
		Assert.True(manager.CheckAchievementStatus("Maitre"));
		Assert.False(manager.CheckAchievementStatus("Matchmaker"));
		Assert.Equal(1, manager.GetHoldListCount());

		// The queue shows one popup at a time; the last achievement but one brings "Top Notch Agent".
		MenuPopUpHandler popups = Scene.Popups(null);
		manager.UnlockAchievement("Matchmaker");
		Assert.True(SaveManager.GetBool("Achievement Top Notch Agent"));
		Step();
		// The hold list had Maitre, then gained Matchmaker and Top Notch Agent for 3, and showing
		// Maitre after the Step leaves 2.
		Assert.Equal(2, manager.GetHoldListCount());
		Assert.Equal("Maitre", popups.GetActivePopupByType(PopupType.Achievement).GetComponentInChildren<Text>().text);
	}
}
