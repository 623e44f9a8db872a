using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Builds what a level scene holds for the enemy tests: camera, floor, walls, the player, enemy prefabs.
static class EnemyScene
{
	public static Camera MainCamera(float size = 10f)
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 0, -10);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = size;
		return cam;
	}

	public static GameObject Box(string name, Vector2 center, Vector2 size, string layer = "Default")
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = center;
		go.AddComponent<BoxCollider2D>().size = size;
		return go;
	}

	// A floor whose top is at y = 0.
	public static GameObject Floor(float width = 60f) { return Box("Floor", new Vector2(0, -0.5f), new Vector2(width, 1)); }

	// The player as its prefab holds it (body, collider, animator, hurtbox, input, hook and attacks),
	// with the menus' input object it reads.
	public static Player Player(Vector2 pos, int health = 10)
	{
		GameObject menuInput = new GameObject("EventSystem");
		menuInput.AddComponent<UnityEngine.EventSystems.EventSystem>();
		menuInput.AddComponent<MenuInput>();

		GameObject go = new GameObject("Player");
		go.SetActive(false);
		go.tag = "Player";
		go.layer = LayerMask.NameToLayer("Player");
		go.transform.position = pos;
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.6f);
		go.AddComponent<Animator>();
		go.AddComponent<Hurtbox>().health = health;
		go.AddComponent<EffectTrigger>();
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

	// An enemy prefab: root with body, collider, animator, Hurtbox and the enemy script (Enemy layer).
	public static GameObject EnemyPrefab<T>(string name, int health, System.Action<T> setup = null) where T : Actor
	{
		GameObject go = Engine.MakePrefab(name);
		go.tag = "Enemy";
		go.layer = LayerMask.NameToLayer("Enemy");
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>().size = Vector2.one;
		go.AddComponent<Animator>();
		Hurtbox hurt = go.AddComponent<Hurtbox>();
		hurt.health = health;
		T actor = go.AddComponent<T>();
		actor.hurtBox = hurt;
		if (setup != null) setup(actor);
		return go;
	}

	// A scene object built inactive so the caller can wire its inspector fields before it wakes.
	public static T SceneActor<T>(string name, int health, Vector2 pos) where T : Actor
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.tag = "Enemy";
		go.layer = LayerMask.NameToLayer("Enemy");
		go.transform.position = pos;
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>().size = Vector2.one;
		go.AddComponent<Animator>();
		Hurtbox hurt = go.AddComponent<Hurtbox>();
		hurt.health = health;
		T actor = go.AddComponent<T>();
		actor.hurtBox = hurt;
		return actor;
	}

	public static T Spawn<T>(GameObject prefab, Vector2 pos) where T : Component
	{
		return Object.Instantiate(prefab, pos, Quaternion.identity).GetComponent<T>();
	}

	// A projectile prefab: a PhysObject with a trigger circle and a Hitbox that hurts players.
	public static GameObject ProjectilePrefab(string name)
	{
		GameObject go = Engine.MakePrefab(name);
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<CircleCollider2D>().radius = 0.2f;
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.AddComponent<PhysObject>();
		go.AddComponent<Hitbox>().hitsEnemies = false;
		return go;
	}

	// An attack's hitbox (a kinematic trigger) appears over the target for two frames, as a swing's would.
	public static void Hit(Component target, float damage)
	{
		GameObject go = new GameObject("Attack");
		go.SetActive(false);
		go.tag = "HitBox";
		go.transform.position = target.transform.position;
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		BoxCollider2D col = go.AddComponent<BoxCollider2D>();
		col.isTrigger = true;
		col.size = Vector2.one * 0.5f;
		Hitbox hb = go.AddComponent<Hitbox>();
		hb.damage = damage;
		hb.hitsPlayers = false;
		go.SetActive(true);
		Engine.Step();
		Engine.Step();
		Object.Destroy(go);
		Engine.Step();
	}

	// The in-game UI: the UI camera with the MenuController under it and the HP bar spawner.
	public static EnemyHPBarSpawner HPBars()
	{
		GameObject ui = new GameObject("UI Camera");
		ui.SetActive(false);
		Camera cam = ui.AddComponent<Camera>();
		cam.orthographicSize = 10;
		// The menus themselves are not built here, so the MenuController's Start is left off.
		Child(ui, "Menus").AddComponent<MenuController>().enabled = false;
		GameObject bars = Child(ui, "HP Bars");
		EnemyHPBarSpawner spawner = bars.AddComponent<EnemyHPBarSpawner>();

		GameObject bar = Engine.MakePrefab("Enemy HP Bar");
		bar.AddComponent<Slider>();
		bar.AddComponent<EnemyHPBarHandler>();
		spawner.enemyHealthBarPrefab = bar;

		GameObject boss = Engine.MakePrefab("Boss HP Bar");
		boss.AddComponent<Animator>();
		boss.AddComponent<BossHealthBarHandler>().timeUntilMovement = 0.1f;
		Child(boss, "Current").AddComponent<Image>().material = new Material();
		Child(boss, "Anim").AddComponent<Image>().material = new Material();
		spawner.bossHealthBarPrefab = boss;
		ui.SetActive(true);
		return spawner;
	}

	public static int Count(string name)
	{
		return Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
	}

	public static List<GameObject> Named(string name)
	{
		return Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToList();
	}
}

