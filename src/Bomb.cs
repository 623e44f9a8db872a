/*
 * A throwable physics object that bounces off Default-layer surfaces and destroys itself when it
 * hits a hurtbox or runs out of bounces. While held it is invulnerable and records the player as
 * its parent. After release, cooldownTimer spaces out hits and bounce counting, and parentTimer
 * decides when the thrower stops being immune.
 */
using UnityEngine;

public class Bomb : PhysObject {
	[Header("Bomb Settings")]
	[Range(0f, 1f)]
	public float bounceAmount = 1f;
	public int bounceCount = 1;
	public float hitCooldown = 0.1f;
	public float parentCooldown = 2f;
	public float explosionDelay = 1f;

	protected Animator anim;
	protected Hurtbox hurt;
	protected Hitbox hitbox;
	protected float cooldownTimer, parentTimer;
	protected LayerMask bounceMask;
	protected Hurtbox lastParent;

	protected virtual void Start() {
		Initialize();
		anim = GetComponent<Animator>();
		hurt = GetComponent<Hurtbox>();
		hitbox = GetComponent<Hitbox>();

		cooldownTimer = hitCooldown;
		parentTimer = parentCooldown;

		// Layer bits for Default, Player, Enemy and PhysObject combined; adding distinct single
		// bits gives the same result as OR-ing them.
		bounceMask = (1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("Player")) + (1 << LayerMask.NameToLayer("Enemy")) + (1 << LayerMask.NameToLayer("PhysObject"));
	}

	protected virtual void FixedUpdate() {
		if (CutsceneEvent.active) return;

		if (GetHitStop()) {
			UpdateHitstop();
		} else {
			PhysUpdates();
			if (GetHeld()) {
				cooldownTimer = hitCooldown;
				parentTimer = parentCooldown;
				lastParent = Player.player.hurtBox;
				hurt.SetBlockPlayerDamageOnDeath(true);
				
				if (hurt != null) {
					hurt.SetInvulnerable(true);
				}
			} else {
				if (hurt != null && hurt.GetInvulnerable()) {
					hurt.SetInvulnerable(false);
				}

				if (cooldownTimer > 0f) {
					cooldownTimer -= Time.deltaTime;
				}

				if (parentTimer > 0f) {
					parentTimer -= Time.deltaTime;
					if (parentTimer <= 0f) {
						lastParent = null;
						hurt.SetBlockPlayerDamageOnDeath(false);
					}
				}

				CheckHit();

				// Once bounceCount reaches zero, explosionDelay itself is counted down, and then
				// the bomb damages itself by its full health.
				if (bounceCount <= 0f && hurt != null) {
					explosionDelay -= Time.deltaTime;
					if (explosionDelay <= 0f) hurt.Damage(hurt.health);
				}

				if (anim != null) {
					anim.SetInteger("BounceNum", bounceCount);
				}
			}
		}
	}

	protected virtual void CheckHit() {
		RaycastHit2D[] hits = new RaycastHit2D[5];
		ContactFilter2D cFilter = new ContactFilter2D();
		cFilter.SetLayerMask(bounceMask);
		// Sweeps the collider along this step's travel distance and keeps at most five hits.
		col.Cast(rb.velocity.normalized, cFilter, hits, rb.velocity.magnitude * Time.deltaTime);

		bool bounce = false;
		for (int i = 0; i < hits.Length; i++) {
			if (hits[i].collider != null) {
				if (hits[i].collider.tag == "OneWay" && GetIgnorePlats()) {
					AddIgnore(hits[i].collider);
				}
				if (hits[i].collider.gameObject.layer == LayerMask.NameToLayer("Default")) {
					// Only surfaces facing against the motion bounce. Reflect turns (3,-4) off a
					// floor with normal (0,1) into (3,4), and bounceAmount is then applied to the
					// term projected on the normal.
					if (Vector2.Angle(hits[i].normal, rb.velocity.normalized) >= 90 && Tools.CheckOneWay(hits[i].collider.gameObject, rb.velocity, GetIgnorePlats())) {
						rb.velocity = Vector2.Reflect(rb.velocity, hits[i].normal);
						rb.velocity = Tools.Proj(rb.velocity * bounceAmount, hits[i].normal) + Tools.Proj(rb.velocity, Tools.Perp(hits[i].normal));
						hurt.SetBlockPlayerDamageOnDeath(false);
						// On flat ground, one step of gravity is added back as upward velocity:
						// 0.196 upward with gravity -9.81 and a 0.02 step.
						if (hits[i].normal == Vector2.up) {
							rb.velocity += -Physics2D.gravity * Time.deltaTime;
						}
						bounce = true;
						continue;
					}
				}

				if (cooldownTimer <= 0f && hurt != null) {
					Hurtbox hurtTemp = hits[i].collider.gameObject.GetComponent<Hurtbox>();
					if (hurtTemp != null && hurtTemp != lastParent) {
						// A player who dodges is spared; any other hurtbox except lastParent makes
						// the bomb destroy itself and hit that target.
						if (!(hurtTemp.phys is Player) || !((Player)hurtTemp.phys).Dodge(col)) {
							hurt.Damage(hurt.health);
							if (hitbox != null) hitbox.Hit(hurtTemp);
						}
					}
				}
			}
		}

		// At most one bounce is counted per step, and only after the cooldown has elapsed.
		if (bounce && cooldownTimer <= 0f) {
			bounceCount -= 1;
			cooldownTimer = hitCooldown;
		}
	}

	public Hurtbox GetHurtBox() {
		return hurt;
	}

	public void SetLastParent(Hurtbox newParent) {
		lastParent = newParent;
	}
}
