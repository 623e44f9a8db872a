/*
 * Boss enemy whose attacks are animator states; its public methods start them, spawn the black
 * hole, run the roulette and trigger the DashDirector's floor and laser. Each physics step runs
 * only hitstop, or physics, state updates and, while active, the roulette. The roulette goes in
 * order: StartRoulette spawns a ring of orbs with a negative intro timer, UpdateRoulette lights
 * one orb at a time and then sets them all to Fire, and FireRoulette launches the non-grabbable
 * ones at the player. Grabbing or hooking any orb aborts it. Hit and Damage are overridden to do
 * nothing.
 */
using UnityEngine;

public class Dash : Enemy
{
    [Header("Dash Settings")]
    public TextMesh debugText;
    public bool hurt = false;
    public bool forceRight = true;

    [Header("Black Hole Settings")]
    public GameObject blackHolePrefab;
    public Vector2 blackHoleOffset = Vector2.one;

    [Header("Roulette Settings")]
    public GameObject roulettePrefab;
    public float rouletteIntroTime = 0.5f;
    public float rouletteSpeed = 0.2f;
    public int rouletteCount = 8;
    public int rouletteSpins = 2;
    public float rouletteDistance = 2;
    public float rouletteVelocity = 20f;
    
    GameObject blackHole;
    bool rouletteActive = false;
    float rouletteTimer = 0;

    PhysObject[] roulettes;
    float healthRatio = 1;

    // Start is called before the first frame update
    void Start()
    {
        Initialize();
        // rouletteCount must not change after Start, since every roulette loop indexes this array
        // up to it.
        roulettes = new PhysObject[rouletteCount];
    }

    void FixedUpdate()
    {
        if (GetHitStop())
        {
            UpdateHitstop();
            return;
        }
        PhysUpdates();
        UpdateStates();

        if (rouletteActive)
            UpdateRoulette();
    }

    protected override void UpdateStates()
    {
        UpdateChecks();
        // Adding 0.0001f forces float division and avoids dividing by zero; 30 health of 60 gives
        // about 0.5.
        healthRatio = hurtBox.GetHealth() / (hurtBox.GetMaxHealth() + 0.0001f);

        if (GetFacingRight() != forceRight)
            SetFacingRight(forceRight);
        // Within 11 units of the parent's origin no pushback is forced; beyond that it is the sign
        // of the player's x relative to the director, so a player to the director's right gives 1.
        forcePushback = Mathf.Abs(transform.localPosition.x) < 11f ? 0 : (int)Mathf.Sign(Player.player.transform.position.x - DashDirector.instance.transform.position.x);
        UpdateAnimator();
    }

    protected void UpdateChecks()
    {
        // Mirrored by facing and the parent's x scale, so a positive currX means the player is in
        // front even when the wrapper is flipped.
        currDist.x = (Player.player.transform.position.x - transform.position.x) * FacingMult() * Mathf.Sign(transform.parent.transform.localScale.x);
        currDist.y = (Player.player.transform.position.y - transform.position.y);
        grounded = (rb.velocity.y <= 0.1f && CheckGround());
    }

    public void SpawnBlackHole()
    {
        // Any earlier black hole is destroyed first, so only one is tracked.
        RemoveBlackHole();
        Vector2 offset = blackHoleOffset;
        // Mirror the offset when the parent is flipped.
        offset.x *= Mathf.Sign(transform.parent.lossyScale.x);
        blackHole = Instantiate(blackHolePrefab, (Vector2)transform.position + offset, Quaternion.identity);
    }

    public void RemoveBlackHole()
    {
        if (blackHole != null)
            Destroy(blackHole);
    }

    void UpdateRoulette()
    {
        // A negative timer is the intro countdown set by StartRoulette, and no orb lights up until
        // it reaches zero.
        if (rouletteTimer < 0)
        {
            rouletteTimer += Time.deltaTime;
            return;
        }

        for (int i = 0; i < rouletteCount; i++)
        {
            if (roulettes[i].GetHeld() || Player.player.GetHookTar() == roulettes[i])
            {
                AbortRoulette();
                return;
            }
        }

        // Cycle length is speed × count × spins, so the defaults give 0.2 × 8 × 2 = 3.2 seconds.
        if (rouletteTimer < rouletteSpeed * rouletteCount * rouletteSpins)
        {
            // The lit orb advances every rouletteSpeed seconds and wraps; at 1.0 s with the
            // defaults, floor(5) % 8 = 5, the sixth orb.
            int index = Mathf.FloorToInt(rouletteTimer / rouletteSpeed) % rouletteCount;
            Debug.Log((1 + index) + " of " + rouletteCount + ".  Spin " + Mathf.CeilToInt((rouletteTimer/rouletteSpeed) / rouletteCount) + " (" + rouletteTimer + ")", roulettes[index].gameObject);
            for (int i = 0; i < rouletteCount; i++)
            {
                roulettes[i].GetComponent<Animator>().SetBool("Vulnerable", i == index);
                roulettes[i].grabbable = i == index;
                roulettes[i].hookable = i == index;
            }
            rouletteTimer += Time.deltaTime;
        }
        else
        {
            // When the cycle ends, every orb fires and none stays grabbable, which is the
            // condition FireRoulette checks.
            rouletteTimer = 0;
            rouletteActive = false;
            for (int i = 0; i < rouletteCount; i++)
            {
                roulettes[i].GetComponent<Animator>().SetTrigger("Fire");
                roulettes[i].grabbable = false;
                roulettes[i].hookable = false;
            }
        }
    }