public class EnemyTests : GameTest
{
	public EnemyTests()
	{
		EnemyScene.MainCamera();
		EnemyScene.Floor();
	}

	// Job 1: a walker that sees the player turns to it (the clip's TurnAround event), walks to it and turns at a wall.
	[Fact]
	public void WalkerSeesPlayerWalksTowardItAndTurnsAtAWall()
	{
		EnemyScene.Player(new Vector2(-8, 0.8f));
		EnemyScene.Box("Step", new Vector2(-3, 0.15f), new Vector2(0.5f, 0.3f));
		Enemy walker = EnemyScene.Spawn<Enemy>(EnemyScene.EnemyPrefab<Enemy>("Grunt", 5, e => { e.moveSpeed = 2; }), new Vector2(0, 0.5f));
		Animator anim = walker.GetComponent<Animator>();

		Step(10);
		Assert.True(anim.GetBool("Engaged"));
		Assert.True(anim.GetFloat("xDist") < 0);
		walker.TurnAround();

		float minX = walker.transform.position.x;
		for (int i = 0; i < 180; i++)
		{
			Step();
			minX = Mathf.Min(minX, walker.transform.position.x);
		}
		Assert.True(minX < -1.5f, "walked toward the player: " + minX);
		Assert.True(minX > -2.75f, "stopped at the step: " + minX);
		Assert.True(walker.GetFacingRight());
		Assert.True(walker.transform.position.x > minX + 0.5f);
	}

	// Job 1: a charger whose clip sets charging runs into the wall, hurts itself and is knocked back.
	[Fact]
	public void ChargerChargesIntoAWallAndIsKnockedBack()
	{
		EnemyScene.Player(new Vector2(-8, 0.8f));
		EnemyScene.Box("Wall", new Vector2(4.5f, 2), new Vector2(1, 4));
		Charger charger = EnemyScene.Spawn<Charger>(EnemyScene.EnemyPrefab<Charger>("Charger", 5, c => { c.moveSpeed = 5; c.wallHitDamage = 2; }), new Vector2(0, 0.5f));
		Step(5);
		charger.charging = true;

		int frames = 0;
		while (charger.charging && frames++ < 120) Step();

		Assert.False(charger.charging);
		Assert.Equal(3, charger.hurtBox.GetHealth());
		Assert.True(charger.GetRB().velocity.x < 0);
		Assert.True(charger.transform.position.x < 4f);
	}

