using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Builds what the game holds for upgrades: the UpgradeManager prefab with its upgrade prefabs,
// the player, the beat spawner and the upgrade menu with its panes.
static class UpgradeScene
{
	// The "Prefabs/UpgradeManager" prefab that CheckInstance instantiates, as the inspector fills it.
	public static UpgradeManager ManagerPrefab(int[] thresholds, int healthPerLevel, params GameObject[] upgrades)
	{
		UpgradeManager prefab = Resources.Load<UpgradeManager>("Prefabs/UpgradeManager");
		prefab.levelThresholds = thresholds;
		prefab.bonusHealthPerLevel = healthPerLevel;
		prefab.upgradePrefabs.AddRange(upgrades);
		return prefab;
	}

	public static GameObject UpgradePrefab<T>(string name, int unlockLevel = 0, System.Action<T> setup = null) where T : Upgrade
	{
		GameObject go = Engine.MakePrefab(name);
		T upgrade = go.AddComponent<T>();
		upgrade.unlockLevel = unlockLevel;
		upgrade.image = new Sprite { name = name };
		if (setup != null) setup(upgrade);
		return go;
	}

	// The player as its prefab holds it, with the level's menu input unless the menus are built;
	// the Hurtbox's inspector health matches its starting maximum.
	public static Player Player(bool withMenuInput = true)
	{
		if (withMenuInput)
		{
			GameObject menuInput = new GameObject("MenuInput");
			menuInput.AddComponent<EventSystem>();
			menuInput.AddComponent<MenuInput>();
		}
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		go.tag = "Player";
		go.layer = LayerMask.NameToLayer("Player");
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.6f);
		go.AddComponent<Animator>();
		go.AddComponent<Hurtbox>().health = 32;
		go.AddComponent<PlayerInput>();
		Player p = go.AddComponent<Player>();
		Child(go, "Hook").AddComponent<SpringHook>();
		Child(go, "Attacks").AddComponent<AttackController>();
		go.SetActive(true);
		return p;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject c = new GameObject(name);
		c.transform.SetParent(parent.transform, false);
		return c;
	}

	// The beat prefab: a root whose child carries the orb.
	public static BeatSpawner Spawner()
	{
		GameObject beat = Engine.MakePrefab("Beat");
		GameObject orb = Child(beat, "Orb");
		orb.AddComponent<Rigidbody2D>().gravityScale = 0;
		orb.AddComponent<CircleCollider2D>().isTrigger = true;
		BeatOrb beatOrb = orb.AddComponent<BeatOrb>();
		beatOrb.homingRange = new Vector2(3, 3);
		beatOrb.homingCurve = AnimationCurve.Linear(0, 0, 1, 1);
		beatOrb.deathTimer = 10;
		GameObject go = new GameObject("BeatSpawner");
		go.SetActive(false);
		go.AddComponent<BeatSpawner>().beatPrefab = beat;
		go.SetActive(true);
		return go.GetComponent<BeatSpawner>();
	}

	public static MenuObjectUpgradeButton Button(GameObject parent, string name, MenuObjectUpgradeButton.ButtonType type)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Image>();
		go.AddComponent<MenuButton>();
		MenuObjectUpgradeButton button = go.AddComponent<MenuObjectUpgradeButton>();
		button.type = type;
		button.pressEvents = new List<PressEvent>();
		button.up = button.down = button.left = button.right = new Selectable[0];
		Child(go, "Icon").AddComponent<Image>();
		return button;
	}

	static MenuObject.ControlsDisplay Control(GameObject menu, string name)
	{
		GameObject go = Child(menu, name);
		Text label = Child(go, "Label").AddComponent<Text>();
		return new MenuObject.ControlsDisplay { name = name, gameObject = go, labels = new[] { label } };
	}

	// The menu root under its UI camera: MenuController, MenuInput with its EventSystem, the
	// selector, the permanents list and the upgrade screen (hidden until opened). The equip pane
	// holds 3 slots and 4 upgrade buttons, the permanents pane 2 buttons; B is wired to GoBack.
	public static MenuObjectUpgrade UpgradeMenu(params PermanentUpgradeInfo[] permanents)
	{
		GameObject root = new GameObject("Menus");
		root.SetActive(false);
		root.AddComponent<Camera>();
		root.AddComponent<UpgradePermanentsHolder>().upgrades.AddRange(permanents);

		GameObject input = Child(root, "MenuInput");
		input.AddComponent<EventSystem>();
		input.AddComponent<EffectTrigger>();
		input.AddComponent<MenuInput>().backEffect = string.Empty;

		GameObject selector = Child(root, "Selector");
		selector.AddComponent<Image>();
		Child(selector, "Frame").AddComponent<Image>();

		GameObject menuGo = Child(root, "Upgrades");
		menuGo.SetActive(false);
		MenuObjectUpgrade menu = menuGo.AddComponent<MenuObjectUpgrade>();
		Child(menuGo, "Level Text").AddComponent<Text>();
		GameObject highlight = Child(menuGo, "Highlight");
		highlight.AddComponent<Image>();
		highlight.AddComponent<MenuObjectUpgradeHighlight>();
		Child(highlight, "Icon").AddComponent<Image>();
		Child(highlight, "Name").AddComponent<Text>();
		typeof(MenuObject).GetField("controls", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(menu,
			new[] { Control(menuGo, "Select"), Control(menuGo, "Change Pane"), Control(menuGo, "Unequip") });

		GameObject perms = Child(menuGo, "Permanents Pane");
		MenuObjectUpgradePane permPane = perms.AddComponent<MenuObjectUpgradePane>();
		permPane.type = MenuObjectUpgradePane.PaneType.Permanents;
		for (int i = 0; i < 2; i++) Button(perms, "Permanent_" + (i + 1), MenuObjectUpgradeButton.ButtonType.Permanent);
		GameObject equip = Child(menuGo, "Equip Pane");
		MenuObjectUpgradePane equipPane = equip.AddComponent<MenuObjectUpgradePane>();
		for (int i = 0; i < 3; i++) Button(equip, "Slot_" + (i + 1), MenuObjectUpgradeButton.ButtonType.Eqiupped);
		for (int i = 0; i < 4; i++) Button(equip, "Upgrade_" + (i + 1), MenuObjectUpgradeButton.ButtonType.Equippable);
		menu.panes.Add(equipPane);
		menu.panes.Add(permPane);
		menu.events.Add(new PressEvent { name = "Back", pressEvent = new UnityEvent(), activateOptions = new ActivateOptions { B = true } });
		menu.events[0].pressEvent.AddListener(menu.GoBack);

		GameObject controllerGo = Child(root, "MenuController");
		MenuController controller = controllerGo.AddComponent<MenuController>();
		controller.upgradeMenu = menu;
		controller.selector = selector.AddComponent<MenuSelector>();
		controller.menuColors = new[] {
			new MenuColors { id = MenuColors.ColorIdentifier.Orange, useColor = true, outlineColor = new Color(1, 0.5f, 0) },
			new MenuColors { id = MenuColors.ColorIdentifier.Blue, useColor = true, outlineColor = Color.blue } };
		root.SetActive(true);
		return menu;
	}

	// A key pressed for one frame, with MenuInput's waits between presses and after a close.
	public static void Press(KeyCode key)
	{
		Engine.Run(0.2f);
		Input.SetKey(key, true);
		Engine.Step();
		Input.SetKey(key, false);
		Engine.Run(0.2f);
	}
}

