using UnityEngine;

/// <summary>
/// A class representing ragdolls.
/// </summary>
public class Ragdoll : Actor
{
    // Object Tracker:
    /// <summary>
    /// The object to spawn upon death.
    /// </summary>
    public GameObject[] deathSpawns;

    // Ragdoll-Specific Members:

    /// <summary>
    /// How long the ragdoll will be active if the player isn't using it.
    /// </summary>
    [Header("Ragdoll Settings")]
    public float activeTime = 1.0f;
    /// <summary>
    /// How high the ragdoll will hop up before expiring.
    /// </summary>
    public float deathHop = 10.0f;
    /// <summary>
    /// How long to wait until destroying the object after expiring.
    /// </summary>
    public float postDeathLifetime = 5.0f;
    /// <summary>
    /// The string defining a death effect.
    /// </summary>
    public string deathEffect = string.Empty;

    // Protected Members:

    // Physics
    protected bool grounded = false;          // The enemy's grounded state.

    // Combat
    private bool dead = false;                // Whether the ragdoll's dead or not.
    /// <summary>
    /// The timer counts up toward activeTime and restarts at zero when the ragdoll is grabbed,
    /// hooked or damaged.
    /// </summary>
    private float activeTimer = 0.0f;         // The timerr for tracking the enemy's death timer. After a set time, the enemy will be killed.


    // Functions:

    /// <summary>
    /// Called before the first frame.
    /// </summary>
    public void Start()
    {
        Initialize();
    }

    // Update Functions:

    /// <summary>
    /// Updates the enemy's velocity every frame.
    /// </summary>
    private void FixedUpdate()
    {
        // If the game is hit-stopped, do a controlled no op.
        if (GetHitStop())
        {
            UpdateHitstop();
        }
        else
        {
            PhysUpdates();
            UpdateStates();
        }
    }

    /// <summary>
    /// Updates the state of the ragdoll.
    /// </summary>
    protected virtual void UpdateStates()
    {
        // The ragdoll is still alive
        if (!dead)
        {
            // Updates the ragdoll's grounded state.
            grounded = rb.velocity.y <= 0.0f && CheckGround(false);
            // Updates the ragdoll's facing direction.
            if (!grounded)
            {
                // The sprite flips with horizontal velocity while airborne; at zero x velocity
                // Mathf.Sign returns 1 and faces right.
                spineCon.transform.localScale = new Vector3(
                    Mathf.Sign(rb.velocity.x) * Mathf.Abs(spineCon.transform.localScale.x),
                    spineCon.transform.localScale.y,
                    spineCon.transform.localScale.z
                );
            }
            // Refresh the timer if the player is grabbing this ragdoll.
            if (Player.player.GetGrabTar() == this || Player.player.GetHookTar() == this)
            {
                activeTimer = 0.0f;
            }

            // If the ragdoll has been alive for this long, it will expire.
            activeTimer += Time.deltaTime;
            if (activeTimer >= activeTime)
            {
                Die();
            }
        }
        // The ragdoll is dead, but the gameObject hasn't been destroyed yet.
        else
        {
            // After death the postDeathLifetime field is used up as the countdown, so it no longer
            // holds the configured value.
            postDeathLifetime -= Time.deltaTime;
            if (postDeathLifetime <= 0.0f)
            {
                Object.Destroy(gameObject);
            }
        }

        // Update the animation.
        UpdateAnimator();
    }

    /// <summary>
    /// The ragdoll's death logic.
    /// </summary>
    private void Die()
    {
        // Stop colliding.
        col.enabled = false;
        // A quick pop upwards.
        if (grounded) SetVel(Vector2.up * deathHop, false);

        // Death effects.
        if (effectTrigger != null) effectTrigger.PlayEffect(deathEffect);
        for (int i = 0; i < deathSpawns.Length; i++)
        {
            Instantiate(deathSpawns[i], transform.position, Quaternion.identity);
        }

        // Kill the enemy.
        grounded = false;
        dead = true;
    }

    /// <summary>
    /// Updates the enemy's animation.
    /// </summary>
    protected virtual void UpdateAnimator()
    {
        // Update the animation params

        // Grounded state
        anim.SetBool("Grounded", grounded);
    }

    /// <summary>
    /// Refreshes the ragdoll's active timer when damaged.
    /// </summary>
    public override void Damage()
    {
        Debug.Log("Ow " + gameObject.name);
        activeTimer = 0.0f;
    }
    /// <summary>
    /// Gets this ragdoll's grounded state.
    /// </summary>
    public bool GetGrounded() { return grounded; }
}
