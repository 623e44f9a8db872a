using UnityEngine;

public class Hurtbox : MonoBehaviour 
{
	public PhysObject phys;

	[Header("DEBUG")]
	public bool godMode = false;
	public bool buddhaMode = false;
	public int health = 1;
	public Vector2 knockbackOverride = Vector2.zero;

	public string onlyHurtBy = string.Empty;
	public int minDamage = 0; //this is a threshold, if the damage is less than this, the hurtbox will not be triggered.

	[Header("Death Behaviours")]
	public float delayDeathTime = 0f;
	public GameObject spawnOnDeath; 
	public GameObject destroyObjectOnDeath;
	public bool dontDestroyOnDeath = false;
	public int beatOnDestroy;
	public string deathEffect;


	[Header("Hit Behaviours")]
	public bool spawnHealthBarOnHit = true;

	public float tintTime = 0f;
	[Header("Damage Tint")]
	public Color hitTintColor = Color.white;

	private bool initialized = false;
	private bool invulnerable = false;
	private int maxHealth = 32;
	private bool dontDie = false;
	private bool delayDeath = false;
	private float delayDeathTimer = 0f;
	private bool blockRemainsFromPlayerDamage = false;



	private float tintTimer = 0f;
	private SpineController spineCon;

	private Collider2D collider;

	private EffectTrigger effectTrigger;


	public EnemyHPBarHandler hpBar;

	void Start() 
	{
		initialized = true;

		// Zero starting health removes the object, but the rest of Start still runs this frame.
		if (health == 0)
		{
			Destroy(gameObject);
		}
		// Maximum health is taken from the inspector health at Start, so Heal caps to that value.
		maxHealth = health; 

		if (phys == null)
		{
			phys = gameObject.GetComponent<PhysObject>();
		}
		if(spineCon == null)
		{
			spineCon = gameObject.GetComponentInChildren<SpineController>();
		}
		collider = GetComponent<Collider2D>();
		effectTrigger = GetComponent<EffectTrigger>();
	}

	private void Update()
	{
		UpdateDelayDeath ();

		UpdateTint ();
	}

	//gives iframes if there is delay death time, so there's enough time to session jump off
	private void UpdateDelayDeath()
	{
		// While the timer runs the hurtbox cannot die; when it ends or the body is launched,
		// SetDontDie(false) calls Damage(0) to finish the death.
		if(delayDeathTimer > 0.0f)
		{
			//give iframes
			SetDontDie( true );

			delayDeathTimer -= Time.deltaTime;
			if(delayDeathTimer <= 0.0f || (phys != null && phys.GetLaunched() ) ) // when timer ends/phys gets launched, kill off
			{
				delayDeath = false;
				delayDeathTimer = 0.0f;
				SetDontDie( false );
			}
		}
	}