	// Job 1: a flyer patrols back and forth inside its bounds; a FlyerBounds zone gives it new ones.
	[Fact]
	public void FlyerPatrolsItsBoundsAndTakesNewBoundsFromAZone()
	{
		EnemyScene.Player(new Vector2(-8, 0.8f));
		FlyingRobot flyer = EnemyScene.Spawn<FlyingRobot>(EnemyScene.EnemyPrefab<FlyingRobot>("Flyer", 3, f =>
		{
			f.moveSpeed = 3;
			f.patrolDir = Vector2.right;
			f.patrolBounds = new Bounds(Vector3.zero, new Vector3(6, 2, 0));
			f.aimDirs = new Vector2[0];
		}), new Vector2(0, 4));

		float minX = 0, maxX = 0;
		for (int i = 0; i < 240; i++)
		{
			Step();
			minX = Mathf.Min(minX, flyer.transform.position.x);
			maxX = Mathf.Max(maxX, flyer.transform.position.x);
		}
		Assert.InRange(maxX, 2f, 3.2f);
		Assert.InRange(minX, -3.2f, -2f);
		Assert.InRange(flyer.transform.position.y, 3.5f, 4.5f);

		GameObject zone = EnemyScene.Box("Flyer Zone", new Vector2(10, 4), new Vector2(30, 6));
		zone.GetComponent<BoxCollider2D>().isTrigger = true;
		zone.AddComponent<FlyerBounds>();
		maxX = 0;
		for (int i = 0; i < 480; i++)
		{
			Step();
			maxX = Mathf.Max(maxX, flyer.transform.position.x);
		}
		Assert.Equal(10f, flyer.patrolBounds.center.x, 2);
		Assert.True(maxX > 5f, "patrols the zone's wider box: " + maxX);
	}

	// Job 2: hits lower health, the second passes the stun threshold, EndStun (clip event) ends it,
	// and the killing hit spawns the remains and beats and removes the enemy.
	[Fact]
	public void HitsStunPastTheThresholdAndDeathLeavesRemainsAndBeats()
	{
		EnemyScene.Player(new Vector2(-8, 0.8f));
		GameObject beatSpawner = new GameObject("Beat Spawner");
		beatSpawner.AddComponent<BeatSpawner>().beatPrefab = Engine.MakePrefab("Beat");
		GameObject remains = Engine.MakePrefab("Remains");
		Enemy enemy = EnemyScene.Spawn<Enemy>(EnemyScene.EnemyPrefab<Enemy>("Grunt", 6, e =>
		{
			e.stunThreshold = 3;
			e.stunThreshReset = 1;
			e.GetComponent<Hurtbox>().spawnOnDeath = remains;
			e.GetComponent<Hurtbox>().beatOnDestroy = 2;
		}), new Vector2(0, 0.5f));
		Hurtbox hurt = enemy.GetComponent<Hurtbox>();
		Step(5);

		EnemyScene.Hit(enemy, 2);
		Assert.Equal(4, hurt.GetHealth());
		Assert.False(enemy.GetStunned());

		EnemyScene.Hit(enemy, 2);
		Assert.Equal(2, hurt.GetHealth());
		Assert.True(enemy.GetStunned());
		Assert.True(enemy.GetComponent<Animator>().GetBool("Stun"));
		enemy.EndStun();
		Assert.False(enemy.GetStunned());

		EnemyScene.Hit(enemy, 2);
		Assert.True(enemy == null);
		Assert.Equal(1, EnemyScene.Count("Remains(Clone)"));
		Assert.Equal(2, EnemyScene.Count("Beat(Clone)"));
	}

	// Job 2 rule: a stun threshold below 0 means the enemy is never stunned.
	[Fact]
	public void NegativeStunThresholdNeverStuns()
	{
		EnemyScene.Player(new Vector2(-8, 0.8f));
		Enemy enemy = EnemyScene.Spawn<Enemy>(EnemyScene.EnemyPrefab<Enemy>("Grunt", 6, e => { e.stunThreshold = -1; }), new Vector2(0, 0.5f));
		Step(5);
		EnemyScene.Hit(enemy, 1);
		EnemyScene.Hit(enemy, 1);
		Assert.Equal(4, enemy.hurtBox.GetHealth());
		Assert.False(enemy.GetStunned());
	}

