using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Builds the menu objects as their prefabs hold them for the menu tests.
static class MenuScene
{
	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	public static PressEvent Press(ActivatedBy by, UnityAction action)
	{
		ActivateOptions options = new ActivateOptions();
		typeof(ActivateOptions).GetField(by.ToString()).SetValue(options, true);
		PressEvent press = new PressEvent { name = by.ToString(), pressEvent = new UnityEvent(), activateOptions = options };
		press.pressEvent.AddListener(action);
		return press;
	}

	// A menu button: the MenuButton Selectable and its ExtendedButton behaviour, A wired to onA.
	public static T Button<T>(GameObject parent, string name, UnityAction onA = null) where T : ExtendedButton
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Image>();
		go.AddComponent<MenuButton>();
		T button = go.AddComponent<T>();
		button.up = button.down = button.left = button.right = new Selectable[0];
		button.pressEvents = new List<PressEvent>();
		if (onA != null) button.pressEvents.Add(Press(ActivatedBy.A, onA));
		return button;
	}

	public static MenuObject.ControlsDisplay Control(GameObject menu, string name)
	{
		GameObject go = Child(menu, name);
		Image icon = Add<Image>(go, "Icon");
		Text label = Add<Text>(go, "Label");
		return new MenuObject.ControlsDisplay { name = name, gameObject = go, icons = new[] { icon }, sprites = new[] { new Sprite(), new Sprite() }, labels = new[] { label } };
	}

	public static void SetControls(MenuObject menu, params string[] names)
	{
		MenuObject.ControlsDisplay[] controls = new MenuObject.ControlsDisplay[names.Length];
		for (int i = 0; i < names.Length; i++) controls[i] = Control(menu.gameObject, names[i]);
		typeof(MenuObject).GetField("controls", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, controls);
	}

	public static MenuInput Input(GameObject parent)
	{
		GameObject go = Child(parent, "MenuInput");
		go.AddComponent<EventSystem>();
		go.AddComponent<EffectTrigger>();
		MenuInput input = go.AddComponent<MenuInput>();
		input.changeSelectionEffect = input.submitEffect = input.backEffect = string.Empty;
		return input;
	}

	// The GameManager as the splash scene holds it, in the named scene.
	public static GameManager Game(string scene)
	{
		SceneManager.LoadScene(scene);
		Engine.Step();
		GameObject go = new GameObject("GameManager");
		go.SetActive(false);
		GameManager gm = go.AddComponent<GameManager>();
		gm.audioMixer = new AudioMixer { name = "MainMixer" };
		gm.audioMixer.outputAudioMixerGroup = gm.audioMixer.AddGroup("Master");
		gm.audioMixer.AddGroup("Music");
		gm.audioMixer.AddGroup("Effects");
		gm.audioMixer.AddSnapshot("Default");
		gm.audioMixer.AddSnapshot("In Pause");
		gm.audioMixer.AddSnapshot("In Dialogue");
		gm.levelTransition = Engine.MakePrefab("LevelTransition");
		gm.levelTransition.AddComponent<Animator>();
		gm.levelTransition.AddComponent<LevelTransition>();
		Add<Slider>(gm.levelTransition, "LoadingBar");
		Child(gm.levelTransition, "PostProcessing", false).AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
		go.SetActive(true);
		return gm;
	}

	// The in-game menu root under its UI camera: MenuInput, MenuController with world colours and
	// the always-present screens (notebook, upgrades, pause, level start), all closed. setup adds
	// the screens a test needs before the root wakes.
	public static MenuController Menus(Action<GameObject, MenuController> setup = null)
	{
		GameObject root = new GameObject("Menus");
		root.SetActive(false);
		root.AddComponent<Camera>();
		Input(root);
		MenuController controller = Add<MenuController>(root, "MenuController");
		List<MenuColors> colors = new List<MenuColors>();
		foreach (World w in Enum.GetValues(typeof(World)))
			colors.Add(new MenuColors { worldId = w, outlineColor = Color.red, tertiaryColor = Color.grey, backgroundColor = Color.black });
		foreach (MenuColors.ColorIdentifier id in Enum.GetValues(typeof(MenuColors.ColorIdentifier)))
			colors.Add(new MenuColors { id = id, useColor = true, outlineColor = Color.blue, tertiaryColor = Color.grey });
		controller.menuColors = colors.ToArray();

		if (setup != null) setup(root, controller);

		if (controller.notebook == null)
		{
			GameObject notebook = Child(root, "Notebook", false);
			controller.notebook = notebook.AddComponent<MenuObjectNotebook>();
			controller.notebook.panes = new MenuObjectNotebookPane[0];
			GameObject highlight = Child(notebook, "Highlight");
			controller.notebook.highlightObject = highlight.AddComponent<MenuObjectNotebookHighlighted>();
			Add<Image>(Add<Image>(highlight, "Portrait").gameObject, "PortraitFrame");
			Add<Text>(highlight, "Name").gameObject.AddComponent<LocalizedText>();
			Add<Text>(highlight, "Description").gameObject.AddComponent<LocalizedText>();
		}
		if (controller.upgradeMenu == null) controller.upgradeMenu = Child(root, "Upgrades", false).AddComponent<MenuObjectUpgrade>();
		if (controller.startLevel == null) controller.startLevel = Child(root, "LevelStart", false).AddComponent<MenuObjectStartLevel>();
		if (controller.pauseMenu == null) controller.pauseMenu = Child(root, "Pause", false).AddComponent<MenuObjectPause>();
		controller.selector = Add<MenuSelector>(root, "Selector");
		controller.selector.gameObject.AddComponent<Image>();
		Add<Image>(controller.selector.gameObject, "Frame");
		root.SetActive(true);
		return controller;
	}

	// The popup handler with one prefab per popup kind (name and description texts, main image,
	// icon and dismiss button) and its slide positions.
	public static MenuPopUpHandler Popups(GameObject parent)
	{
		GameObject go = Child(parent, "Popups", false);
		MenuPopUpHandler handler = go.AddComponent<MenuPopUpHandler>();
		handler.overlayParent = Child(go, "Overlay");
		handler.popUpPositionSmall.AddRange(new[] { new Vector3(0, -100, 0), Vector3.zero });
		handler.popUpPositionFullScreen.AddRange(new[] { new Vector3(0, -1000, 0), Vector3.zero, new Vector3(0, 1000, 0) });
		for (int i = 0; i < 12; i++)
		{
			GameObject prefab = Engine.MakePrefab("Popup " + i);
			prefab.AddComponent<Animator>();
			prefab.AddComponent<MenuPopUp>();
			Add<Text>(prefab, "Name").gameObject.AddComponent<LocalizedText>();
			Add<Text>(prefab, "Description").gameObject.AddComponent<LocalizedText>();
			Add<Image>(prefab, "Main");
			Add<Image>(prefab, "Icon");
			Add<Image>(prefab, "Dismiss").gameObject.AddComponent<Button>();
			handler.popupPrefabs.Add(prefab);
		}
		go.SetActive(true);
		return handler;
	}

	// The player as its prefab holds it.
	public static Player Player()
	{
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		go.tag = "Player";
		go.layer = LayerMask.NameToLayer("Player");
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.6f);
		go.AddComponent<Animator>();
		go.AddComponent<Hurtbox>().health = 10;
		go.AddComponent<PlayerInput>();
		Player player = go.AddComponent<Player>();
		Child(go, "Hook").AddComponent<SpringHook>();
		Child(go, "Attacks").AddComponent<AttackController>();
		go.SetActive(true);
		return player;
	}

	// Calls an animation event as the animator does: in the next frame, after the Update messages.
	public static void ClipEvent(MonoBehaviour owner, Action clipEvent)
	{
		owner.StartCoroutine(AfterUpdate(clipEvent));
	}

	static IEnumerator AfterUpdate(Action clipEvent)
	{
		yield return null;
		clipEvent();
	}

	// A key held for one frame, with MenuInput's waits before and after.
	public static void Press(KeyCode key)
	{
		Engine.Run(0.2f);
		UnityEngine.Input.SetKey(key, true);
		Engine.Step();
		UnityEngine.Input.SetKey(key, false);
		Engine.Run(0.2f);
	}
}

