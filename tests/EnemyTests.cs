using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : GameTest
{
	public EnemyTests()
	{
		Scene.MainCamera();
		Scene.Floor();
	}

	// A walker that sees the player turns to it (the clip's TurnAround event), walks to it and turns at a wall.
	[Fact]
	public void WalkerSeesPlayerWalksTowardItAndTurnsAtAWall()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		Scene.Box("Step", new Vector2(-3, 0.15f), new Vector2(0.5f, 0.3f));
		Enemy walker = Scene.Spawn<Enemy>(Scene.EnemyPrefab<Enemy>("Grunt", 5, e => { e.moveSpeed = 2; }), new Vector2(0, 0.5f));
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

	// A walker that reaches its target range below a player on a ledge, before the ledge is in
	// jump reach, jumps up once it is.
	[Fact]
	public void WalkerBelowThePlayerAtTargetRangeJumpsUpOnceTheLedgeIsInReach()
	{
		Scene.Player(new Vector2(3.5f, 2.3f));
		Scene.Box("Ledge", new Vector2(5.5f, 0.75f), new Vector2(5, 1.5f));
		Enemy walker = Scene.Spawn<Enemy>(Scene.EnemyPrefab<Enemy>("Grunt", 5, e =>
		{
			e.moveSpeed = 2;
			e.jumpHeight = 2;
			e.jumpDist = 2;
			e.jumpUpIfBelow = true;
			e.targetDistance = new Vector2(0, 3);
			e.jumpDropThreshold = new Vector2(1, -1);
		}), new Vector2(-3, 0.5f));

		Engine.Run(5f);
		Assert.True(walker.transform.position.y > 1.9f);
	}

	// A charger whose clip sets charging runs into the wall, hurts itself and is knocked back.
	[Fact]
	public void ChargerChargesIntoAWallAndIsKnockedBack()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		Scene.Box("Wall", new Vector2(4.5f, 2), new Vector2(1, 4));
		Charger charger = Scene.Spawn<Charger>(Scene.EnemyPrefab<Charger>("Charger", 5, c => { c.moveSpeed = 5; c.wallHitDamage = 2; }), new Vector2(0, 0.5f));
		Step(5);
		charger.charging = true;

		int frames = 0;
		while (charger.charging && frames++ < 120) Step();

		Assert.False(charger.charging);
		Assert.Equal(3, charger.hurtBox.GetHealth());
		Assert.True(charger.GetRB().velocity.x < 0);
		Assert.True(charger.transform.position.x < 4f);
	}

	// A flyer patrols back and forth inside its bounds; a FlyerBounds zone gives it new ones.
	[Fact]
	public void FlyerPatrolsItsBoundsAndTakesNewBoundsFromAZone()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		FlyingRobot flyer = Scene.Spawn<FlyingRobot>(Scene.EnemyPrefab<FlyingRobot>("Flyer", 3, f =>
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

		GameObject zone = Scene.Box("Flyer Zone", new Vector2(10, 4), new Vector2(30, 6));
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

	// Hits lower health, the second passes the stun threshold, EndStun (clip event) ends it,
	// and the killing hit spawns the remains and beats and removes the enemy; a threshold below 0 never stuns.
	[Fact]
	public void HitsStunPastTheThresholdAndDeathLeavesRemainsAndBeats()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		Scene.BeatSpawner(Vector2.zero);
		GameObject remains = Engine.MakePrefab("Remains");
		Enemy enemy = Scene.Spawn<Enemy>(Scene.EnemyPrefab<Enemy>("Grunt", 6, e =>
		{
			e.stunThreshold = 3;
			e.stunThreshReset = 1;
			e.hurtBox.spawnOnDeath = remains;
			e.hurtBox.beatOnDestroy = 2;
		}), new Vector2(0, 0.5f));
		Enemy steady = Scene.Spawn<Enemy>(Scene.EnemyPrefab<Enemy>("Steady", 6, e => e.stunThreshold = -1), new Vector2(4, 0.5f));
		Hurtbox hurt = enemy.GetComponent<Hurtbox>();
		Step(5);

		Scene.Hit(enemy, 2);
		Assert.Equal(4, hurt.GetHealth());
		Assert.False(enemy.GetStunned());

		Scene.Hit(enemy, 2);
		Assert.Equal(2, hurt.GetHealth());
		Assert.True(enemy.GetStunned());
		Assert.True(enemy.GetComponent<Animator>().GetBool("Stun"));
		enemy.EndStun();
		Assert.False(enemy.GetStunned());
		Scene.Hit(steady, 2);
		Scene.Hit(steady, 2);
		Assert.Equal(2, steady.hurtBox.GetHealth());
		Assert.False(steady.GetStunned());

		Scene.Hit(enemy, 2);
		Assert.True(enemy == null);
		Assert.Single(Scene.Named("Remains(Clone)"));
		Assert.Equal(2, Scene.Named("Beat(Clone)").Count);

		// A hurtbox with a damage threshold still dies when its delayed death runs out, and when
		// its health is set to zero.
		Enemy armoured = Scene.Spawn<Enemy>(Scene.EnemyPrefab<Enemy>("Armoured", 2, e =>
		{
			e.hurtBox.minDamage = 2;
			e.hurtBox.delayDeathTime = 0.2f;
		}), new Vector2(0, 0.5f));
		Enemy plated = Scene.Spawn<Enemy>(Scene.EnemyPrefab<Enemy>("Plated", 3, e => e.hurtBox.minDamage = 2), new Vector2(4, 0.5f));
		Step(5);
		Scene.Hit(armoured, 2);
		Assert.Equal(0, armoured.hurtBox.GetHealth());
		Engine.Run(0.5f);
		Assert.True(armoured == null);
		plated.hurtBox.SetHealth(0);
		Step();
		Assert.True(plated == null);
	}

	// The thrower's clip event throws a ballistic shot that reaches the player.
	[Fact]
	public void ThrowerThrowsAShotThatReachesThePlayer()
	{
		Player player = Scene.Player(new Vector2(6, 0.8f));
		GameObject spit = Scene.ProjectilePrefab("Spit");
		GameObject prefab = Scene.EnemyPrefab<Enemy>("Spitter", 3);
		EnemyThrower thrower = Scene.Add<EnemyThrower>(prefab, "Mouth");
		thrower.throwObjects = new[] { spit };
		thrower.throwForce = new Vector2(6, 6);
		Scene.Spawn<Enemy>(prefab, new Vector2(0, 0.5f));
		Step(5);

		Object.FindObjectOfType<EnemyThrower>().ThrowAnim();
		Assert.True(ClosestApproach("Spit(Clone)", player.transform, 120) < 0.6f);
	}

	// A turret on the floor whose EnemyThrower shoots "Gas" at throwForce.
	static Turret Turret(bool track, Vector2 throwForce)
	{
		GameObject prefab = Scene.EnemyPrefab<Turret>("Turret", 3, t => { t.trackTarget = track; t.viewAngle = 180; });
		prefab.GetComponent<Rigidbody2D>().isKinematic = true;
		EnemyThrower thrower = prefab.AddComponent<EnemyThrower>();
		thrower.throwObjects = new[] { Scene.ProjectilePrefab("Gas") };
		thrower.aimAtPlayer = track;
		thrower.throwForce = throwForce;
		thrower.projectileGravity = 1;
		return Scene.Spawn<Turret>(prefab, new Vector2(0, 0.5f));
	}

	// A tracking turret sees the player and its Fire event shoots at it.
	[Fact]
	public void TurretSeesThePlayerAndFiresAtIt()
	{
		Player player = Scene.Player(new Vector2(6, 0.8f));
		Turret turret = Turret(true, new Vector2(6, 6));
		Step(5);

		Assert.True(turret.GetComponent<Animator>().GetBool("hasLoS"));
		turret.Fire();
		Assert.True(ClosestApproach("Gas(Clone)", player.transform, 120) < 0.6f);
	}

	// An untracked turret fires at the thrower's own throw velocity, not at unit speed.
	[Fact]
	public void UntrackedTurretFiresAtItsThrowForce()
	{
		Scene.Player(new Vector2(6, 0.8f));
		Turret turret = Turret(false, new Vector2(8, 0));
		Step(5);

		turret.Fire();
		Assert.Equal(8f, Scene.Named("Gas(Clone)").Single().GetComponent<Rigidbody2D>().velocity.x, 2);
	}

	static float ClosestApproach(string shot, Transform target, int frames)
	{
		float best = float.MaxValue;
		for (int i = 0; i < frames; i++)
		{
			Step();
			foreach (GameObject go in Scene.Named(shot))
				best = Mathf.Min(best, Vector2.Distance(go.transform.position, target.GetComponent<Collider2D>().bounds.center));
		}
		return best;
	}

	// A bomb bounces off the floor and explodes on the first hurtbox it meets.
	[Fact]
	public void BombBouncesOffTheFloorAndExplodesOnAHurtbox()
	{
		Scene.Player(new Vector2(-8, 0.8f));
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
		GameObject dummy = Scene.Box("Dummy", new Vector2(5, 1), new Vector2(1, 2), "Enemy");
		Hurtbox target = dummy.AddComponent<Hurtbox>();
		target.health = 5;

		bomb = Scene.Spawn<Bomb>(prefab, new Vector2(0, 3));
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
		Assert.True(Scene.Named("Explosion(Clone)").Single().transform.position.x > 3.5f);
	}

	// The laser's raycast sizes its beam and collider; off, it retracts and turns off.
	[Fact]
	public void LaserSizesItsBeamByRaycastAndRetracts()
	{
		GameObject wall = Scene.Box("Wall", new Vector2(4.5f, 1), new Vector2(1, 4));
		GameObject go = Scene.Inactive("Laser", new Vector2(0, 1));
		go.layer = LayerMask.NameToLayer("Enemy");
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

	// A spawner spawns on its interval up to its cap, and spawns again when one is gone.
	[Fact]
	public void SpawnerSpawnsOnItsIntervalUpToItsCap()
	{
		Scene.Player(new Vector2(-3, 0.8f));
		GameObject go = new GameObject("Spawner");
		go.transform.position = new Vector2(0, 2);
		Spawner spawner = go.AddComponent<Spawner>();
		spawner.spawnPrefabs = new[] { Engine.MakePrefab("Crate") };
		spawner.spawnInterval = 0.5f;
		spawner.maxObjects = 2;

		Engine.Run(0.4f);
		Assert.Empty(Scene.Named("Crate(Clone)"));
		Engine.Run(0.2f);
		Assert.Single(Scene.Named("Crate(Clone)"));
		Engine.Run(2f);
		Assert.Equal(2, Scene.Named("Crate(Clone)").Count);

		Object.Destroy(Scene.Named("Crate(Clone)")[0]);
		Engine.Run(0.6f);
		Assert.Equal(2, Scene.Named("Crate(Clone)").Count);
	}

	// A monster closet: a Trigger zone starts the EventWave (as its activator, or through its Switch's
	// onTurnOn), and the EventWave feeds its WaveSpawner.
	EventWave Closet(GameObject grunt, List<int> finished, bool bySwitch = false)
	{
		GameObject zone = Scene.Zone("Closet Zone", new Vector2(-3, 1), new Vector2(2, 4));
		Trigger trigger = zone.AddComponent<Trigger>();
		trigger.enabler = Trigger.TriggerEnabler.Player;
		trigger.type = Trigger.TriggerType.Once;

		Hurtbox enemy = grunt.GetComponent<Hurtbox>();
		GameObject go = Scene.Inactive("Monster Closet", new Vector2(2, 0.5f));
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
		zone.SetActive(true);
		return wave;
	}

	// The closet's zone Switch starts it through onTurnOn, its waves spawn in turn and the event
	// finishes once the must-defeat enemies are gone.
	[Fact]
	public void EventWaveSpawnsItsWavesAndFinishesWhenTheyAreDefeated()
	{
		Player player = Scene.Player(new Vector2(-8, 0.8f));
		List<int> finished = new List<int>();
		EventWave wave = Closet(Scene.EnemyPrefab<Enemy>("Grunt", 1), finished, true);

		Engine.Run(1f);
		Assert.Empty(Scene.Named("Grunt(Clone)"));

		player.transform.position = new Vector2(-3, 0.8f);
		Engine.Run(1f);
		List<GameObject> first = Scene.Named("Grunt(Clone)");
		Assert.Single(first);

		first[0].GetComponent<Hurtbox>().Damage(1);
		Engine.Run(1f);
		List<GameObject> second = Scene.Named("Grunt(Clone)");
		Assert.Equal(2, second.Count);
		Assert.False(wave.HasFinished());

		second.OrderBy(g => g.GetInstanceID()).First().GetComponent<Hurtbox>().Damage(1);
		Engine.Run(0.5f);
		Assert.True(wave.HasFinished());
		Assert.Single(finished);
		Assert.Single(Scene.Named("Grunt(Clone)"));
	}

	// A closet finished before a checkpoint save is restored finished by the checkpoint load and never spawns again.
	[Fact]
	public void EventWaveFinishedAtACheckpointStaysFinishedAfterRespawn()
	{
		Player player = Scene.Player(new Vector2(-3, 0.8f));
		GameObject grunt = Scene.EnemyPrefab<Enemy>("Grunt", 1);
		List<int> finished = new List<int>();
		EventWave wave = Closet(grunt, finished);
		for (int i = 0; i < 10 && !wave.HasFinished(); i++)
		{
			Engine.Run(0.5f);
			foreach (GameObject g in Scene.Named("Grunt(Clone)")) g.GetComponent<Hurtbox>().Damage(1);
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
		Assert.Empty(Scene.Named("Grunt(Clone)"));
		Assert.Single(finished);
	}

	// A damaged enemy gets an HP bar that shows its health and follows it.
	[Fact]
	public void DamagedEnemyGetsAnHPBarThatFollowsIt()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		Scene.HPBars();
		Enemy enemy = Scene.Spawn<Enemy>(Scene.EnemyPrefab<Enemy>("Grunt", 4), new Vector2(0, 0.5f));
		Step(5);
		Assert.Null(enemy.hurtBox.hpBar);

		Scene.Hit(enemy, 1);
		EnemyHPBarHandler bar = enemy.hurtBox.hpBar;
		Assert.NotNull(bar);
		Assert.Equal(0.75f, bar.GetComponent<Slider>().value, 3);

		enemy.transform.position = new Vector2(3, 0.5f);
		Step(30);
		Assert.True(bar.gameObject.activeSelf);
		Assert.Equal(3f, bar.transform.position.x, 2);
		Assert.Equal(1.5f, bar.transform.position.y, 2);
	}

	// The boss bar shows the boss's health, trails the damage and leaves when it is empty.
	[Fact]
	public void BossBarShowsTheBossHealthAndLeavesWhenEmpty()
	{
		Scene.Player(new Vector2(-8, 0.8f));
		EnemyHPBarSpawner bars = Scene.HPBars();
		Enemy boss = Scene.Spawn<Enemy>(Scene.EnemyPrefab<Enemy>("Boss", 10, e => e.hurtBox.spawnHealthBarOnHit = false), new Vector2(0, 0.5f));
		Step(2);
		bars.SpawnBossHealthBar(boss.hurtBox);
		BossHealthBarHandler bar = Object.FindObjectOfType<BossHealthBarHandler>();
		Animator barAnim = bar.GetComponent<Animator>();
		Material current = bar.transform.Find("Current").GetComponent<Image>().material;
		Material trail = bar.transform.Find("Anim").GetComponent<Image>().material;
		Assert.True(barAnim.GetBool("On Screen"));

		Scene.Hit(boss, 5);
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