	// Job 3: the thrower's clip event throws a ballistic shot that reaches the player.
	[Fact]
	public void ThrowerThrowsAShotThatReachesThePlayer()
	{
		Player player = EnemyScene.Player(new Vector2(6, 0.8f));
		GameObject spit = EnemyScene.ProjectilePrefab("Spit");
		GameObject prefab = EnemyScene.EnemyPrefab<Enemy>("Spitter", 3);
		EnemyThrower thrower = EnemyScene.Child(prefab, "Mouth").AddComponent<EnemyThrower>();
		thrower.throwObjects = new[] { spit };
		thrower.throwForce = new Vector2(6, 6);
		EnemyScene.Spawn<Enemy>(prefab, new Vector2(0, 0.5f));
		Step(5);

		Object.FindObjectOfType<EnemyThrower>().ThrowAnim();
		Assert.True(ClosestApproach("Spit(Clone)", player.transform, 120) < 0.6f);
	}

	// Job 3: a tracking turret sees the player and its Fire event shoots at it.
	[Fact]
	public void TurretSeesThePlayerAndFiresAtIt()
	{
		Player player = EnemyScene.Player(new Vector2(6, 0.8f));
		GameObject prefab = EnemyScene.EnemyPrefab<Turret>("Turret", 3, t => { t.trackTarget = true; t.viewAngle = 180; });
		prefab.GetComponent<Rigidbody2D>().isKinematic = true;
		EnemyThrower thrower = prefab.AddComponent<EnemyThrower>();
		thrower.throwObjects = new[] { EnemyScene.ProjectilePrefab("Gas") };
		thrower.throwForce = new Vector2(6, 6);
		thrower.projectileGravity = 1;
		Turret turret = EnemyScene.Spawn<Turret>(prefab, new Vector2(0, 0.5f));
		Step(5);

		Assert.True(turret.GetComponent<Animator>().GetBool("hasLoS"));
		turret.Fire();
		Assert.True(ClosestApproach("Gas(Clone)", player.transform, 120) < 0.6f);
	}

	// Job 3 rule: an untracked turret fires at the thrower's own throw velocity, not at unit speed.
	[Fact]
	public void UntrackedTurretFiresAtItsThrowForce()
	{
		EnemyScene.Player(new Vector2(6, 0.8f));
		GameObject prefab = EnemyScene.EnemyPrefab<Turret>("Turret", 3);
		prefab.GetComponent<Rigidbody2D>().isKinematic = true;
		EnemyThrower thrower = prefab.AddComponent<EnemyThrower>();
		thrower.throwObjects = new[] { EnemyScene.ProjectilePrefab("Gas") };
		thrower.aimAtPlayer = false;
		thrower.throwForce = new Vector2(8, 0);
		Turret turret = EnemyScene.Spawn<Turret>(prefab, new Vector2(0, 0.5f));
		Step(5);

		turret.Fire();
		Assert.Equal(8f, EnemyScene.Named("Gas(Clone)").Single().GetComponent<Rigidbody2D>().velocity.x, 2);
	}

	float ClosestApproach(string shot, Transform target, int frames)
	{
		float best = float.MaxValue;
		for (int i = 0; i < frames; i++)
		{
			Step();
			foreach (GameObject go in EnemyScene.Named(shot))
				best = Mathf.Min(best, Vector2.Distance(go.transform.position, target.GetComponent<Collider2D>().bounds.center));
		}
		return best;
	}