public class MenuTests : GameTest
{
	// Job 1: directional input moves focus along the ExtendedButton neighbours; A runs the focused
	// button's press event and B the menu's own event.
	[Fact]
	public void MenuInputMovesFocusAndSubmitsTheFocusedButton()
	{
		MenuInput input = MenuScene.Input(null);
		GameObject menuGo = new GameObject("Menu");
		MenuObject menu = menuGo.AddComponent<MenuObject>();
		int play = 0, options = 0, back = 0;
		ExtendedButton playButton = MenuScene.Button<ExtendedButton>(menuGo, "Play", () => play++);
		ExtendedButton optionsButton = MenuScene.Button<ExtendedButton>(menuGo, "Options", () => options++);
		playButton.down = new Selectable[] { optionsButton.GetMenuButton() };
		optionsButton.up = new Selectable[] { playButton.GetMenuButton() };
		menu.events.Add(MenuScene.Press(ActivatedBy.B, () => back++));

		menu.Initialize();
		MenuInput.SetInputStatus(true);
		menu.SetActiveObject(playButton.GetMenuButton());
		MenuScene.Press(KeyCode.S);

		Assert.Same(optionsButton.GetMenuButton(), input.GetCurrentSelectedObject());
		Assert.Same(menu, input.currentlySelectedMenuObject);
		Assert.Same(optionsButton.gameObject, EventSystem.current.currentSelectedGameObject);

		MenuScene.Press(KeyCode.Return);
		Assert.Equal(new[] { 0, 1, 0 }, new[] { play, options, back });

		MenuScene.Press(KeyCode.Escape);
		Assert.Equal(1, back);
	}

