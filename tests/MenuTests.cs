/*
 * Drives the game's menus end to end in a scripted scene. Each test builds the screens by hand
 * from plain GameObjects, named children and components through the Scene helpers, in the layout
 * the menu scripts look up by name. It then feeds simulated key presses through Scene.MenuPress
 * and advances time with Step and Engine.Run. Its assertions read state that the menus share
 * through static members: MenuInput.instance, SaveManager, PlayerPrefs, the audio mixer,
 * LevelTransition.transitionActive, UpgradeManager and LevelManager. Within a test the order
 * matters, because screens are built before they are initialised, and focus is placed before any
 * key is pressed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tests rely on the menu code finding its parts by child name, so renaming a child built here
/// changes what the menu script sees.
/// </summary>
public class MenuTests : GameTest
{
	// The investigation data and the dialogue handler.
	static GameObject Story()
	{
		// The object is inactive while its components are added. Unity defers Awake and OnEnable
		// on an inactive object, so they run at SetActive(true) with all three components present
		// and the bold font already set.
		GameObject story = Scene.Inactive("Story");
		story.AddComponent<InvestigationXMLReader>();
		story.AddComponent<InvestigationManager>();
		// The font is assigned before activation so the dialogue handler never starts up without
		// one.
		story.AddComponent<DialogueHandler>().dBoldFont = new Font();
		story.SetActive(true);
		// The object is returned so callers can add more components to it, such as
		// UpgradePermanentsHolder.
		return story;
	}

	// Calls an animation event as the animator does: in the next frame, after the Update messages.
	static void ClipEvent(MonoBehaviour owner, Action clipEvent)
	{
		owner.StartCoroutine(AfterUpdate(clipEvent));
	}

	/// <summary>
	/// A coroutine that waits one frame, so clipEvent runs in the following frame, after that
	/// frame's Update calls.
	/// </summary>
	static IEnumerator AfterUpdate(Action clipEvent)
	{
		// Yielding null resumes on the next frame after Update, which is the timing the animator
		// uses for its clip events.
		yield return null;
		clipEvent();
	}

	// Directional input moves focus along the ExtendedButton neighbours; A runs the focused
	// button's press event and B the menu's own event.
	[Fact]
	public void MenuInputMovesFocusAndSubmitsTheFocusedButton()
	{
		// The returned input is kept so focus can be read back from it after each press.
		MenuInput input = Scene.MenuInput(null);
		GameObject menuGo = new GameObject("Menu");
		MenuObject menu = menuGo.AddComponent<MenuObject>();
		int play = 0, options = 0, back = 0;
		// The lambdas count presses, so the final assertion shows which handler ran and how often.
		ExtendedButton playButton = Scene.Button<ExtendedButton>(menuGo, "Play", () => play++);
		ExtendedButton optionsButton = Scene.Button<ExtendedButton>(menuGo, "Options", () => options++);
		// Only two links are made: Play points down to Options and Options points up to Play. A
		// down press from Play therefore has exactly one target.
		playButton.down = new Selectable[] { optionsButton.GetMenuButton() };
		optionsButton.up = new Selectable[] { playButton.GetMenuButton() };
		// B is a menu-level event, not a button press event, so it fires whichever button has
		// focus.
		menu.events.Add(Scene.Event(ActivatedBy.B, () => back++));

		// Initialize comes before input is enabled and focus is set, so the S press at the next
		// step starts from Play.
		menu.Initialize();
		MenuInput.SetInputStatus(true);
		menu.SetActiveObject(playButton.GetMenuButton());
		// S reads as down and follows playButton.down, so focus lands on Options.
		Scene.MenuPress(KeyCode.S);

		// Focus is checked in three places that must agree: the MenuButton held by the input, the
		// menu that owns it, and the EventSystem's selected GameObject.
		Assert.Same(optionsButton.GetMenuButton(), input.GetCurrentSelectedObject());
		Assert.Same(menu, input.currentlySelectedMenuObject);
		Assert.Same(optionsButton.gameObject, EventSystem.current.currentSelectedGameObject);

		// Return acts as A on the focused button. Only the Options counter moves, giving play 0,
		// options 1, back 0.
		Scene.MenuPress(KeyCode.Return);
		Assert.Equal(new[] { 0, 1, 0 }, new[] { play, options, back });

		// Escape acts as B and fires the menu event added above, whichever button is focused.
		Scene.MenuPress(KeyCode.Escape);
		Assert.Equal(1, back);
	}

	// The options screen's sliders and motion buttons apply and save their settings, and a
	// key rebound on the controls screen drives CustomInput.
	[Fact]
	public void OptionsApplyAndSaveSettingsAndRebindKeys()
	{
		// The game manager is kept so its audioMixer can be read after the volume change.
		GameManager gm = Scene.Game("MenuMain");
		// The window settings are seeded from the current screen, so the resolution and window
		// mode asserted after exit come from the choices made in this test.
		MenuObjectOptions.currentWindowSettings = new WindowSettings { screenRes = Screen.currentResolution, windowMode = Screen.fullScreen };
		Scene.MenuInput(null).active = true;
		// The main menu is the object passed to Initialize, so the options screen has a menu to
		// return to.
		GameObject main = new GameObject("MainMenu");
		MenuObject mainMenu = main.AddComponent<MenuObject>();
		ExtendedButton optionsEntry = Scene.Button<ExtendedButton>(main, "Options");

		// The options screen starts inactive, like the controls screen beneath it.
		GameObject go = Scene.Child(null, "PC Options", false);
		MenuObjectOptions options = go.AddComponent<MenuObjectOptions>();
		// These mixer parameter names are the ones read back with GetFloat later.
		options.musicVolParam = "MusicVol";
		options.effectsVolParam = "EffectsVol";
		Scene.Controls(options, "Return");
		// Only the music slider is kept. The effects slider exists because the options screen
		// expects a child with that name.
		VolumeSlider music = Slider(go, "MusicVolume");
		Slider(go, "EffectsVolume");
		// The resolution button gets no choices list. Its current index is later used as an index
		// into Screen.resolutions.
		MotionButton res = Motion(go, "ScreenRes", MotionButton.ButtonType.ScreenRes, "ScreenRes");
		// The choices are listed in order: index 0 is the first string and D moves to the next.
		MotionButton window = Motion(go, "WindowMode", MotionButton.ButtonType.WindowMode, "WinMode", "Fullscreen", "Windowed");
		MotionButton language = Motion(go, "Language", MotionButton.ButtonType.Language, "Language", "English", "French");

		GameObject controlsGo = Scene.Child(go, "Controls Screen", false);
		options.controlsScreen = controlsGo;
		MenuObjectControls controls = controlsGo.AddComponent<MenuObjectControls>();
		GameObject pane = Scene.Child(controlsGo, "Keyboard");
		// The controls screen has a single pane, the keyboard pane, holding the Jump binding,
		// Defaults and the aim type button.
		controls.panes = new[] { pane.AddComponent<MenuObjectControlsPane>() };
		MenuObjectControlsButton jump = Scene.Button<MenuObjectControlsButton>(pane, "Jump");
		jump.input = CustomInput.InputIndex.Jump;
		// Pressing A on Jump starts AssignKey, so the next key pressed becomes the new binding.
		jump.pressEvents.Add(Scene.Event(ActivatedBy.A, jump.AssignKey));
		// A child named "Key" is where the button shows its bound key.
		Scene.Add<Text>(jump.gameObject, "Key");
		Scene.Button<ExtendedButton>(pane, "Defaults", controls.ResetControls);
		MotionButton aim = Motion(pane, "AimType", MotionButton.ButtonType.AimType, "AimType", "Stick", "Mouse");
		// The Controls entry switches the options state to 2 before opening the controls screen,
		// matching what the options screen expects when it shows that screen.
		Scene.Button<ExtendedButton>(go, "Controls", () => { options.ChangeState(2); options.OptionControlsScreen(); });
		// One frame runs so the new components finish their start-up before Initialize is called.
		Step();

		options.Initialize(main);
		Step();
		// On first open the language button shows index 0, the first choice, English.
		Assert.Equal(0, language.GetCurrentItemIndex());

		options.SetActiveObject(music);
		// A moves the slider one step. The test expects the mixer to hold the slider's dB entry at
		// index 9 and the saved music setting to be 1.
		Scene.MenuPress(KeyCode.A);
		Assert.True(gm.audioMixer.GetFloat("MusicVol", out float db));
		Assert.Equal(music.dBSteps[9], db);
		Assert.Equal(1f, SaveManager.GetFloat("SettingsMusicVol"), 3);

		options.SetActiveObject(res);
		Scene.MenuPress(KeyCode.A);
		// The resolution the button now shows is recorded here, because the screen only takes it
		// when the options menu is exited.
		Resolution chosen = Screen.resolutions[res.GetCurrentItemIndex()];
		options.SetActiveObject(window);
		// D moves the window mode from Fullscreen, index 0, to Windowed, index 1. This is checked
		// after exit through Screen.fullScreen and the saved value.
		Scene.MenuPress(KeyCode.D);
		options.SetActiveObject(language);
		Scene.MenuPress(KeyCode.D);
		// A language change applies at once, before the menu is exited.
		Assert.Equal(Language.French, LocalizationDictionary.language);

		options.SetActiveObject(options.GetControlsButton());
		Scene.MenuPress(KeyCode.Return);
		// The controls screen is now active and its first button, Jump, has focus.
		Assert.True(controlsGo.activeSelf);
		Assert.Same(jump.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		// The first Return presses Jump and starts listening for a key. P then becomes the
		// binding.
		Scene.MenuPress(KeyCode.Return);
		Scene.MenuPress(KeyCode.P);
		// CustomInput reports the binding for player 0 and the Jump slot by its key name.
		Assert.Equal("P", CustomInput.ToString(0, (int)CustomInput.InputIndex.Jump));
		// P is held only long enough to check that InputParser.B reads the new binding, then
		// released so no later check sees it held.
		UnityEngine.Input.SetKey(KeyCode.P, true);
		Assert.True(InputParser.B());
		UnityEngine.Input.SetKey(KeyCode.P, false);
		// The binding is also written to PlayerPrefs, stored as the KeyCode's integer value.
		Assert.Equal((int)KeyCode.P, PlayerPrefs.GetInt("Input0KeyJump"));

		options.SetActiveObject(aim);
		// D moves the aim type from Stick to Mouse, which switches the cursor to mouse aiming.
		Scene.MenuPress(KeyCode.D);
		Assert.True(Cursor.aimWithMouse);

		// Exiting closes the options screen and applies the pending window settings: the chosen
		// resolution, and fullscreen turned off.
		options.ExitOptionsMenu();
		Assert.False(go.activeSelf);
		Assert.Equal(new[] { chosen.width, chosen.height }, new[] { Screen.width, Screen.height });
		Assert.False(Screen.fullScreen);
		Assert.Equal(1, PlayerPrefs.GetInt("SettingsWinMode"));
		// The save file is reloaded from storage, so the checks below read persisted values rather
		// than values still in memory.
		SaveManager.LoadFile();
		// The saved language value is 2, while the button index read back after reinitialising is
		// 1, so the save and the button use different numbering.
		Assert.Equal(2, SaveManager.GetInt("SettingsLanguage"));
		Assert.Equal(1, SaveManager.GetInt("SettingsAimType"));
		Assert.Equal(1f, SaveManager.GetFloat("SettingsMusicVol"), 3);

		// Initialising again reads the saved settings, so the language button comes back on
		// French.
		options.Initialize(main);
		Assert.Equal(1, language.GetCurrentItemIndex());
	}

	// The main menu focuses Play; Extras opens the gallery, where art opens in the large
	// viewer, a chosen song plays (and again restores the menu song) and the commendations list
	// redacts hidden locked achievements.
	[Fact]
	public void MainMenuFocusesPlayAndGalleryShowsArtMusicAndCommendations()
	{
		Scene.Game("MenuMain");
		// The completion flag is set before any menu is built.
		SaveManager.Set("gameCompleted", true);
		AchievementsManager achievements = new GameObject("Achievements").AddComponent<AchievementsManager>();
		// Three achievements are defined. Only First is unlocked, and only Secret is hidden, so
		// the list covers a shown unlocked entry, a redacted entry and a locked but visible entry.
		achievements.achievements = new[] {
			new Achievement { name = "First", description = "Done" },
			new Achievement { name = "Secret", description = "Hush", hidden = true },
			new Achievement { name = "Third", description = "Later" } };
		SaveManager.Set("Achievement First", true);
		// The menu song is playing first, so the test can check that a second press on the same
		// track goes back to it.
		MusicManager.Play("Menu Theme");
		Scene.MenuInput(null).active = true;

		GameObject main = new GameObject("MainMenu");
		MenuObjectMain mainMenu = main.AddComponent<MenuObjectMain>();
		GameObject galleryGo = Scene.Child(null, "Gallery", false);
		MenuObjectGallery gallery = galleryGo.AddComponent<MenuObjectGallery>();
		MenuObjectMainButton play = Scene.Button<MenuObjectMainButton>(main, "Play");
		// Pressing Extras turns off the main buttons before opening the gallery with the main menu
		// as the object it returns to.
		MenuObjectMainButton extras = Scene.Button<MenuObjectMainButton>(main, "Extras", () => { mainMenu.DisableAllButtons(); gallery.Initialize(main); });
		Scene.Button<MenuObjectMainButton>(main, "Options");
		Scene.Button<MenuObjectMainButton>(main, "Quit");
		// Only Play links down to Extras, so one S press moves focus from Play to Extras.
		play.down = new Selectable[] { extras.GetMenuButton() };

		// RB, read from Tab, moves forward one pane, so panes open in the order of gallery.panes.
		gallery.events.Add(Scene.Event(ActivatedBy.RB, () => gallery.SelectNextPane(1)));
		gallery.events.Add(Scene.Event(ActivatedBy.B, gallery.GoBack));
		gallery.scrollVisual = Scene.Child(galleryGo, "Scroll");
		Scene.Add<Image>(gallery.scrollVisual, "Up");
		Scene.Add<Image>(gallery.scrollVisual, "Down");
		// The large-art viewer starts hidden. Its three images are found by name when art is
		// opened.
		GameObject viewer = Scene.Child(galleryGo, "Viewer", false);
		viewer.AddComponent<Animator>();
		gallery.artArea = viewer.AddComponent<MenuObjectGalleryLargeArt>();
		foreach (string name in new[] { "LargeArt", "ScrollUp", "ScrollDown" }) Scene.Add<Image>(viewer, name);

		MenuObjectGalleryArtPane artPane = Pane<MenuObjectGalleryArtPane>(galleryGo, "Art", out GameObject artList);
		// Two pieces of art, each with its own sprite, so the viewer's sprite shows which one is
		// open.
		Art[] art = { new Art { name = "A", artType = ArtType.Concept, fullImage = new Sprite() }, new Art { name = "B", artType = ArtType.Key, fullImage = new Sprite() } };
		artPane.art.AddRange(art);
		MenuObjectGalleryArt[] pieces = new MenuObjectGalleryArt[2];
		for (int i = 0; i < 2; i++)
		{
			// Button names run from Art_1, starting at 1, and pieces[i] holds each button so the
			// test can follow focus.
			MenuObjectGalleryArt piece = pieces[i] = Scene.Button<MenuObjectGalleryArt>(artList, "Art_" + (i + 1));
			piece.pressEvents.Add(Scene.Event(ActivatedBy.A, piece.OpenArt));
			foreach (string name in new[] { "Title", "Description" }) Scene.Add<Text>(piece.gameObject, name);
			foreach (string name in new[] { "Info", "Icon" }) Scene.Add<Image>(piece.gameObject, name);
		}
		// Only the first piece links down to the second.
		pieces[0].down = new Selectable[] { pieces[1].GetMenuButton() };

		MenuObjectGalleryMusicPane musicPane = Pane<MenuObjectGalleryMusicPane>(galleryGo, "Music", out GameObject musicList);
		// Each song's name and file are the same string, which is what GetActiveSong returns.
		musicPane.music.Add(new Music { name = "Track One", songFile = "Track One" });
		musicPane.music.Add(new Music { name = "Track Two", songFile = "Track Two" });
		for (int i = 0; i < 2; i++)
		{
			MenuObjectGalleryMusic song = Scene.Button<MenuObjectGalleryMusic>(musicList, "Music_" + (i + 1));
			song.pressEvents.Add(Scene.Event(ActivatedBy.A, song.PlaySong));
			// Each song button gets two playing-state sprites.
			song.playingSprite = new[] { new Sprite(), new Sprite() };
			Scene.Add<Text>(song.gameObject, "Name");
			foreach (string name in new[] { "Playing", "Info" }) Scene.Add<Image>(song.gameObject, name);
		}

		MenuObjectGalleryCommendationsPane commendations = Pane<MenuObjectGalleryCommendationsPane>(galleryGo, "Commendations", out GameObject rowList);
		for (int i = 0; i < 3; i++)
		{
			GameObject row = Scene.Child(rowList, "Commendation_" + (i + 1));
			row.AddComponent<MenuObjectGalleryCommendation>();
			foreach (string name in new[] { "Title", "Description" }) Scene.Add<Text>(row, name);
			// Each row's Icon and Info images carry a child frame image named with a Frame suffix.
			foreach (string name in new[] { "Icon", "Info" }) Scene.Add<Image>(Scene.Add<Image>(row, name).gameObject, name + "Frame");
		}
		// The array order sets the pane order for RB: art, then music, then commendations.
		gallery.panes = new MenuObjectGalleryPane[] { artPane, musicPane, commendations };

		mainMenu.Initialize();
		Step();
		// After initialising, the main menu focuses Play, its first button.
		Assert.Same(play.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());

		Scene.MenuPress(KeyCode.S);
		// S moves focus to Extras and Return presses it, which opens the gallery with focus on the
		// first art piece.
		Scene.MenuPress(KeyCode.Return);
		Assert.True(galleryGo.activeSelf);
		Assert.Same(pieces[0].GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		// Return on a piece opens the viewer on that piece. S inside the viewer then steps to the
		// next piece.
		Scene.MenuPress(KeyCode.Return);
		Image largeArt = viewer.transform.Find("LargeArt").GetComponent<Image>();
		Assert.True(viewer.activeSelf);
		Assert.Same(art[0].fullImage, largeArt.sprite);
		Scene.MenuPress(KeyCode.S);
		Assert.Same(art[1].fullImage, largeArt.sprite);
		Scene.MenuPress(KeyCode.Escape);
		// Escape starts the viewer's close, and FinishedClose is the end-of-close callback,
		// invoked directly here so the gallery takes focus back.
		gallery.artArea.FinishedClose();

		Scene.MenuPress(KeyCode.Tab);
		Assert.Same(musicPane, gallery.GetActivePane());
		// The first Return plays Track One. A second Return on the same focused song stops it and
		// the menu theme comes back.
		Scene.MenuPress(KeyCode.Return);
		Assert.Equal("Track One", MusicManager.GetActiveSong());
		Scene.MenuPress(KeyCode.Return);
		Assert.Equal("Menu Theme", MusicManager.GetActiveSong());

		Scene.MenuPress(KeyCode.Tab);
		Assert.Same(commendations, gallery.GetActivePane());
		// Only the Title texts are taken, in hierarchy order, which is the order of the
		// achievements array.
		Text[] titles = Array.FindAll(rowList.GetComponentsInChildren<Text>(), t => t.name == "Title");
		// Titles are upper-cased. The hidden achievement that is still locked shows a redacted
		// title, while the locked achievement that is not hidden keeps its own name.
		Assert.Equal(new[] { "FIRST", "CLASSIFIED: TOP SECRET", "THIRD" }, Array.ConvertAll(titles, t => t.text));

		Scene.MenuPress(KeyCode.Escape);
		// Escape leaves the gallery and hands focus back to the Extras button that opened it.
		Assert.False(galleryGo.activeSelf);
		Assert.Same(extras.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
	}

	// A gallery pane with its lock cover, badge and the scroll container under a mask.
	static T Pane<T>(GameObject gallery, string name, out GameObject list) where T : MenuObjectGalleryPane
	{
		GameObject go = Scene.Child(gallery, name);
		T pane = go.AddComponent<T>();
		// Each pane gets its own colours.
		pane.paneColor = new MenuColors { outlineColor = Color.blue, tertiaryColor = Color.grey };
		Scene.Child(go, "LockCover");
		Scene.Child(go, "Icon");
		// The list is created under a child made with Scene.UI named Mask, and is returned through
		// list so callers can add their buttons to it.
		list = Scene.Child(Scene.UI(go, "Mask"), "List");
		return pane;
	}

	// The hub's level select lists WOR_MainData's worlds and levels, shows a locked level as
	// "???" until its unlock variable is set, and confirming a level starts the transition to it.
	[Fact]
	public void LevelSelectListsLevelsHidesLockedOnesAndLoadsTheChosenLevel()
	{
		GameManager gm = Scene.Game("HubWorld");
		// A dialogue handler is needed because a dialogue variable unlocks the second level below.
		new GameObject("Dialogue").AddComponent<DialogueHandler>();
		// The second level of Reptarria from the world index file is kept, so its description can
		// be compared with the highlight's text.
		LevelInfo scrapyard = Array.Find(gm.GetWorldIndexFile().worldInfo, w => w.id == "Reptarria").levelInfo[1];
		MenuObjectLevelSelect levelSelect = null;
		// The level select is built inside the Scene.Menus callback and captured for the test.
		Scene.Menus((root, controller) => levelSelect = LevelSelectScreen(root));
		Engine.Run(0.2f);

		levelSelect.ActivateLevelSelect(null);
		// After W, the active pane is Reptarria's, the first world in the order used to build the
		// panes.
		Scene.MenuPress(KeyCode.W);
		Assert.Equal(World.Reptarria, levelSelect.GetActivePane().world);
		Text[] names = Array.ConvertAll(levelSelect.GetActivePane().GetAllButtons(), b => b.GetComponentInChildren<Text>());
		// Only the first level shows its name. The three locked ones show ??? and the four texts
		// are kept to be read again.
		Assert.Equal(new[] { "FACTORY", "???", "???", "???" }, Array.ConvertAll(names, t => t.text));

		// Setting the variable does not rename the button on its own: the label changes only when
		// the pane is refreshed by the Return press that follows.
		DialogueHandler.instance.SetDialogueVariable("beat factory", true);
		Scene.MenuPress(KeyCode.Return);
		Assert.Equal("SCRAPYARD", names[1].text);
		// S moves focus down the level chain to the second button, now unlocked, and the highlight
		// shows that level's translated description.
		Scene.MenuPress(KeyCode.S);
		Assert.Same(levelSelect.GetActivePane().GetAllButtons()[1].GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		Assert.Equal(LocalizationDictionary.Translate(scrapyard.description), Label(levelSelect.GetActiveHighlight().gameObject, "Description"));

		// The first Return presses the level and opens the confirm window. The second presses Yes,
		// its first button.
		Scene.MenuPress(KeyCode.Return);
		Scene.MenuPress(KeyCode.Return);
		Step();
		Assert.True(LevelTransition.transitionActive);
		// SetLoadEmpty is called on the transition before time runs, and after 3 seconds the
		// Scrapyard scene is active.
		UnityEngine.Object.FindObjectOfType<LevelTransition>().SetLoadEmpty();
		Engine.Run(3f);
		Assert.Equal("Scrapyard", SceneManager.GetActiveScene().name);
	}

	// The level select as the hub holds it: world list, a pane of four level buttons per world, two
	// info highlights and the confirm window; B steps back.
	static MenuObjectLevelSelect LevelSelectScreen(GameObject root)
	{
		GameObject go = Scene.Child(root, "LevelSelect");
		go.AddComponent<EffectTrigger>();
		MenuObjectLevelSelect levelSelect = go.AddComponent<MenuObjectLevelSelect>();
		// Empty effect names leave the open and page-change effects with nothing to play.
		levelSelect.openEffect = levelSelect.pageChangeEffect = string.Empty;
		levelSelect.difficultySprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		levelSelect.events.Add(Scene.Event(ActivatedBy.B, levelSelect.GoBack));

		GameObject worlds = Scene.Child(go, "WorldSelect");
		worlds.AddComponent<MenuObjectWorldSelectPane>();
		// The order of this array sets both the pane index and the order of the world buttons.
		World[] order = { World.Reptarria, World.Gootopia, World.Funderdome };
		MenuObjectWorldSelectButton previous = null;
		for (int i = 0; i < order.Length; i++)
		{
			GameObject paneGo = Scene.Child(go, "Pane_" + order[i]);
			paneGo.AddComponent<Animator>();
			// Each pane is stored at the same index as its world in order.
			MenuObjectLevelSelectPane pane = levelSelect.panes[i] = paneGo.AddComponent<MenuObjectLevelSelectPane>();
			pane.world = order[i];
			Scene.Add<Image>(paneGo, "WorldImage");
			MenuObjectLevelSelectButton above = null;
			for (int n = 1; n <= 4; n++)
			{
				MenuObjectLevelSelectButton level = Scene.Button<MenuObjectLevelSelectButton>(paneGo, "Level_" + n);
				level.pressEvents.Add(Scene.Event(ActivatedBy.A, level.TriggerLevelLoad));
				// Every level button starts non-interactable.
				level.GetMenuButton().interactable = false;
				Scene.Add<Text>(level.gameObject, "Name");
				Scene.Add<Image>(level.gameObject, "Frame");
				Scene.Add<Image>(level.gameObject, "Difficulty");
				// Level buttons are chained up and down within their pane. The first has no up
				// link and the last has no down link.
				if (above != null) { above.down = new Selectable[] { level.GetMenuButton() }; level.up = new Selectable[] { above.GetMenuButton() }; }
				above = level;
			}

			MenuObjectWorldSelectButton world = Scene.Button<MenuObjectWorldSelectButton>(worlds, "World_" + order[i]);
			world.world = order[i];
			world.pressEvents.Add(Scene.Event(ActivatedBy.A, world.SelectWorld));
			// World buttons are chained the same way across the world list, in the order array's
			// order.
			if (previous != null) { previous.down = new Selectable[] { world.GetMenuButton() }; world.up = new Selectable[] { previous.GetMenuButton() }; }
			previous = world;
		}

		// Two highlight panels are built, with the same children in each.
		for (int h = 1; h <= 2; h++)
		{
			GameObject highlight = Scene.Child(go, "Highlight_" + h);
			highlight.AddComponent<Animator>();
			highlight.AddComponent<MenuObjectLevelSelectHighlight>();
			foreach (string name in new[] { "Description", "Time", "Current", "Total" }) Scene.Add<Text>(highlight, name);
			Scene.Add<Image>(highlight, "LevelImage");
			Scene.Add<Image>(highlight, "LevelImageFrame");
			GameObject complete = Scene.Add<Image>(highlight, "Complete").gameObject;
			Scene.Add<Image>(complete, "CompleteFrame");
			Scene.Add<Text>(complete, "CompleteText");
			// Each highlight holds sixteen Upgradium images, named from 1.
			for (int n = 1; n <= 16; n++) Scene.Add<Image>(highlight, "Upgradium_" + n);
		}

		GameObject confirmGo = Scene.Child(go, "Confirm");
		confirmGo.AddComponent<Animator>();
		MenuObjectLevelSelectConfirm confirm = confirmGo.AddComponent<MenuObjectLevelSelectConfirm>();
		// Yes confirms the load. No declines it, passing true.
		Scene.Button<ExtendedButton>(confirmGo, "Yes", confirm.ConfirmLoad);
		Scene.Button<ExtendedButton>(confirmGo, "No", () => confirm.DeclineLoad(true));
		return levelSelect;
	}

	// The start banner types the level's objective and starts the timer; the end tally saves
	// the best time and completion, counts the orb the player picked up into experience, queues
	// the unlocked upgrade's popup and then transitions on.
	[Fact]
	public void LevelStartAndEndTallyTheLevel()
	{
		// The upgrade is named so that the title of its unlock popup can be checked at the end of
		// the tally.
		Scene.UpgradeManager(new[] { 1, 10 }, 0, Scene.Upgrade<Upgrade>("Hot Diggity Dodge", 1));
		Scene.Game("Factory");
		// UpgradePermanentsHolder is added to the story object, so it starts up alongside the
		// investigation and dialogue components.
		Story().AddComponent<UpgradePermanentsHolder>();
		Scene.Achievements("Reptarria Speed Demon I", "Invincible Agent", "Dino-Might!", "Top Notch Agent");
		MenuObjectStartLevel start = null;
		MenuObjectLevelEnd end = null;
		MenuController menus = Scene.Menus((root, controller) =>
		{
			// The start and end screens are stored on the controller and in locals, so the test
			// can drive them directly.
			start = controller.startLevel = StartLevelScreen(root);
			end = controller.endLevel = LevelEndScreen(root);
			controller.popups = Scene.Popups(root);
			controller.interactables = Scene.UI<InteractablePopupHolder>(root, "Interactables");
			controller.dialogue = DialogueHandler.instance;
		});
		// The notebook gets a Bio area before the level exists.
		menus.notebook.bioArea = Scene.UI<MenuObjectNotebookBio>(menus.notebook.gameObject, "Bio");
		LevelManager level = FactoryWithTwoOrbs(out UpgradeOrb[] orbs);

		// Initialize fills in the level name straight away. The objective is typed only once the
		// banner opens.
		start.Initialize(false);
		Assert.Equal(LocalizationDictionary.Translate("factory"), Label(start.gameObject, "LevelName"));
		start.TriggerOpen();
		// Two seconds are enough to type the whole objective at the banner's short letter delay
		// and then close it. The banner also marks the level start as shown.
		Engine.Run(2f);
		// Line breaks added while typing are replaced by spaces before comparing with the
		// translated objective.
		Assert.Equal(LocalizationDictionary.Translate("factory objective"), Label(start.gameObject, "Description").Replace("\n", " "));
		Assert.True(LevelManager.shownLevelStart);
		Assert.False(start.GetActive());

		Engine.Run(10f);
		// A death is recorded, so the end tally must not save the level as invincible.
		LevelManager.diedInLevel = true;
		level.LevelEnd(new DialogueSpawner());
		// UpdateAnimBool(1) advances the end screen, and three frames let it save the time.
		end.UpdateAnimBool(1);
		Step(3);
		float time = level.GetCurrentTime();
		// The run lasts well under a minute, so the saved minutes are 0 and the seconds entry
		// holds the whole current time.
		Assert.Equal(0f, SaveManager.GetFloat("TimeMinfactory"));
		Assert.Equal(time, SaveManager.GetFloat("TimeSecfactory"), 3);

		MenuObjectLevelEndObject[] icons = end.GetObjectCountArea(MenuObjectLevelEnd.EndObjectType.Upgradium).objectDisplay.ToArray();
		// The first icon is in collected state 2, because the first orb was picked up.
		Assert.Equal(2, icons[0].GetComponent<Animator>().GetInteger("CollectedState"));
		icons[0].TriggerCollectedEffect();
		// The engine's emission gives the orb's particle system its particle.
		icons[0].GetComponentInChildren<ParticleSystem>().SetParticles(new[] { new ParticleSystem.Particle { remainingLifetime = 1f } }, 1);
		// Finishing the first icon's animation, followed by three seconds, counts its orb: the
		// orb's UID is saved, orbCount becomes 1 and playerLevel becomes 1.
		icons[0].TriggerAnimFinished();
		Engine.Run(3f);
		Assert.True(SaveManager.GetBool(orbs[0].GetUID()));
		Assert.Equal(1, UpgradeManager.orbCount);
		Assert.Equal(1, UpgradeManager.playerLevel);
		// The second orb was not picked up, so its icon stays in state 0, and finishing its
		// animation moves the tally on.
		Assert.Equal(0, icons[1].GetComponent<Animator>().GetInteger("CollectedState"));
		icons[1].TriggerAnimFinished();
		Step(2);

		// The level-up unlock queues an Upgrade popup titled with the upgrade's name.
		MenuPopUp unlock = menus.popups.GetActivePopupByType(PopupType.Upgrade);
		Assert.Equal("Hot Diggity Dodge", unlock.GetComponentInChildren<Text>().text);
		Engine.Run(1f);
		// The popup is dismissed through its button after one second. The end screen then reaches
		// ReadyToExit.
		unlock.DismissPopupFromButton();
		Step(2);
		Assert.Equal(MenuObjectLevelEnd.LevelEndState.ReadyToExit, end.GetState());

		// Return closes the end screen. It saves the completion, and does not set the invincible
		// flag because of the death.
		Scene.MenuPress(KeyCode.Return);
		Assert.True(SaveManager.GetBool("LevelComplete factory"));
		Assert.False(SaveManager.GetBool("invincible factory"));
		Assert.False(end.gameObject.activeSelf);
		Assert.True(LevelTransition.transitionActive);

		// Later (a new level's banner has cleared the death) the player quits to the main menu: the
		// closed end screen is not run again.
		UnityEngine.Object.FindObjectOfType<LevelTransition>().SetLoadEmpty();
		// The first transition is allowed to finish before the death flag is cleared, so the flag
		// is read as it was during the tally.
		Engine.Run(3f);
		LevelManager.diedInLevel = false;
		GameManager.instance.CreateTransition("MenuMain");
		Step();
		UnityEngine.Object.FindObjectOfType<LevelTransition>().SetLoadEmpty();
		Engine.Run(3f);
		Assert.Equal("MenuMain", SceneManager.GetActiveScene().name);
		// The invincible flag is still false after leaving for the main menu, so the end screen
		// did not run again.
		Assert.False(SaveManager.GetBool("invincible factory"));
	}

	// Typed text that ends in a closing tag finishes with the whole text shown.
	[Fact]
	public void TypedTextEndingInATagFinishes()
	{
		Story();
		Text text = Scene.Add<Text>(null, "Description");
		text.font = new Font();
		// A letter delay of 0 lets each WriteText call add text without waiting.
		LetterText writer = new LetterText(text, 0f, "<b>Hi</b>");
		// The loop is capped at 20 calls, so a writer that never finishes fails the assertion
		// instead of hanging the test.
		for (int i = 0; i < 20 && !writer.GetFinishedWriting(); i++) writer.WriteText();
		Assert.True(writer.GetFinishedWriting());
		// The tags come out whole, so the final text equals the input string.
		Assert.Equal("<b>Hi</b>", text.text);
	}

	// A player already at the top level collects an orb: the end screen counts it and reaches its exit.
	[Fact]
	public void LevelEndAtTheTopLevelStillCountsTheOrb()
	{
		// The upgrade manager is given a single level, and the starting orb count and level below
		// put the player on it.
		Scene.UpgradeManager(new[] { 1 }, 0);
		Scene.Game("Factory");
		Story().AddComponent<UpgradePermanentsHolder>();
		MenuObjectLevelEnd end = null;
		Scene.Menus((root, controller) =>
		{
			end = controller.endLevel = LevelEndScreen(root);
			controller.popups = Scene.Popups(root);
			controller.interactables = Scene.UI<InteractablePopupHolder>(root, "Interactables");
			controller.dialogue = DialogueHandler.instance;
		});
		LevelManager level = FactoryWithTwoOrbs(out UpgradeOrb[] orbs);
		// These values are set after the orbs are placed and before the level ends, so the tally
		// starts from orb 1 and level 1.
		UpgradeManager.orbCount = 1;
		UpgradeManager.playerLevel = 1;
		Engine.Run(10f);
		level.LevelEnd(new DialogueSpawner());
		end.UpdateAnimBool(1);
		Step(3);
		MenuObjectLevelEndObject[] icons = end.GetObjectCountArea(MenuObjectLevelEnd.EndObjectType.Upgradium).objectDisplay.ToArray();
		icons[0].TriggerCollectedEffect();
		icons[0].GetComponentInChildren<ParticleSystem>().SetParticles(new[] { new ParticleSystem.Particle { remainingLifetime = 1f } }, 1);
		icons[0].TriggerAnimFinished();
		Engine.Run(3f);
		// The orb is still counted, giving 2, while the level stays at 1.
		Assert.Equal(2, UpgradeManager.orbCount);
		Assert.Equal(1, UpgradeManager.playerLevel);
		// The second icon comes on screen and its animation can then finish, so the tally reaches
		// its exit without a level-up.
		Assert.True(icons[1].GetComponent<Animator>().GetBool("OnScreen"));
		icons[1].TriggerAnimFinished();
		Step(2);
		Assert.Equal(MenuObjectLevelEnd.LevelEndState.ReadyToExit, end.GetState());
	}

	// The player in the factory level with two orbs; the first, where the player stands, is picked up.
	LevelManager FactoryWithTwoOrbs(out UpgradeOrb[] orbs)
	{
		Scene.Player();
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
		// The world and level name give the save keys their factory suffix, as in TimeSecfactory
		// and LevelComplete factory.
		level.world = World.Reptarria;
		level.levelName = "factory";
		orbs = new UpgradeOrb[2];
		for (int i = 0; i < 2; i++)
		{
			orbs[i] = new GameObject("Orb " + (i + 1)).AddComponent<UpgradeOrb>();
			// Orb IDs start at 1.
			orbs[i].orbID = i + 1;
		}
		// Only the first orb gets a trigger collider, so only it is picked up in the frames that
		// follow.
		orbs[0].gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
		Step(3);
		// Three frames let physics register the overlap, and the assertion stops here if the orb
		// was not collected.
		Assert.True(orbs[0].GetCollected());
		return level;
	}

	// The level start banner: world and accent images, mission title, typed description, level name.
	static MenuObjectStartLevel StartLevelScreen(GameObject root)
	{
		GameObject go = Scene.Child(root, "LevelStart", false);
		go.AddComponent<Animator>();
		MenuObjectStartLevel start = go.AddComponent<MenuObjectStartLevel>();
		// A letter delay of 0.01 s types about 100 letters per second, so the objective finishes
		// within the two seconds the test runs.
		start.timeBetweenLetters = 0.01f;
		// The banner waits half a second after typing before it closes.
		start.closeDelay = 0.5f;
		foreach (string name in new[] { "Upper", "Outline", "WorldID", "Accent" }) Scene.Add<Image>(go, name);
		// The mission title has a LocalizedText, so its text comes from translation.
		Scene.Add<Text>(go, "MissionTitle").gameObject.AddComponent<LocalizedText>();
		// The description gets a font, like the Text used in the typed-text test.
		Scene.Add<Text>(go, "Description").font = new Font();
		Scene.Add<Text>(go, "LevelName");
		return start;
	}

	// The level end screen: time, orb icons with their line and count, experience bar, level
	// information, clue panel and the CloseMenu button (A closes the screen); its EffectTrigger
	// sends the "orbCollected" particles to the bar.
	static MenuObjectLevelEnd LevelEndScreen(GameObject root)
	{
		GameObject go = Scene.Child(root, "LevelEnd", false);
		go.AddComponent<Canvas>();
		go.AddComponent<Animator>();
		// The particle prefab carries a ParticleSystem and a ParticleMoveTo.
		GameObject particles = Engine.MakePrefab("Orb Particles");
		particles.AddComponent<ParticleSystem>();
		particles.AddComponent<ParticleMoveTo>();
		// The orbCollected effect parents its particles to the target and plays no sound.
		go.AddComponent<EffectTrigger>().effects = new[] { new EffectTrigger.Effect { name = "orbCollected", particlePrefab = particles, parentToTarget = true, soundToPlay = string.Empty } };
		MenuObjectLevelEnd end = go.AddComponent<MenuObjectLevelEnd>();
		// A slider step of 2 and a level-up pause of 0.2 s keep the tally short enough to finish
		// within the few seconds the tests run. Both effect names are empty.
		end.levelSliderStep = 2f;
		end.levelUpPauseTime = 0.2f;
		end.levelUpEffect = end.levelBarFillEffect = string.Empty;

		GameObject time = Scene.Child(go, "Time");
		Scene.Add<Text>(time, "TimeNumbers");
		Scene.Add<Text>(time, "TimeName");
		GameObject count = Scene.Child(go, "OrbCount");
		// Three orb icons are built, named from Orb_Icon_1.
		for (int i = 1; i <= 3; i++)
		{
			GameObject icon = Scene.Child(count, "Orb_Icon_" + i);
			icon.AddComponent<Image>();
			icon.AddComponent<Animator>();
			icon.AddComponent<MenuObjectLevelEndObject>();
		}
		Scene.Add<Image>(count, "Line");
		Scene.Add<Text>(count, "Count");
		Scene.Add<Text>(count, "AreaName");
		GameObject bar = Scene.Child(go, "ExperienceBar");
		// The experience bar's Slider carries a Background image child.
		Scene.Add<Image>(Scene.Add<Slider>(bar, "Slider").gameObject, "Background");
		foreach (string name in new[] { "Level", "NextLevel", "AreaName" }) Scene.Add<Text>(bar, name);
		GameObject info = Scene.Child(go, "LevelInformation");
		Scene.Add<Text>(info, "LevelName").gameObject.AddComponent<LocalizedText>();
		Scene.Add<Image>(info, "WorldImage");
		Scene.Add<Image>(info, "Accent");
		GameObject clue = Scene.Child(go, "ClueFound");
		foreach (string name in new[] { "Overlay", "Border", "Icon" }) Scene.Add<Image>(clue, name);
		foreach (string name in new[] { "Description", "Title" }) Scene.Add<Text>(clue, name);

		ExtendedButton close = Scene.Button<ExtendedButton>(go, "CloseMenu", end.TriggerCloseEndScreen);
		// The close button starts hidden. It is registered as the CloseMenu control through the
		// end screen's controls field, which Scene.Wire sets by name.
		close.gameObject.SetActive(false);
		Scene.Wire(end, "controls", new[] { new MenuObject.ControlsDisplay { name = "CloseMenu", gameObject = close.gameObject } });
		return end;
	}

	// The upgrade station's tutorial opens its prefab, pages with right, closes with A after
	// the last page and is saved as seen.
	[Fact]
	public void TutorialOpensPagesClosesAndIsSavedAsSeen()
	{
		Scene.Game("HubWorld");
		GameObject prefab = Engine.MakePrefab("Upgrades Tutorial");
		prefab.AddComponent<Animator>();
		MenuObjectTutorialObject row = prefab.AddComponent<MenuObjectTutorialObject>();
		// The prefab's two screens are the tutorial's two pages.
		row.tutorialScreens = new[] { Scene.Add<Image>(prefab, "Screen_1"), Scene.Add<Image>(prefab, "Screen_2") };

		MenuObjectTutorial tutorial = null;
		MenuObjectTutorialMotionButton arrows = null;
		MenuObjectOptionsTutorials list = null;
		Scene.Menus((root, controller) =>
		{
			GameObject go = Scene.Child(root, "Tutorial", false);
			go.AddComponent<Animator>();
			tutorial = controller.tutorial = go.AddComponent<MenuObjectTutorial>();
			// Both tutorial entries spawn the same prefab. Only Upgrades is opened, and it is the
			// first row in the list.
			tutorial.tutorialScreens.Add(new MenuObjectTutorial.TutorialInfo { id = "Upgrades", name = "Upgrades", prefabToSpawn = prefab });
			tutorial.tutorialScreens.Add(new MenuObjectTutorial.TutorialInfo { id = "Notebook", name = "Notebook", prefabToSpawn = prefab });
			Scene.Controls(tutorial, "Dismiss");
			Scene.Add<Mask>(go, "Mask");
			arrows = Scene.Button<MenuObjectTutorialMotionButton>(go, "Arrows", () => tutorial.ProceedOrDismiss());
			// dontFallback is set on the arrow button.
			arrows.dontFallback = true;
			arrows.gameObject.AddComponent<Animator>();
			Scene.Add<Image>(arrows.gameObject, "LeftArrow");
			Scene.Add<Image>(arrows.gameObject, "RightArrow");

			GameObject listGo = Scene.Child(root, "Tutorials", false);
			list = listGo.AddComponent<MenuObjectOptionsTutorials>();
			list.pageUpDownMarkers = Scene.Child(listGo, "Markers");
			Scene.Add<Image>(list.pageUpDownMarkers, "Up");
			Scene.Add<Image>(list.pageUpDownMarkers, "Down");
			GameObject rows = Scene.Child(listGo, "List");
			for (int i = 1; i <= 2; i++) Scene.Add<Text>(Scene.Button<MenuObjectOptionsTutorial>(rows, "Tutorial_" + i).gameObject, "Name");
		});
		Step();

		// Opening by name spawns a copy of the prefab under the tutorial. The Dismiss control
		// stays hidden while the first page shows.
		tutorial.OpenTutorial(tutorial.FindTutorialByName("Upgrades"));
		Step();
		MenuObjectTutorialObject shown = tutorial.GetComponentInChildren<MenuObjectTutorialObject>();
		Assert.True(tutorial.gameObject.activeSelf);
		Assert.NotNull(shown);
		Assert.False(tutorial.FindControlsByName("Dismiss").gameObject.activeSelf);

		// TutorialOpened is the end-of-open callback, invoked directly here so paging is allowed.
		tutorial.TutorialOpened();
		Scene.MenuPress(KeyCode.D);
		// D moves to the second page by shifting the copy left by that page's x position. Since it
		// is the last page, Dismiss appears.
		Assert.Equal(-shown.GetPosAtIndex(1).x, shown.transform.localPosition.x);
		Assert.True(tutorial.FindControlsByName("Dismiss").gameObject.activeSelf);

		Engine.Run(1f);
		// After a second, Return on the last page sets the animator's Close flag. TutorialClosed
		// then hides the tutorial and destroys the spawned copy.
		Scene.MenuPress(KeyCode.Return);
		Assert.True(tutorial.GetComponent<Animator>().GetBool("Close"));
		tutorial.TutorialClosed();
		Step();
		Assert.False(tutorial.gameObject.activeSelf);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<MenuObjectTutorialObject>());
		// The tutorial is saved as seen under its id.
		Assert.True(SaveManager.GetBool("tutorial Upgrades"));

		// The options screen's hidden tutorial list names its entries when it opens.
		list.Initialize();
		Assert.True(list.gameObject.activeSelf);
		// The first row shows the translated name of the first tutorial, upper-cased.
		Assert.Equal(LocalizationDictionary.Translate("Upgrades").ToUpper(), list.GetComponentInChildren<Text>().text);
	}

	// Unlocked achievements queue and show one popup at a time; each leaves by itself and the
	// next follows once the exit clip ends; a second locked-upgrade notice is refused while one shows;
	// an upgrade card writes its description into its Description text, not its button's label.
	[Fact]
	public void PopupsShowOneAtATimeAndDismiss()
	{
		Scene.Game("HubWorld");
		MenuPopUpHandler handler = Scene.Popups(null);
		// A Label under the Dismiss child of the first popup prefab gets a LocalizedText.
		Scene.Add<Text>(handler.popupPrefabs[0].transform.Find("Dismiss").gameObject, "Label").gameObject.AddComponent<LocalizedText>();
		AchievementsManager achievements = Scene.Achievements("First", "Second");
		Step();

		achievements.achievements[0].Unlock();
		// Both unlocks happen in the same frame, yet only one popup exists afterwards, because the
		// second waits in the queue.
		achievements.achievements[1].Unlock();
		Step();
		MenuPopUp first = handler.GetActivePopupByType(PopupType.Achievement);
		Assert.Equal("First", first.GetComponentInChildren<Text>().text);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<MenuPopUp>());

		// After 1.1 seconds the first popup clears its On Screen flag by itself.
		Engine.Run(1.1f);
		Assert.False(first.GetComponent<Animator>().GetBool("On Screen"));
		// MovedOffScreen is sent the way the exit clip sends it. Two frames later the first popup
		// is gone and the second is showing.
		ClipEvent(first, first.MovedOffScreen);
		Step(2);
		MenuPopUp second = handler.GetActivePopupByType(PopupType.Achievement);
		Assert.Equal("Second", second.GetComponentInChildren<Text>().text);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<MenuPopUp>());

		MenuPopUp locked = handler.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.UpgradeLocked));
		Assert.NotNull(locked);
		// While one UpgradeLocked popup is showing, SpawnPopUp refuses another and returns null.
		Assert.Null(handler.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.UpgradeLocked)));

		MenuPopUp card = handler.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.Upgrade, (Sprite)null, "Dash", "Activate a Terminal"));
		// The card's fourth argument is translated and written into the child named Description.
		Assert.Equal(LocalizationDictionary.Translate("Activate a Terminal"), Label(card.gameObject, "Description"));
	}

	// Start in a level opens the pause menu with the level's name and time; resume unpauses;
	// Return asks for confirmation and then transitions to the hub.
	[Fact]
	public void PauseShowsLevelInfoResumesAndQuitsToTheHub()
	{
		GameManager gm = Scene.Game("Factory");
		Story();
		MenuObjectPause pause = null;
		MenuObjectPauseConfirm confirm = null;
		MenuObjectOptions options = null;
		Scene.Menus((root, controller) =>
		{
			pause = controller.pauseMenu = PauseScreen(root, out confirm);
			// An options screen is added because the pause menu opens one. It uses the same names
			// as in the options test.
			GameObject optionsGo = Scene.Child(root, "PC Options", false);
			options = optionsGo.AddComponent<MenuObjectOptions>();
			Scene.Controls(options, "Return");
			Slider(optionsGo, "MusicVolume");
			Slider(optionsGo, "EffectsVolume");
			Scene.Button<ExtendedButton>(optionsGo, "Controls");
		});
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
		level.world = World.Reptarria;
		level.levelName = "factory";
		// The timer starts before five seconds of play, which the pause menu later shows as 0:05.
		level.StartTimer();
		Engine.Run(5f);

		// Escape opens the pause menu, stops time by setting timeScale to 0 and switches the mixer
		// to the In Pause snapshot.
		Scene.MenuPress(KeyCode.Escape);
		Assert.True(pause.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("In Pause", gm.audioMixer.currentSnapshot.name);
		// The level name is shown as the world's name and the level's name, upper-cased and joined
		// by a colon.
		Assert.Equal("REPTARRIA: FACTORY", Label(pause.levelInfoArea, "LevelName"));
		// Time is shown as minutes and two-digit seconds: five seconds gives 0:05.
		Assert.Equal("0:05", Label(pause.levelInfoArea, "Time"));

		// The options opened from the pause menu play under "Default" and give "In Pause" back.
		options.Initialize(pause.gameObject);
		Assert.Equal("Default", gm.audioMixer.currentSnapshot.name);
		options.ExitOptionsMenu();
		Assert.Equal("In Pause", gm.audioMixer.currentSnapshot.name);
		// Exiting the options leaves focus where the options put it, so Resume is focused again
		// before Return is pressed.
		pause.SetActiveObject(pause.transform.Find("Resume").GetComponent<MenuButton>());

		// Resume closes the pause menu, sets timeScale back to 1 and returns the mixer to Default.
		Scene.MenuPress(KeyCode.Return);
		Assert.False(pause.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Default", gm.audioMixer.currentSnapshot.name);

		Scene.MenuPress(KeyCode.Escape);
		// In a level, the Return button is labelled RETURN TO RIFT.
		Assert.Equal("RETURN TO RIFT", ((Button)pause.GetReturnButton()).GetComponentInChildren<Text>().text);
		// S follows resume.down to Return, and pressing it opens the confirm window.
		Scene.MenuPress(KeyCode.S);
		Scene.MenuPress(KeyCode.Return);
		Assert.True(confirm.gameObject.activeSelf);
		// FinishedOpen is called directly. Focus then starts on No, and W follows no.up to Yes.
		confirm.FinishedOpen();
		Scene.MenuPress(KeyCode.W);
		// Return on Yes closes the window with true, and FinishedClose after it closes the pause
		// menu and starts the transition to the hub.
		Scene.MenuPress(KeyCode.Return);
		confirm.FinishedClose();
		Step();
		Assert.False(pause.gameObject.activeSelf);
		Assert.True(LevelTransition.transitionActive);

		UnityEngine.Object.FindObjectOfType<LevelTransition>().SetLoadEmpty();
		Engine.Run(3f);
		Assert.Equal("HubWorld", SceneManager.GetActiveScene().name);
	}

	// A quit confirmation window without a No button still closes the pause menu and quits to the hub.
	[Fact]
	public void APauseConfirmWithoutANoButtonStillQuitsToTheHub()
	{
		Scene.Game("Factory");
		Story();
		MenuObjectPause pause = null;
		MenuObjectPauseConfirm confirm = null;
		Scene.Menus((root, controller) => { pause = controller.pauseMenu = PauseScreen(root, out confirm); });
		// DestroyImmediate removes No at once, rather than at the end of the frame, so the pause
		// menu never finds it.
		UnityEngine.Object.DestroyImmediate(confirm.transform.Find("No").gameObject);
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
		level.world = World.Reptarria;
		level.levelName = "factory";
		Step();

		Scene.MenuPress(KeyCode.Escape);
		// The window is opened and closed with true by direct calls, because without No the test
		// drives it without key presses.
		confirm.Initialize();
		confirm.FinishedOpen();
		confirm.CloseConfirmWindow(true);
		confirm.FinishedClose();
		Step();
		Assert.False(pause.gameObject.activeSelf);
		Assert.True(LevelTransition.transitionActive);
	}

	// In the tutorial level Return stays disabled after going back from the manual, and resuming
	// with the manual open closes it, so the next pause opens without it.
	[Fact]
	public void TheTutorialLevelPauseKeepsReturnDisabledAndResumingClosesTheManual()
	{
		Scene.Game("Tutorial Level");
		Story();
		MenuObjectPause pause = null;
		Scene.Menus((root, controller) => { pause = controller.pauseMenu = PauseScreen(root, out _); });
		// The search includes inactive children, because the manual list starts hidden.
		GameObject manual = pause.GetComponentInChildren<MenuObjectOptionsTutorials>(true).gameObject;
		MenuButton manualButton = pause.transform.Find("Manual").GetComponent<MenuButton>();
		// The Manual button is given a press event that shows the manual list.
		manualButton.GetComponent<ExtendedButton>().pressEvents.Add(Scene.Event(ActivatedBy.A, () => manual.SetActive(true)));
		pause.events.Add(Scene.Event(ActivatedBy.B, pause.GoBack));
		// The level is named tutorial. This test expects that level to keep Return disabled.
		new GameObject("LevelManager").AddComponent<LevelManager>().levelName = "tutorial";
		Step();

		Scene.MenuPress(KeyCode.Escape);
		Assert.False(pause.GetReturnButton().interactable);
		pause.SetActiveObject(manualButton);
		Scene.MenuPress(KeyCode.Return);
		Assert.True(manual.activeSelf);
		// Escape reaches GoBack, which closes the manual. Return stays disabled afterwards.
		Scene.MenuPress(KeyCode.Escape);
		Assert.False(manual.activeSelf);
		Assert.False(pause.GetReturnButton().interactable);

		// Focus is still on Manual, so Return opens the manual again.
		Scene.MenuPress(KeyCode.Return);
		Assert.True(manual.activeSelf);
		pause.SetActiveObject(pause.transform.Find("Resume").GetComponent<MenuButton>());
		// Resuming while the manual is open closes the pause menu. The next Escape reopens it
		// without the manual.
		Scene.MenuPress(KeyCode.Return);
		Assert.False(pause.gameObject.activeSelf);
		Scene.MenuPress(KeyCode.Escape);
		Assert.True(pause.gameObject.activeSelf);
		Assert.False(manual.activeSelf);
	}

	/// <summary>
	/// Returns the text of the first Text component named name under area, including inactive
	/// children, or null if there is none.
	/// </summary>
	static string Label(GameObject area, string name)
	{
		// The search includes inactive children, so labels under hidden panels can be read.
		foreach (Text text in area.GetComponentsInChildren<Text>(true))
			if (text.name == name) return text.text;
		return null;
	}

	// The pause screen as its prefab holds it: level panel, the five buttons with labels, the
	// confirm window and the tutorial list (both hidden).
	static MenuObjectPause PauseScreen(GameObject root, out MenuObjectPauseConfirm confirm)
	{
		GameObject go = Scene.Child(root, "Pause", false);
		MenuObjectPause pause = go.AddComponent<MenuObjectPause>();
		pause.levelInfoArea = Scene.Child(go, "LevelInfo");
		foreach (string name in new[] { "LevelName", "Description", "TimeTitle", "Time", "UpgradiumTitle", "UpgradiumCount" })
			Scene.Add<Text>(pause.levelInfoArea, name);
		// The level panel has fifteen Upgradium images, named from 1.
		for (int i = 1; i <= 15; i++) Scene.Add<Image>(pause.levelInfoArea, "Upgradium_" + i);

		GameObject confirmGo = Scene.Child(go, "Confirm", false);
		confirmGo.AddComponent<Animator>();
		// The window is copied to a local because C# does not allow an out parameter inside a
		// lambda, and the Yes and No handlers need it.
		MenuObjectPauseConfirm window = confirm = confirmGo.AddComponent<MenuObjectPauseConfirm>();
		Scene.Add<Text>(confirmGo, "Warning");
		ExtendedButton yes = Scene.Button<ExtendedButton>(confirmGo, "Yes", () => window.CloseConfirmWindow(true));
		ExtendedButton no = Scene.Button<ExtendedButton>(confirmGo, "No", () => window.CloseConfirmWindow(false));
		// Only No links up to Yes, so W from No reaches Yes.
		no.up = new Selectable[] { yes.GetMenuButton() };

		ExtendedButton resume = Scene.Button<ExtendedButton>(go, "Resume", pause.Deactivate);
		ExtendedButton quit = Scene.Button<ExtendedButton>(go, "Return", window.Initialize);
		// Resume and Return link to each other, which is the path S follows from Resume.
		resume.down = new Selectable[] { quit.GetMenuButton() };
		quit.up = new Selectable[] { resume.GetMenuButton() };
		Scene.Button<ExtendedButton>(go, "Notebook");
		Scene.Button<ExtendedButton>(go, "Options");
		Scene.Button<ExtendedButton>(go, "Manual");
		// Every button gets a Label child, including Yes and No under the inactive confirm window,
		// because the search includes inactive children.
		foreach (ExtendedButton button in go.GetComponentsInChildren<ExtendedButton>(true))
			Scene.Add<Text>(button.gameObject, "Label");
		Scene.Child(go, "Tutorials", false).AddComponent<MenuObjectOptionsTutorials>();
		// The confirm window is moved to the last sibling. Unity UI draws later siblings on top,
		// so it covers the buttons created after it.
		go.transform.Find("Confirm").SetAsLastSibling();
		return pause;
	}

	static VolumeSlider Slider(GameObject parent, string name)
	{
		GameObject go = Scene.Child(parent, name);
		VolumeSlider slider = go.AddComponent<VolumeSlider>();
		// A 0 to 10 range with a step of 1 gives eleven positions, one for each of the eleven dB
		// entries. Position 9, for example, maps to -1.
		slider.minMaxSliderValues = new Vector2(0, 10);
		slider.stepAmount = 1;
		slider.dBSteps = new[] { -80, -40, -30, -20, -15, -10, -7, -5, -3, -1, 0 };
		slider.handle = Scene.Add<Image>(go, "Handle");
		slider.background = Scene.Add<Image>(go, "Background");
		return slider;
	}

	static MotionButton Motion(GameObject parent, string name, MotionButton.ButtonType type, string saveName, params string[] choices)
	{
		GameObject go = Scene.Child(parent, name);
		go.AddComponent<Animator>();
		MotionButton button = go.AddComponent<MotionButton>();
		button.buttonType = type;
		button.inSaveName = saveName;
		// The choices are appended in order, so index 0 is the first string passed in.
		button.options.AddRange(choices);
		// The Selection child is where the button shows its current choice.
		Scene.Add<Text>(go, "Selection");
		return button;
	}
}
