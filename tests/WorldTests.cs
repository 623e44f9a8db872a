using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

class Vec2Tolerance : IEqualityComparer<Vector2>
{
	readonly float tolerance;
	public Vec2Tolerance(float tolerance) { this.tolerance = tolerance; }
	public bool Equals(Vector2 a, Vector2 b) { return Vector2.Distance(a, b) <= tolerance; }
	public int GetHashCode(Vector2 v) { return 0; }
}

public class WorldTests : GameTest
{
	static Vector2 Pos(Component c) { return c.transform.position; }
	static Vector2 Pos(GameObject go) { return go.transform.position; }

	// What the menu prefab holds for world objects: the interactable prompts (one "Interact" prompt
	// prefab) and the popups with the arcade score popup.
	static void WorldMenus(GameObject root, MenuController mc)
	{
		GameObject prompt = Engine.MakePrefab("Interact Popup");
		prompt.AddComponent<RectTransform>();
		prompt.AddComponent<Animator>();
		InteractablePopup popup = prompt.AddComponent<InteractablePopup>();
		popup.steamSprite = new Sprite { name = "Steam Y" };
		Scene.UI<UnityEngine.UI.Image>(prompt, "Prompt");
		mc.interactables = Scene.UI<InteractablePopupHolder>(mc.gameObject, "Interactables");
		mc.interactables.popupPrefabs = new[] { new InteractablePopupHolder.PopupPrefab { type = InteractablePopupHolder.PopupType.Interact, prefab = popup } };

		GameObject arcade = Engine.MakePrefab("Arcade PopUp");
		arcade.AddComponent<RectTransform>();
		arcade.AddComponent<EffectTrigger>();
		arcade.AddComponent<MenuPopUp>();
		Scene.UI<UnityEngine.UI.Text>(arcade, "Current Time");
		Scene.UI<UnityEngine.UI.Text>(arcade, "Current Score");
		mc.popups = Scene.Popups(root);
		mc.popups.popupPrefabs[3] = arcade;
	}

	// A platform running between two waypoints, each leg legTime long, stopped until a Switch starts it.
	static MovementSystem Platform(out GameObject platform, float legTime = 1, bool stopped = true)
	{
		GameObject a = new GameObject("Waypoint A"); a.transform.position = new Vector2(0, 3);
		GameObject b = new GameObject("Waypoint B"); b.transform.position = new Vector2(4, 3);
		GameObject sys = Scene.Inactive("Platform System");
		platform = Scene.Box("Platform", new Vector2(0, 3), new Vector2(2, 0.5f));
		platform.transform.SetParent(sys.transform);
		platform.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		MovementSystem ms = sys.AddComponent<MovementSystem>();
		ms.moveObjects = new Movable[] { platform.AddComponent<MovingPlatform>() };
		ms.movements = new[] { new Movement { waypoint = a.transform, time = legTime }, new Movement { waypoint = b.transform, time = legTime } };
		ms.stopped = stopped;
		sys.SetActive(true);
		return ms;
	}

	// A waypoint loop shorter than a second runs its return leg too: 0.3 s into a 0.5 s loop of two
	// 0.25 s legs the mover is on its way back from B.
	[Fact]
	public void AShortWaypointLoopRunsItsReturnLeg()
	{
		Platform(out GameObject mover, 0.25f, false);
		Engine.Run(0.3f);
		Assert.InRange(mover.transform.position.x, 2.5f, 4f);
	}

	// The player entering a Trigger turns its Switch on and the Switch runs the platform; leaving stops it.
	[Fact]
	public void TriggerTurnsItsSwitchOnAndTheSwitchRunsThePlatform()
	{
		Scene.Floor();
		Player player = Scene.Player(new Vector2(-6, 0.8f));
		MovementSystem ms = Platform(out GameObject platform);
		GameObject zone = Scene.Zone("Pressure Plate", new Vector2(8, 1), new Vector2(2, 2));
		Trigger trigger = zone.AddComponent<Trigger>();
		trigger.enabler = Trigger.TriggerEnabler.Player;
		trigger.type = Trigger.TriggerType.Repeat;
		Switch sw = zone.AddComponent<Switch>();
		sw.platforms = new[] { new Switch.PlatformTarget { platform = ms } };
		zone.SetActive(true);

		Engine.Run(0.5f);
		Assert.Equal(new Vector2(0, 3), Pos(platform));
		Assert.False(sw.isActive);

		player.transform.position = new Vector2(8, 0.8f);
		Step(3);
		Assert.True(sw.isActive);
		Assert.True(trigger.IsActive());
		Engine.Run(0.5f);
		Assert.InRange(platform.transform.position.x, 1f, 3f);

		player.transform.position = new Vector2(-6, 0.8f);
		Step(3);
		Assert.False(sw.isActive);
		float stoppedAt = platform.transform.position.x;
		Engine.Run(0.5f);
		Assert.Equal(stoppedAt, platform.transform.position.x);
	}

	// A PlayerFullHealth trigger goes off when the player leaves, though a crate passed through
	// while the player was inside.
	[Fact]
	public void AFullHealthTriggerGoesOffWhenThePlayerLeavesThoughACratePassedThrough()
	{
		Scene.Floor();
		Player player = Scene.Player(new Vector2(-6, 0.8f));
		GameObject zone = Scene.Zone("Plate", new Vector2(8, 1), new Vector2(2, 2));
		Trigger trigger = zone.AddComponent<Trigger>();
		trigger.enabler = Trigger.TriggerEnabler.PlayerFullHealth;
		trigger.type = Trigger.TriggerType.Repeat;
		Switch sw = zone.AddComponent<Switch>();
		zone.SetActive(true);
		Step(3);

		player.transform.position = new Vector2(8, 0.8f);
		Step(3);
		Assert.True(sw.isActive);
		GameObject crate = Scene.Box("Crate", new Vector2(8.5f, 0.4f), Vector2.one * 0.5f);
		crate.AddComponent<Rigidbody2D>();
		Step(3);
		crate.transform.position = new Vector2(20, 0.4f);
		player.transform.position = new Vector2(-6, 0.8f);
		Step(3);
		Assert.False(sw.isActive);
	}

	// A switch sent to a waypoint halts the platform there; switched off it returns to the first one.
	[Fact]
	public void SwitchWithWaypointsSendsThePlatformToThemAndBack()
	{
		MovementSystem ms = Platform(out GameObject platform);
		GameObject go = new GameObject("Lever");
		Switch sw = go.AddComponent<Switch>();
		sw.platforms = new[] { new Switch.PlatformTarget { platform = ms, onWaypoint = 1, offWaypoint = 0 } };
		Step();

		sw.FlipCurrentState();
		Engine.Run(2f);
		Assert.Equal(new Vector2(4, 3), Pos(platform));

		sw.FlipCurrentState();
		Engine.Run(2f);
		Assert.Equal(new Vector2(0, 3), Pos(platform));
	}