	// Job 3: the options screen's sliders and motion buttons apply and save their settings, and a
	// key rebound on the controls screen drives CustomInput.
	[Fact]
	public void OptionsApplyAndSaveSettingsAndRebindKeys()
	{
		GameManager gm = MenuScene.Game("MenuMain");
		MenuObjectOptions.currentWindowSettings = new WindowSettings { screenRes = Screen.currentResolution, windowMode = Screen.fullScreen };
		MenuScene.Input(null).active = true;
		GameObject main = new GameObject("MainMenu");
		MenuObject mainMenu = main.AddComponent<MenuObject>();
		ExtendedButton optionsEntry = MenuScene.Button<ExtendedButton>(main, "Options");

		GameObject go = MenuScene.Child(null, "PC Options", false);
		MenuObjectOptions options = go.AddComponent<MenuObjectOptions>();
		options.musicVolParam = "MusicVol";
		options.effectsVolParam = "EffectsVol";
		MenuScene.SetControls(options, "Return");
		VolumeSlider music = Slider(go, "MusicVolume");
		Slider(go, "EffectsVolume");
		MotionButton res = Motion(go, "ScreenRes", MotionButton.ButtonType.ScreenRes, "ScreenRes");
		MotionButton window = Motion(go, "WindowMode", MotionButton.ButtonType.WindowMode, "WinMode", "Fullscreen", "Windowed");
		MotionButton language = Motion(go, "Language", MotionButton.ButtonType.Language, "Language", "English", "French");

		GameObject controlsGo = MenuScene.Child(go, "Controls Screen", false);
		options.controlsScreen = controlsGo;
		MenuObjectControls controls = controlsGo.AddComponent<MenuObjectControls>();
		GameObject pane = MenuScene.Child(controlsGo, "Keyboard");
		controls.panes = new[] { pane.AddComponent<MenuObjectControlsPane>() };
		MenuObjectControlsButton jump = MenuScene.Button<MenuObjectControlsButton>(pane, "Jump");
		jump.input = CustomInput.InputIndex.Jump;
		jump.pressEvents.Add(MenuScene.Press(ActivatedBy.A, jump.AssignKey));
		MenuScene.Add<Text>(jump.gameObject, "Key");
		MenuScene.Button<ExtendedButton>(pane, "Defaults", controls.ResetControls);
		MotionButton aim = Motion(pane, "AimType", MotionButton.ButtonType.AimType, "AimType", "Stick", "Mouse");
		MenuScene.Button<ExtendedButton>(go, "Controls", () => { options.ChangeState(2); options.OptionControlsScreen(); });
		Step();

		options.Initialize(main);
		Step();
		Assert.Equal(0, language.GetCurrentItemIndex());

		options.SetActiveObject(music);
		MenuScene.Press(KeyCode.A);
		Assert.True(gm.audioMixer.GetFloat("MusicVol", out float db));
		Assert.Equal(music.dBSteps[9], db);
		Assert.Equal(1f, SaveManager.GetFloat("SettingsMusicVol"), 3);

		options.SetActiveObject(res);
		MenuScene.Press(KeyCode.A);
		Resolution chosen = Screen.resolutions[res.GetCurrentItemIndex()];
		options.SetActiveObject(window);
		MenuScene.Press(KeyCode.D);
		options.SetActiveObject(language);
		MenuScene.Press(KeyCode.D);
		Assert.Equal(Language.French, LocalizationDictionary.language);

		options.SetActiveObject(options.GetControlsButton());
		MenuScene.Press(KeyCode.Return);
		Assert.True(controlsGo.activeSelf);
		Assert.Same(jump.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		MenuScene.Press(KeyCode.Return);
		MenuScene.Press(KeyCode.P);
		Assert.Equal("P", CustomInput.ToString(0, (int)CustomInput.InputIndex.Jump));
		UnityEngine.Input.SetKey(KeyCode.P, true);
		Assert.True(InputParser.B());
		UnityEngine.Input.SetKey(KeyCode.P, false);
		Assert.Equal((int)KeyCode.P, PlayerPrefs.GetInt("Input0KeyJump"));

		options.SetActiveObject(aim);
		MenuScene.Press(KeyCode.D);
		Assert.True(Cursor.aimWithMouse);

		options.ExitOptionsMenu();
		Assert.False(go.activeSelf);
		Assert.Equal(new[] { chosen.width, chosen.height }, new[] { Screen.width, Screen.height });
		Assert.False(Screen.fullScreen);
		Assert.Equal(1, PlayerPrefs.GetInt("SettingsWinMode"));
		SaveManager.LoadFile();
		Assert.Equal(2, SaveManager.GetInt("SettingsLanguage"));
		Assert.Equal(1, SaveManager.GetInt("SettingsAimType"));
		Assert.Equal(1f, SaveManager.GetFloat("SettingsMusicVol"), 3);

		options.Initialize(main);
		Assert.Equal(1, language.GetCurrentItemIndex());
	}

	// Job 2: the main menu focuses Play; Extras opens the gallery, where art opens in the large
	// viewer, a chosen song plays (and again restores the menu song) and the commendations list
	// redacts hidden locked achievements.
	[Fact]
	public void MainMenuFocusesPlayAndGalleryShowsArtMusicAndCommendations()
	{
		MenuScene.Game("MenuMain");
		SaveManager.Set("gameCompleted", true);
		AchievementsManager achievements = new GameObject("Achievements").AddComponent<AchievementsManager>();
		achievements.achievements = new[] {
			new Achievement { name = "First", description = "Done" },
			new Achievement { name = "Secret", description = "Hush", hidden = true },
			new Achievement { name = "Third", description = "Later" } };
		SaveManager.Set("Achievement First", true);
		MusicManager.Play("Menu Theme");
		MenuScene.Input(null).active = true;

		GameObject main = new GameObject("MainMenu");
		MenuObjectMain mainMenu = main.AddComponent<MenuObjectMain>();
		GameObject galleryGo = MenuScene.Child(null, "Gallery", false);
		MenuObjectGallery gallery = galleryGo.AddComponent<MenuObjectGallery>();
		MenuObjectMainButton play = MenuScene.Button<MenuObjectMainButton>(main, "Play");
		MenuObjectMainButton extras = MenuScene.Button<MenuObjectMainButton>(main, "Extras", () => { mainMenu.DisableAllButtons(); gallery.Initialize(main); });
		MenuScene.Button<MenuObjectMainButton>(main, "Options");
		MenuScene.Button<MenuObjectMainButton>(main, "Quit");
		play.down = new Selectable[] { extras.GetMenuButton() };

		gallery.events.Add(MenuScene.Press(ActivatedBy.RB, () => gallery.SelectNextPane(1)));
		gallery.events.Add(MenuScene.Press(ActivatedBy.B, gallery.GoBack));
		gallery.scrollVisual = MenuScene.Child(galleryGo, "Scroll");
		MenuScene.Add<Image>(gallery.scrollVisual, "Up");
		MenuScene.Add<Image>(gallery.scrollVisual, "Down");
		GameObject viewer = MenuScene.Child(galleryGo, "Viewer", false);
		viewer.AddComponent<Animator>();
		gallery.artArea = viewer.AddComponent<MenuObjectGalleryLargeArt>();
		foreach (string name in new[] { "LargeArt", "ScrollUp", "ScrollDown" }) MenuScene.Add<Image>(viewer, name);

		MenuObjectGalleryArtPane artPane = Pane<MenuObjectGalleryArtPane>(galleryGo, "Art", out GameObject artList);
		Art[] art = { new Art { name = "A", artType = ArtType.Concept, fullImage = new Sprite() }, new Art { name = "B", artType = ArtType.Key, fullImage = new Sprite() } };
		artPane.art.AddRange(art);
		MenuObjectGalleryArt[] pieces = new MenuObjectGalleryArt[2];
		for (int i = 0; i < 2; i++)
		{
			MenuObjectGalleryArt piece = pieces[i] = MenuScene.Button<MenuObjectGalleryArt>(artList, "Art_" + (i + 1));
			piece.pressEvents.Add(MenuScene.Press(ActivatedBy.A, piece.OpenArt));
			foreach (string name in new[] { "Title", "Description" }) MenuScene.Add<Text>(piece.gameObject, name);
			foreach (string name in new[] { "Info", "Icon" }) MenuScene.Add<Image>(piece.gameObject, name);
		}
		pieces[0].down = new Selectable[] { pieces[1].GetMenuButton() };

		MenuObjectGalleryMusicPane musicPane = Pane<MenuObjectGalleryMusicPane>(galleryGo, "Music", out GameObject musicList);
		musicPane.music.Add(new Music { name = "Track One", songFile = "Track One" });
		musicPane.music.Add(new Music { name = "Track Two", songFile = "Track Two" });
		for (int i = 0; i < 2; i++)
		{
			MenuObjectGalleryMusic song = MenuScene.Button<MenuObjectGalleryMusic>(musicList, "Music_" + (i + 1));
			song.pressEvents.Add(MenuScene.Press(ActivatedBy.A, song.PlaySong));
			song.playingSprite = new[] { new Sprite(), new Sprite() };
			MenuScene.Add<Text>(song.gameObject, "Name");
			foreach (string name in new[] { "Playing", "Info" }) MenuScene.Add<Image>(song.gameObject, name);
		}

		MenuObjectGalleryCommendationsPane commendations = Pane<MenuObjectGalleryCommendationsPane>(galleryGo, "Commendations", out GameObject rowList);
		for (int i = 0; i < 3; i++)
		{
			GameObject row = MenuScene.Child(rowList, "Commendation_" + (i + 1));
			row.AddComponent<MenuObjectGalleryCommendation>();
			foreach (string name in new[] { "Title", "Description" }) MenuScene.Add<Text>(row, name);
			foreach (string name in new[] { "Icon", "Info" }) MenuScene.Add<Image>(MenuScene.Add<Image>(row, name).gameObject, name + "Frame");
		}
		gallery.panes = new MenuObjectGalleryPane[] { artPane, musicPane, commendations };

		mainMenu.Initialize();
		Step();
		Assert.Same(play.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());

		MenuScene.Press(KeyCode.S);
		MenuScene.Press(KeyCode.Return);
		Assert.True(galleryGo.activeSelf);
		Assert.Same(pieces[0].GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		MenuScene.Press(KeyCode.Return);
		Image largeArt = viewer.transform.Find("LargeArt").GetComponent<Image>();
		Assert.True(viewer.activeSelf);
		Assert.Same(art[0].fullImage, largeArt.sprite);
		MenuScene.Press(KeyCode.S);
		Assert.Same(art[1].fullImage, largeArt.sprite);
		MenuScene.Press(KeyCode.Escape);
		gallery.artArea.FinishedClose();

		MenuScene.Press(KeyCode.Tab);
		Assert.Same(musicPane, gallery.GetActivePane());
		MenuScene.Press(KeyCode.Return);
		Assert.Equal("Track One", MusicManager.GetActiveSong());
		MenuScene.Press(KeyCode.Return);
		Assert.Equal("Menu Theme", MusicManager.GetActiveSong());

		MenuScene.Press(KeyCode.Tab);
		Assert.Same(commendations, gallery.GetActivePane());
		Text[] titles = Array.FindAll(rowList.GetComponentsInChildren<Text>(), t => t.name == "Title");
		Assert.Equal(new[] { "FIRST", "CLASSIFIED: TOP SECRET", "THIRD" }, Array.ConvertAll(titles, t => t.text));

		MenuScene.Press(KeyCode.Escape);
		Assert.False(galleryGo.activeSelf);
		Assert.Same(extras.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
	}

	// A gallery pane with its lock cover, badge and the scroll container under a mask.
	static T Pane<T>(GameObject gallery, string name, out GameObject list) where T : MenuObjectGalleryPane
	{
		GameObject go = MenuScene.Child(gallery, name);
		T pane = go.AddComponent<T>();
		pane.paneColor = new MenuColors { outlineColor = Color.blue, tertiaryColor = Color.grey };
		MenuScene.Child(go, "LockCover");
		MenuScene.Child(go, "Icon");
		GameObject mask = new GameObject("Mask", typeof(RectTransform));
		mask.transform.SetParent(go.transform, false);
		list = MenuScene.Child(mask, "List");
		return pane;
	}

	// Job 5: the hub's level select lists WOR_MainData's worlds and levels, shows a locked level as
	// "???" until its unlock variable is set, and confirming a level starts the transition to it.
	[Fact]
	public void LevelSelectListsLevelsHidesLockedOnesAndLoadsTheChosenLevel()
	{
		GameManager gm = MenuScene.Game("HubWorld");
		new GameObject("Dialogue").AddComponent<DialogueHandler>();
		LevelInfo scrapyard = Array.Find(gm.GetWorldIndexFile().worldInfo, w => w.id == "Reptarria").levelInfo[1];
		MenuObjectLevelSelect levelSelect = null;
		MenuScene.Menus((root, controller) => levelSelect = LevelSelectScreen(root));
		Engine.Run(0.2f);

		levelSelect.ActivateLevelSelect(null);
		MenuScene.Press(KeyCode.W);
		Assert.Equal(World.Reptarria, levelSelect.GetActivePane().world);
		Text[] names = Array.ConvertAll(levelSelect.GetActivePane().GetAllButtons(), b => b.GetComponentInChildren<Text>());
		Assert.Equal(new[] { "FACTORY", "???", "???", "???" }, Array.ConvertAll(names, t => t.text));

		DialogueHandler.instance.SetDialogueVariable("beat factory", true);
		MenuScene.Press(KeyCode.Return);
		Assert.Equal("SCRAPYARD", names[1].text);
		MenuScene.Press(KeyCode.S);
		Assert.Same(levelSelect.GetActivePane().GetAllButtons()[1].GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		Assert.Equal(LocalizationDictionary.Translate(scrapyard.description), Label(levelSelect.GetActiveHighlight().gameObject, "Description"));

		MenuScene.Press(KeyCode.Return);
		MenuScene.Press(KeyCode.Return);
		Step();
		Assert.True(LevelTransition.transitionActive);
		UnityEngine.Object.FindObjectOfType<LevelTransition>().SetLoadEmpty();
		Engine.Run(3f);
		Assert.Equal("Scrapyard", SceneManager.GetActiveScene().name);
	}

	// The level select as the hub holds it: world list, a pane of four level buttons per world, two
	// info highlights and the confirm window; B steps back.
	static MenuObjectLevelSelect LevelSelectScreen(GameObject root)
	{
		GameObject go = MenuScene.Child(root, "LevelSelect");
		go.AddComponent<EffectTrigger>();
		MenuObjectLevelSelect levelSelect = go.AddComponent<MenuObjectLevelSelect>();
		levelSelect.openEffect = levelSelect.pageChangeEffect = string.Empty;
		levelSelect.difficultySprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		levelSelect.events.Add(MenuScene.Press(ActivatedBy.B, levelSelect.GoBack));

		GameObject worlds = MenuScene.Child(go, "WorldSelect");
		worlds.AddComponent<MenuObjectWorldSelectPane>();
		World[] order = { World.Reptarria, World.Gootopia, World.Funderdome };
		MenuObjectWorldSelectButton previous = null;
		for (int i = 0; i < order.Length; i++)
		{
			GameObject paneGo = MenuScene.Child(go, "Pane_" + order[i]);
			paneGo.AddComponent<Animator>();
			MenuObjectLevelSelectPane pane = levelSelect.panes[i] = paneGo.AddComponent<MenuObjectLevelSelectPane>();
			pane.world = order[i];
			MenuScene.Add<Image>(paneGo, "WorldImage");
			MenuObjectLevelSelectButton above = null;
			for (int n = 1; n <= 4; n++)
			{
				MenuObjectLevelSelectButton level = MenuScene.Button<MenuObjectLevelSelectButton>(paneGo, "Level_" + n);
				level.pressEvents.Add(MenuScene.Press(ActivatedBy.A, level.TriggerLevelLoad));
				level.GetMenuButton().interactable = false;
				MenuScene.Add<Text>(level.gameObject, "Name");
				MenuScene.Add<Image>(level.gameObject, "Frame");
				MenuScene.Add<Image>(level.gameObject, "Difficulty");
				if (above != null) { above.down = new Selectable[] { level.GetMenuButton() }; level.up = new Selectable[] { above.GetMenuButton() }; }
				above = level;
			}

			MenuObjectWorldSelectButton world = MenuScene.Button<MenuObjectWorldSelectButton>(worlds, "World_" + order[i]);
			world.world = order[i];
			world.pressEvents.Add(MenuScene.Press(ActivatedBy.A, world.SelectWorld));
			if (previous != null) { previous.down = new Selectable[] { world.GetMenuButton() }; world.up = new Selectable[] { previous.GetMenuButton() }; }
			previous = world;
		}

		for (int h = 1; h <= 2; h++)
		{
			GameObject highlight = MenuScene.Child(go, "Highlight_" + h);
			highlight.AddComponent<Animator>();
			highlight.AddComponent<MenuObjectLevelSelectHighlight>();
			foreach (string name in new[] { "Description", "Time", "Current", "Total" }) MenuScene.Add<Text>(highlight, name);
			MenuScene.Add<Image>(highlight, "LevelImage");
			MenuScene.Add<Image>(highlight, "LevelImageFrame");
			GameObject complete = MenuScene.Add<Image>(highlight, "Complete").gameObject;
			MenuScene.Add<Image>(complete, "CompleteFrame");
			MenuScene.Add<Text>(complete, "CompleteText");
			for (int n = 1; n <= 16; n++) MenuScene.Add<Image>(highlight, "Upgradium_" + n);
		}

		GameObject confirmGo = MenuScene.Child(go, "Confirm");
		confirmGo.AddComponent<Animator>();
		MenuObjectLevelSelectConfirm confirm = confirmGo.AddComponent<MenuObjectLevelSelectConfirm>();
		MenuScene.Button<ExtendedButton>(confirmGo, "Yes", confirm.ConfirmLoad);
		MenuScene.Button<ExtendedButton>(confirmGo, "No", () => confirm.DeclineLoad(true));
		return levelSelect;
	}

	// Job 6: the start banner types the level's objective and starts the timer; the end tally saves
	// the best time and completion, counts the collected orb into experience, queues the unlocked
	// upgrade's popup and then transitions on.
	[Fact]
	public void LevelStartAndEndTallyTheLevel()
	{
		UpgradeManager upgrades = Resources.Load<UpgradeManager>("Prefabs/UpgradeManager");
		upgrades.levelThresholds = new[] { 1, 10 };
		GameObject dodge = Engine.MakePrefab("Hot Diggity Dodge");
		dodge.AddComponent<Upgrade>().unlockLevel = 1;
		upgrades.upgradePrefabs.Add(dodge);
		MenuScene.Game("Factory");
		GameObject story = new GameObject("Story");
		story.SetActive(false);
		story.AddComponent<InvestigationXMLReader>();
		story.AddComponent<InvestigationManager>();
		story.AddComponent<DialogueHandler>().dBoldFont = new Font();
		story.AddComponent<UpgradePermanentsHolder>();
		story.AddComponent<AchievementsManager>().achievements = new[] {
			new Achievement { name = "Reptarria Speed Demon I" }, new Achievement { name = "Invincible Agent" },
			new Achievement { name = "Dino-Might!" }, new Achievement { name = "Top Notch Agent" } };
		story.SetActive(true);
		MenuObjectStartLevel start = null;
		MenuObjectLevelEnd end = null;
		MenuController menus = MenuScene.Menus((root, controller) =>
		{
			start = controller.startLevel = StartLevelScreen(root);
			end = controller.endLevel = LevelEndScreen(root);
			controller.popups = MenuScene.Popups(root);
		});
		MenuScene.Player();
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
		level.world = World.Reptarria;
		level.levelName = "factory";
		UpgradeOrb[] orbs = new UpgradeOrb[2];
		for (int i = 0; i < 2; i++)
		{
			orbs[i] = new GameObject("Orb " + (i + 1)).AddComponent<UpgradeOrb>();
			orbs[i].orbID = i + 1;
		}
		Step();

		start.Initialize(false);
		Assert.Equal(LocalizationDictionary.Translate("factory"), Label(start.gameObject, "LevelName"));
		start.TriggerOpen();
		Engine.Run(2f);
		Assert.Equal(LocalizationDictionary.Translate("factory objective"), Label(start.gameObject, "Description").Replace("\n", " "));
		Assert.True(LevelManager.shownLevelStart);
		Assert.False(start.GetActive());

		orbs[0].LoadOrbState(true);
		Engine.Run(10f);
		level.LevelEnd(new DialogueSpawner());
		end.UpdateAnimBool(1);
		Step(3);
		float time = level.GetCurrentTime();
		Assert.Equal(0f, SaveManager.GetFloat("TimeMinfactory"));
		Assert.Equal(time, SaveManager.GetFloat("TimeSecfactory"), 3);

		MenuObjectLevelEndObject[] icons = end.GetObjectCountArea(MenuObjectLevelEnd.EndObjectType.Upgradium).objectDisplay.ToArray();
		Assert.Equal(2, icons[0].GetComponent<Animator>().GetInteger("CollectedState"));
		icons[0].TriggerCollectedEffect();
		icons[0].TriggerAnimFinished();
		Engine.Run(3f);
		Assert.True(SaveManager.GetBool(orbs[0].GetUID()));
		Assert.Equal(1, UpgradeManager.orbCount);
		Assert.Equal(1, UpgradeManager.playerLevel);
		Assert.Equal(0, icons[1].GetComponent<Animator>().GetInteger("CollectedState"));
		icons[1].TriggerAnimFinished();
		Step(2);

		MenuPopUp unlock = menus.popups.GetActivePopupByType(PopupType.Upgrade);
		Assert.Equal("Hot Diggity Dodge", unlock.GetComponentInChildren<Text>().text);
		Engine.Run(1f);
		unlock.DismissPopupFromButton();
		Step(2);
		Assert.Equal(MenuObjectLevelEnd.LevelEndState.ReadyToExit, end.GetState());

		MenuScene.Press(KeyCode.Return);
		Assert.True(SaveManager.GetBool("LevelComplete factory"));
		Assert.False(end.gameObject.activeSelf);
		Assert.True(LevelTransition.transitionActive);
	}

	// The level start banner: world and accent images, mission title, typed description, level name.
	static MenuObjectStartLevel StartLevelScreen(GameObject root)
	{
		GameObject go = MenuScene.Child(root, "LevelStart", false);
		go.AddComponent<Animator>();
		MenuObjectStartLevel start = go.AddComponent<MenuObjectStartLevel>();
		start.timeBetweenLetters = 0.01f;
		start.closeDelay = 0.5f;
		foreach (string name in new[] { "Upper", "Outline", "WorldID", "Accent" }) MenuScene.Add<Image>(go, name);
		MenuScene.Add<Text>(go, "MissionTitle").gameObject.AddComponent<LocalizedText>();
		MenuScene.Add<Text>(go, "Description").font = new Font();
		MenuScene.Add<Text>(go, "LevelName");
		return start;
	}

	// The level end screen: time, orb icons with their line and count, experience bar, level
	// information, clue panel and the CloseMenu button (A closes the screen); its EffectTrigger
	// sends the "orbCollected" particles to the bar.
	static MenuObjectLevelEnd LevelEndScreen(GameObject root)
	{
		GameObject go = MenuScene.Child(root, "LevelEnd", false);
		go.AddComponent<Canvas>();
		go.AddComponent<Animator>();
		GameObject particles = Engine.MakePrefab("Orb Particles");
		particles.AddComponent<ParticleSystem>();
		particles.AddComponent<ParticleMoveTo>();
		go.AddComponent<EffectTrigger>().effects = new[] { new EffectTrigger.Effect { name = "orbCollected", particlePrefab = particles, parentToTarget = true, soundToPlay = string.Empty } };
		MenuObjectLevelEnd end = go.AddComponent<MenuObjectLevelEnd>();
		end.levelSliderStep = 2f;
		end.levelUpPauseTime = 0.2f;
		end.levelUpEffect = end.levelBarFillEffect = string.Empty;

		GameObject time = MenuScene.Child(go, "Time");
		MenuScene.Add<Text>(time, "TimeNumbers");
		MenuScene.Add<Text>(time, "TimeName");
		GameObject count = MenuScene.Child(go, "OrbCount");
		for (int i = 1; i <= 3; i++)
		{
			GameObject icon = MenuScene.Child(count, "Orb_Icon_" + i);
			icon.AddComponent<Image>();
			icon.AddComponent<Animator>();
			icon.AddComponent<MenuObjectLevelEndObject>();
		}
		MenuScene.Add<Image>(count, "Line");
		MenuScene.Add<Text>(count, "Count");
		MenuScene.Add<Text>(count, "AreaName");
		GameObject bar = MenuScene.Child(go, "ExperienceBar");
		MenuScene.Add<Image>(MenuScene.Add<Slider>(bar, "Slider").gameObject, "Background");
		foreach (string name in new[] { "Level", "NextLevel", "AreaName" }) MenuScene.Add<Text>(bar, name);
		GameObject info = MenuScene.Child(go, "LevelInformation");
		MenuScene.Add<Text>(info, "LevelName").gameObject.AddComponent<LocalizedText>();
		MenuScene.Add<Image>(info, "WorldImage");
		MenuScene.Add<Image>(info, "Accent");
		GameObject clue = MenuScene.Child(go, "ClueFound");
		foreach (string name in new[] { "Overlay", "Border", "Icon" }) MenuScene.Add<Image>(clue, name);
		foreach (string name in new[] { "Description", "Title" }) MenuScene.Add<Text>(clue, name);

		ExtendedButton close = MenuScene.Button<ExtendedButton>(go, "CloseMenu", end.TriggerCloseEndScreen);
		close.gameObject.SetActive(false);
		typeof(MenuObject).GetField("controls", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(end,
			new[] { new MenuObject.ControlsDisplay { name = "CloseMenu", gameObject = close.gameObject } });
		return end;
	}

	// Job 7: the upgrade station's tutorial opens its prefab, pages with right, closes with A after
	// the last page and is saved as seen.
	[Fact]
	public void TutorialOpensPagesClosesAndIsSavedAsSeen()
	{
		MenuScene.Game("HubWorld");
		GameObject prefab = Engine.MakePrefab("Upgrades Tutorial");
		prefab.AddComponent<Animator>();
		MenuObjectTutorialObject row = prefab.AddComponent<MenuObjectTutorialObject>();
		row.tutorialScreens = new[] { MenuScene.Add<Image>(prefab, "Screen_1"), MenuScene.Add<Image>(prefab, "Screen_2") };

		MenuObjectTutorial tutorial = null;
		MenuObjectTutorialMotionButton arrows = null;
		MenuScene.Menus((root, controller) =>
		{
			GameObject go = MenuScene.Child(root, "Tutorial", false);
			go.AddComponent<Animator>();
			tutorial = controller.tutorial = go.AddComponent<MenuObjectTutorial>();
			tutorial.tutorialScreens.Add(new MenuObjectTutorial.TutorialInfo { id = "Upgrades", name = "Upgrades", prefabToSpawn = prefab });
			MenuScene.SetControls(tutorial, "Dismiss");
			MenuScene.Add<Mask>(go, "Mask");
			arrows = MenuScene.Button<MenuObjectTutorialMotionButton>(go, "Arrows", () => tutorial.ProceedOrDismiss());
			arrows.dontFallback = true;
			arrows.gameObject.AddComponent<Animator>();
			MenuScene.Add<Image>(arrows.gameObject, "LeftArrow");
			MenuScene.Add<Image>(arrows.gameObject, "RightArrow");
		});
		Step();

		tutorial.OpenTutorial(tutorial.FindTutorialByName("Upgrades"));
		Step();
		MenuObjectTutorialObject shown = tutorial.GetComponentInChildren<MenuObjectTutorialObject>();
		Assert.True(tutorial.gameObject.activeSelf);
		Assert.NotNull(shown);
		Assert.False(tutorial.FindControlsByName("Dismiss").gameObject.activeSelf);

		tutorial.TutorialOpened();
		MenuScene.Press(KeyCode.D);
		Assert.Equal(-shown.GetPosAtIndex(1).x, shown.transform.localPosition.x);
		Assert.True(tutorial.FindControlsByName("Dismiss").gameObject.activeSelf);

		Engine.Run(1f);
		MenuScene.Press(KeyCode.Return);
		Assert.True(tutorial.GetComponent<Animator>().GetBool("Close"));
		tutorial.TutorialClosed();
		Step();
		Assert.False(tutorial.gameObject.activeSelf);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<MenuObjectTutorialObject>());
		Assert.True(SaveManager.GetBool("tutorial Upgrades"));
	}

	// Job 8: unlocked achievements queue and show one popup at a time; each leaves by itself and the
	// next follows once the exit clip ends; a second locked-upgrade notice is refused while one shows.
	[Fact]
	public void PopupsShowOneAtATimeAndDismiss()
	{
		MenuScene.Game("HubWorld");
		MenuPopUpHandler handler = MenuScene.Popups(null);
		AchievementsManager achievements = new GameObject("Achievements").AddComponent<AchievementsManager>();
		achievements.achievements = new[] { new Achievement { name = "First" }, new Achievement { name = "Second" } };
		Step();

		achievements.achievements[0].Unlock();
		achievements.achievements[1].Unlock();
		Step();
		MenuPopUp first = handler.GetActivePopupByType(PopupType.Achievement);
		Assert.Equal("First", first.GetComponentInChildren<Text>().text);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<MenuPopUp>());

		Engine.Run(1.1f);
		Assert.False(first.GetComponent<Animator>().GetBool("On Screen"));
		MenuScene.ClipEvent(first, first.MovedOffScreen);
		Step(2);
		MenuPopUp second = handler.GetActivePopupByType(PopupType.Achievement);
		Assert.Equal("Second", second.GetComponentInChildren<Text>().text);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<MenuPopUp>());

		MenuPopUp locked = handler.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.UpgradeLocked));
		Assert.NotNull(locked);
		Assert.Null(handler.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.UpgradeLocked)));
	}

	// Job 4: Start in a level opens the pause menu with the level's name and time; resume unpauses;
	// Return asks for confirmation and then transitions to the hub.
	[Fact]
	public void PauseShowsLevelInfoResumesAndQuitsToTheHub()
	{
		GameManager gm = MenuScene.Game("Factory");
		GameObject story = new GameObject("Story");
		story.SetActive(false);
		story.AddComponent<InvestigationXMLReader>();
		story.AddComponent<InvestigationManager>();
		story.AddComponent<DialogueHandler>();
		story.SetActive(true);
		MenuObjectPause pause = null;
		MenuObjectPauseConfirm confirm = null;
		MenuScene.Menus((root, controller) => pause = controller.pauseMenu = PauseScreen(root, out confirm));
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
		level.world = World.Reptarria;
		level.levelName = "factory";
		level.StartTimer();
		Engine.Run(5f);

		MenuScene.Press(KeyCode.Escape);
		Assert.True(pause.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("In Pause", gm.audioMixer.currentSnapshot.name);
		Assert.Equal("REPTARRIA: FACTORY", Label(pause.levelInfoArea, "LevelName"));
		Assert.Equal("0:05", Label(pause.levelInfoArea, "Time"));

		MenuScene.Press(KeyCode.Return);
		Assert.False(pause.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Default", gm.audioMixer.currentSnapshot.name);

		MenuScene.Press(KeyCode.Escape);
		Assert.Equal("RETURN TO RIFT", ((Button)pause.GetReturnButton()).GetComponentInChildren<Text>().text);
		MenuScene.Press(KeyCode.S);
		MenuScene.Press(KeyCode.Return);
		Assert.True(confirm.gameObject.activeSelf);
		confirm.FinishedOpen();
		MenuScene.Press(KeyCode.W);
		MenuScene.Press(KeyCode.Return);
		confirm.FinishedClose();
		Step();
		Assert.False(pause.gameObject.activeSelf);
		Assert.True(LevelTransition.transitionActive);

		UnityEngine.Object.FindObjectOfType<LevelTransition>().SetLoadEmpty();
		Engine.Run(3f);
		Assert.Equal("HubWorld", SceneManager.GetActiveScene().name);
	}

	static string Label(GameObject area, string name)
	{
		foreach (Text text in area.GetComponentsInChildren<Text>(true))
			if (text.name == name) return text.text;
		return null;
	}

	// The pause screen as its prefab holds it: level panel, the five buttons with labels, the
	// confirm window and the tutorial list (both hidden).
	static MenuObjectPause PauseScreen(GameObject root, out MenuObjectPauseConfirm confirm)
	{
		GameObject go = MenuScene.Child(root, "Pause", false);
		MenuObjectPause pause = go.AddComponent<MenuObjectPause>();
		pause.levelInfoArea = MenuScene.Child(go, "LevelInfo");
		foreach (string name in new[] { "LevelName", "Description", "TimeTitle", "Time", "UpgradiumTitle", "UpgradiumCount" })
			MenuScene.Add<Text>(pause.levelInfoArea, name);
		for (int i = 1; i <= 15; i++) MenuScene.Add<Image>(pause.levelInfoArea, "Upgradium_" + i);

		GameObject confirmGo = MenuScene.Child(go, "Confirm", false);
		confirmGo.AddComponent<Animator>();
		MenuObjectPauseConfirm window = confirm = confirmGo.AddComponent<MenuObjectPauseConfirm>();
		MenuScene.Add<Text>(confirmGo, "Warning");
		ExtendedButton yes = MenuScene.Button<ExtendedButton>(confirmGo, "Yes", () => window.CloseConfirmWindow(true));
		ExtendedButton no = MenuScene.Button<ExtendedButton>(confirmGo, "No", () => window.CloseConfirmWindow(false));
		no.up = new Selectable[] { yes.GetMenuButton() };

		ExtendedButton resume = MenuScene.Button<ExtendedButton>(go, "Resume", pause.Deactivate);
		ExtendedButton quit = MenuScene.Button<ExtendedButton>(go, "Return", window.Initialize);
		resume.down = new Selectable[] { quit.GetMenuButton() };
		quit.up = new Selectable[] { resume.GetMenuButton() };
		MenuScene.Button<ExtendedButton>(go, "Notebook");
		MenuScene.Button<ExtendedButton>(go, "Options");
		MenuScene.Button<ExtendedButton>(go, "Manual");
		foreach (ExtendedButton button in go.GetComponentsInChildren<ExtendedButton>(true))
			MenuScene.Add<Text>(button.gameObject, "Label");
		MenuScene.Child(go, "Tutorials", false).AddComponent<MenuObjectOptionsTutorials>();
		go.transform.Find("Confirm").SetAsLastSibling();
		return pause;
	}

	static VolumeSlider Slider(GameObject parent, string name)
	{
		GameObject go = MenuScene.Child(parent, name);
		VolumeSlider slider = go.AddComponent<VolumeSlider>();
		slider.minMaxSliderValues = new Vector2(0, 10);
		slider.stepAmount = 1;
		slider.dBSteps = new[] { -80, -40, -30, -20, -15, -10, -7, -5, -3, -1, 0 };
		slider.handle = MenuScene.Add<Image>(go, "Handle");
		slider.background = MenuScene.Add<Image>(go, "Background");
		return slider;
	}

	static MotionButton Motion(GameObject parent, string name, MotionButton.ButtonType type, string saveName, params string[] choices)
	{
		GameObject go = MenuScene.Child(parent, name);
		go.AddComponent<Animator>();
		MotionButton button = go.AddComponent<MotionButton>();
		button.buttonType = type;
		button.inSaveName = saveName;
		button.options.AddRange(choices);
		MenuScene.Add<Text>(go, "Selection");
		return button;
	}
}
