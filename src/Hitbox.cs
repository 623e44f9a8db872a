using UnityEngine;
using System.Collections.Generic;

/* 
 * Hitbox
 * Used for any object that affects Hurtboxes
 * If you toggle "Only Hit Once", it can only hit a hurtbox once, i.e. during enter and not through stay
 * If Hitbox has a rigidbody, it should be set to KINEMATIC instead of Dynamic.
 * */
public class Hitbox : MonoBehaviour
{
	[Header("Damage Settings")]
	public float damage = 1.0f;
	public float stunOverride = -1;

	[Header("Knockback Settings")]
	public Vector2 knockback = Vector2.zero;
	public PhysObject phys;

	public string hitEffect = string.Empty; //this is triggered through the EffectTrigger on this Hitbox & calls PlayEffect(). Leave empty to not play an effect.

	[Header("Hit Flags")]
	public bool onlyHitOnce = true;
	public bool hitsPlayers = true;
	public bool hitsEnemies = true;
	public bool hitsLaunched = true;
	public bool hitsGrounded = true;
	public bool hitsInAir = true;
	public float selfDamage = 0f;
	public bool instaDeath = false;
	public float hitStop = 0f;
	public bool isGlobalHitstop = false;
	public float launchTime = 0f;
	public bool dodgeable = true;

	[Header("Effects")]
	public EffectTrigger effectTrigger;

	public bool dontHitAfterHook = false;

	public bool dontHitStunned = false;

	//knockback direction override
	public bool knockbackFromCenter = false; // hitbox will knockback based on the position of this hitbox's center relative to the hurtbox position

	private bool initialized = false;
	private bool isHeavy = false;

	protected Collider2D col;
	protected Hurtbox hurtBox;

	protected List<GameObject> hitList = new List<GameObject>();


	protected virtual void Start()
	{
		if(!initialized)
		{
			Initialize();
		}
	}

	protected void Initialize()
	{
		if(phys == null)
		{
			phys = gameObject.GetComponentInParent<PhysObject>();
		}

		col = gameObject.GetComponent<Collider2D>();
		hurtBox = gameObject.GetComponentInParent<Hurtbox>();

		if(effectTrigger == null)
		{
			if(phys != null) //if there's no effect trigger attached to the hitbox, attempt to get the one on the PhysObject. There must be one on the hitbox or physobject, else no effects can trigger!
			{
				effectTrigger = phys.effectTrigger;
			}
		}
		initialized = true;
	}

	protected virtual void Update()
	{
		if(!col.enabled)
		{
			// The null test on col runs after col.enabled has already been read, so a missing
			// Collider2D throws on the line above first.
			if (hitList.Count > 0 && col != null)
				ResetHitList();
		}
	}

	protected virtual void OnEnable()
	{
		// Clearing on enable lets a pooled or re-enabled hitbox hit targets it struck during its
		// last activation.
		if(hitList.Count > 0)
			ResetHitList();
	}

	#region triggers

	protected virtual void UpdateHitList(GameObject other, bool add)
	{
		if (add && !hitList.Contains(other))
		{
			hitList.Add(other);
		}
		else if (!add && hitList.Contains(other))
		{
			hitList.Remove(other);
		}
	}