// Builds the game start and a level for the level end: the GameManager as the host makes it,
// the menu root with the level-end screen and the Upgradium popup, the level with its orb.
static class LevelEndScene
{
	static GameObject Child(GameObject parent, string name) { return UpgradeScene.Child(parent, name); }

	public static void Game()
	{
		GameObject gmObject = new GameObject("GameManager");
		gmObject.SetActive(false);
		GameManager gm = gmObject.AddComponent<GameManager>();
		gm.audioMixer = new UnityEngine.Audio.AudioMixer { name = "MainMixer" };
		gm.audioMixer.outputAudioMixerGroup = gm.audioMixer.AddGroup("Master");
		gm.audioMixer.AddGroup("Music");
		gm.audioMixer.AddGroup("Effects");
		gm.audioMixer.AddSnapshot("Default");
		gm.audioMixer.AddSnapshot("In Dialogue");
		GameObject transition = Engine.MakePrefab("LevelTransition");
		transition.AddComponent<Animator>();
		transition.AddComponent<LevelTransition>();
		Child(transition, "LoadingBar").AddComponent<Slider>();
		GameObject post = Child(transition, "PostProcessing");
		post.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
		post.SetActive(false);
		gm.levelTransition = transition;
		gmObject.SetActive(true);
		GameObject investigation = new GameObject("InvestigationManager");
		investigation.SetActive(false);
		investigation.AddComponent<InvestigationXMLReader>();
		investigation.AddComponent<InvestigationManager>();
		investigation.SetActive(true);
	}

