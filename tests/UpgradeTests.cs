using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UpgradeTests : GameTest
{
	/// <summary>
	/// Slot i gets indexes[i]. Slots past the given count are not written.
	/// </summary>
	static void SaveSlots(params int[] indexes)
	{
		for (int i = 0; i < indexes.Length; i++) SaveManager.Set("UpgradeSlot_" + i, indexes[i]);
	}

	// The save's slots are equipped when the player starts, and its level's bonus health is added.
	[Fact]
	public void PlayerStartsWithSavedUpgradesEquippedAndBonusHealth()
	{
		// The first array holds the orb count for each level and the second value the health per
		// level, as OrbsRaiseTheLevelOnlyAtEachThreshold shows. Two orbs pass 1 and 2 but not 5,
		// so the player is level 2 with 2 × 4 = 8 bonus health.
		Scene.UpgradeManager(new[] { 1, 2, 5 }, 4,
			Scene.Upgrade<BeatMaster>("Beat Master"),
			Scene.Upgrade<Upgrade>("Hot Diggity Dodge"),
			Scene.Upgrade<ComboFiend>("Combo Fiend"));
		// Only orbs saved as true count, so these three keys give an orb count of 2.
		SaveManager.Set("UpgradiumTest1", true);
		SaveManager.Set("UpgradiumTest2", true);
		SaveManager.Set("UpgradiumTest3", false);
		// Slot 0 holds index 1, slot 1 is empty and slot 2 holds index 0. Index 2 is in no slot,
		// so Combo Fiend stays off.
		SaveSlots(1, UpgradeManager.EmptySlot, 0);
		// The values go through a save and a load, so the player starts from what LoadFile read.
		SaveManager.SaveFile(false);
		SaveManager.LoadFile();

		Player player = Scene.Player(default, 32);

		Assert.Equal(2, UpgradeManager.orbCount);
		Assert.Equal(2, UpgradeManager.playerLevel);
		Assert.True(UpgradeManager.instance.CheckEquipped("Hot Diggity Dodge"));
		Assert.True(UpgradeManager.instance.CheckEquipped("Beat Master"));
		Assert.False(UpgradeManager.instance.CheckEquipped("Combo Fiend"));
		Assert.Equal(32 + 8, player.hurtBox.GetHealth());
		Step(2);
		Assert.Equal(40, player.hurtBox.GetMaxHealth());
	}

	// Each upgrade's effect while equipped, and none after DequipAll.
	[Fact]
	public void UpgradeEffectsApplyWhileEquippedAndAreUndoneOnUnequip()
	{
		// The spawner's base (3, 3) plus this (2, 1) gives the (5, 4) homing range asserted below.
		Scene.UpgradeManager(new int[0], 0,
			Scene.Upgrade<BeatMaster>("Beat Master"),
			Scene.Upgrade<ComboFiend>("Combo Fiend"),
			Scene.Upgrade<CantTouchThis>("Cant Touch This"),
			Scene.Upgrade<EnergyRadar>("Energy Radar", 0, r => r.collectionRadiusIncrease = new Vector2(2, 1)));
		BeatSpawner spawner = Scene.BeatSpawner(new Vector2(3, 3));
		Player player = Scene.Player(default, 32);
		foreach (string name in new[] { "Beat Master", "Combo Fiend", "Cant Touch This", "Energy Radar" })
			UpgradeManager.instance.ActivateAndEquip(name);
		GameObject enemyHit = new GameObject("Enemy Hitbox");
		enemyHit.AddComponent<BoxCollider2D>().isTrigger = true;
		Hitbox hitbox = enemyHit.AddComponent<Hitbox>();

		// 25 combo hits give a 1.2 damage multiplier here, and 10 hits give 1.1 in the Combo Fiend
		// test.
		for (int i = 0; i < 25; i++) player.IncreaseCombo();
		Engine.Run(2.1f);
		Assert.Equal(2, player.beatMeter);
		Assert.Equal(1.2f, player.GetDamageMult(), 3);
		// While Cant Touch This is equipped, this hit must not put the player in Hurt.
		player.hurtBox.Damage(1, Vector2.zero, 0f, hitbox);
		Assert.NotEqual(Player.ActionState.Hurt, player.GetActState());
		BeatSpawner.SpawnBeat(Vector2.zero);
		Step();
		Assert.Equal(new Vector2(5, 4), Object.FindObjectOfType<BeatOrb>().homingRange);

		// After DequipAll a further 1.1 s must leave the meter at 2, the multiplier at 1 and the
		// spawner's increase at zero, and a hit hurts again.
		UpgradeManager.instance.DequipAll();
		Engine.Run(1.1f);
		Assert.Equal(2, player.beatMeter);
		Assert.Equal(1f, player.GetDamageMult(), 3);
		Assert.Equal(Vector2.zero, spawner.collectRadIncrease);
		player.hurtBox.Damage(1, Vector2.zero, 0f, hitbox);
		Assert.Equal(Player.ActionState.Hurt, player.GetActState());
	}

	// In the menu, upgrades above the player's level are locked and buttons without an upgrade
	// hidden; a slot takes an upgrade and gives it back; closing saves each slot.
	[Fact]
	public void MenuFillsAndFreesASlotAndSavesIt()
	{
		// One orb reaches level 1, so Glass Cannon (unlock level 1) can be picked and Nice To
		// Meter You (level 2) is locked. A third button has no upgrade and is hidden.
		Scene.UpgradeManager(new[] { 1 }, 0,
			Scene.Upgrade<Upgrade>("Glass Cannon", 1),
			Scene.Upgrade<Upgrade>("Nice To Meter You", 2));
		SaveManager.Set("UpgradiumTest1", true);
		MenuObjectUpgrade menu = null;
		Scene.Menus((root, controller) => menu = Scene.UpgradeScreen(root, controller, new PermanentUpgradeInfo { name = "Health Up", unlockLevel = 1 }));
		UpgradeManager.CheckInstance();
		Step();

		MenuController.instance.GetUpgradeScreen().Initialize();
		Step();
		List<MenuObjectUpgradeButton> buttons = menu.panes[0].GetAllEquippableUpgrades();
		Assert.True(buttons[0].GetMenuButton().interactable);
		Assert.False(buttons[1].GetMenuButton().interactable);
		Assert.False(buttons[2].gameObject.activeSelf);
		Assert.False(menu.panes[1].GetAllButtons()[1].gameObject.activeSelf);
		// The first Return opens the slot, the second puts the focused Glass Cannon in it, and
		// Escape closes the menu and saves.
		Scene.MenuPress(KeyCode.Return);
		Assert.Equal(MenuObjectUpgrade.UpgradeMenuState.SelectingEquipsFromSlot, menu.GetState());
		Scene.MenuPress(KeyCode.Return);
		Scene.MenuPress(KeyCode.Escape);

		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(0, SaveManager.GetInt("UpgradeSlot_0"));
		Assert.Equal(UpgradeManager.EmptySlot, SaveManager.GetInt("UpgradeSlot_1"));
		Assert.Equal(UpgradeManager.EmptySlot, SaveManager.GetInt("UpgradeSlot_2"));
		Assert.True(UpgradeManager.instance.CheckEquipped("Glass Cannon"));

		// Reopened, the first button and slot 0 must share one upgrade object. J then empties that
		// slot.
		menu.Initialize();
		Step();
		Assert.Same(menu.panes[0].GetAllEquippableUpgrades()[0].GetAttachedEqiuppableUpgrade(),
			menu.panes[0].GetAllEquipSlots()[0].GetAttachedEqiuppableUpgrade());
		Scene.MenuPress(KeyCode.J);
		Scene.MenuPress(KeyCode.Escape);

		Assert.Equal(UpgradeManager.EmptySlot, SaveManager.GetInt("UpgradeSlot_0"));
		Assert.False(UpgradeManager.instance.CheckEquipped("Glass Cannon"));
	}

	// Orbs raise the level at each threshold and not past the last one; a reset clears both.
	[Fact]
	public void OrbsRaiseTheLevelOnlyAtEachThreshold()
	{
		// With thresholds 2 and 4 and 3 health a level, orbs 1 to 5 give levels 0, 1, 1, 2, 2. The
		// fifth orb passes no threshold, and 2 × 3 gives 6 bonus health.
		Scene.UpgradeManager(new[] { 2, 4 }, 3);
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

	// An orb in a scene with no level manager still takes its save key and, saved, shows as a ghost.
	[Fact]
	public void AnOrbWithoutALevelManagerTakesItsSaveKeyAndShowsItsGhost()
	{
		SaveManager.Set("Upgradium1", true);
		UpgradeOrb orb = new GameObject("Orb 1").AddComponent<UpgradeOrb>();
		// The save key is "Upgradium" plus orbID, here Upgradium1, even with no LevelManager.
		orb.orbID = 1;
		Step(2);
		Assert.Equal("Upgradium1", orb.GetUID());
		Assert.NotNull(orb.transform.Find("Upgradium Collected(Clone)"));
	}

	// A save without slots equips nothing (not upgrade 0); empty and unknown indexes stay empty.
	[Fact]
	public void OnlySavedSlotsWithKnownUpgradesAreEquipped()
	{
		Scene.UpgradeManager(new int[0], 0,
			Scene.Upgrade<Upgrade>("Glass Cannon"),
			Scene.Upgrade<Upgrade>("Energy Efficent"));
		// With no slot keys saved, the player's start must equip nothing rather than read a
		// missing key as index 0.
		Scene.Player(default, 32);
		Assert.Empty(UpgradeManager.instance.activeUpgrades);

		// With the manager gone, CheckInstance runs again after the slots below are saved.
		Object.DestroyImmediate(UpgradeManager.instance.gameObject);
		// Slot 0 is empty, slot 1 names index 7 though only two upgrades exist, and slot 2 names
		// index 1. Only Energy Efficent may be equipped.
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
		Scene.UpgradeManager(new int[0], 0,
			Scene.Upgrade<EnergyRadar>("Energy Radar", 0, r => r.collectionRadiusIncrease = new Vector2(2, 2)));
		SaveSlots(0);
		// The player starts before the spawner exists and EquipAll runs after it. The increase
		// must still be (2, 2), not (4, 4).
		Scene.Player(default, 32);
		BeatSpawner spawner = Scene.BeatSpawner(new Vector2(3, 3));
		UpgradeManager.instance.EquipAll();
		Assert.Equal(new Vector2(2, 2), spawner.collectRadIncrease);

		UpgradeManager.instance.DequipAll();
		// The new scene's spawner is a duplicate. BeatSpawner.instance stays the first one, and
		// the re-equip there leaves its increase at (2, 2).
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level 2");
		Step();
		Scene.BeatSpawner(new Vector2(3, 3));
		Scene.Player(default, 32);
		Step();
		Assert.Equal(new Vector2(2, 2), spawner.collectRadIncrease);
		Assert.Same(spawner, BeatSpawner.instance);
	}

	// After a level change the combo bonus starts from the new player's plain damage.
	[Fact]
	public void ComboFiendBonusStartsOverAfterALevelChange()
	{
		Scene.UpgradeManager(new int[0], 0, Scene.Upgrade<ComboFiend>("Combo Fiend"));
		SaveSlots(0);
		Player player = Scene.Player(default, 32);
		for (int i = 0; i < 25; i++) player.IncreaseCombo();
		Step(2);
		Assert.Equal(1.2f, player.GetDamageMult(), 3);

		UpgradeManager.instance.DequipAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level 2");
		Step();
		// The new player must start from a 1.0 multiplier, so 10 hits give 1.1 and not something
		// built on the earlier 1.2.
		player = Scene.Player(default, 32);
		Step(2);
		Assert.Equal(1f, player.GetDamageMult(), 3);
		for (int i = 0; i < 10; i++) player.IncreaseCombo();
		Step(2);
		Assert.Equal(1.1f, player.GetDamageMult(), 3);
	}
}