	private void UpdateTint()
	{
		if(tintTimer > 0 && spineCon != null)
		{
			// The tint eases from full hit colour toward white; at tintTimer equal to tintTime the
			// sine is 1, at 0 it is 0. A tintTime of 0 divides by zero.
			spineCon.colorShiftOverride = Color.Lerp( Color.white, hitTintColor, Mathf.Sin(tintTimer / tintTime * Mathf.PI * 0.5f) );
			tintTimer -= Time.deltaTime;
		}

	}
	//returns whether the attack successfully damaged the Hurtbox
	public virtual bool Damage(int damage, Vector2 knockback = new Vector2(), float launchTime = 0f, Hitbox hitbox = null, float hitStop = 0.0f, bool isHeavy = false)
	{
		if( !enabled)
		{
			return false;
		}


		//check if the hurtbox is able to be hurt by the damage
		if( phys is Actor )
		{
			if ( ! ( ( Actor ) ( phys ) )
				.CanDamage( hitbox ) || godMode)
			{
				return false;
			}
		}


		// A hitbox whose name lacks onlyHurtBy is ignored; damage below minDamage never hurts,
		// except the zero-damage call that finishes a death at zero health.
		if(invulnerable || (damage < minDamage && !(damage == 0 && health <= 0)) || (hitbox != null && !CheckHitName(hitbox.gameObject.name) ) )
		{
			return false;
		}

		if(!godMode)
		{
			if(phys is Player)
			{
				// Player damage is rounded up after resistance, so 3 at 0.5 resistance deals 2,
				// and any positive hit deals at least 1 for positive resistance.
				damage = Mathf.CeilToInt(damage * ((Player)phys).GetDamageRes() );
			}

			health -= damage;
			if (buddhaMode)
				health = Mathf.Max(1, health);

			bool createHealthBar = true;
			if (spawnHealthBarOnHit && health > 0) // no need to make a health bar if they dead
			{
				if(phys != null && phys is Player)
				{
					createHealthBar = false;
				}



				if (createHealthBar)
				{
					if (hpBar == null)
					{
						if (EnemyHPBarSpawner.instance != null)
							hpBar = EnemyHPBarSpawner.instance.SpawnHPBar(this.gameObject, collider.bounds.extents.y * 2 * Vector3.up); // spawn hp on top / or at the 'center'
					}
					else
						hpBar.Reset();
				}
			}
		}
		//if delaydeath condition is met, delay death as you relinquish control of his soul
		if (delayDeathTime > 0 && health <= 0 && damage > 0)
		{
			delayDeath = true;
			delayDeathTimer = delayDeathTime;
			if (hpBar != null)
				Destroy(hpBar.gameObject); //we don't need to see the hpBar
			SetDontDie( true );
		}

		if (phys != null)
		{
			// Heavy and immovable bodies take knockback only when an override is set.
			if (phys.weight < PhysObject.Weight.Heavy || knockbackOverride != Vector2.zero)
			{
				if (phys.canKnockback && phys != null && knockback != Vector2.zero)
				{
						phys.SetCanLaunch(true);
						// An override forces the direct velocity path even when a launch time is
						// given.
						if (launchTime > 0 && phys.launchable && knockbackOverride == Vector2.zero)
						{
							phys.HoldVel(knockback, launchTime, true); //Freeze walk controls while holding. Needed for bramble spine so can sword turn
						}
						else
						{
							if (knockbackOverride != Vector2.zero)
							{
								// The override keeps the incoming horizontal direction but
								// replaces both magnitudes.
								knockback.x = knockbackOverride.x * Mathf.Sign(knockback.x);
								knockback.y = knockbackOverride.y;
							}
							phys.EndHoldVel();
							phys.SetVel(knockback);
						}
				}
			}
		}

		if(health > 0 || dontDie)
		{
			if(phys is Actor)
			{
				if(phys is Enemy)
				{
					((Enemy)phys).UpdateStunThreshold(damage); // increase the total damage taken by the enemy. If this exceeds the threshold the enemy is stunned.
				}

				// Any stunOverride except 0, including the default -1, triggers the damaged state.
				if(hitbox != null && hitbox.stunOverride != 0)
				{
					((Actor)phys).Damage(); // this hitbox damages the enemy, it will trigger damaged state (eg: stun for ground minions, crumple for enemies)
				}

				if(phys is Player && hitbox != null && hitbox.stunOverride != -1)
				{
					if(hitbox.stunOverride != 0)
					{
						((Player)phys).SetStunned(hitbox.stunOverride); //theeeeen playerz gots knocked about
					}
				}
			}

			if(hitStop != 0 && phys != null)
			{
				phys.HitStop(hitStop);
			}


			tintTimer = tintTime;
		}
		else
		{
			//This actor is dead
			if(phys is Actor)
			{
				((Actor)phys).Die();
			}
			
			if(spawnOnDeath != null)
			{
				SpawnRemains();
			}

			if(destroyObjectOnDeath != null)
			{
				Destroy(destroyObjectOnDeath);
			}

			if(beatOnDestroy > 0) // spawn a beat
			{
				BeatSpawner.SpawnBeat(this.transform.position, beatOnDestroy);
			}

			GooBlock gooBlock = GetComponentInChildren<GooBlock>();
			if(gooBlock != null)
			{
				gooBlock.DestroyGoo();
			}
			// The death effect is played after Destroy is requested, which still works because
			// Destroy takes effect at frame end.
			if(!dontDestroyOnDeath)
			{
				Destroy(gameObject); //Deleting the parent will kill the child objects as well.
			}
			else
			{
				enabled = false; // Don't remove the obstacle in case we need to check it's state. Just stop updating.
			}

			if(effectTrigger != null)
			{
				effectTrigger.AnimPlayEffect(deathEffect);
			}
		}

		// Reaching here always counts as a hit, even for zero damage or a godMode target that is
		// not an Actor.
		return true;
	}

