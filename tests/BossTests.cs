/*
 * Each boss is driven through its fight by calling, in order, the methods its animation clips
 * would fire as events. After each call the test checks animator parameters, health, active
 * objects and spawned clones. The constructor builds a shared arena for every test: a camera, a
 * floor, two walls and the HP bar spawner that the health-bar calls need. Helpers build named
 * controllers, attack hitboxes, Hancho's hands and Dash copies. Step and Engine.Run advance the
 * simulation wherever physics, following or timers must act before an assertion reads the result.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Each boss driven through its phases by the events its clips would call.
public class BossTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each Fact, so this arena is rebuilt fresh before every test.
	/// </summary>
	public BossTests()
	{
		Scene.MainCamera(12);
		Scene.Floor();
		// The walls are one unit wide at x = ±12.5, so their inner faces sit at ±12; a Titanus
		// walking left stops well past x = -9.
		Scene.Box("Left Wall", new Vector2(-12.5f, 4), new Vector2(1, 8));
		Scene.Box("Right Wall", new Vector2(12.5f, 4), new Vector2(1, 8));
		// InitHealthBar and ClearHealthBar act on the BossHealthBarHandler this creates, which
		// BossBar later finds.
		Scene.HPBars();
	}

	/// <summary>
	/// Only the name is set; tests compare controllers by reference with Assert.Same to see which
	/// one a boss swapped in.
	/// </summary>
	static RuntimeAnimatorController Controller(string name) { return new RuntimeAnimatorController { name = name }; }

	/// <summary>
	/// Builds a trigger child one unit to the owner's local right, on the owner's layer, with
	/// hitsEnemies cleared.
	/// </summary>
	static Hitbox AttackHitbox(Component owner, string name)
	{
		GameObject go = Scene.Child(owner.gameObject, name);
		go.layer = owner.gameObject.layer;
		BoxCollider2D col = go.AddComponent<BoxCollider2D>();
		col.isTrigger = true;
		col.offset = new Vector2(1, 0);
		Hitbox hb = go.AddComponent<Hitbox>();
		hb.hitsEnemies = false;
		return hb;
	}

	BossHealthBarHandler BossBar() { return Object.FindObjectOfType<BossHealthBarHandler>(); }

	[Fact]
	public void TitanusWalksToAWallThrowsChangesStageAndDies()
	{
		// The callback adds a "Skeleton" MeshRenderer child; the bite hides the player's renderer
		// and ResetStates shows it again.
		Player player = Scene.Player(new Vector2(-6, 0.8f), 10, p => Scene.Add<MeshRenderer>(p.gameObject, "Skeleton"));
		GameObject bomb = Scene.ProjectilePrefab("Titanus Bomb");
		GameObject door = Scene.Inactive("Exit Door");
		// The boss is created inactive and activated only after all fields are set, so its startup
		// sees the configured values.
		Titanus t = Scene.Enemy<Titanus>(Scene.Inactive("Titanus", new Vector2(4, 1)), 20);
		t.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
		t.hurtBox.dontDestroyOnDeath = true;
		t.moveSpeed = 4;
		t.maxVel = 20;
		// With turning off, the walk ends by setting EncounteredWall rather than by turning back.
		t.turnAroundAtWall = false;
		t.stompLocation1 = new GameObject("Stomp Left");
		// The stomp points at x = -9 and 9 are the corners; the jump from the left one is expected
		// to land between 8 and 10.
		t.stompLocation1.transform.position = new Vector2(-9, 0);
		t.stompLocation2 = new GameObject("Stomp Right");
		t.stompLocation2.transform.position = new Vector2(9, 0);
		t.exitDoor = door;
		// Index 0 is stage 1, index 1 is set by ChangeTitanusStage, and index 2 is set once health
		// reaches zero.
		t.behaviours = new[] { Controller("Stage 1"), Controller("Stage 2"), Controller("Death") };
		t.throwObjects = new[] { bomb };
		t.throwDirs = new[] { new Vector2(3, 3) };
		t.dialogueSentences = new string[0];
		AttackHitbox(t, "Jaw");
		t.gameObject.SetActive(true);
		Animator anim = t.GetComponent<Animator>();
		anim.runtimeAnimatorController = t.behaviours[0];
		Step(5);

		t.InitHealthBar();
		Assert.True(BossBar().GetComponent<Animator>().GetBool("On Screen"));

		// The boss at x = 4 with the player at x = -6 ends up facing left.
		t.FacePlayer(0);
		Assert.False(t.GetFacingRight());
		t.EnableWalk();
		// The 300-frame cap makes the test fail rather than hang if the wall is never reached.
		for (int i = 0; i < 300 && !anim.GetBool("EncounteredWall"); i++) Step();
		Assert.True(anim.GetBool("EncounteredWall"));
		Assert.True(t.transform.position.x < -9f);

		// At the left wall the player lies to the right, so the throw direction (3, 3) yields a
		// positive x velocity.
		t.FacePlayer();
		t.Throw(0);
		GameObject thrown = Scene.Named("Titanus Bomb(Clone)").Single();
		Assert.True(thrown.GetComponent<Rigidbody2D>().velocity.x > 0);

		// A state reset while the player is held in the bite shows the player again; from the
		// left corner, facing the centre, the boss jumps to the right corner (stepped until it lands).
		t.EnableBite();
		// Hitting the player's hurtbox while the bite is enabled hides the player's renderer.
		t.Hit(player.hurtBox);
		Assert.False(player.GetRenderer().enabled);
		t.ResetStates();
		Assert.True(player.GetRenderer().enabled);
		t.JumpToOppositeCorner();
		// One step lets the jump start so vertical velocity is non-zero; the loop then waits for
		// it to return to zero on landing.
		Step();
		for (int i = 0; i < 120 && t.GetRB().velocity.y != 0; i++) Step();
		Assert.InRange(t.transform.position.x, 8f, 10f);

		// While invulnerable, a 5-point hit leaves health at 20.
		t.SetInvulnerableTitanus();
		Scene.Hit(t, 5);
		Assert.Equal(20, t.hurtBox.GetHealth());
		t.LockStateChange();
		// The next 5-point hit drops health from 20 to 15, so the stage change also ends
		// invulnerability. lockChangeState stays set until time passes, and is cleared within 0.5
		// s.
		t.ChangeTitanusStage();
		Assert.Same(t.behaviours[1], anim.runtimeAnimatorController);
		Scene.Hit(t, 5);
		Assert.Equal(15, t.hurtBox.GetHealth());
		Assert.True(anim.GetBool("lockChangeState"));
		Engine.Run(0.5f);
		Assert.False(anim.GetBool("lockChangeState"));

		// The remaining 15 points take health to 0. dontDestroyOnDeath keeps the object alive, so
		// the death controller can be checked.
		Scene.Hit(t, 15);
		Assert.Same(t.behaviours[2], anim.runtimeAnimatorController);
		t.ActivateExit();
		Assert.True(door.activeSelf);
		// The door was created at the origin, so this position comes from ActivateExit itself.
		Assert.Equal(new Vector3(-8, -3.5f, 0), door.transform.position);
		t.ClearHealthBar();
		Assert.False(BossBar().GetComponent<Animator>().GetBool("On Screen"));
	}

	// Titanus's roar pushes the player away up to maxVelocity and leaves its fall alone.
	[Fact]
	public void TitanusRoarPushesThePlayerUpToMaxVelocityAndLetsItFall()
	{
		// The player starts in mid-air inside the roar zone; the check is that its fall continues
		// while the push holds x velocity at maxVelocity 5.
		Player player = Scene.Player(new Vector2(0, 5f));
		Titanus t = Scene.Enemy<Titanus>(Scene.Inactive("Titanus", new Vector2(-8, 1)), 20);
		t.dialogueSentences = new string[0];
		t.gameObject.SetActive(true);
		Step(3);
		t.SetFacingRight(true);
		GameObject zone = Scene.Zone("Roar", new Vector2(0, 4), new Vector2(20, 8));
		zone.AddComponent<RoarZone>().maxVelocity = 5;
		zone.SetActive(true);
		Step(20);
		Assert.True(player.GetRB().velocity.y < -1f);
		Assert.InRange(player.GetRB().velocity.x, 4.9f, 5.01f);
	}

	/// <summary>
	/// Each hand gets its own 6-health Hurtbox on the Enemy layer. isOnRight is taken from the sign
	/// of the local x. Bottom hands also get a disabled FollowObject aimed at a "Grip" child, which
	/// is used when grabbing.
	/// </summary>
	static HanchoHand Hand(Hancho hancho, string name, Vector2 localPos, bool bottom)
	{
		GameObject go = Scene.Child(hancho.gameObject, name);
		go.transform.localPosition = localPos;
		go.layer = LayerMask.NameToLayer("Enemy");
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		go.AddComponent<Hurtbox>().health = 6;
		go.AddComponent<Animator>();
		HanchoHand hand = go.AddComponent<HanchoHand>();
		hand.spineCon = Scene.Add<SpineController>(go, "Spine");
		hand.isOnRight = localPos.x > 0;
		if (bottom)
		{
			FollowObject grab = go.AddComponent<FollowObject>();
			grab.target = Scene.Child(go, "Grip");
			grab.enabled = false;
		}
		return hand;
	}

	[Fact]
	public void HanchoSwapsPhasesAttacksWithItsHandsAndDies()
	{
		Player player = Scene.Player(new Vector2(0, 0.8f));
		Hancho h = Scene.Enemy<Hancho>(Scene.Inactive("Hancho", new Vector2(0, 6)), 20);
		// Being kinematic keeps Hancho at y = 6 instead of falling to the floor.
		h.GetComponent<Rigidbody2D>().isKinematic = true;
		h.stunThreshold = -1;
		h.projectileSpeed = 6;
		h.hanchoPhases = new[] { Controller("Phase 1"), Controller("Phase 2") };
		h.dialogueSentences = new string[0];
		h.topLeftHand = Hand(h, "Top Left", new Vector2(-4, 1), false);
		h.topRightHand = Hand(h, "Top Right", new Vector2(4, 1), false);
		h.bottomLeftHand = Hand(h, "Bottom Left", new Vector2(-4, -3), true);
		h.bottomRightHand = Hand(h, "Bottom Right", new Vector2(4, -3), true);
		h.topLeftHand.fingerGunProjectile = Engine.MakePrefab("Finger Bullet");
		h.topLeftHand.fingerGunProjectile.AddComponent<HanchoProjectileBehaviour>();
		GameObject ball = Scene.ProjectilePrefab("Bouncy Ball");
		FollowObject follow = ball.AddComponent<FollowObject>();
		follow.physObject = ball.GetComponent<PhysObject>();
		h.bottomLeftHand.bouncyBall = ball;
		h.bottomLeftHand.bouncyBallThrow = new Vector2(5, 2);
		foreach (HanchoHand hand in new[] { h.bottomLeftHand, h.bottomRightHand })
			hand.GetComponent<FollowObject>().physObject = player;
		h.gameObject.SetActive(true);
		Animator anim = h.GetComponent<Animator>();
		Step(5);

		h.InitHealthBar();
		h.ChangePhase(1);
		Assert.Same(h.hanchoPhases[1], anim.runtimeAnimatorController);

		// With 0b0101, the top-left and bottom-left hands are expected to enter Shoot while the
		// top-right hand is not.
		h.SetHandsAttack(new AnimationEvent { intParameter = 0b0101, stringParameter = "Shoot" });
		Assert.True(h.topLeftHand.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shoot"));
		Assert.True(h.bottomLeftHand.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shoot"));
		Assert.False(h.topRightHand.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shoot"));

		h.topLeftHand.Shoot();
		GameObject bullet = Scene.Named("Finger Bullet(Clone)").Single();
		Vector3 start = bullet.transform.position;
		Step(30);
		// The expected 3 units is projectileSpeed 6 times the time covered by the 30 steps,
		// checked to one decimal place.
		Assert.Equal(3f, Vector3.Distance(start, bullet.transform.position), 1);

		h.bottomLeftHand.SpawnBall();
		GameObject spawned = Scene.Named("Bouncy Ball(Clone)").Single();
		// Moving the hand one unit right and stepping checks that the spawned ball follows the
		// hand until it is thrown.
		h.bottomLeftHand.transform.position += Vector3.right;
		Step(3);
		Assert.Equal(h.bottomLeftHand.transform.position.x, spawned.transform.position.x, 3);
		h.bottomLeftHand.ThrowBall();
		Step(10);
		// bouncyBallThrow (5, 2) carries the ball more than half a unit to the right of the hand
		// within 10 steps.
		Assert.True(spawned.transform.position.x > h.bottomLeftHand.transform.position.x + 0.5f);

		h.bottomLeftHand.grabbing = true;
		// The grabbing flag is set, and the hand is placed one unit left of the player so the hit
		// connects as a grab.
		h.bottomLeftHand.transform.position = player.transform.position + Vector3.left;
		h.Hit(player.hurtBox);
		Assert.True(h.bottomLeftHand.GetComponent<Animator>().GetBool("grabConnected"));
		FollowObject grip = h.bottomLeftHand.GetComponent<FollowObject>();
		// While the grip is enabled, it pulls the player onto the Grip child's x position.
		grip.enabled = true;
		Step(3);
		Assert.Equal(grip.target.transform.position.x, player.transform.position.x, 3);
		grip.enabled = false;
		int before = player.hurtBox.GetHealth();
		h.bottomLeftHand.ThrowPlayer();
		Assert.True(player.hurtBox.GetHealth() < before);

		Hurtbox handHurt = h.topRightHand.GetComponent<Hurtbox>();
		// The hand's 6 health drops to 2 after 4 damage; EndStun then restores it to the full 6.
		Scene.Hit(h.topRightHand, 4);
		Assert.Equal(2, handHurt.GetHealth());
		h.topRightHand.EndStun();
		Assert.Equal(6, handHurt.GetHealth());

		// Hancho's 20 health drops to 15 and it is stunned; 15 more kills it. Unity's overloaded
		// == then reports the destroyed component as null.
		Scene.Hit(h, 5);
		Assert.Equal(15, h.hurtBox.GetHealth());
		Assert.True(anim.GetBool("stun"));
		Scene.Hit(h, 15);
		Assert.True(h == null);
	}

	[Fact]
	public void RogueZahraPicksActionsDodgesHealsAndDies()
	{
		// The achievements are registered so that SaveManager can report the one set on death.
		Scene.Achievements("Don't Beat Yourself Up", "Nice Shot!", "Top Notch Agent");
		Scene.Player(new Vector2(-4, 0.8f));
		RogueZahra z = Scene.Enemy<RogueZahra>(Scene.Inactive("Rogue Zahra", new Vector2(2, 0.5f)), 20);
		z.stunThreshold = -1;
		z.healAmount = 5;
		z.dialogueSentences = new string[0];
		z.decisionZones = new[] { new RogueZahra.DecisionZone { range = 3, footsies = 1 }, new RogueZahra.DecisionZone { range = 100, hops = 1, footsies = 1 } };
		Scene.Add<RZAttackController>(z.gameObject, "Attacks");
		z.gameObject.SetActive(true);
		Animator anim = z.GetComponent<Animator>();
		Step(10);
		Assert.False(z.GetFacingRight());

		// Each Evaluate must pick a different action state than the last and play the animator
		// state named after it plus "Entry".
		for (int i = 0; i < 4; i++)
		{
			RogueZahra.ActionState last = z.GetActState();
			z.Evaluate();
			Assert.NotEqual(last, z.GetActState());
			Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName(z.GetActState() + "Entry"));
		}

		// While dodging, a 4-point hit does no damage and sets dodge; after dodging is cleared,
		// the same hit takes 20 to 16.
		z.dodging = true;
		Scene.Hit(z, 4);
		Assert.Equal(20, z.hurtBox.GetHealth());
		Assert.True(anim.GetBool("dodge"));
		z.dodging = false;
		Step(2);
		Scene.Hit(z, 4);
		Assert.Equal(16, z.hurtBox.GetHealth());

		// A single zone with only a heal weight makes Evaluate choose Heal.
		z.decisionZones = new[] { new RogueZahra.DecisionZone { range = 100, heal = 1 } };
		z.Evaluate();
		Assert.Equal(RogueZahra.ActionState.Heal, z.GetActState());
		// 16 plus healAmount 5 would be 21, but health ends at 20, so healing is capped at the
		// starting health.
		z.HealHealth();
		Assert.Equal(20, z.hurtBox.GetHealth());

		Scene.Hit(z, 20);
		Assert.True(z == null);
		Assert.True(SaveManager.GetBool("Achievement Don't Beat Yourself Up"));
	}

	// Rogue Zahra's hook fired at a point with no target ends once it is fully out.
	[Fact]
	public void RogueZahrasHookThatCatchesNothingEnds()
	{
		Scene.Player(new Vector2(-4, 0.8f));
		RogueZahra z = Scene.Enemy<RogueZahra>(Scene.Inactive("Rogue Zahra", new Vector2(2, 0.5f)), 20);
		z.gameObject.AddComponent<EffectTrigger>();
		z.dialogueSentences = new string[0];
		z.decisionZones = new[] { new RogueZahra.DecisionZone { range = 100, footsies = 1 } };
		z.hook = Scene.Add<RZHook>(z.gameObject, "Hook");
		// The hook extends along a linear curve over 0.2 s; by 0.4 s it is expected to be inactive
		// again after finding nothing at the point.
		z.hook.hookCurve = AnimationCurve.Linear(0, 0, 1, 1);
		z.hook.extendTime = 0.2f;
		Scene.Add<RZAttackController>(z.gameObject, "Attacks");
		z.gameObject.SetActive(true);
		Step(5);

		z.hook.Fire(new Vector2(6, 4));
		Assert.True(z.hook.GetActive());
		Engine.Run(0.4f);
		Assert.False(z.hook.GetActive());
	}

	[Fact]
	public void FreyaLosesHerStabilizersWithHealthTurnsToFinalForceAndDies()
	{
		Player player = Scene.Player(new Vector2(-6, 0.8f));
		Freya freya = Scene.Enemy<Freya>(Scene.Inactive("Freya", new Vector2(4, 1)), 30);
		freya.stunThreshold = -1;
		freya.forceRight = false;
		// dontDestroyOnDeath keeps Freya alive at zero health, so the disabled hurtbox can be
		// checked at the end.
		freya.hurtBox.dontDestroyOnDeath = true;
		freya.gameObject.SetActive(true);

		GameObject go = Scene.Inactive("Freya Director");
		go.AddComponent<Animator>();
		go.AddComponent<EffectTrigger>();
		FreyaDirector d = go.AddComponent<FreyaDirector>();
		d.freya = freya;
		d.gooCore = Scene.Add<SpineController>(go, "Goo Core");
		d.coreVisual = Scene.Add<SpriteRenderer>(go, "Core");
		d.coreMaterials = Enumerable.Range(0, 4).Select(i => new Material { name = "Core " + i }).ToArray();
		d.gooStabilizers = new PhysObject[3];
		d.stabilizerSockets = new FollowObject[3];
		d.dragonSockets = new GameObject[3];
		// Stabilizer i is held by a socket at x = -3 + 3i, y = 6; its dragon socket sits at the
		// same x, y = 9.
		for (int i = 0; i < 3; i++)
		{
			GameObject stab = new GameObject("Stabilizer " + i);
			stab.layer = LayerMask.NameToLayer("PhysObject");
			stab.AddComponent<Rigidbody2D>();
			stab.AddComponent<CircleCollider2D>().isTrigger = true;
			d.gooStabilizers[i] = stab.AddComponent<PhysObject>();
			GameObject socket = Scene.Child(go, "Socket " + i);
			socket.transform.position = new Vector2(-3 + 3 * i, 6);
			d.stabilizerSockets[i] = socket.AddComponent<FollowObject>();
			d.stabilizerSockets[i].target = socket;
			d.stabilizerSockets[i].physObject = d.gooStabilizers[i];
			d.dragonSockets[i] = Scene.Child(go, "Dragon Socket " + i);
			d.dragonSockets[i].transform.position = new Vector2(-3 + 3 * i, 9);
		}
		d.stickySplats = d.acidSplats = d.bouncySplats = new GameObject[0];
		d.stickyTile = Scene.Child(go, "Sticky Tile");
		d.acidTile = Scene.Child(go, "Acid Tile");
		d.bouncyTile = Scene.Child(go, "Bouncy Tile");
		d.splatCurve = AnimationCurve.Linear(0, 0, 1, 1);
		d.boxerLeft = Scene.Add<Rigidbody2D>(go, "Boxer Left");
		d.boxerRight = Scene.Add<Rigidbody2D>(go, "Boxer Right");
		d.boxerLeft.isKinematic = d.boxerRight.isKinematic = true;
		d.boxerLeftGuide = Scene.Child(go, "Left Guide");
		d.boxerRightGuide = Scene.Child(go, "Right Guide");
		d.boxerTarget = Scene.Child(go, "Boxer Target");
		d.finalHandFore = Scene.Child(go, "Final Hand");
		d.finalHandFore.AddComponent<FollowObject>().enabled = false;
		d.finalRoom = Engine.MakePrefab("Final Room");
		d.acidSpit = Scene.ProjectilePrefab("Acid Spit");
		d.dialogueSentences = new string[0];
		go.SetActive(true);
		Animator anim = go.GetComponent<Animator>();
		Step(5);

		// Startup hands the player to the final hand's FollowObject.
		Assert.Same(player, d.finalHandFore.GetComponent<FollowObject>().physObject);
		Assert.True(anim.GetBool("stabilizersActive"));
		Assert.Equal(new Vector3(3, 6, 0), d.gooStabilizers[2].transform.position);
		d.ActivateDragonSockets();
		Step(3);
		// ActivateDragonSockets moves stabilizer 2 from (3, 6) to its dragon socket at (3, 9).
		Assert.Equal(new Vector3(3, 9, 0), d.gooStabilizers[2].transform.position);
		d.RecallStabilizers();

		d.InitHealthBar();
		d.AcidSpit();
		Assert.True(Scene.Named("Acid Spit(Clone)").Single().GetComponent<Rigidbody2D>().velocity.x > 0);

		freya.Hit(player.hurtBox);
		Assert.True(freya.GetComponent<Animator>().GetBool("grabbed"));

		// 11 damage takes health from 30 to 19, and stabilizer 2 is destroyed while the others
		// remain active.
		Scene.Hit(freya, 11);
		Step(2);
		Assert.True(d.gooStabilizers[2] == null);
		Assert.True(anim.GetBool("endVulnerable"));
		Assert.True(anim.GetBool("stabilizersActive"));

		// 12 more takes health to 7, which turns on finalForce and selects core material 2.
		Scene.Hit(freya, 12);
		d.CheckMaterial();
		Assert.True(freya.finalForce);
		Assert.Same(d.coreMaterials[2], d.coreVisual.sharedMaterial);
		Scene.Hit(freya, 2);
		Assert.True(freya.GetStunned());
		Assert.True(freya.GetComponent<Animator>().GetBool("stunned"));

		// The last 5 points take health from 5 to 0, which disables the hurtbox and turns off
		// stabilizersActive.
		Scene.Hit(freya, 5);
		Step(2);
		Assert.False(freya.hurtBox.enabled);
		Assert.False(anim.GetBool("stabilizersActive"));
		d.ClearHealthBar();
		d.SpawnFinalRoom();
		// The final room's y position comes from SpawnFinalRoom, not from the prefab.
		Assert.Equal(-90.5f, Scene.Named("Final Room(Clone)").Single().transform.position.y, 3);
	}

	/// <summary>
	/// Each copy sits at local (3, 0.5) with 40 health, is kept on death and never stuns. Its anim
	/// field is set in the callback, before activation.
	/// </summary>
	static Dash DashCopy(GameObject wrapper, string name)
	{
		GameObject go = Scene.Child(wrapper, name);
		go.transform.localPosition = new Vector2(3, 0.5f);
		return Scene.Enemy<Dash>(go, 40, dash =>
		{
			dash.anim = go.GetComponent<Animator>();
			dash.hurtBox.dontDestroyOnDeath = true;
			dash.stunThreshold = -1;
		});
	}

	[Fact]
	public void DashFightsThroughSoloDoubleAndFinalPhases()
	{
		Scene.Achievements("Unmasked", "Ace The Test", "Top Notch Agent");
		Scene.Player(new Vector2(-4, 0.8f));

		GameObject go = Scene.Inactive("Dash Director");
		go.AddComponent<Animator>();
		// The director carries its own 40-health Hurtbox, kept on death.
		Hurtbox shared = go.AddComponent<Hurtbox>();
		shared.health = 40;
		shared.dontDestroyOnDeath = true;
		DashDirector d = go.AddComponent<DashDirector>();
		// The short waits let Engine.Run(0.5f) cover a phase change and Engine.Run(1f) cover the
		// death.
		d.phaseChangeWaitTime = 0.2f;
		d.deathWaitTime = 0.5f;
		d.rogueWrapper = Scene.Child(go, "Rogue Wrapper");
		d.rogueDash = DashCopy(d.rogueWrapper, "Rogue Dash");
		d.riftWrapper = Scene.Child(go, "Rift Wrapper");
		d.riftDash = DashCopy(d.riftWrapper, "Rift Dash");
		// The rift copy stays inactive until the double phase starts.
		d.riftDash.gameObject.SetActive(false);
		d.backTile = Scene.Child(go, "Back Tile");
		d.mirrorZahra = Scene.Child(go, "Mirror Zahra");
		d.mirrorDash = Scene.Child(go, "Mirror Dash");
		GameObject mirror = Scene.Child(go, "Mirror Camera");
		d.mirrorCam = mirror.AddComponent<Camera>();
		mirror.SetActive(false);
		d.floor = Scene.Add<Animator>(go, "Floor Drop");
		d.laser = Scene.Add<Animator>(go, "Laser Pillars");
		d.finalExplosion = Scene.Add<Animator>(go, "Final Explosion");
		d.soloEndDialogue = Scene.Add<Switch>(go, "Solo End");
		d.doubleStartSwitch = Scene.Add<Switch>(go, "Double Start");
		d.doubleEndDialogue = Scene.Add<Switch>(go, "Double End");
		d.finalStartSwitch = Scene.Add<Switch>(go, "Final Start");
		d.finalEndDialogue = Scene.Add<Switch>(go, "Final End");
		d.dialogueSentences = new string[0];
		go.SetActive(true);
		Dash rogue = d.rogueDash, rift = d.riftDash;
		rogue.GetComponent<Animator>().Play("Idle Dash");
		Step(5);
		d.InitHealthBar();

		d.SetRogueAction("Charge");
		Assert.True(rogue.anim.GetCurrentAnimatorStateInfo(0).IsName("Charge"));
		// 25 damage on 40 would leave 15, but health stops at 20, and that ends the solo phase.
		Scene.Hit(rogue, 25);
		Assert.Equal(20, rogue.hurtBox.GetHealth());
		Assert.True(rogue.anim.GetBool("hurt"));
		rogue.anim.Play("Hurt Dash");
		Engine.Run(0.5f);
		Assert.True(d.soloEndDialogue.isActive);
		d.doubleStartSwitch.FlipCurrentState();
		Step(2);
		Assert.True(rift.gameObject.activeSelf);
		// Starting the double phase restores both copies to 40 health.
		Assert.Equal(40, rogue.hurtBox.GetHealth());
		Assert.Equal(40, rift.hurtBox.GetHealth());

		Scene.Hit(rift, 25);
		// Hitting only the rift copy lowers the rogue copy to 20, so the copies share health in
		// this phase.
		Assert.Equal(20, rogue.hurtBox.GetHealth());
		rogue.anim.Play("Hurt Dash");
		rift.anim.Play("Hurt Dash");
		Engine.Run(0.5f);
		Assert.True(d.doubleEndDialogue.isActive);
		d.finalStartSwitch.FlipCurrentState();
		Step(2);
		Assert.False(rogue.gameObject.activeSelf);
		Assert.True(d.mirrorDash.activeSelf);
		// In the final phase the mirror camera is parented to the main camera.
		Assert.Same(Camera.main.transform, d.mirrorCam.transform.parent);

		// 40 damage empties the health; after 1 s the rift copy is Dying, and the achievement, end
		// dialogue and hidden bar are checked.
		Scene.Hit(rift, 40);
		Engine.Run(1f);
		Assert.True(rift.anim.GetCurrentAnimatorStateInfo(0).IsName("Dying"));
		Assert.True(SaveManager.GetBool("Achievement Unmasked"));
		Assert.True(d.finalEndDialogue.isActive);
		Assert.False(BossBar().GetComponent<Animator>().GetBool("On Screen"));
	}
}
