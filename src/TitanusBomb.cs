/*
 * A Bomb variant for the Titanus fight: it shares one static boss reference, replaces the base hit
 * check with its own bounce-and-hit logic, and plays the boss's camera shake when destroyed.
 * Hitting the boss before the player hooks the bomb makes the boss invulnerable. Once HookHit sets
 * picked, any hit clears that invulnerability, and the explosion is swapped for overrideExplosion.
 */
using UnityEngine;

public class TitanusBomb : Bomb
{
    /// <summary>
    /// Static, so it is found once and then shared by every bomb.
    /// </summary>
    private static Titanus boss;
    bool picked;

    [HideInInspector]
    public bool dropped;

    public GameObject overrideExplosion;

    [Header("Camera shake")]
    public CameraShakeAsset shakeBehaviour;
    public float explosionDuration;

    Hurtbox myHurtbox;

    protected override void Start()
    {
        base.Start();
        // Searched only when no boss is cached; if none exists, an error is logged but the bomb
        // keeps running.
        if (boss == null)
        {
            boss = FindObjectOfType<Titanus>();
        }
        
        GameObject overrideHitboxExplosion = GetComponent<Hurtbox>().spawnOnDeath;
        Hitbox overrideHitbox = overrideHitboxExplosion.GetComponent<Hitbox>();
        if (boss == null)
        {
            Debug.LogError("THIS SCRIPT|PREFAB SHOULD ONLY BE USED IF YOU'RE FIGHTNING RIPJAW");
        }
        myHurtbox = GetComponent<Hurtbox>();
    }

    protected override void FixedUpdate()
    {
        // Run super code
        base.FixedUpdate();
    }

    protected override void CheckHit()
    {
        RaycastHit2D[] results = new RaycastHit2D[5];

        // Ignore ping through and explosion, get barebones default layer
        ContactFilter2D contactFilter = new ContactFilter2D();

        // bounceMask comes from Bomb; only its layers are cast against.
        contactFilter.SetLayerMask(bounceMask);

        // Basically a circle cast in the shape of our collider
        col.Cast(rb.velocity.normalized, contactFilter, results, rb.velocity.magnitude*Time.deltaTime);

        bool didBounce = false;
        // Each of up to five cast hits is handled on its own; a bounce skips the damage step for
        // that hit through continue.
        for (int i = 0; i < results.Length; i++)
        {
            if (results[i].collider != null)
            {
                // Don't bounce off of the rope it's attached to
                if (results[i].collider.gameObject.layer == LayerMask.NameToLayer("Default"))
                {
                    // hook and hit perpendicular must be false
                    if (Vector2.Angle(results[i].normal, rb.velocity.normalized) >= 90 && Tools.CheckOneWay(results[i].collider.gameObject, rb.velocity))
                    {
                        // Reflects off the surface, then scales only the normal component by
                        // bounceAmount and keeps the tangential one; bounceAmount 0.5 halves the
                        // rebound off a floor but not the slide along it.
                        rb.velocity = Vector2.Reflect(rb.velocity, results[i].normal);
                        rb.velocity = Tools.Proj(rb.velocity*bounceAmount, results[i].normal) + Tools.Proj(rb.velocity, Tools.Perp(results[i].normal));

                        // Help prevent infinite bouncing due to gravity
                        if (results[i].normal == Vector2.up)
                        {
                            // Only a normal equal, within Unity's tolerance, to straight up gets
                            // one frame of gravity cancelled, so slopes are not affected.
                            rb.velocity += -Physics2D.gravity*Time.deltaTime;
                        }
                        didBounce = true;
                        continue;
                    }
                }

                // Hit something
                if (cooldownTimer <= 0 && hurt != null) // don't hit ourselves
                {
                    Debug.Log("picked status " + picked);
                    // Only a boss hit while unpicked sets invulnerability; once picked, any hit,
                    // on the boss or not, turns it off.
                    if (boss != null && results[i].collider.gameObject == boss.gameObject && !picked)
                    {
                        Debug.Log("invulnerable");
                        boss.hurtBox.SetInvulnerable(true);
                        boss.SetInvulnerableForBomb();
                    }
                    else if (picked)
                    {
                        boss.hurtBox.SetInvulnerable(false);
                    }

                    // The damage goes to hurt with its full health, not to br; br only gates it: a
                    // Hurtbox must be present, and a Player target must fail its Dodge.
                    Hurtbox br = results[i].collider.gameObject.GetComponent<Hurtbox>();
                    if (br != null) // they have a health
                        if (!(br.phys is Player) || !((Player)br.phys).Dodge(col))
                            hurt.Damage(hurt.health, default, 0f, null, 0f, false);
                }
            }
        }

        // At most one bounce is counted per cooldown, however many hits bounced this frame.
        if (didBounce && cooldownTimer <= 0)
        {
            bounceCount--;
            cooldownTimer=hitCooldown;
        }
    }

    public override void HookHit()
    {
        base.HookHit();

        // After the hook, the Hurtbox spawns overrideExplosion instead of its previous
        // spawnOnDeath.
        myHurtbox.spawnOnDeath = overrideExplosion;
        picked = true;
    }

    private void OnDestroy()
    {
        // Runs whenever the bomb is destroyed, including on scene unload, and uses the static boss
        // reference.
        boss.LoadCameraShake(explosionDuration, shakeBehaviour);
	}
}