	public void Heal(int value)
	{
		// Heal never brings a dead hurtbox back; it only raises health up to maxHealth.
		health += value;
		if(health > maxHealth)
		{
			health = maxHealth;
		}
	}

	public Collider2D GetCollider()
	{
		return collider;
	}

	private void SpawnRemains()
	{
		GameObject newObj = Instantiate(spawnOnDeath, transform.position, transform.rotation) as GameObject; // toggled off, on during gameplay

		//Handle checkpoint trackables. The spawned remains replace the old trackable because this is expected to be re-playable, so uses different code to standard trackable events (on / off.)
		CheckpointTrackable ct = GetComponent<CheckpointTrackable>();
		if(ct != null)
		{
			// Copy the properties of the checkpointer we're removing.
			CheckpointTrackable newCt = newObj.AddComponent< CheckpointTrackable>();
			// The remains take over the old trackable's ID so checkpoint state follows the
			// replacement object.
			newCt.HardSetProperties(ct.ID);
			// Swap the checkpointers
			CheckpointManager.Instance.SwapTrackables(ct, newCt);
		}

		//If the body has a rigidbody and the parent has one, give the body the same velocity as the parent (including the X direction so deaths in the air still behave in the correct direction.)
		if(newObj.GetComponent<Rigidbody2D>() != null && gameObject.GetComponent<Rigidbody2D>() != null)
		{
			newObj.GetComponent<Rigidbody2D>().velocity = gameObject.GetComponent<Rigidbody2D>().velocity;
		}

		//If the body is a physobject, make it held if the parent is held
		PhysObject newObjPhysObj = newObj.GetComponent<PhysObject>();
		if(newObjPhysObj != null && phys && phys.GetLaunched())
		{
			// Remains of a launched body keep being held along with its velocity.
			newObjPhysObj.HoldVel(phys);
		}

		//If the body has a hitbox disallow it from triggering too many flags
		Hitbox hb = newObj.GetComponent<Hitbox>();
		if(hb != null && blockRemainsFromPlayerDamage) // This allows the player to push folk into the tank...
		{
			hb.hitsPlayers = false;
		}
	}

	#region collision
	//Tests to see that the Hurting is allowed to occur
	private bool CheckHitName(string hitName)
	{
		if(onlyHurtBy == string.Empty)
		{
			return true;
		}
		else
		{
			// The match is a substring test, so onlyHurtBy "Sword" accepts any hitbox whose name
			// contains it.
			return hitName.Contains(onlyHurtBy);
		}
	}


	public void DisableHPBar()
	{
		if (hpBar != null)
		{
			Debug.Log("deactivate");
			hpBar.Deactivate();
		}
	}
	#endregion



	#region GetSet
	public int GetHealth()
	{
		return health;
	}

	public void SetHealth(int newHealth)
	{
		health = newHealth;
		if(health <= 0)
		{
			// Setting health to zero or below runs the death path through a zero-damage hit.
			Damage(0);
		}
	}

	public int GetMaxHealth()
	{
		return maxHealth;
	}

	public void SetMaxHealth(int newMax)
	{
		maxHealth = newMax;
	}

	public bool GetInvulnerable()
	{
		return invulnerable;
	}

	public void SetInvulnerable(bool newInvulnerable)
	{
		invulnerable = newInvulnerable;
	}

	public void SetBlockPlayerDamageOnDeath(bool block)
	{
		blockRemainsFromPlayerDamage = block;
	}

	public bool GetDontDie()
	{
		return dontDie;
	}

	public void SetDontDie(bool newDontDie)
	{
		dontDie = newDontDie;
		if(!dontDie)
		{
			// Clearing dontDie rechecks death immediately, so a hurtbox left at zero health dies
			// here.
			Damage(0);
		}
	}
	#endregion
}