	static T Text<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Text>();
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The menu root: the level-end screen with its time, orb, experience, level and clue areas, the
	// "orbCollected" effect that flies to the bar, the close button, and the Upgradium popup.
	public static MenuObjectLevelEnd Menus()
	{
		GameObject root = new GameObject("Menus");
		root.SetActive(false);
		root.transform.localScale = Vector3.one * 0.01f;
		root.AddComponent<Camera>();
		root.AddComponent<Canvas>();
		root.AddComponent<UpgradePermanentsHolder>();
		GameObject input = Child(root, "MenuInput");
		input.AddComponent<EventSystem>();
		input.AddComponent<MenuInput>();

		GameObject endGo = Child(root, "LevelEnd");
		endGo.SetActive(false);
		endGo.AddComponent<Animator>();
		GameObject effect = Engine.MakePrefab("Orb Collected");
		effect.AddComponent<ParticleSystem>();
		effect.AddComponent<ParticleMoveTo>();
		endGo.AddComponent<EffectTrigger>().effects = new[] { new EffectTrigger.Effect { name = "orbCollected", particlePrefab = effect } };
		MenuObjectLevelEnd end = endGo.AddComponent<MenuObjectLevelEnd>();
		end.levelSliderStep = 2;
		end.levelUpPauseTime = 0.1f;
		GameObject time = Child(endGo, "Time");
		Text<Text>(time, "Time Numbers");
		Text<Text>(time, "Time Name");
		GameObject orbs = Child(endGo, "Orb Count");
		GameObject orbIcon = Child(orbs, "Orb_Icon_1");
		orbIcon.AddComponent<Image>();
		orbIcon.AddComponent<Animator>();
		orbIcon.AddComponent<MenuObjectLevelEndObject>();
		Child(orbs, "Line").AddComponent<Image>();
		Text<Text>(orbs, "Orb Count Numbers");
		Text<Text>(orbs, "Orb Name");
		GameObject bar = Child(endGo, "ExperienceBar");
		GameObject slider = Child(bar, "Slider");
		slider.AddComponent<Slider>();
		Child(slider, "Background").AddComponent<Image>();
		Text<Text>(bar, "Level");
		Text<Text>(bar, "NextLevel");
		Text<Text>(bar, "Exp Name");
		GameObject info = Child(endGo, "LevelInformation");
		Text<LocalizedText>(info, "LevelName");
		Child(info, "WorldImage").AddComponent<Image>();
		Child(info, "Accent").AddComponent<Image>();
		GameObject clue = Child(endGo, "ClueFound");
		foreach (string name in new[] { "Overlay", "Border", "Icon" }) Child(clue, name).AddComponent<Image>();
		Text<Text>(clue, "Description");
		Text<Text>(clue, "Title");
		GameObject close = Child(endGo, "CloseMenu");
		close.AddComponent<Image>();
		close.AddComponent<Button>().onClick.AddListener(end.TriggerCloseEndScreen);
		typeof(MenuObject).GetField("controls", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(end,
			new[] { new MenuObject.ControlsDisplay { name = "CloseMenu", gameObject = close } });

		GameObject popup = Engine.MakePrefab("Upgradium Popup");
		popup.AddComponent<Animator>();
		popup.AddComponent<MenuPopUp>();
		Text<Text>(popup, "Current Orb");
		Text<Text>(popup, "Total Orb");
		MenuPopUpHandler popups = Child(root, "Popups").AddComponent<MenuPopUpHandler>();
		popups.popUpPositionSmall.AddRange(new[] { Vector3.zero, Vector3.zero });
		for (int i = 0; i < 12; i++) popups.popupPrefabs.Add(i == 2 ? popup : null);

		GameObject notebook = Child(root, "Notebook");
		notebook.SetActive(false);
		GameObject pause = Child(root, "Pause");
		pause.SetActive(false);
		MenuController controller = Child(root, "MenuController").AddComponent<MenuController>();
		controller.endLevel = end;
		controller.popups = popups;
		controller.notebook = notebook.AddComponent<MenuObjectNotebook>();
		controller.pauseMenu = pause.AddComponent<MenuObjectPause>();
		controller.menuColors = new[] { new MenuColors { worldId = World.Reptarria, outlineColor = Color.green } };
		root.SetActive(true);
		return end;
	}

	// The level scene: its LevelManager listing the orb, placed where the player stands.
	public static LevelManager Level(string levelName, World world, Vector2 orbPos)
	{
		GameObject orbGo = new GameObject("Upgradium");
		orbGo.transform.position = orbPos;
		orbGo.AddComponent<CircleCollider2D>().isTrigger = true;
		UpgradeOrb orb = orbGo.AddComponent<UpgradeOrb>();
		GameObject levelGo = new GameObject("LevelManager");
		levelGo.SetActive(false);
		LevelManager level = levelGo.AddComponent<LevelManager>();
		level.levelName = levelName;
		level.world = world;
		level.levelOrbs.Add(orb);
		levelGo.SetActive(true);
		return level;
	}
}

public class UpgradeTests : GameTest
{
	static void SaveSlots(params int[] indexes)
	{
		for (int i = 0; i < indexes.Length; i++) SaveManager.Set("UpgradeSlot_" + i, indexes[i]);
	}