	// Job 3: a bomb bounces off the floor and explodes on the first hurtbox it meets.
	[Fact]
	public void BombBouncesOffTheFloorAndExplodesOnAHurtbox()
	{
		EnemyScene.Player(new Vector2(-8, 0.8f));
		GameObject explosion = Engine.MakePrefab("Explosion");
		GameObject prefab = Engine.MakePrefab("Bomb");
		prefab.layer = LayerMask.NameToLayer("PhysObject");
		prefab.AddComponent<Rigidbody2D>();
		prefab.AddComponent<CircleCollider2D>().radius = 0.25f;
		prefab.AddComponent<Hurtbox>().spawnOnDeath = explosion;
		prefab.AddComponent<Hitbox>().damage = 2;
		Bomb bomb = prefab.AddComponent<Bomb>();
		bomb.bounceCount = 3;
		bomb.maxVel = 20;
		GameObject dummy = EnemyScene.Box("Dummy", new Vector2(5, 1), new Vector2(1, 2), "Enemy");
		Hurtbox target = dummy.AddComponent<Hurtbox>();
		target.health = 5;

		bomb = EnemyScene.Spawn<Bomb>(prefab, new Vector2(0, 3));
		bomb.SetVel(new Vector2(2, 0));
		bool bounced = false;
		for (int i = 0; i < 240 && bomb != null; i++)
		{
			float vy = bomb.GetRB().velocity.y;
			Step();
			if (bomb != null && vy < 0 && bomb.GetRB().velocity.y > 0) bounced = true;
		}
		Assert.True(bounced);
		Assert.True(bomb == null);
		Assert.Equal(3, target.GetHealth());
		Assert.True(EnemyScene.Named("Explosion(Clone)").Single().transform.position.x > 3.5f);
	}

	// Job 3: the laser's raycast sizes its beam and collider; off, it retracts and turns off.
	[Fact]
	public void LaserSizesItsBeamByRaycastAndRetracts()
	{
		GameObject wall = EnemyScene.Box("Wall", new Vector2(4.5f, 1), new Vector2(1, 4));
		GameObject go = new GameObject("Laser");
		go.SetActive(false);
		go.layer = LayerMask.NameToLayer("Enemy");
		go.transform.position = new Vector2(0, 1);
		BoxCollider2D col = go.AddComponent<BoxCollider2D>();
		col.isTrigger = true;
		col.size = new Vector2(0, 0.5f);
		LineRenderer line = go.AddComponent<LineRenderer>();
		go.AddComponent<Hitbox>();
		Laser laser = go.AddComponent<Laser>();
		go.SetActive(true);

		Step(30);
		Assert.Equal(4f, col.size.x, 2);
		Assert.Equal(2f, col.offset.x, 2);
		Assert.Equal(4f, line.GetPosition(1).x, 2);

		Object.Destroy(wall);
		Step(30);
		Assert.Equal(laser.maxDist, col.size.x, 2);

		laser.active = false;
		Step(30);
		Assert.False(col.enabled);
		Assert.False(line.enabled);
	}

	// Job 4: a spawner spawns on its interval up to its cap, and spawns again when one is gone.
	[Fact]
	public void SpawnerSpawnsOnItsIntervalUpToItsCap()
	{
		EnemyScene.Player(new Vector2(-3, 0.8f));
		GameObject go = new GameObject("Spawner");
		go.transform.position = new Vector2(0, 2);
		Spawner spawner = go.AddComponent<Spawner>();
		spawner.spawnPrefabs = new[] { Engine.MakePrefab("Crate") };
		spawner.spawnInterval = 0.5f;
		spawner.maxObjects = 2;

		Engine.Run(0.4f);
		Assert.Equal(0, EnemyScene.Count("Crate(Clone)"));
		Engine.Run(0.2f);
		Assert.Equal(1, EnemyScene.Count("Crate(Clone)"));
		Engine.Run(2f);
		Assert.Equal(2, EnemyScene.Count("Crate(Clone)"));

		Object.Destroy(EnemyScene.Named("Crate(Clone)")[0]);
		Engine.Run(0.6f);
		Assert.Equal(2, EnemyScene.Count("Crate(Clone)"));
	}