	public virtual void Hit(Hurtbox target)
	{
		if(!initialized) Initialize(); // If the hitbox is being triggered by a dead hurtbox or phys, we should just make sure the hitbox is properly initialized.

		// With onlyHitOnce the target is recorded before CanHit is checked, so a target that could
		// not be hit still blocks later hits until the list is reset.
		if (onlyHitOnce)
		{
			if(hitList.Contains(target.gameObject))
				return;

			UpdateHitList(target.gameObject, true);
		}

		if(CanHit(target.phys))
		{
			// Insta-death scales current health by 1000, so a health of 3 becomes 3000 damage,
			// well past buddhaMode-free health and most resistance multipliers.
			float actualDamage = instaDeath ? target.health * 1000f : damage;
			Vector2 actualKnockback = knockback;

			//If this hitbox belongs to an Actor, apply their effects
			if (phys != null)
			{
				if (phys is Actor)
				{
					((Actor)phys).Hit(target);
				}

				//if the phys is an actor, make the knockback direction the direction they're facing
				if (phys is Actor && !knockbackFromCenter)
				{
					 // BoolToInt gives 1 or 0, so facing right yields 1 and facing left yields -1;
					 // a knockback x of 5 becomes -5 when facing left.
					 actualKnockback.x *= (Tools.BoolToInt(((Actor)(phys)).GetFacingRight()) * 2 - 1); // convert true/false facingright -> 1/-1
				}


				if (phys is Player)
				{
					actualDamage *= ((Player)phys).GetDamageMult(); // increase damage if the player has claw upgrades or is supercharged.
				}
			}

			//knockback override for bullets etc: override the knockback direction with the direction they're flying
			if (knockbackFromCenter)
			{
				if (phys != null)
				{
					// Mathf.Sign returns 1 when the centres are equal, so a target exactly level
					// with the source is pushed right.
					actualKnockback.x *= Mathf.Sign(target.GetCollider().bounds.center.x - phys.GetCol().bounds.center.x );
				}
				else
				{
					actualKnockback.x *= Mathf.Sign(target.phys.GetCol().bounds.center.x - transform.position.x );
				}
			}


			if (isGlobalHitstop && LevelManager.levelManager != null)
			{
				// Damage is floored, so a damage of 1.9 after the player multiplier deals 1.
				bool didDamage = target.Damage(Mathf.FloorToInt(actualDamage), actualKnockback, launchTime, this /*hitbox that hit it*/, 0f /*dont do hitstop if using global*/, isHeavy);
				if (didDamage)
				{
					// Global hitstop and self damage only apply when the target reports that
					// damage landed.
					LevelManager.levelManager.SetGlobalHitstop(hitStop);
					if (selfDamage > 0 && hurtBox != null) // if self damage and the hitbox has a hurtbox
					{
						hurtBox.Damage( Mathf.FloorToInt(selfDamage));
					}
				}
			}
			else
			{
				bool damaged = target.Damage(Mathf.FloorToInt(actualDamage), actualKnockback, launchTime, this /*hitbox that hit it*/, hitStop, isHeavy);
				if (damaged)
				{
					if (selfDamage > 0 && hurtBox != null)
					{
						hurtBox.Damage( Mathf.FloorToInt(selfDamage));
					}

					// Local hitstop freezes only the attacker here; the target receives its own
					// hitStop through Damage.
					if ( hitStop != 0 && phys != null)
					{
						phys.HitStop(hitStop);
					}
				}
			}


			// Effects play whenever CanHit passes, even if Damage returned false.
			if (effectTrigger != null && hitEffect != string.Empty)
			{
				effectTrigger.PlayEffect(hitEffect);
			}
		}
	}

	protected virtual void OnTriggerEnter2D(Collider2D other)
	{
		Hurtbox hb = other.GetComponent<Hurtbox>();
		// Skipping the hitbox's own parent hurtbox keeps an object from damaging itself.
		if (hb == null || hb == hurtBox || !isActiveAndEnabled || hb.godMode)
			return;
		else
			Hit(hb);
	}

	protected virtual void OnTriggerExit2D(Collider2D other)
	{
		// Only repeating hitboxes forget targets on exit; onlyHitOnce hitboxes keep them until
		// disabled or reset.
		if(!onlyHitOnce)
			UpdateHitList( other.gameObject, false);
	}

	protected virtual void OnTriggerStay2D(Collider2D other)
	{
		//if the hitbox is set to continuously hit, and is enabled
		if (!onlyHitOnce && isActiveAndEnabled)
		{
			Hurtbox hb = other.GetComponent<Hurtbox>();
			if (hb == null || hb == hurtBox || hb.godMode)
				return;
			else
				Hit(hb);
		}
	}




	#endregion

	#region Interaction Rules
	public bool CanHit(PhysObject tarPhys)
	{
		if (!hitsPlayers && tarPhys != null && tarPhys is Player) //if target is a player
		{
			return false;
		}

		if (!hitsEnemies && tarPhys != null && tarPhys is Enemy) //if target is an enemy
		{
			return false;
		}

		// A null tarPhys passes every rule and can be hit.
		if (!hitsLaunched && tarPhys != null && tarPhys.GetLaunched()) // if target has been 'held'
		{
			return false;
		}

		return true;
	}
	#endregion Interaction Rules

	#region GetSet
	public Hurtbox GetHurtbox()
	{
		return hurtBox;
	}

	public PhysObject GetPhys()
	{
		return phys;
	}

	public void SetPhys(PhysObject newPhys)
	{
		phys = newPhys;
	}

	/// <summary>
	/// Returns whether anything was cleared.
	/// </summary>
	public bool ResetHitList()
	{
		bool ans = (hitList.Count > 0);
		hitList.Clear();
		return ans;
	}

	public Collider2D GetCollider()
	{
		return col;
	}
	#endregion

}
