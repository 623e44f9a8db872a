/*
 * Boss enemy that faces forceRight every physics step, counts as grounded whenever non-kinematic
 * physics runs, and reacts to hits only from the player while not stunned. Once finalForce is set,
 * each Damage call adds two seconds of stun and swaps the grabbed trigger for stunned.
 */
using UnityEngine;

public class Freya : Enemy
{
    public bool finalForce;

    [Header("Freya Variables")]
    public bool forceRight = true;

    // Start is called before the first frame update
    void Start()
    {
        Initialize();
    }

    void FixedUpdate()
    {
        if (GetHitStop())
        {
            UpdateHitstop();
        }
        else if (!rb.isKinematic)
        {
            PhysUpdates();
            grounded = true;
        }

        if (stunTimer > 0)
        {
            stunTimer -= Time.deltaTime;
        }

        if (GetFacingRight() != forceRight)
        {
            SetFacingRight(forceRight);
        }
    }

    public override void Hit(Hurtbox other)
    {
        if (other.phys == Player.player)
        {
            if (stunTimer <= 0)
            {
                Debug.Log("Got her!");
                anim.SetTrigger("grabbed");
                base.Hit(other);
            }
        }
    }

    public override bool CanDamage(Hitbox other)
    {
        // Checks before base damage whether this hit would take health to zero or below from a
        // hitbox whose name contains Fireball. The returned result still comes only from the base
        // check.
        if(hurtBox.GetHealth() - other.damage <= 0 && other.name.Contains("Fireball"))
        {
            AchievementsManager.instance.UnlockAchievement("Nice Shot!");
        }
        return base.CanDamage(other);
    }

    public override void Damage()
    {
        if (finalForce)
        {
            anim.ResetTrigger("grabbed");
            anim.SetTrigger("stunned");
            stunTimer += 2;
        }

        base.Damage();
    }

    public override void Die()
    {
        base.Die();
    }
}