	// A monster closet: a Trigger zone starts the EventWave (as its activator, or through its Switch's
	// onTurnOn), and the EventWave feeds its WaveSpawner.
	EventWave Closet(GameObject grunt, List<int> finished, bool bySwitch = false)
	{
		GameObject zone = EnemyScene.Box("Closet Zone", new Vector2(-3, 1), new Vector2(2, 4), "Trigger");
		zone.GetComponent<BoxCollider2D>().isTrigger = true;
		Trigger trigger = zone.AddComponent<Trigger>();
		trigger.enabler = Trigger.TriggerEnabler.Player;
		trigger.type = Trigger.TriggerType.Once;

		Hurtbox enemy = grunt.GetComponent<Hurtbox>();
		GameObject go = new GameObject("Monster Closet");
		go.SetActive(false);
		go.transform.position = new Vector2(2, 0.5f);
		WaveSpawner spawner = go.AddComponent<WaveSpawner>();
		spawner.spawnInterval = 0.2f;
		spawner.enemyInfoArray = new EnemySpawnInfo[0]; // as the serializer leaves it
		go.AddComponent<CheckpointTrackable>();
		EventWave wave = go.AddComponent<EventWave>();
		if (bySwitch)
		{
			trigger.masterSwitch = zone.AddComponent<Switch>();
			trigger.masterSwitch.onTurnOn.AddListener(wave.StartEvent);
		}
		else wave.activator = trigger;
		wave.waves = new[]
		{
			new WaveInfo { enemies = new[] { new EnemySpawnInfo { enemyHurtbox = enemy } } },
			new WaveInfo { enemies = new[] { new EnemySpawnInfo { enemyHurtbox = enemy }, new EnemySpawnInfo { enemyHurtbox = enemy, needToBeDefeated = false } } },
		};
		wave.onFinish = new UnityEngine.Events.UnityEvent();
		wave.onFinish.AddListener(() => finished.Add(1));
		go.SetActive(true);
		return wave;
	}

	// Job 4: the closet's waves spawn in turn and the event finishes once the must-defeat enemies are gone.
	[Fact]
	public void EventWaveSpawnsItsWavesAndFinishesWhenTheyAreDefeated()
	{
		Player player = EnemyScene.Player(new Vector2(-8, 0.8f));
		List<int> finished = new List<int>();
		EventWave wave = Closet(EnemyScene.EnemyPrefab<Enemy>("Grunt", 1), finished);

		Engine.Run(1f);
		Assert.Equal(0, EnemyScene.Count("Grunt(Clone)"));

		player.transform.position = new Vector2(-3, 0.8f);
		Engine.Run(1f);
		List<GameObject> first = EnemyScene.Named("Grunt(Clone)");
		Assert.Single(first);

		first[0].GetComponent<Hurtbox>().Damage(1);
		Engine.Run(1f);
		List<GameObject> second = EnemyScene.Named("Grunt(Clone)");
		Assert.Equal(2, second.Count);
		Assert.False(wave.HasFinished());

		second.OrderBy(g => g.GetInstanceID()).First().GetComponent<Hurtbox>().Damage(1);
		Engine.Run(0.5f);
		Assert.True(wave.HasFinished());
		Assert.Single(finished);
		Assert.Equal(1, EnemyScene.Count("Grunt(Clone)"));
	}

	// Job 4: a closet whose zone's Switch starts it through onTurnOn spawns its first wave.
	[Fact]
	public void EventWaveStartsFromItsZoneSwitch()
	{
		Player player = EnemyScene.Player(new Vector2(-8, 0.8f));
		EventWave wave = Closet(EnemyScene.EnemyPrefab<Enemy>("Grunt", 1), new List<int>(), true);
		Engine.Run(0.5f);
		Assert.Equal(0, EnemyScene.Count("Grunt(Clone)"));

		player.transform.position = new Vector2(-3, 0.8f);
		Engine.Run(1f);
		Assert.Equal(1, EnemyScene.Count("Grunt(Clone)"));
		Assert.False(wave.HasFinished());
	}