	// A wall sent left runs at its far speed while the player is more than farDist ahead of it.
	[Fact]
	public void AWallMovingLeftSpeedsUpWhileThePlayerIsFarAhead()
	{
		Scene.Floor();
		Scene.Player(new Vector2(-25, 0.81f));
		MovingWall wall = new GameObject("Wall").AddComponent<MovingWall>();
		wall.direction = new Vector2(-1, 0);
		Step();
		float x = wall.transform.position.x;
		Engine.Run(1f);
		Assert.InRange(x - wall.transform.position.x, 9f, 11f);
	}

	// A level with a checkpoint, a tracked crate and a tracked once-plate that raises a bridge, as its scene holds them.
	static Player CheckpointLevel(out Checkpoint checkpoint, out Hurtbox crate, out GameObject bridge)
	{
		Scene.Floor();
		new GameObject("LevelManager").AddComponent<LevelManager>();
		Player player = Scene.Player(new Vector2(-8, 0.8f));
		GameObject cp = Scene.Zone("Checkpoint", new Vector2(6, 1), new Vector2(2, 2));
		checkpoint = cp.AddComponent<Checkpoint>();
		checkpoint.coloredSprite = cp.AddComponent<SpriteRenderer>();
		checkpoint.deactivatePoints = new Checkpoint[0];
		checkpoint.OnSavedCBs = new UnityEvent();
		cp.SetActive(true);
		GameObject crateGo = Scene.Box("Crate", new Vector2(12, 0.5f), Vector2.one);
		crateGo.SetActive(false);
		crate = crateGo.AddComponent<Hurtbox>();
		crate.health = 3;
		crateGo.AddComponent<CheckpointTrackable>();
		crateGo.SetActive(true);
		GameObject plate = Scene.Zone("Plate", new Vector2(0, 1), new Vector2(2, 2));
		plate.AddComponent<Trigger>().enabler = Trigger.TriggerEnabler.Player;
		Lever(plate, out bridge);
		plate.AddComponent<CheckpointTrackable>();
		plate.SetActive(true);
		return player;
	}

	// Touching a checkpoint records it; after the death reload the player stands there and the crate is as it was saved.
	[Fact]
	public void CheckpointIsRestoredAfterTheDeathReload()
	{
		Checkpoint checkpoint = null;
		Hurtbox crate = null;
		Player player = null;
		GameObject bridge = null;
		SceneManager.sceneLoaded += (scene, mode) => player = CheckpointLevel(out checkpoint, out crate, out bridge);
		SceneManager.LoadScene("Factory 1");
		Step(3);
		crate.Damage(1);
		Step();
		player.transform.position = new Vector3(0, 0.8f, 0);
		Step(3);
		Assert.True(bridge.activeSelf);

		player.transform.position = new Vector3(6, 0.8f, 0);
		Step(3);
		Assert.Equal(checkpoint.ID, CheckpointManager.latestCheckpointID);
		Assert.Equal("Factory 1", CheckpointManager.levelName);
		Assert.Equal(Color.red, checkpoint.coloredSprite.color);

		crate.Damage(1);
		crate.transform.position = new Vector3(20, 0.5f, 0);
		player.transform.position = new Vector3(30, 0.8f, 0);
		Step(3);
		SceneManager.LoadScene("Factory 1");
		Step(3);

		Assert.Equal(new Vector2(6, 0.8f), Pos(player), new Vec2Tolerance(0.2f));
		Assert.Equal(2, crate.GetHealth());
		Assert.Equal(new Vector2(12, 0.5f), Pos(crate), new Vec2Tolerance(0.05f));
		Assert.True(bridge.activeSelf);
	}

	// A hazard respawn puts the player in the last spawn point reached, and resetOnRespawn plates start over.
	[Fact]
	public void HazardRespawnSendsThePlayerToTheLastSpawnPointAndResetsTriggers()
	{
		Scene.Floor();
		Player player = Scene.Player(new Vector2(-8, 0.8f));
		Scene.Room("Room", new Vector2(0, 5), new Vector2(60, 20), 5);
		CameraMovement cm = CameraRig();
		GameObject spawnGo = Scene.Zone("Spawn Point", new Vector2(-2, 2), new Vector2(2, 4));
		spawnGo.AddComponent<SpawnPoint>();
		spawnGo.SetActive(true);
		MovementSystem ms = Platform(out GameObject platform);
		GameObject zone = Scene.Zone("Plate", new Vector2(8, 1), new Vector2(2, 2));
		Trigger trigger = zone.AddComponent<Trigger>();
		trigger.enabler = Trigger.TriggerEnabler.Player;
		trigger.type = Trigger.TriggerType.Once;
		trigger.resetOnRespawn = true;
		Switch sw = zone.AddComponent<Switch>();
		sw.platforms = new[] { new Switch.PlatformTarget { platform = ms } };
		zone.SetActive(true);
		Step(2);

		player.transform.position = new Vector3(-2, 0.8f, 0);
		Step(2);
		player.transform.position = new Vector3(8, 0.8f, 0);
		Step(2);
		player.transform.position = new Vector3(14, 0.8f, 0);
		Step(2);
		Assert.True(sw.isActive);

		CheckpointManager.Instance.RespawnPlayer();
		Step(3);
		Assert.Equal(new Vector2(-2, 1), Pos(player), new Vec2Tolerance(0.3f));
		Assert.InRange(cm.transform.position.x, -2 - 8.9f, -2 + 8.9f);
		Assert.False(sw.isActive);
		Assert.False(trigger.IsActive());
		float stoppedAt = platform.transform.position.x;
		Engine.Run(0.3f);
		Assert.Equal(stoppedAt, platform.transform.position.x);

		player.transform.position = new Vector3(8, 0.8f, 0);
		Step(3);
		Assert.True(sw.isActive);
	}

	static Switch Lever(GameObject go, out GameObject bridge)
	{
		bridge = Scene.Inactive("Bridge");
		Switch sw = go.AddComponent<Switch>();
		sw.activeWhenOn = new[] { bridge };
		return sw;
	}