	// Job 1: the save's slots are equipped when the player starts, and its level's bonus health is added.
	[Fact]
	public void PlayerStartsWithSavedUpgradesEquippedAndBonusHealth()
	{
		UpgradeScene.ManagerPrefab(new[] { 1, 2, 5 }, 4,
			UpgradeScene.UpgradePrefab<BeatMaster>("Beat Master"),
			UpgradeScene.UpgradePrefab<Upgrade>("Hot Diggity Dodge"),
			UpgradeScene.UpgradePrefab<ComboFiend>("Combo Fiend"));
		SaveManager.Set("UpgradiumTest1", true);
		SaveManager.Set("UpgradiumTest2", true);
		SaveManager.Set("UpgradiumTest3", false);
		SaveSlots(1, UpgradeManager.EmptySlot, 0);
		SaveManager.SaveFile(false);
		SaveManager.LoadFile();

		Player player = UpgradeScene.Player();

		Assert.Equal(2, UpgradeManager.orbCount);
		Assert.Equal(2, UpgradeManager.playerLevel);
		Assert.True(UpgradeManager.instance.CheckEquipped("Hot Diggity Dodge"));
		Assert.True(UpgradeManager.instance.CheckEquipped("Beat Master"));
		Assert.False(UpgradeManager.instance.CheckEquipped("Combo Fiend"));
		Assert.Equal(32 + 8, player.hurtBox.GetHealth());
		Step(2);
		Assert.Equal(40, player.hurtBox.GetMaxHealth());
	}