	// Job 4: a closet finished before a checkpoint save is restored finished by the checkpoint load and never spawns again.
	[Fact]
	public void EventWaveFinishedAtACheckpointStaysFinishedAfterRespawn()
	{
		Player player = EnemyScene.Player(new Vector2(-3, 0.8f));
		GameObject grunt = EnemyScene.EnemyPrefab<Enemy>("Grunt", 1);
		List<int> finished = new List<int>();
		EventWave wave = Closet(grunt, finished);
		for (int i = 0; i < 10 && !wave.HasFinished(); i++)
		{
			Engine.Run(0.5f);
			foreach (GameObject g in EnemyScene.Named("Grunt(Clone)")) g.GetComponent<Hurtbox>().Damage(1);
		}
		Assert.True(wave.HasFinished());
		CheckpointManager.Instance.Save();

		player.transform.position = new Vector2(-8, 0.8f);
		Object.Destroy(wave.activator.gameObject);
		Object.Destroy(wave.gameObject);
		Engine.Run(0.5f);
		wave = Closet(grunt, finished);
		Step();
		CheckpointManager.Instance.Load();
		player.transform.position = new Vector2(-3, 0.8f);
		Engine.Run(1.5f);
		Assert.True(wave.HasFinished());
		Assert.Equal(0, EnemyScene.Count("Grunt(Clone)"));
		Assert.Single(finished);
	}

	// Job 5: a damaged enemy gets an HP bar that shows its health and follows it.
	[Fact]
	public void DamagedEnemyGetsAnHPBarThatFollowsIt()
	{
		EnemyScene.Player(new Vector2(-8, 0.8f));
		EnemyScene.HPBars();
		Enemy enemy = EnemyScene.Spawn<Enemy>(EnemyScene.EnemyPrefab<Enemy>("Grunt", 4), new Vector2(0, 0.5f));
		Step(5);
		Assert.Null(enemy.hurtBox.hpBar);

		EnemyScene.Hit(enemy, 1);
		EnemyHPBarHandler bar = enemy.hurtBox.hpBar;
		Assert.NotNull(bar);
		Assert.Equal(0.75f, bar.GetComponent<Slider>().value, 3);

		enemy.transform.position = new Vector2(3, 0.5f);
		Step(30);
		Assert.True(bar.gameObject.activeSelf);
		Assert.Equal(3f, bar.transform.position.x, 2);
		Assert.Equal(1.5f, bar.transform.position.y, 2);
	}

	// Job 5: the boss bar shows the boss's health, trails the damage and leaves when it is empty.
	[Fact]
	public void BossBarShowsTheBossHealthAndLeavesWhenEmpty()
	{
		EnemyScene.Player(new Vector2(-8, 0.8f));
		EnemyHPBarSpawner bars = EnemyScene.HPBars();
		Enemy boss = EnemyScene.Spawn<Enemy>(EnemyScene.EnemyPrefab<Enemy>("Boss", 10, e => e.GetComponent<Hurtbox>().spawnHealthBarOnHit = false), new Vector2(0, 0.5f));
		Step(2);
		bars.SpawnBossHealthBar(boss.hurtBox);
		BossHealthBarHandler bar = Object.FindObjectOfType<BossHealthBarHandler>();
		Animator barAnim = bar.GetComponent<Animator>();
		Material current = bar.transform.Find("Current").GetComponent<Image>().material;
		Material trail = bar.transform.Find("Anim").GetComponent<Image>().material;
		Assert.True(barAnim.GetBool("On Screen"));

		EnemyScene.Hit(boss, 5);
		Assert.Equal(0.5f, current.GetFloat("_CutoffPerc"), 3);
		Assert.True(trail.GetFloat("_CutoffPerc") > 0.5f);
		Step(90);
		Assert.Equal(0.5f, trail.GetFloat("_CutoffPerc"), 3);

		boss.hurtBox.Damage(5);
		Step(150);
		Assert.Equal(0f, trail.GetFloat("_CutoffPerc"), 3);
		Assert.False(barAnim.GetBool("On Screen"));
	}
}