    void AbortRoulette()
    {
        for (int i = 0; i < rouletteCount; i++)
        {
            // Held or hooked orbs keep only a rotation lock and switch to hitting enemies; all
            // others are destroyed.
            if (roulettes[i].GetHeld() || Player.player.GetHookTar() == roulettes[i])
            {
                roulettes[i].GetRB().constraints = RigidbodyConstraints2D.FreezeRotation;
                roulettes[i].GetComponentInChildren<Hitbox>().hitsEnemies = true;
            }
            else
                Destroy(roulettes[i].gameObject);
        }
        rouletteTimer = 0;
        rouletteActive = false;
    }

    public void FireRoulette()
    {
        for (int i = 0; i < rouletteCount; i++)
        {
            // Only orbs that still exist and are not grabbable launch, aimed at the player's
            // current position at rouletteVelocity.
            if (roulettes[i] != null && !roulettes[i].grabbable)
            {
                roulettes[i].GetRB().constraints = RigidbodyConstraints2D.FreezeRotation;
                roulettes[i].GetComponentInChildren<Hitbox>().hitsPlayers = true;
                roulettes[i].HoldVel((Player.player.transform.position - roulettes[i].transform.position).normalized * rouletteVelocity, 5f);
            }
        }
    }

    public void CleanupRoulette()
    {
        // Clears a pending stun trigger left from the roulette.
        anim.ResetTrigger("stun");
        for (int i = 0; i < rouletteCount; i++)
        {
            if (roulettes[i] != null)
                Destroy(roulettes[i].gameObject);
        }
    }

    protected virtual void UpdateAnimator()
    {
        anim.SetBool("grounded", grounded);
        anim.SetFloat("currX", currDist.x);
        anim.SetFloat("currY", currDist.y);
        // A fresh random value each step gives animator conditions something to branch on.
        anim.SetFloat("random", Random.value);
        anim.SetBool("playerAttacking", Player.player.CheckActState(Player.ActionState.Attacking));
        anim.SetBool("hurt", hurt);
        anim.SetBool("dead", hurtBox.health <= 0);
    }

    [ContextMenu("Charge")]
    public void Charge()
    {
        anim.Play("Charge");
    }

    [ContextMenu("LaserPillars")]
    public void LaserPillars()
    {
        anim.Play("LaserPillars");
    }

    [ContextMenu("Teleport")]
    public void Teleport()
    {
        anim.Play("Teleport");
    }

    [ContextMenu("DropGround")]
    public void DropGround()
    {
        anim.Play("DropGround");
    }

    [ContextMenu("RouletteSpin")]
    public void RouletteSpin()
    {
        anim.Play("RouletteSpin");
    }

    [ContextMenu("Taunt")]
    public void Taunt()
    {
        anim.Play("Taunt");
    }

    [ContextMenu("BlackHoleBomb")]
    public void BlackHoleBomb()
    {
        anim.Play("BlackHoleBomb");
    }

    public void SwitchSide()
    {
        DashDirector.instance.FlipWrapper(this);
    }

    public void StartDropGround()
    {
        DashDirector.instance.floor.SetTrigger("Drop");
    }

    public void StartLaser()
    {
        DashDirector.instance.laser.SetTrigger("Fire");
    }

    public void StartRoulette()
    {
        for (int i = 0; i < rouletteCount; i++)
        {
            // Orbs are spaced evenly on a circle of radius rouletteDistance, so with 8 orbs each
            // step is 45 degrees.
            Vector2 offset = Tools.DegToDir(360f / rouletteCount * i) * rouletteDistance;
            PhysObject spawn = Instantiate(roulettePrefab, (Vector2)transform.position + offset, Quaternion.identity).GetComponent<PhysObject>();
            roulettes[i] = spawn;
        }
        // Starting negative delays the first lit orb by rouletteIntroTime.
        rouletteTimer = -rouletteIntroTime;
        rouletteActive = true;
    }

    public void ClearRoulette()
    {
        for (int i = 0; i < rouletteCount; i++)
        {
            if (roulettes[i] != null)
                Destroy(roulettes[i].gameObject);
        }        
    }

    public void GlobalHitstop(float time)
    {
        LevelManager.levelManager.SetGlobalHitstop(time);
    }

    public override void Hit(Hurtbox other)
    {
        return;
    }

    public override bool CanDamage(Hitbox other)
    {
        if (other != null)
        {
            // During the roulette clip only the roulette hitbox lands, and it also sets stun;
            // every other hit returns false.
            if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name == "RouletteSpin Dash")
            {
                if (other.name == "Roulette Hitbox")
                    anim.SetTrigger("stun");
                else
                    return false;
            }
            // The achievement unlocks only when this fireball's damage would bring health to zero
            // or below.
            if (hurtBox.GetHealth() - other.damage <= 0 && other.name.Contains("Fireball"))
            {
                AchievementsManager.instance.UnlockAchievement("Nice Shot!");
            }
        }
        return base.CanDamage(other);
    }

    public override void Damage()
    {
        return;
    }

    public override void Die()
    {
        base.Die();
    }

    public float GetHealthRatio()
    {
        return healthRatio;
    }

    public bool WaitingForPhaseChange()
    {
        // True while the current clip is the hurt, dying or dead clip.
        string anim = this.anim.GetCurrentAnimatorClipInfo(0)[0].clip.name;
        return (anim == "Hurt Dash" || anim == "Dying Dash" || anim == "Dead Dash");
    }

}