	// Job 2: each upgrade's effect while equipped, and none after DequipAll.
	[Fact]
	public void UpgradeEffectsApplyWhileEquippedAndAreUndoneOnUnequip()
	{
		UpgradeScene.ManagerPrefab(new int[0], 0,
			UpgradeScene.UpgradePrefab<BeatMaster>("Beat Master"),
			UpgradeScene.UpgradePrefab<ComboFiend>("Combo Fiend"),
			UpgradeScene.UpgradePrefab<CantTouchThis>("Cant Touch This"),
			UpgradeScene.UpgradePrefab<EnergyRadar>("Energy Radar", 0, r => r.collectionRadiusIncrease = new Vector2(2, 1)));
		BeatSpawner spawner = UpgradeScene.Spawner();
		Player player = UpgradeScene.Player();
		foreach (string name in new[] { "Beat Master", "Combo Fiend", "Cant Touch This", "Energy Radar" })
			UpgradeManager.instance.ActivateAndEquip(name);
		GameObject enemyHit = new GameObject("Enemy Hitbox");
		enemyHit.AddComponent<BoxCollider2D>().isTrigger = true;
		Hitbox hitbox = enemyHit.AddComponent<Hitbox>();

		for (int i = 0; i < 25; i++) player.IncreaseCombo();
		Engine.Run(2.1f);
		Assert.Equal(2, player.beatMeter);
		Assert.Equal(1.2f, player.GetDamageMult(), 3);
		player.hurtBox.Damage(1, Vector2.zero, 0f, hitbox);
		Assert.NotEqual(Player.ActionState.Hurt, player.GetActState());
		BeatSpawner.SpawnBeat(Vector2.zero);
		Step();
		Assert.Equal(new Vector2(5, 4), Object.FindObjectOfType<BeatOrb>().homingRange);

		UpgradeManager.instance.DequipAll();
		Engine.Run(1.1f);
		Assert.Equal(2, player.beatMeter);
		Assert.Equal(1f, player.GetDamageMult(), 3);
		Assert.Equal(Vector2.zero, spawner.collectRadIncrease);
		player.hurtBox.Damage(1, Vector2.zero, 0f, hitbox);
		Assert.Equal(Player.ActionState.Hurt, player.GetActState());
	}

	// Job 4: in the menu, a slot takes an upgrade and gives it back; closing saves each slot.
	[Fact]
	public void MenuFillsAndFreesASlotAndSavesIt()
	{
		UpgradeScene.ManagerPrefab(new[] { 1 }, 0,
			UpgradeScene.UpgradePrefab<Upgrade>("Glass Cannon"),
			UpgradeScene.UpgradePrefab<CantTouchThis>("Cant Touch This"));
		SaveManager.Set("UpgradiumTest1", true);
		MenuObjectUpgrade menu = UpgradeScene.UpgradeMenu(new PermanentUpgradeInfo { name = "Health Up", unlockLevel = 1 });
		UpgradeManager.CheckInstance();
		Step();

		MenuController.instance.GetUpgradeScreen().Initialize();
		Step();
		UpgradeScene.Press(KeyCode.Return);
		Assert.Equal(MenuObjectUpgrade.UpgradeMenuState.SelectingEquipsFromSlot, menu.GetState());
		UpgradeScene.Press(KeyCode.Return);
		UpgradeScene.Press(KeyCode.Escape);

		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(0, SaveManager.GetInt("UpgradeSlot_0"));
		Assert.Equal(UpgradeManager.EmptySlot, SaveManager.GetInt("UpgradeSlot_1"));
		Assert.Equal(UpgradeManager.EmptySlot, SaveManager.GetInt("UpgradeSlot_2"));
		Assert.True(UpgradeManager.instance.CheckEquipped("Glass Cannon"));

		menu.Initialize();
		Step();
		Assert.Same(menu.panes[0].GetAllEquippableUpgrades()[0].GetAttachedEqiuppableUpgrade(),
			menu.panes[0].GetAllEquipSlots()[0].GetAttachedEqiuppableUpgrade());
		UpgradeScene.Press(KeyCode.J);
		UpgradeScene.Press(KeyCode.Escape);

		Assert.Equal(UpgradeManager.EmptySlot, SaveManager.GetInt("UpgradeSlot_0"));
		Assert.False(UpgradeManager.instance.CheckEquipped("Glass Cannon"));
	}