	// In range the prompt turns activatable; the interact button flips the Switch once.
	[Fact]
	public void InteractButtonInRangeFlipsTheSwitchAndDrivesThePrompt()
	{
		Scene.Menus(WorldMenus);
		Scene.Floor();
		Player player = Scene.Player(new Vector2(-6, 0.8f));
		GameObject leverGo = Scene.Inactive("Lever", new Vector2(4, 1));
		Interactable lever = leverGo.AddComponent<Interactable>();
		lever.prefabType = InteractablePopupHolder.PopupType.Interact;
		lever.activationDistance = 2;
		Switch sw = Lever(leverGo, out GameObject bridge);
		leverGo.SetActive(true);
		Step(5);

		InteractablePopup popup = lever.GetSpawnedPopup();
		Assert.Same(leverGo, popup.GetOwner());
		Assert.Same(MenuController.instance.interactables.transform, popup.transform.parent);
		Assert.Equal("Steam Y", popup.GetComponentInChildren<UnityEngine.UI.Image>(true).sprite.name);
		Assert.False(popup.GetAnim().GetBool("Activatable"));
		Scene.Press(KeyCode.J);
		Assert.False(sw.isActive);

		player.transform.position = new Vector3(3.5f, 0.8f, 0);
		Step(3);
		Assert.True(popup.GetAnim().GetBool("Activatable"));
		Assert.Same(lever, Interactable.currentlyOverridingInput);
		Scene.Press(KeyCode.J);
		Step(2);
		Assert.True(sw.isActive);
		Assert.True(bridge.activeSelf);
		Assert.False(popup.GetAnim().GetBool("Interactable"));
		Scene.Press(KeyCode.J);
		Step(2);
		Assert.True(sw.isActive);

		player.transform.position = new Vector3(-6, 0.8f, 0);
		Step(3);
		Assert.False(popup.GetAnim().GetBool("Activatable"));
		Assert.Null(Interactable.currentlyOverridingInput);

		MenuController.instance.interactables.ClearAllPopups();
		Step();
		Assert.True(popup == null);
	}

	// The upgrade station opens the upgrade screen for a levelled player who has seen the tutorial.
	[Fact]
	public void UpgradeStationOpensTheUpgradeScreen()
	{
		Scene.UpgradeManager(new[] { 1 }, 0, Scene.Upgrade<Upgrade>("Glass Cannon"));
		SaveManager.Set("UpgradiumTest1", true);
		SaveManager.Set("tutorial Upgrades", true);
		MenuObjectUpgrade menu = null;
		Scene.Menus((root, mc) => { menu = Scene.UpgradeScreen(root, mc); WorldMenus(root, mc); });
		Scene.Floor();
		Player player = Scene.Player(new Vector2(-6, 0.8f));
		GameObject station = Scene.Inactive("Upgrade Station", new Vector2(4, 1));
		CheckpointInteractable ci = station.AddComponent<CheckpointInteractable>();
		ci.prefabType = InteractablePopupHolder.PopupType.Interact;
		ci.activationDistance = 2;
		ci.activateOnce = false;
		station.SetActive(true);
		Step(5);
		Assert.Equal(1, UpgradeManager.playerLevel);
		Assert.False(menu.gameObject.activeSelf);

		player.transform.position = new Vector3(3.5f, 0.8f, 0);
		Step(3);
		Scene.Press(KeyCode.J);
		Assert.True(menu.gameObject.activeSelf);
	}

	// A power core in the receiver's zone is drawn in and flips the receiver's Switch once.
	[Fact]
	public void PowerCorePulledIntoItsReceiverFlipsTheSwitch()
	{
		Scene.Floor();
		Scene.Player(new Vector2(-8, 0.8f));
		GameObject receiverGo = Scene.Zone("Receiver", new Vector2(3, 2), new Vector2(3, 3));
		PowerCoreReceiver receiver = receiverGo.AddComponent<PowerCoreReceiver>();
		receiver.drawInSpeed = 4f;
		receiver.activateSwitchOnce = false;
		Switch sw = receiverGo.AddComponent<Switch>();
		GameObject door = new GameObject("Door");
		sw.activeWhenOff = new[] { door };
		receiverGo.SetActive(true);

		GameObject coreGo = Scene.Inactive("Power Core", new Vector2(4, 3));
		coreGo.AddComponent<Rigidbody2D>();
		coreGo.AddComponent<CircleCollider2D>().radius = 0.4f;
		PowerCore core = coreGo.AddComponent<PowerCore>();
		coreGo.SetActive(true);

		Engine.Run(1.5f);
		Assert.Equal(new Vector2(3, 2), Pos(core));
		Assert.Equal(PowerCoreReceiver.ReceiverState.Activated, receiver.receiverState);
		Assert.True(sw.isActive);
		Assert.False(door.activeSelf);
		core.transform.position = new Vector2(3.5f, 2);
		Engine.Run(1f);
		Assert.Equal(PowerCoreReceiver.ReceiverState.Activated, receiver.receiverState);
		Assert.Equal(new Vector2(3.5f, 2), Pos(core));
		Assert.True(sw.isActive);
	}

	// A goo manager with sticky wall, ground and ceiling tiles (GooBorder triggers) and a tilemap wall at x 5..6, y 0..6.
	static GameObject GooLevel()
	{
		GameObject tiles = new GameObject("Level Tilemap");
		STETilemap map = tiles.AddComponent<STETilemap>();
		for (int y = 0; y < 6; y++)
			map.SetTile(5, y, new Tile { collData = new TileColliderData { type = eTileCollider.Full } });
		GameObject wall = Scene.Box("Chunk 0", new Vector2(5.5f, 3), new Vector2(1, 6));
		wall.transform.SetParent(tiles.transform, true);

		GameObject managerGo = Scene.Inactive("GooManager");
		GooManager manager = managerGo.AddComponent<GooManager>();
		manager.gooSettings.Add(new GooManager.GooSettings
		{
			name = "Sticky",
			gooType = Goo.GooType.Sticky,
			splatPrefabs = new GooManager.SplatPrefabs { ground = TilePrefab("Sticky Ground"), ceiling = TilePrefab("Sticky Ceiling"), leftWall = TilePrefab("Sticky Left Wall"), rightWall = TilePrefab("Sticky Right Wall") },
		});
		managerGo.SetActive(true);
		return wall;
	}

	static GameObject TilePrefab(string name)
	{
		GameObject go = Engine.MakePrefab(name);
		go.layer = LayerMask.NameToLayer("GooBorder");
		BoxCollider2D col = go.AddComponent<BoxCollider2D>();
		col.size = new Vector2(0.9f, 0.9f);
		col.isTrigger = true;
		go.AddComponent<GooTile>();
		return go;
	}

	static GooChunk Blob(Vector2 pos, Vector2 vel, int spread, float lifeTime = 0)
	{
		GameObject go = Scene.Inactive("Sticky Blob", pos);
		go.layer = LayerMask.NameToLayer("Goo");
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		rb.velocity = vel;
		rb.gravityScale = 0;
		go.AddComponent<CircleCollider2D>().radius = 0.3f;
		go.AddComponent<PhysObject>().maxVel = 20;
		GooChunk chunk = go.AddComponent<GooChunk>();
		chunk.gooType = Goo.GooType.Sticky;
		chunk.gooSpread = spread;
		chunk.lifeTime = lifeTime;
		go.SetActive(true);
		return chunk;
	}

