using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests : GameTest
{
	// A floor whose top is at y = 0 and the level manager.
	static void Level()
	{
		Scene.Floor();
		new GameObject("LevelManager").AddComponent<LevelManager>();
	}

	static EffectTrigger.Effect Effect(string name)
	{
		return new EffectTrigger.Effect { name = name, particlePrefab = Engine.MakePrefab(name) };
	}

	// The player prefab's effects, hook and attack child (a trigger hitbox that the attack switches
	// on), and its aim cursor prefab.
	internal static Player Agent(Vector2 pos, int health = 10)
	{
		return Scene.Player(pos, health, p =>
		{
			p.GetComponent<EffectTrigger>().effects = new[] { Effect("Healing"), Effect("HealingFast") };
			p.GetComponent<Hurtbox>().dontDestroyOnDeath = true;
			p.dodgeReady = true;
			p.aimCursor = Engine.MakePrefab("Aim Cursor");
			p.aimCursor.AddComponent<Cursor>();

			SpringHook hook = p.transform.Find("Hook").GetComponent<SpringHook>();
			hook.hookCurve = AnimationCurve.Linear(0, 0, 1, 1);
			hook.extendTime = 0.2f;
			hook.defaultHighlight = Engine.MakePrefab("Hook Indicator");
			GameObject arrow = Scene.Child(hook.defaultHighlight, "Arrow");
			arrow.tag = "HookIndicator";
			arrow.AddComponent<SpriteRenderer>();
			arrow.AddComponent<ArrowIndicator>();

			GameObject atk = p.transform.Find("Attacks").gameObject;
			atk.tag = "HitBox";
			atk.layer = LayerMask.NameToLayer("Trigger");
			BoxCollider2D atkCol = atk.AddComponent<BoxCollider2D>();
			atkCol.isTrigger = true;
			atkCol.offset = new Vector2(0.9f, 0);
			atkCol.size = new Vector2(1.2f, 1.2f);
			atkCol.enabled = false;
			atk.AddComponent<Hitbox>().hitsPlayers = false;
			atk.GetComponent<AttackController>().attacks = new[]
			{
				new AttackController.Attack { name = "Uppercut", button = 0, direction = AttackController.Direction.Up, damage = 2, knockback = new Vector2(0, 8), hitStop = 0.1f, useGlobalHitstop = false },
				new AttackController.Attack { name = "Slash", button = 0, damage = 1, knockback = new Vector2(6, 2), hitStop = 0.1f, useGlobalHitstop = false, lunge = new Vector2(4, 0) },
				new AttackController.Attack { name = "Burst", anim = "Burst Attack", button = 2, beatCost = 3, damage = 5 },
			};
		});
	}

	static Enemy Grunt(int health)
	{
		Enemy e = Scene.Enemy<Enemy>(Scene.Inactive("Grunt", new Vector2(1.2f, 0.5f)), health);
		e.gameObject.SetActive(true);
		return e;
	}

	static Hitbox Strike(Vector2 pos, int damage) { return Scene.Swing(pos, damage, true); }

	// A loose body the hook can pull in and the player can hold.
	static PhysObject Crate(Vector2 pos)
	{
		GameObject go = Scene.Inactive("Crate", pos);
		go.tag = "PhysObject";
		go.layer = LayerMask.NameToLayer("PhysObject");
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>().size = Vector2.one * 0.8f;
		PhysObject phys = go.AddComponent<PhysObject>();
		phys.hookable = phys.grabbable = phys.launchable = true;
		go.SetActive(true);
		return phys;
	}

	static Image Bar(GameObject parent, string name)
	{
		Image img = Scene.Add<Image>(parent, name);
		img.material = new Material();
		return img;
	}

	// The HUD: the health bar's four images and the beat bar's segment images.
	static Image[] Hud()
	{
		GameObject health = Scene.Inactive("Health Bar");
		Image current = Bar(health, "Current");
		Image anim = Bar(health, "Anim");
		Bar(health, "Background");
		Bar(health, "Flash");
		health.AddComponent<PlayerHealthBar>();
		health.SetActive(true);

		GameObject beat = new GameObject("Beat Bar");
		Bar(beat, "Frame");
		Image seg0 = Bar(beat, "Beat_0");
		Image seg1 = Bar(beat, "Beat_1");
		Bar(beat, "Beat_2");
		beat.AddComponent<PlayerBeatBar>();
		return new[] { current, anim, seg0, seg1 };
	}

	// Held right runs the player right on the floor, a jump leaves the ground and lands, a wall stops it.
	[Fact]
	public void RunsJumpsLandsAndStopsAtAWall()
	{
		Level();
		Scene.Box("Wall", new Vector2(6, 2), new Vector2(1, 6));
		Player player = Agent(new Vector2(0, 0.81f));
		Step(10);
		Assert.True(player.CheckPosState(Player.PositionState.Grounded));

		Input.SetKey(KeyCode.D, true);
		Step(20);
		Assert.True(player.transform.position.x > 0.5f);
		Assert.True(player.CheckActState(Player.ActionState.Moving));
		Input.SetKey(KeyCode.D, false);

		float x = player.transform.position.x;
		Scene.Press(KeyCode.Space, 10);
		Assert.True(player.transform.position.y > 1.3f);
		Assert.True(player.CheckPosState(Player.PositionState.InAir));
		Step(90);
		Assert.True(player.CheckPosState(Player.PositionState.Grounded));
		Assert.InRange(player.transform.position.y, 0.75f, 0.9f);

		Input.SetKey(KeyCode.D, true);
		Step(150);
		Assert.InRange(player.transform.position.x, 4.5f, 5.1f);
		Assert.True(player.transform.position.x > x);
	}

	// The attack button starts an attack whose hitbox damages the enemy's hurtbox with knockback and
	// hit-stop; the clip's events end it, and a second attack brings the enemy to zero health and it dies.
	[Fact]
	public void AttackDamagesKnocksBackAndKillsAnEnemy()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		Enemy enemy = Grunt(2);
		Step(5);

		Input.SetKey(KeyCode.K, true);
		Step();
		Assert.True(player.CheckActState(Player.ActionState.Attacking));
		Assert.Equal("Slash", player.GetAtkCon().GetActiveAttackInfo().name);
		Assert.True(player.anim.GetCurrentAnimatorStateInfo(0).IsName("Slash"));
		Step(2);
		Assert.Equal(1, enemy.hurtBox.health);
		Assert.True(enemy.GetHitStop());
		Assert.True(player.GetHitStop());
		Assert.Equal(1, player.comboCounter);
		Step(10);
		Assert.True(enemy.transform.position.x > 1.3f);

		player.StartRecovery();
		Assert.True(player.GetAtkCon().CanInterupt());
		player.EndAttack();
		Assert.True(player.CheckActState(Player.ActionState.Idle));
		Input.SetKey(KeyCode.K, false);
		Step(3);

		enemy.transform.position = new Vector3(1.2f, 0.5f, 0);
		Input.SetKey(KeyCode.K, true);
		Step(3);
		Assert.Equal(0, enemy.hurtBox.health);
		Assert.True(enemy == null);
	}

	// An attack objective with no line on screen (never shown, as QuitGame checks every objective)
	// completes when checked mid-attack.
	[Fact]
	public void AnAttackObjectiveWithNoShownLineCompletesWhenCheckedMidAttack()
	{
		Level();
		Agent(new Vector2(0, 0.81f));
		Step(5);
		ObjectiveManager.Objective slash = new ObjectiveManager.Objective { name = "Slash", type = ObjectiveManager.Objective.ObjectiveType.ActionPerformed, actionToPerform = Player.ActionState.Attacking, attackName = "Slash" };
		Input.SetKey(KeyCode.K, true);
		Step();
		slash.CheckCompleted();
		Assert.True(slash.GetCompleted());
	}

	// A hit that lands during a dodge passes through, adds the dodge beat and a global hit-stop.
	[Fact]
	public void DodgeLetsAHitPassAndAddsBeat()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		Step(5);

		Scene.Press(KeyCode.LeftShift);
		Assert.True(player.GetDodging());
		Strike(player.transform.position, 3);
		Step(2);
		Assert.Equal(10, player.hurtBox.health);
		Assert.True(player.GetDodgeActive());
		Assert.Equal(player.dodgeBeat, player.beatMeter);
		Assert.True(Time.timeScale < 1f);
		Step(60);
		Assert.False(player.GetDodging());
		Assert.Equal(10, player.hurtBox.health);
	}

	// Aiming the hook at a light body locks onto it; the hook pulls it in and the player grabs
	// it; a second press aims the throw and the clip's Throw event launches it.
	[Fact]
	public void HookPullsInAndGrabsABodyAndAThrowLaunchesIt()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		PhysObject crate = Crate(new Vector2(5, 0.4f));
		Step(5);

		Input.SetKey(KeyCode.L, true);
		Step();
		Assert.True(player.CheckActState(Player.ActionState.Aiming));
		Assert.Equal(0.2f, Time.timeScale, 3);
		Input.SetKey(KeyCode.D, true);
		Step(16);
		Input.SetKey(KeyCode.D, false);
		Assert.Equal(crate, player.GetCursor().GetLockTar());
		Input.SetKey(KeyCode.L, false);
		Step();
		Assert.True(player.GetHook().GetActive());
		Assert.Equal(1f, Time.timeScale);

		for (int i = 0; i < 120 && !player.GetIsGrabbing(); i++) Step();
		Assert.True(player.GetIsGrabbing());
		Assert.Equal(crate, player.GetGrabTar());
		Assert.False(player.GetHook().GetActive());
		Assert.True(crate.GetComponent<FixedJoint2D>() != null);

		Input.SetKey(KeyCode.L, true);
		Step();
		Assert.True(player.CheckActState(Player.ActionState.Aiming));
		Assert.True(player.GetCursor().useArrow);
		Input.SetKey(KeyCode.D, true);
		Step(40);
		Input.SetKey(KeyCode.D, false);
		Input.SetKey(KeyCode.L, false);
		Step(10);
		Assert.False(player.CheckActState(Player.ActionState.Aiming));
		Assert.True(player.anim.GetBool("Throw"));
		player.Throw();
		Assert.False(player.GetIsGrabbing());
		Assert.True(crate.GetRB().velocity.x > 15f);
		Assert.True(crate.GetCol().enabled);
		Step(2);
		Assert.True(crate.GetComponent<FixedJoint2D>() == null);
	}

	// Hooking an anchor reels the player to it and launches the player on past it.
	[Fact]
	public void HookingAnAnchorLaunchesThePlayer()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		GameObject go = Scene.Inactive("Anchor", new Vector2(0, 6));
		go.tag = "Anchor";
		go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
		CircleCollider2D ring = go.AddComponent<CircleCollider2D>();
		ring.radius = 0.3f;
		ring.isTrigger = true;
		go.AddComponent<Anchor>().hookable = true;
		go.SetActive(true);
		Step(5);

		Input.SetKey(KeyCode.L, true);
		Input.SetKey(KeyCode.W, true);
		Step(20);
		Input.SetKey(KeyCode.W, false);
		Input.SetKey(KeyCode.L, false);
		Step();
		Assert.Equal(go.GetComponent<Anchor>(), player.GetHookTar());

		float top = 0f;
		for (int i = 0; i < 90; i++)
		{
			Step();
			top = Mathf.Max(top, player.transform.position.y);
		}
		Assert.False(player.GetHook().GetActive());
		Assert.True(top > 7f);
	}

	// An enemy's hook highlight (its prefab's indicator sprite; the arrow stays off for a moving body)
	// fades in while the player is in reach and fades out when the player leaves or the enemy stops
	// being hookable.
	[Fact]
	public void AnEnemyHookHighlightFadesInInReachAndOutWhenOutOfReachOrUnhookable()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		GameObject glow = Scene.Child(player.GetHook().defaultHighlight, "Glow");
		glow.tag = "HookIndicator";
		glow.AddComponent<SpriteRenderer>();
		Enemy enemy = Scene.Enemy<Enemy>(Scene.Inactive("Grunt", new Vector2(3, 0.5f)), 5, e => e.hookable = true);
		enemy.gameObject.AddComponent<HookHighlightEnemy>();
		enemy.gameObject.SetActive(true);
		Step(40);
		SpriteRenderer sprite = enemy.GetComponentInChildren<SpriteRenderer>();
		Assert.Equal(1f, sprite.color.a);

		player.transform.position = new Vector3(40, 0.81f, 0);
		Step(40);
		Assert.Equal(0f, sprite.color.a);
		player.transform.position = new Vector3(0, 0.81f, 0);
		Step(40);
		Assert.Equal(1f, sprite.color.a);
		enemy.hookable = false;
		Step(40);
		Assert.Equal(0f, sprite.color.a);
	}

	// A pull spring with no parent but a target hurtbox, pulled and let go, snaps back and hits its target.
	[Fact]
	public void AReleasedPullSpringWithoutAParentHitsItsTarget()
	{
		Level();
		Agent(new Vector2(-20, 0.81f));
		GameObject target = Scene.Box("Target", new Vector2(3, 5), Vector2.one);
		Hurtbox hurt = target.AddComponent<Hurtbox>();
		hurt.health = 10;
		GameObject go = Scene.Inactive("Spring", new Vector2(0, 5));
		go.AddComponent<Rigidbody2D>().gravityScale = 0;
		go.AddComponent<CircleCollider2D>().radius = 0.2f;
		PullSpring spring = go.AddComponent<PullSpring>();
		spring.tarHitbox = hurt;
		spring.velCurve = spring.damageCurve = AnimationCurve.Linear(0, 1, 1, 1);
		spring.maxDamage = 4;
		go.SetActive(true);
		Step(2);

		go.transform.position = new Vector2(-5, 5);
		spring.SetHooked(true);
		Step();
		for (int i = 0; i < 120 && hurt.GetHealth() == 10; i++) Step();
		Assert.Equal(6, hurt.GetHealth());
	}

	// A defeated enemy drops beat orbs that home in and add beat; holding heal spends a beat
	// segment for health every beatHealTime; the HUD's health and beat bars follow.
	[Fact]
	public void BeatOrbsAddBeatAndHoldingHealSpendsItForHealth()
	{
		Level();
		Scene.BeatSpawner(new Vector2(6, 0), 10);
		Player player = Agent(new Vector2(0, 0.81f));
		Image[] hud = Hud();
		Enemy enemy = Grunt(1);
		enemy.hurtBox.beatOnDestroy = 3;
		Step(5);

		Scene.Press(KeyCode.K);
		Step(2);
		Assert.True(enemy == null);
		player.EndAttack();
		Step(60);
		Assert.Equal(30, player.beatMeter);
		Assert.Empty(Object.FindObjectsOfType<BeatOrb>());
		Assert.Equal(1f, hud[2].material.GetFloat("_CutoffPerc"));
		Assert.Equal(0.5f, hud[3].material.GetFloat("_CutoffPerc"), 3);

		Strike(player.transform.position, 3);
		Step(2);
		Assert.Equal(7, player.hurtBox.health);
		Assert.Equal(0.7f, hud[0].material.GetFloat("_CutoffPerc"), 3);
		Step(40);
		Assert.Equal(0.7f, hud[1].material.GetFloat("_CutoffPerc"), 3);
		Assert.True(player.CheckActState(Player.ActionState.Idle));

		Input.SetKey(KeyCode.H, true);
		Step(60);
		Assert.True(player.anim.GetBool("Healing"));
		Assert.Equal(7, player.hurtBox.health);
		Step(65);
		Assert.Equal(8, player.hurtBox.health);
		Assert.Equal(10, player.beatMeter);
		Input.SetKey(KeyCode.H, false);
		Step(20);
		Assert.False(player.anim.GetBool("Healing"));
		Assert.Equal(0.8f, hud[0].material.GetFloat("_CutoffPerc"), 3);
		Assert.Equal(0.5f, hud[2].material.GetFloat("_CutoffPerc"), 3);
	}

	// Hits lower health; at zero the player dies, is held frozen for deathWait and the scene
	// reloads through GameManager.ResetScene.
	[Fact]
	public void PlayerDiesAtZeroHealthAndTheSceneReloads()
	{
		Scene.Game("Factory");
		Level();
		Player player = Agent(new Vector2(0, 0.81f), 3);
		Step(5);
		Assert.Equal(3, player.hurtBox.GetMaxHealth());

		Strike(player.transform.position, 1);
		Step(2);
		Assert.Equal(2, player.hurtBox.health);
		Assert.True(player.CheckActState(Player.ActionState.Hurt));
		Step(100);
		Strike(player.transform.position, 2);
		Step(2);
		Assert.Equal(0, player.hurtBox.health);
		Assert.True(player.anim.GetCurrentAnimatorStateInfo(0).IsName("Death"));
		Assert.True(player.GetRespawning());
		Assert.True(LevelManager.diedInLevel);
		Assert.False(LevelTransition.transitionActive);

		Step(100);
		LevelTransition transition = Object.FindObjectOfType<LevelTransition>();
		Assert.True(LevelTransition.transitionActive);
		transition.SetLoadEmpty();
		for (int i = 0; i < 300 && LevelTransition.transitionActive; i++) Step();
		Assert.Equal("Factory", SceneManager.GetActiveScene().name);
		Assert.True(player == null);
	}

	// A conveyor carries a body along, a magnet-mode force zone lifts a magnetic body and holds
	// it at its face, and a magnet zone pulls one up until it sticks to the magnet, dropping it when switched off.
	[Fact]
	public void ForceAndMagnetZonesMoveBodies()
	{
		Level();
		Agent(new Vector2(-20, 0.81f));
		ForceZone belt = Scene.Zone("Belt", new Vector2(0, 0.5f), new Vector2(6, 1)).AddComponent<ForceZone>();
		belt.isActive = true;
		belt.speed = 3;
		belt.gameObject.SetActive(true);
		PhysObject carried = Crate(new Vector2(-2, 0.4f));

		ForceZone lift = Scene.Zone("Lift", new Vector2(8, 2), new Vector2(2, 4)).AddComponent<ForceZone>();
		lift.isActive = true;
		lift.zoneType = ForceZone.ZoneType.MagnetZone;
		lift.dir = Vector2.up;
		lift.speed = 0.5f;
		lift.strengthFalloff = AnimationCurve.Linear(0, 1, 1, 1);
		lift.gameObject.SetActive(true);
		PhysObject lifted = Crate(new Vector2(8, 0.4f));
		lifted.magnetic = true;

		MagnetZone magnetZone = Scene.Zone("Magnet Zone", new Vector2(14, 2), new Vector2(2, 4)).AddComponent<MagnetZone>();
		magnetZone.magnet = Scene.Box("Magnet", new Vector2(14, 4.25f), new Vector2(2, 0.5f)).GetComponent<Collider2D>();
		magnetZone.speed = 600;
		magnetZone.pullCurve = AnimationCurve.Linear(0, 1, 1, 1);
		magnetZone.gameObject.SetActive(true);
		PhysObject stuck = Crate(new Vector2(14, 0.4f));
		stuck.magnetic = true;

		Step(30);
		Assert.InRange(carried.transform.position.x, -1.5f, -0.5f);
		Step(60);
		Assert.True(carried.transform.position.x > 1f);
		Assert.Equal(lift.transform, lifted.transform.parent);
		Assert.True(lifted.GetHoldVel());
		float y = lifted.transform.position.y;
		Assert.True(y > 3f);
		Assert.Equal(magnetZone.transform, stuck.transform.parent);
		Assert.True(stuck.GetRB().isKinematic);
		Step(30);
		Assert.Equal(y, lifted.transform.position.y, 2);
		Assert.True(carried.transform.position.x > 3f);

		magnetZone.Toggle(false);
		Step(60);
		Assert.Null(stuck.transform.parent);
		Assert.InRange(stuck.transform.position.y, 0.35f, 0.45f);
	}

	// A rope builds its chain of segments between its ends, and a spawned body starts with a
	// random velocity within its spread.
	[Fact]
	public void RopeBuildsItsSegmentsAndSpawnVelLaunchesABody()
	{
		Level();
		Agent(new Vector2(-20, 0.81f));
		GameObject ropeGo = Scene.Inactive("Rope", new Vector2(0, 5));
		ropeGo.AddComponent<LineRenderer>();
		Rope rope = ropeGo.AddComponent<Rope>();
		rope.startTar = new GameObject("Rope Start");
		rope.startTar.transform.position = new Vector2(-3, 5);
		rope.startNodeLocked = true;
		rope.endTar = new GameObject("Rope End");
		rope.endTar.transform.position = new Vector2(3, 5);
		rope.segmentSize = new Vector2(0.2f, 1f);
		ropeGo.SetActive(true);

		GameObject prefab = Engine.MakePrefab("Debris");
		prefab.AddComponent<Rigidbody2D>().gravityScale = 0;
		SpawnVel spawn = prefab.AddComponent<SpawnVel>();
		spawn.spawnVel = new Vector2(5, 0);
		spawn.forceRand = 0.2f;
		spawn.dirRand = 0.1f;
		Rigidbody2D debris = Object.Instantiate(prefab, new Vector2(10, 5), Quaternion.identity).GetComponent<Rigidbody2D>();
		Step(2);

		Rigidbody2D[] segs = ropeGo.GetComponentsInChildren<Rigidbody2D>();
		Assert.Equal(5, segs.Length);
		Assert.Equal(new Vector2(-3, 5), (Vector2)segs[0].GetComponent<HingeJoint2D>().connectedAnchor);
		for (int i = 1; i < segs.Length; i++)
		{
			Assert.Equal(segs[i - 1], segs[i].GetComponent<HingeJoint2D>().connectedBody);
			Assert.Equal(LayerMask.NameToLayer("Rope"), segs[i].gameObject.layer);
		}

		Assert.InRange(debris.velocity.magnitude, 4f, 6f);
		Assert.InRange(Vector2.Angle(Vector2.right, debris.velocity), 0f, 18.01f);
		Assert.True(debris.GetComponent<SpawnVel>() == null);
		Assert.True(prefab.GetComponent<SpawnVel>() != null);
	}

	// A rope whose start end is free keeps no joint pinning its first segment, and cutting a
	// segment keeps the segments before it.
	[Fact]
	public void AFreeRopeKeepsItsFirstSegmentFreeAndACutKeepsTheSegmentsBeforeIt()
	{
		Level();
		GameObject ropeGo = Scene.Inactive("Rope", new Vector2(0, 5));
		ropeGo.AddComponent<LineRenderer>();
		Rope rope = ropeGo.AddComponent<Rope>();
		rope.startTar = new GameObject("Rope Start");
		rope.startTar.transform.position = new Vector2(-3, 5);
		rope.endTar = new GameObject("Rope End");
		rope.endTar.transform.position = new Vector2(3, 5);
		rope.segmentSize = new Vector2(0.2f, 1f);
		ropeGo.SetActive(true);
		Step(2);

		Rigidbody2D[] segs = ropeGo.GetComponentsInChildren<Rigidbody2D>();
		Assert.Equal(5, segs.Length);
		Assert.Null(segs[0].GetComponent<HingeJoint2D>());
		Assert.Null(segs[0].GetComponent<DistanceJoint2D>());

		rope.CutRope(segs[2].gameObject);
		Step();
		Assert.Equal(2, ropeGo.GetComponentsInChildren<Rigidbody2D>().Length);
	}

	// The attack rules: the stick picks the attack, an attack can't be restarted or jumped out of
	// before its recovery, the air lunge is used once per air time, landing ends an air attack, and
	// a beat-cost attack needs its segments.
	[Fact]
	public void AttackChoiceInterruptLungeAndBeatCostRules()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		AttackController atk = player.GetAtkCon();
		Step(5);

		Input.SetKey(KeyCode.W, true);
		Scene.Press(KeyCode.K);
		Input.SetKey(KeyCode.W, false);
		Assert.Equal("Uppercut", atk.GetActiveAttackInfo().name);
		Scene.Press(KeyCode.K);
		Assert.Equal("Uppercut", atk.GetActiveAttackInfo().name);
		Scene.Press(KeyCode.Space);
		Assert.True(player.CheckActState(Player.ActionState.Attacking));
		Assert.True(player.CheckPosState(Player.PositionState.Grounded));

		player.StartRecovery();
		Scene.Press(KeyCode.Space);
		Assert.False(atk.GetActive());
		Assert.True(player.CheckActState(Player.ActionState.Jumping));

		player.transform.position = new Vector3(0, 8, 0);
		Step(3);
		Scene.Press(KeyCode.K);
		Assert.Equal("Slash", atk.GetActiveAttackInfo().name);
		Assert.InRange(player.GetRB().velocity.x, 3.9f, 4f);
		Assert.InRange(player.GetRB().velocity.y, -0.5f, 0f);
		player.EndAttack();
		Assert.True(player.CheckActState(Player.ActionState.Falling));
		Step(5);
		Scene.Press(KeyCode.K);
		Assert.Equal("Slash", atk.GetActiveAttackInfo().name);
		Assert.True(player.GetRB().velocity.y < -0.6f);
		for (int i = 0; i < 120 && atk.GetActive(); i++) Step();
		Assert.False(atk.GetActive());
		Step(3);
		Assert.True(player.CheckPosState(Player.PositionState.Grounded));
		Assert.True(player.CheckActState(Player.ActionState.Idle));
		player.transform.position = new Vector3(0, 8, 0);
		Step(8);
		Scene.Press(KeyCode.K);
		Assert.InRange(player.GetRB().velocity.y, -0.5f, 0f);
		for (int i = 0; i < 120 && atk.GetActive(); i++) Step();
		Step(3);

		player.AddBeat(50);
		Scene.Press(KeyCode.Q);
		Assert.False(atk.GetActive());
		Assert.Equal(50, player.beatMeter);
		player.AddBeat(20);
		Scene.Press(KeyCode.Q);
		Assert.Equal("Burst", atk.GetActiveAttackInfo().name);
		Assert.True(player.anim.GetCurrentAnimatorStateInfo(0).IsName("Burst Attack"));
		Assert.Equal(10, player.beatMeter);
	}

	// The aim cursor moves at its own speed in unscaled time while aiming slows the game, stays
	// within the hook's reach, and the hook fires on its own once the aim time runs out.
	[Fact]
	public void AimCursorMovesInUnscaledTimeWithinRangeAndTheHookFiresWhenAimTimeEnds()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		player.GetHook().maxDist = 6;
		Step(5);

		Input.SetKey(KeyCode.L, true);
		Step();
		Cursor cursor = player.GetCursor();
		float x = cursor.transform.position.x;
		Input.SetKey(KeyCode.D, true);
		Step(20);
		Assert.Equal(0.2f, Time.timeScale, 3);
		Assert.InRange(cursor.transform.position.x - x, 4.9f, 5.1f);
		Step(40);
		Assert.Equal(6f, cursor.transform.position.x - player.transform.position.x, 2);
		Input.SetKey(KeyCode.D, false);
		Assert.True(cursor.DirTo(player.transform.position).x > 0.99f);

		Step(80);
		Assert.True(player.GetHook().GetActive());
		Assert.False(player.CheckActState(Player.ActionState.Aiming));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(cursor == null);
	}

	// The dodge rules: a hit lands when the dodge isn't ready or the hitbox can't be dodged, and a
	// dodged attacker stays harmless only while it still overlaps the player.
	[Fact]
	public void DodgeNeedsReadinessAndADodgeableHitAndForgetsAttackersThatLeave()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		Step(5);

		player.dodgeReady = false;
		Scene.Press(KeyCode.LeftShift);
		Assert.True(player.GetDodging());
		Hitbox first = Strike(player.transform.position, 1);
		Step(2);
		Assert.Equal(9, player.hurtBox.health);
		Object.Destroy(first.gameObject);
		Step(120);

		player.dodgeReady = true;
		Scene.Press(KeyCode.LeftShift);
		Hitbox heavy = Strike(player.transform.position, 1);
		heavy.dodgeable = false;
		Step(2);
		Assert.Equal(8, player.hurtBox.health);
		Object.Destroy(heavy.gameObject);
		Step(120);

		Scene.Press(KeyCode.LeftShift);
		Hitbox swing = Strike(player.transform.position, 1);
		swing.onlyHitOnce = false;
		Step(60);
		Assert.False(player.GetDodging());
		Assert.Equal(8, player.hurtBox.health);
		swing.transform.position += Vector3.right * 5;
		Step(3);
		swing.transform.position -= Vector3.right * 5;
		Step(3);
		Assert.True(player.hurtBox.health < 8);
	}

	// The heal rules: nothing happens without a full beat segment or at full health, and letting go
	// before beatHealTime restarts the count.
	[Fact]
	public void HealNeedsAFullSegmentAndMissingHealthAndRestartsWhenReleased()
	{
		Level();
		Player player = Agent(new Vector2(0, 0.81f));
		Step(5);

		player.AddBeat(40);
		Input.SetKey(KeyCode.H, true);
		Step(130);
		Assert.Equal(10, player.hurtBox.health);
		Assert.Equal(40, player.beatMeter);
		Assert.False(player.anim.GetBool("Healing"));
		Input.SetKey(KeyCode.H, false);

		Strike(player.transform.position, 2);
		Step(40);
		player.beatMeter = 19;
		Input.SetKey(KeyCode.H, true);
		Step(130);
		Assert.Equal(8, player.hurtBox.health);
		Input.SetKey(KeyCode.H, false);

		player.AddBeat(21);
		Input.SetKey(KeyCode.H, true);
		Step(90);
		Input.SetKey(KeyCode.H, false);
		Step();
		Input.SetKey(KeyCode.H, true);
		Step(90);
		Assert.Equal(8, player.hurtBox.health);
		Step(40);
		Assert.Equal(9, player.hurtBox.health);
		Assert.Equal(20, player.beatMeter);
	}
}