	// Job 3: an orb picked up in the level is counted at the level end, raises the level at its
	// threshold and is saved when the level end closes.
	[Fact]
	public void OrbPickedUpIsCountedAtLevelEndAndSaved()
	{
		UpgradeScene.ManagerPrefab(new[] { 1, 3 }, 0);
		LevelEndScene.Game();
		MenuObjectLevelEnd end = LevelEndScene.Menus();
		LevelManager level = LevelEndScene.Level("factory", World.Reptarria, Vector2.zero);
		UpgradeScene.Player(false);
		Step(3);
		Assert.True(level.GetUpgradeOrbs()[0].GetCollected());
		// A save with another level done, so closing needs no first-completion dialogue.
		SaveManager.Set("LevelComplete scrapyard", true);

		// The screen's and the orb icon's clips report arriving and send the orb to the bar.
		level.LevelEnd(new DialogueSpawner { endOfLevelLocation = "HubWorld" });
		end.UpdateAnimBool(1);
		Step(2);
		end.GetObjectCountArea(MenuObjectLevelEnd.EndObjectType.Upgradium).objectDisplay[0].TriggerCollectedEffect();
		Engine.Run(1f);
		Assert.Equal(1, UpgradeManager.orbCount);
		Assert.Equal(1, UpgradeManager.playerLevel);
		Assert.Equal(MenuObjectLevelEnd.LevelEndState.ReadyToExit, end.GetState());

		// The close button, then the loading screen's clip once it covers the screen.
		end.FindControlsByName("CloseMenu").gameObject.GetComponent<Button>().onClick.Invoke();
		Step();
		Object.FindObjectOfType<LevelTransition>().SetLoadEmpty();
		Engine.Run(2.5f);
		SaveManager.LoadFile();
		Assert.True(SaveManager.GetBool("Upgradiumfactory1"));
	}

	// Upgrades above the player's level are locked in the menu; buttons without an upgrade are hidden.
	[Fact]
	public void MenuLocksUpgradesAboveTheLevelAndHidesSpareButtons()
	{
		UpgradeScene.ManagerPrefab(new[] { 1 }, 0,
			UpgradeScene.UpgradePrefab<Upgrade>("Glass Cannon", 1),
			UpgradeScene.UpgradePrefab<Upgrade>("Nice To Meter You", 2));
		SaveManager.Set("UpgradiumTest1", true);
		MenuObjectUpgrade menu = UpgradeScene.UpgradeMenu();
		UpgradeManager.CheckInstance();
		Step();

		menu.Initialize();
		Step();
		List<MenuObjectUpgradeButton> buttons = menu.panes[0].GetAllEquippableUpgrades();
		Assert.True(buttons[0].GetMenuButton().interactable);
		Assert.False(buttons[1].GetMenuButton().interactable);
		Assert.False(buttons[2].gameObject.activeSelf);
		Assert.False(menu.panes[1].GetAllButtons()[0].gameObject.activeSelf);
	}