	static GooTile[] Tiles() { return Object.FindObjectsOfType<GooTile>(); }

	// A goo blob hitting a wall spreads right-wall tiles up and down it and is gone; the cleaner removes tiles.
	[Fact]
	public void GooBlobHittingAWallSpreadsTilesAlongItAndTheCleanerRemovesThem()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		GooLevel();
		GooChunk blob = Blob(new Vector2(2, 3.2f), new Vector2(12, 0), 2);
		Engine.Run(0.5f);

		Assert.True(blob == null);
		GooTile[] tiles = Tiles();
		Assert.Equal(new[] { 1.5f, 2.5f, 3.5f, 4.5f, 5.5f }, tiles.Select(t => t.transform.position.y).OrderBy(y => y).ToArray());
		Assert.All(tiles, t => Assert.Equal(5.5f, t.transform.position.x));
		Assert.All(tiles, t => Assert.Equal(3, t.GetGooID()));
		GooSplat splat = tiles[0].GetSplatHolder();
		Assert.All(tiles, t => Assert.Same(splat, t.GetSplatHolder()));

		GameObject cleaner = Scene.Zone("Cleaner", new Vector2(5.5f, 5), new Vector2(0.5f, 2));
		cleaner.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		cleaner.AddComponent<GooCleaner>();
		cleaner.SetActive(true);
		Step(3);
		Assert.Equal(new[] { 1.5f, 2.5f, 3.5f }, Tiles().Select(t => t.transform.position.y).OrderBy(y => y).ToArray());
	}

	// Goo with a lifetime goes away with its splat holder; a second blob overwrites the first splat's tiles.
	[Fact]
	public void GooExpiresAfterItsLifetimeAndNewGooOverwritesOldGoo()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		GooLevel();
		Blob(new Vector2(2, 3.2f), new Vector2(12, 0), 1);
		Engine.Run(0.5f);
		GooSplat first = Tiles()[0].GetSplatHolder();

		Blob(new Vector2(2, 2.2f), new Vector2(12, 0), 1, 1f);
		Engine.Run(0.5f);
		GooTile[] tiles = Tiles();
		Assert.Equal(new[] { 1.5f, 2.5f, 3.5f, 4.5f }, tiles.Select(t => t.transform.position.y).OrderBy(y => y).ToArray());
		Assert.Equal(new[] { 4.5f }, tiles.Where(t => t.GetSplatHolder() == first).Select(t => t.transform.position.y).ToArray());

		Engine.Run(1f);
		Assert.Equal(new[] { 4.5f }, Tiles().Select(t => t.transform.position.y).ToArray());
		Assert.Same(first, Assert.Single(Object.FindObjectsOfType<GooSplat>()));
	}

	static PhysObject Body(string name, Vector2 pos, Vector2 vel, float gravity)
	{
		GameObject go = Scene.Box(name, pos, new Vector2(0.5f, 0.5f));
		go.SetActive(false);
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		rb.gravityScale = gravity;
		rb.velocity = vel;
		PhysObject body = go.AddComponent<PhysObject>();
		go.SetActive(true);
		return body;
	}

	// A kinetic swallowing blob floating at (0, 5).
	static GooBlock KineticBlob(int attacksToFree = 0, float attacksReset = 0)
	{
		GameObject blob = Scene.Inactive("Swallowing Blob", new Vector2(0, 5));
		blob.AddComponent<Rigidbody2D>().gravityScale = 0;
		blob.AddComponent<PhysObject>();
		GameObject goo = Scene.Child(blob, "Goo");
		BoxCollider2D trap = goo.AddComponent<BoxCollider2D>();
		trap.size = new Vector2(2, 2);
		trap.isTrigger = true;
		GooBlock block = goo.AddComponent<GooBlock>();
		block.gooType = Goo.GooType.Swallowing;
		block.blockType = GooBlock.BlockType.Kinetic;
		block.downForce = 4;
		block.numberOfAttacksToFree = attacksToFree;
		block.timeUntilAttacksReset = attacksReset;
		blob.SetActive(true);
		return block;
	}

	// A kinetic swallowing blob catches a crate, pulls it to its centre and holds it there;
	// an anchor passes through.
	[Fact]
	public void SwallowingGooBlockTrapsWhatEntersIt()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		GooLevel();
		Transform goo = KineticBlob().transform;
		PhysObject crate = Body("Crate", new Vector2(-3, 5), new Vector2(4, 0), 0);
		PhysObject anchor = Body("Anchor", new Vector2(3, 5), new Vector2(-4, 0), 0);
		anchor.tag = "Anchor";

		Engine.Run(1.5f);
		Assert.Same(goo, crate.transform.parent);
		Assert.Equal(new Vector2(0, 5), Pos(crate));
		Assert.Null(anchor.transform.parent);
		Assert.True(anchor.transform.position.x < -2f);
		Engine.Run(0.5f);
		Assert.Equal(new Vector2(0, 5), Pos(crate));
	}

	// A player caught in a kinetic blob attacks its way out: attacks too far apart don't add
	// up, three in a row free it, and the blob doesn't take it back while it falls out.
	[Fact]
	public void ACaughtPlayerAttacksItsWayOutOfAKineticBlob()
	{
		GooLevel();
		new GameObject("LevelManager").AddComponent<LevelManager>();
		Player player = PlayerTests.Agent(new Vector2(0, 5));
		Transform goo = KineticBlob(3, 0.5f).transform;
		Step(20);
		Assert.Same(goo, player.transform.parent);

		for (int i = 0; i < 3; i++)
		{
			Scene.Press(KeyCode.K);
			Assert.True(player.CheckActState(Player.ActionState.Attacking));
			player.EndAttack();
			Engine.Run(0.6f);
		}
		Assert.Same(goo, player.transform.parent);
		Assert.Equal(new Vector2(0, 5), Pos(player));

		for (int i = 0; i < 3; i++)
		{
			Scene.Press(KeyCode.K);
			Step(2);
			player.EndAttack();
			Step(2);
		}
		Assert.Null(player.transform.parent);
		Engine.Run(1f);
		Assert.Null(player.transform.parent);
		Assert.True(player.transform.position.y < 3f);
	}

	// Two goo blobs at rest side by side link up, and a bridge is drawn across the gap.
	[Fact]
	public void RestingGooBlobsSideBySideAreBridged()
	{
		GooBlender left = Blender(new Vector2(0, 5)), right = Blender(new Vector2(1, 5));
		Step(120);
		Assert.Equal(new[] { right }, left.goosConnected);
		SpriteRenderer bridge = Assert.Single(GameObject.Find("_CoreHolder").GetComponentsInChildren<SpriteRenderer>());
		Assert.Equal(new Vector2(0.5f, 5), (Vector2)bridge.transform.position);
		Assert.Equal(1f, bridge.transform.localScale.x, 3);
		Assert.True(bridge.color.a > 0.3f);

		// After a reload, blobs lying on a ledge (a plain collider) are bridged from the new pool,
		// and a closed 2x2 square gets one core, listed once by each member.
		SceneManager.LoadScene("Goo");
		Step();
		Scene.Box("Ledge", new Vector2(0.5f, 4.2f), new Vector2(4, 0.5f));
		GooBlender a = Blender(new Vector2(0, 5)), b = Blender(new Vector2(1, 5)), c = Blender(new Vector2(0, 6)), d = Blender(new Vector2(1, 6));
		Step(180);
		Assert.Contains(b, a.goosConnected);
		Assert.Equal(5, GameObject.Find("_CoreHolder").GetComponentsInChildren<SpriteRenderer>().Length);
		foreach (GooBlender g in new[] { a, b, c, d })
			Assert.Single(g.centralConnections);
	}

	static GooBlender Blender(Vector2 pos)
	{
		GameObject go = Scene.Inactive("Goo Blender", pos);
		go.AddComponent<SpriteRenderer>().color = Color.green;
		go.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
		go.AddComponent<Rigidbody2D>();
		GooBlender blender = go.AddComponent<GooBlender>();
		go.SetActive(true);
		return blender;
	}

	// An acid pool (pivot on its surface) sinks and dissolves an acidic goo block that falls into it.
	[Fact]
	public void AcidPoolDissolvesAnAcidicBlock()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		GooLevel();
		GameObject pool = Scene.Box("Acid Pool", new Vector2(0, 2), new Vector2(4, 2));
		pool.SetActive(false);
		pool.GetComponent<BoxCollider2D>().offset = new Vector2(0, -1);
		pool.GetComponent<BoxCollider2D>().isTrigger = true;
		GooBlock acid = pool.AddComponent<GooBlock>();
		acid.gooType = Goo.GooType.Acidic;
		acid.dissolveSpeed = 0.05f;
		pool.SetActive(true);
		PhysObject crate = Body("Acid Crate", new Vector2(0, 4), Vector2.zero, 1);
		crate.gameObject.SetActive(false);
		crate.GetComponent<BoxCollider2D>().edgeRadius = 0.1f;
		GameObject inner = Scene.Child(crate.gameObject, "Goo");
		inner.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
		inner.AddComponent<GooBlock>().gooType = Goo.GooType.Acidic;
		crate.gameObject.SetActive(true);

		Engine.Run(1f);
		Assert.False(crate == null);
		Assert.True(crate.transform.position.y < 1.5f);
		Engine.Run(2f);
		Assert.True(crate == null);
	}

	// Acid blobs tint an acid pool for their lifetime; then it takes back its own colour.
	[Fact]
	public void AcidBlobsTintAnAcidPoolUntilTheyWearOff()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		GooLevel();
		GameObject pool = Scene.Zone("Acid Pool", new Vector2(0, 2), new Vector2(4, 2));
		SpriteRenderer sprite = pool.AddComponent<SpriteRenderer>();
		sprite.color = Color.green;
		GooBlock acid = pool.AddComponent<GooBlock>();
		acid.gooType = Goo.GooType.Acidic;
		acid.targetColor = Color.yellow;
		pool.SetActive(true);
		Blob(new Vector2(-1, 4), new Vector2(0, -8), 0, 1f).gooType = Goo.GooType.Acidic;
		Blob(new Vector2(1, 4), new Vector2(0, -8), 0, 1f).gooType = Goo.GooType.Acidic;

		Engine.Run(0.5f);
		Assert.Equal(Color.yellow, sprite.color);
		Engine.Run(1f);
		Assert.Equal(Color.green, sprite.color);
	}

	// A goo manager with slippery ground tiles and one block size, over a tilemap floor whose top is at y = 0.
	static void SlipperyLevel()
	{
		GameObject tiles = new GameObject("Level Tilemap");
		STETilemap map = tiles.AddComponent<STETilemap>();
		for (int x = -20; x < 20; x++)
			map.SetTile(x, -1, new Tile { collData = new TileColliderData { type = eTileCollider.Full } });
		Scene.Floor(40).transform.SetParent(tiles.transform, true);

		GameObject managerGo = Scene.Inactive("GooManager");
		GooManager manager = managerGo.AddComponent<GooManager>();
		manager.gooSettings.Add(new GooManager.GooSettings
		{
			name = "Slippery",
			gooType = Goo.GooType.Slippery,
			splatPrefabs = new GooManager.SplatPrefabs { ground = TilePrefab("Slippery Ground") },
		});
		manager.slipperySizePrefabs = new[] { Engine.MakePrefab("Slippery Block") };
		managerGo.SetActive(true);
	}

	// A slippery goo block of size one: a half-unit body on the PhysObject layer.
	static GooBlock SlipperyBlock(Vector2 pos, Vector2 vel)
	{
		PhysObject body = Body("Slippery Block", pos, vel, 1);
		body.gameObject.layer = LayerMask.NameToLayer("PhysObject");
		GooBlock block = body.gameObject.AddComponent<GooBlock>();
		block.gooType = Goo.GooType.Slippery;
		return block;
	}

	// A slippery block lays goo in the cell under it where it starts, and one dropped from the
	// air lays its goo, all in one splat, where it lands and slides.
	[Fact]
	public void SlipperyBlocksLayGooInTheCellsUnderThem()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		SlipperyLevel();
		SlipperyBlock(new Vector2(2.7f, 0.25f), Vector2.zero);
		SlipperyBlock(new Vector2(6, 3), new Vector2(3, 0));

		Engine.Run(1.5f);
		GooTile[] tiles = Tiles();
		Assert.Equal(new[] { new Vector2(2.5f, -0.5f) }, tiles.Select(Pos).Where(p => p.x < 5));
		GooTile[] slid = tiles.Where(t => t.transform.position.x > 5).ToArray();
		Assert.True(slid.Length > 2);
		Assert.NotNull(slid[0].GetSplatHolder());
		Assert.All(slid, t => Assert.Same(slid[0].GetSplatHolder(), t.GetSplatHolder()));
	}

	// Two slippery blocks whose sizes add up past the largest block both stay, on the floor.
	[Fact]
	public void SlipperyBlocksTooBigToMergeBothStay()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		SlipperyLevel();
		GooBlock fast = SlipperyBlock(new Vector2(0, 0.25f), new Vector2(3, 0));
		GooBlock still = SlipperyBlock(new Vector2(2, 0.25f), Vector2.zero);

		Engine.Run(1f);
		Assert.True(still.gameObject.activeSelf);
		Assert.True(fast.gameObject.activeSelf);
		Assert.True(fast.transform.position.y > 0 && still.transform.position.y > 0);
	}

	// A goo platform takes the blob whole: its cover for the goo shows for the blob's lifetime.
	[Fact]
	public void GooPlatformTakesTheBlobWhole()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		GooLevel();
		GameObject plat = Scene.Box("Goo Platform", new Vector2(2, 0), new Vector2(4, 1));
		plat.SetActive(false);
		GameObject cover = Scene.Child(plat, "Sticky Cover");
		cover.SetActive(false);
		GooPlat gooPlat = plat.AddComponent<GooPlat>();
		gooPlat.covers = new[] { new GooPlat.GooCover { gooType = Goo.GooType.Sticky, cover = cover } };
		plat.SetActive(true);

		Blob(new Vector2(2, 2), new Vector2(0, -8), 2, 1f);
		Engine.Run(0.5f);
		Assert.True(cover.activeSelf);
		Assert.Empty(Tiles());
		Engine.Run(1f);
		Assert.False(cover.activeSelf);
	}

	// A blob hitting a no-goo wall is gone without spreading goo or bursting.
	[Fact]
	public void GooBlobOnANoGooWallSpreadsNothing()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		GameObject wall = GooLevel();
		wall.tag = "NoGoo";
		GooChunk blob = Blob(new Vector2(2, 3.2f), new Vector2(12, 0), 2);
		blob.deathParticle = Engine.MakePrefab("Goo Burst");
		Engine.Run(0.5f);

		Assert.True(blob == null);
		Assert.Empty(Tiles());
		Assert.Null(GameObject.Find("Goo Burst(Clone)"));
	}

	// A slow sideways touch of a one-way platform makes no splat, and the blob thrown on at the
	// wall afterwards still spreads wall goo from the cell it hit.
	[Fact]
	public void ASlowOneWayTouchLeavesTheNextSplatOnTheWallItHits()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		GooLevel();
		Scene.Box("One-Way Platform", new Vector2(1, -0.25f), new Vector2(2, 0.5f)).tag = "OneWay";
		GooChunk blob = Blob(new Vector2(1, 0.6f), new Vector2(0.9f, -0.3f), 2);
		Step(3);
		Assert.Empty(Tiles());

		blob.GetComponent<Rigidbody2D>().velocity = new Vector2(12, 0);
		Engine.Run(0.5f);
		GooTile[] tiles = Tiles();
		Assert.Equal(new[] { 0.5f, 1.5f, 2.5f }, tiles.Select(t => t.transform.position.y).OrderBy(y => y).ToArray());
		Assert.All(tiles, t => Assert.Equal(3, t.GetGooID()));
	}

	static CameraMovement CameraRig()
	{
		Camera cam = Scene.MainCamera(5);
		CameraMovement cm = cam.gameObject.AddComponent<CameraMovement>();
		cm.cameraHorInsideBound = 0.05f;
		cm.cameraHorOutsideBound = 0.2f;
		cm.cameraHorPushbackBound = 0.1f;
		cm.cameraVerInsideBound = 0.2f;
		cm.cameraVerOutsideBound = 0.5f;
		return cm;
	}

	// The camera follows the player inside a room, and a Transition eases it into the next room.
	[Fact]
	public void CameraFollowsThePlayerInItsRoomAndEasesIntoTheNext()
	{
		Scene.Floor(200);
		Player player = Scene.Player(new Vector2(-10, 0.8f));
		Room first = Scene.Room("Room 1", new Vector2(0, 5), new Vector2(40, 20), 5);
		Room second = Scene.Room("Room 2", new Vector2(40, 5), new Vector2(40, 20), 7);
		GameObject door = Scene.Zone("Transition", new Vector2(21, 2), new Vector2(1, 4));
		door.AddComponent<Transition>().roomToBeTransitioned = second;
		door.SetActive(true);
		CameraMovement cm = CameraRig();
		Step(2);
		Assert.Same(first, cm.GetCurrentRoom());
		float startX = cm.transform.position.x;

		for (int i = 0; i < 120; i++)
		{
			player.transform.position += new Vector3(0.1f, 0, 0);
			Step();
		}
		Assert.True(cm.transform.position.x > startX + 3f);
		Assert.True(cm.transform.position.x <= 20 - 5 * 16f / 9f + 0.01f);

		player.transform.position = new Vector3(21, 0.8f, 0);
		Step(2);
		Assert.True(cm.IsOnATransition());
		Engine.Run(3f);
		Assert.False(cm.IsOnATransition());
		Assert.Same(second, cm.GetCurrentRoom());
		Assert.InRange(Camera.main.orthographicSize, 6.9f, 7.1f);
		Assert.True(cm.transform.position.x >= 20 + 7 * 16f / 9f - 0.1f);
	}

	// A shake zone shakes the camera around its rest point while the player is inside, and stops on exit.
	[Fact]
	public void ShakeZoneShakesTheCameraWhileThePlayerIsInside()
	{
		Scene.Floor(200);
		Player player = Scene.Player(new Vector2(0, 0.8f));
		Scene.Room("Room", new Vector2(0, 5), new Vector2(40, 20), 5);
		CameraMovement cm = CameraRig();
		CameraShakeAsset shake = ScriptableObject.CreateInstance<CameraShakeAsset>();
		shake.calmDurationX = 0.05f; shake.shakeDurationX = 0.5f; shake.frequencyX = 20; shake.amplitudeX = 0.5f;
		shake.calmDurationY = 0.05f; shake.shakeDurationY = 0.5f; shake.frequencyY = 20; shake.amplitudeY = 0.5f;
		GameObject zone = Scene.Zone("Shake Zone", new Vector2(6, 1), new Vector2(2, 4));
		zone.AddComponent<TriggerCameraShake>().cameraAsset = shake;
		zone.SetActive(true);
		Step(5);
		Vector3 rest = cm.transform.position;

		player.transform.position = new Vector3(6, 0.8f, 0);
		Step();
		Assert.Same(shake, cm.GetLoadedAsset());
		List<float> offsets = new List<float>();
		for (int i = 0; i < 20; i++)
		{
			Step();
			offsets.Add(Vector2.Distance(cm.transform.position, rest));
		}
		Assert.Contains(offsets, d => d > 0.01f);
		Assert.All(offsets, d => Assert.True(d < 3f));

		player.transform.position = new Vector3(0, 0.8f, 0);
		Step(3);
		Assert.Null(cm.GetLoadedAsset());
	}

	// A rail takes the camera over once its trigger is on, runs its points with their events and hands back.
	[Fact]
	public void CameraRailRunsItsPointsAndHandsTheCameraBack()
	{
		Scene.Floor(200);
		Player player = Scene.Player(new Vector2(-10, 0.8f));
		Room room = Scene.Room("Room", new Vector2(0, 5), new Vector2(80, 20), 5);
		CameraMovement cm = CameraRig();
		GameObject zone = Scene.Zone("Rail Start", new Vector2(-4, 1), new Vector2(2, 4));
		Trigger trigger = zone.AddComponent<Trigger>();
		trigger.enabler = Trigger.TriggerEnabler.Player;
		zone.AddComponent<Switch>();
		zone.SetActive(true);

		List<string> reached = new List<string>();
		RailControlPoint Point(string name, Vector2 pos, float size)
		{
			GameObject p = new GameObject(name);
			p.transform.position = pos;
			RailControlPoint rp = p.AddComponent<RailControlPoint>();
			rp.orthoSize = size;
			rp.speed = 0.5f;
			UnityEvent ev = new UnityEvent();
			ev.AddListener(() => reached.Add(name));
			rp.onEnterCB = new[] { ev };
			return rp;
		}
		GameObject railGo = Scene.Inactive("Rail");
		CameraRailSystem rail = railGo.AddComponent<CameraRailSystem>();
		rail.activator = trigger;
		rail.startingRoom = room;
		rail.endingRoom = room;
		rail.controlPoints = new[] { Point("P0", new Vector2(-4, 5), 5), Point("P1", new Vector2(6, 5), 6), Point("P2", new Vector2(16, 5), 5) };
		rail.startCallbacks = new UnityEvent[0];
		float endX = float.NaN;
		UnityEvent end = new UnityEvent();
		end.AddListener(() => endX = Camera.main.transform.position.x);
		rail.endCallbacks = new[] { end };
		railGo.SetActive(true);
		Step(3);

		player.transform.position = new Vector3(-4, 0.8f, 0);
		Step(2);
		Assert.True(CameraMovement.lockUpdate);
		Engine.Run(2f);
		Assert.Equal(new[] { "P0", "P1", "P2" }, reached);
		Assert.False(CameraMovement.lockUpdate);
		Assert.Equal(16f, endX, 2);
	}

	// A looping background away from the origin wraps its sprites around its own position.
	[Fact]
	public void LoopingBackgroundWrapsAroundItsOwnPosition()
	{
		GameObject go = Scene.Inactive("Skyline", new Vector2(50, 0));
		LoopingBackground loop = go.AddComponent<LoopingBackground>();
		loop.movingSpeed = 4;
		loop.scrollingBackgrounds = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++)
		{
			loop.scrollingBackgrounds[i] = Scene.Add<SpriteRenderer>(go, "Sky " + i);
			loop.scrollingBackgrounds[i].sprite = new Sprite { bounds = new Bounds(Vector3.zero, new Vector3(4, 4, 0)) };
		}
		go.SetActive(true);
		Engine.Run(5f);
		Assert.All(loop.scrollingBackgrounds, s => Assert.InRange(s.transform.position.x, 45.9f, 58.1f));
	}

	// A cull zone keeps its contents off until the player is inside its active bounds, and off again after.
	[Fact]
	public void CullZoneSwitchesItsContentsAroundThePlayer()
	{
		Scene.Floor(200);
		Player player = Scene.Player(new Vector2(-30, 0.8f));
		GameObject turret = new GameObject("Turret");
		GameObject zoneGo = Scene.Inactive("Cull Zone", new Vector2(10, 0));
		CullZone zone = zoneGo.AddComponent<CullZone>();
		zone.activeBounds = new Bounds(Vector3.zero, new Vector3(20, 20, 100));
		zone.cullBounds = new Bounds(Vector3.zero, new Vector3(10, 10, 100));
		zone.contents = new List<GameObject> { turret };
		zoneGo.SetActive(true);
		Step(2);
		Assert.False(turret.activeSelf);

		player.transform.position = new Vector3(8, 0.8f, 0);
		Step(12);
		Assert.True(turret.activeSelf);

		player.transform.position = new Vector3(-30, 0.8f, 0);
		Step(12);
		Assert.False(turret.activeSelf);
	}

	static EffectTrigger.Effect Effect(string name, GameObject prefab, string sound)
	{
		return new EffectTrigger.Effect { name = name, particlePrefab = prefab, soundToPlay = sound, volume = 1, pitch = 1, UI_Effect = true, outerBounds = Vector2.one };
	}

	static string[] PlayingClips()
	{
		return Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
	}

	// EffectTrigger spawns the named effect and plays its sound; inside an override zone the zone's effect plays instead.
	[Fact]
	public void EffectTriggerPlaysNamedEffectsAndAnOverrideZoneSwapsThem()
	{
		Scene.MainCamera(5);
		Scene.Floor(200);
		GameObject crate = Scene.Box("Crate", new Vector2(-6, 0.5f), Vector2.one);
		crate.SetActive(false);
		crate.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		EffectTrigger effects = crate.AddComponent<EffectTrigger>();
		effects.effects = new[] { Effect("Land", Engine.MakePrefab("Dust"), "land") };
		crate.SetActive(true);

		GameObject zone = Scene.Zone("Sewer Zone", new Vector2(6, 1), new Vector2(4, 4));
		OverrideEffectTrigger over = zone.AddComponent<OverrideEffectTrigger>();
		EffectTrigger.Effect splash = Effect("Land", Engine.MakePrefab("Splash"), "splash");
		over.overrideEffects = new List<OverrideEffectTrigger.OverwritableTrigger> { new OverrideEffectTrigger.OverwritableTrigger { name = splash.name, particlePrefab = splash.particlePrefab, soundToPlay = splash.soundToPlay, volume = 1, pitch = 1, UI_Effect = true } };
		zone.SetActive(true);
		Step(2);

		GameObject dust = effects.PlayEffect("Land");
		Assert.Equal("Dust(Clone)", dust.name);
		Assert.Equal(new Vector2(-6, 0.5f), (Vector2)dust.transform.position);
		Assert.Contains("land", PlayingClips());

		crate.transform.position = new Vector2(6, 0.5f);
		Step(2);
		Assert.Equal("Splash(Clone)", effects.PlayEffect("Land").name);
		Assert.Contains("splash", PlayingClips());

		crate.transform.position = new Vector2(-6, 0.5f);
		Engine.Run(0.5f);
		Assert.Equal("Dust(Clone)", effects.PlayEffect("Land").name);
		Assert.Null(effects.PlayEffect("Unknown"));

		// A trigger without the zone's effect passing through leaves the next one its override.
		GameObject barrel = Scene.Box("Barrel", new Vector2(-3, 0.5f), Vector2.one);
		barrel.SetActive(false);
		barrel.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		barrel.AddComponent<EffectTrigger>().effects = new[] { Effect("Hit", Engine.MakePrefab("Sparks"), "hit") };
		barrel.SetActive(true);
		barrel.transform.position = new Vector2(6, 0.5f);
		Step(2);
		barrel.transform.position = new Vector2(-3, 0.5f);
		Engine.Run(0.5f);
		crate.transform.position = new Vector2(6, 0.5f);
		Step(2);
		Assert.Equal("Splash(Clone)", effects.PlayEffect("Land").name);
	}

	// An arcade room as its scene holds it: the manager with two games, their switches, and trigger
	// objects that act when a switch enables them.
	class Arcade
	{
		public ArcadeManager manager;
		public Switch onBoard, top, allBeaten;
		public GameObject reset, start, score, save;
	}

	static Arcade ArcadeRoom()
	{
		Arcade a = new Arcade();
		GameObject go = Scene.Inactive("Arcade");
		ArcadeGame Game(string name, out Switch onBoard, out Switch top)
		{
			GameObject g = Scene.Child(go, name);
			ArcadeGame game = g.AddComponent<ArcadeGame>();
			game.defaultNames = new[] { "AAA", "BBB", "CCC", "DDD", "EEE" };
			game.defaultScores = new[] { 50, 40, 30, 20, 10 };
			game.startTime = 10;
			onBoard = game.activateOnScoreReached = Scene.Add<Switch>(g, "On Board");
			top = game.activateOnHighscore = Scene.Add<Switch>(g, "Top");
			return game;
		}
		a.manager = go.AddComponent<ArcadeManager>();
		a.manager.games = new[] { Game("Game 0", out a.onBoard, out a.top), Game("Game 1", out _, out _) };
		a.manager.scoreSwitch = a.allBeaten = Scene.Add<Switch>(go, "All Beaten");
		a.manager.destroyIfBeatenBefore = new GameObject[0];
		a.manager.enableIfBeatenBefore = new GameObject[0];
		a.manager.timeUpPrefab = Engine.MakePrefab("Time Up Mask");
		GameObject Flag(string name, System.Action<ArcadeTrigger> set)
		{
			GameObject f = Scene.Child(go, name);
			f.SetActive(false);
			set(f.AddComponent<ArcadeTrigger>());
			return f;
		}
		a.reset = Flag("Reset", t => t.resetArcade = true);
		a.start = Flag("Start 0", t => t.startGame = 0);
		a.score = Flag("Coin", t => t.giveScore = 15);
		a.save = Flag("Save", t => { t.endGame = true; t.saveArcade = true; });
		go.SetActive(true);
		return a;
	}

	Arcade arcade;
	Player arcadePlayer;

	// The arcade room with the player on its floor, built again at each load, and its round
	// started by a lever.
	void StartArcadeRound()
	{
		Object.DontDestroyOnLoad(Scene.Achievements("The Wizard", "Top Notch Agent").gameObject);
		Scene.Menus(WorldMenus);
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			Scene.Floor();
			arcadePlayer = Scene.Player(new Vector2(0, 0.8f));
			arcade = ArcadeRoom();
		};
		SceneManager.LoadScene("Arcade");
		Step(2);
		Switch lever = new GameObject("Lever").AddComponent<Switch>();
		lever.activeWhenOn = new[] { arcade.reset, arcade.start };
		lever.TurnOn(true);
		Step(2);
	}

	// A round counts time and score on its popup, time-up kills the player, the best score
	// survives the death reload and flips the game's switch, and saving writes ArcadeScore<i>.
	[Fact]
	public void ArcadeRoundKeepsItsBestScoreAcrossTheReloadAndSavesIt()
	{
		StartArcadeRound();
		Assert.Equal(0, arcade.manager.activeGame);
		for (int i = 0; i < 3; i++)
		{
			arcade.score.SetActive(true);
			arcade.score.SetActive(false);
		}
		Engine.Run(3f);
		MenuPopUp popup = Object.FindObjectOfType<MenuPopUp>();
		Assert.Equal("45", popup.GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.name == "Current Score").text);
		Assert.Equal("7", popup.GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.name == "Current Time").text);

		Engine.Run(7.1f);
		Assert.NotNull(GameObject.Find("Time Up Mask(Clone)"));
		Assert.True(arcadePlayer.hurtBox.health > 0);
		Engine.Run(2.1f);
		Assert.True(arcadePlayer.hurtBox.health <= 0);
		Assert.Equal(-1, arcade.manager.activeGame);
		Assert.False(arcade.onBoard.isActive);

		SceneManager.LoadScene("Arcade");
		Step(3);
		Assert.Equal(45, arcade.manager.games[0].playerScore);
		Assert.True(arcade.onBoard.isActive);
		Assert.False(arcade.top.isActive);
		Assert.False(arcade.allBeaten.isActive);

		arcade.save.SetActive(true);
		Assert.Equal(45, SaveManager.GetInt("ArcadeScore0"));
		Assert.Equal(0, SaveManager.GetInt("ArcadeScore1"));
	}

	// A round ended during its time-up buffer leaves the player vulnerable again, and a second
	// round started in the same room counts down and shows its time-up mask too.
	[Fact]
	public void ASecondArcadeRoundInTheSameRoomShowsItsTimeUpToo()
	{
		StartArcadeRound();
		Engine.Run(10.1f);
		Assert.Single(Scene.Named("Time Up Mask(Clone)"));
		arcade.save.SetActive(true);
		Assert.Equal(-1, arcade.manager.activeGame);
		Assert.False(arcadePlayer.hurtBox.godMode);

		arcade.start.SetActive(false);
		arcade.start.SetActive(true);
		Assert.Equal(0, arcade.manager.activeGame);
		Engine.Run(10.1f);
		Assert.Equal(2, Scene.Named("Time Up Mask(Clone)").Count);
		Assert.True(arcadePlayer.hurtBox.health > 0);
	}

	// A mirror whose own skeleton has no animation yet takes its target's animation and time.
	[Fact]
	public void AMirrorTakesItsTargetsAnimationAndTime()
	{
		Scene.MainCamera();
		GameObject target = new GameObject("Target");
		Spine.Unity.SkeletonAnimation skel = target.AddComponent<Spine.Unity.SkeletonAnimation>();
		skel.state.SetAnimation(0, "Run", true);
		SpineController tar = target.AddComponent<SpineController>();
		GameObject copy = new GameObject("Mirror");
		copy.AddComponent<Spine.Unity.SkeletonAnimation>();
		MirrorSpine mirror = copy.AddComponent<MirrorSpine>();
		mirror.tarSpine = tar;
		Step(10);
		Assert.Equal("Run", mirror.animationState.GetCurrent(0).ToString());
		Assert.InRange(mirror.animationState.GetCurrent(0).trackTime, 0.1f, 0.2f);
	}
}