	// Orbs raise the level at each threshold and not past the last one; a reset clears both.
	[Fact]
	public void OrbsRaiseTheLevelOnlyAtEachThreshold()
	{
		UpgradeScene.ManagerPrefab(new[] { 2, 4 }, 3);
		UpgradeManager.CheckInstance();
		int[] levels = new int[5];
		for (int i = 0; i < 5; i++)
		{
			UpgradeManager.GetOrb();
			levels[i] = UpgradeManager.playerLevel;
		}
		Assert.Equal(new[] { 0, 1, 1, 2, 2 }, levels);
		Assert.Equal(5, UpgradeManager.orbCount);
		Assert.Equal(6, UpgradeManager.BonusHealth());

		UpgradeManager.ResetOrbsAndLevel();
		Assert.Equal(0, UpgradeManager.orbCount);
		Assert.Equal(0, UpgradeManager.playerLevel);
	}

	// A save without slots equips nothing (not upgrade 0); empty and unknown indexes stay empty.
	[Fact]
	public void OnlySavedSlotsWithKnownUpgradesAreEquipped()
	{
		UpgradeScene.ManagerPrefab(new int[0], 0,
			UpgradeScene.UpgradePrefab<Upgrade>("Glass Cannon"),
			UpgradeScene.UpgradePrefab<Upgrade>("Energy Efficent"));
		UpgradeScene.Player();
		Assert.Empty(UpgradeManager.instance.activeUpgrades);

		Object.DestroyImmediate(UpgradeManager.instance.gameObject);
		SaveSlots(UpgradeManager.EmptySlot, 7, 1);
		UpgradeManager.CheckInstance();
		UpgradeManager.instance.EquipAll();
		Assert.Single(UpgradeManager.instance.activeUpgrades);
		Assert.True(UpgradeManager.instance.CheckEquipped("Energy Efficent"));
		Assert.Equal(1, UpgradeManager.instance.GetUpgradeIndex(UpgradeManager.instance.activeUpgrades[0].GetComponent<Upgrade>()));
	}

	// The radius is added once whether the spawner or the equip comes first, and a duplicate
	// spawner in the next scene takes nothing from the persistent one.
	[Fact]
	public void EnergyRadarWidensThePersistentSpawnerOnce()
	{
		UpgradeScene.ManagerPrefab(new int[0], 0,
			UpgradeScene.UpgradePrefab<EnergyRadar>("Energy Radar", 0, r => r.collectionRadiusIncrease = new Vector2(2, 2)));
		SaveSlots(0);
		UpgradeScene.Player();
		BeatSpawner spawner = UpgradeScene.Spawner();
		UpgradeManager.instance.EquipAll();
		Assert.Equal(new Vector2(2, 2), spawner.collectRadIncrease);

		UpgradeManager.instance.DequipAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level 2");
		Step();
		UpgradeScene.Spawner();
		UpgradeScene.Player();
		Step();
		Assert.Equal(new Vector2(2, 2), spawner.collectRadIncrease);
		Assert.Same(spawner, BeatSpawner.instance);
	}

	// After a level change the combo bonus starts from the new player's plain damage.
	[Fact]
	public void ComboFiendBonusStartsOverAfterALevelChange()
	{
		UpgradeScene.ManagerPrefab(new int[0], 0, UpgradeScene.UpgradePrefab<ComboFiend>("Combo Fiend"));
		SaveSlots(0);
		Player player = UpgradeScene.Player();
		for (int i = 0; i < 25; i++) player.IncreaseCombo();
		Step(2);
		Assert.Equal(1.2f, player.GetDamageMult(), 3);

		UpgradeManager.instance.DequipAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level 2");
		Step();
		player = UpgradeScene.Player();
		Step(2);
		Assert.Equal(1f, player.GetDamageMult(), 3);
		for (int i = 0; i < 10; i++) player.IncreaseCombo();
		Step(2);
		Assert.Equal(1.1f, player.GetDamageMult(), 3);
	}
}
