using UnityEngine;

/// <summary>
/// A class representing enemies.
/// </summary>
public class Enemy : Actor
{
    // Enemy-Specific Members:

    [Header("Movement")]
    [Tooltip("The amount by which the enemy's speed can randomly deviate")]
    public float baseRandRange = 0.0f;
    [Tooltip("The base move speed of the enemy")]
    public float moveSpeed = 0.0f;
    [Tooltip("The height that the enemy can jump.")]
    public float jumpHeight = 0.0f;
    [Tooltip("The horizontal distance enemies can jump.")]
    public float jumpDist = 0.0f;
    [Tooltip("The maximum vertical drop that enemies can drop. All306unknown enemies can drop down.")]
    public float maxDrop = 0.0f;

    [Header("Combat")]
    [Tooltip("The damage required to cause a stun (if below 0, enemies cannot be stunned).;\n" +
             "If below 0, there is no stun. If an enemy does not have a stun, its combo counter  gets reset to zero if damaged.")]
    public int stunThreshold = 0;
    [Tooltip("The time it takes for the stun damage threshold to reset")]
    public float stunThreshReset = 0.0f;

    [Header("Decision Flags")]
    [Tooltip("Whether or not to jump if it can reach the ledge in one jump.")]
    public bool jumpGapIfAble = false;
    [Space(5)]
    [Tooltip("Whether or not to jump if the player is reachable and above - if the player is reachable, will jump upwards.")]
    public bool jumpUpIfBelow = false;
    [Tooltip("Whether or not to jump if the player is reachable and below - if the player is reachable, will jump downwards.")]
    public bool dropDownIfAbove = false;
    [Space(5)]
    [Tooltip("Whether or not to stop moving if there's another enemy")]
    public bool stopAtWaitingEnemy = false;
    [Tooltip("How inclined the enemy's sight is")]
    public float sightInclination = 0.0f;
    [Tooltip("Should the enemy's sight rays be drawn?")]
    public bool debugSight = false;

    [Header("Rendering")]
    [Tooltip("Range between minimum and maximum random layer offsets for rendering")]
    public int orderInLayerRange = 0;
    [Tooltip("The offset to the player's center to determine whether jump/drop is necessary")]
    public Vector2 jumpDropThreshold = Vector2.zero;

    // Protected Members:

    // Decisions -------------------------------------------------------------
    protected bool hasLoS = false;            // A check for whether the player is in the enemy's sight.

    // Physics ---------------------------------------------------------------
    protected bool grounded = false;          // The enemy's grounded state.
    public bool ignorePushback = true;        // Does the enemy ignore projectile pushback?
    protected bool cantReach = false;         // Used when the enemy can't reach the player.
    protected bool targetReached = false;     // Used when the enemy has reached its target destination.

    // Combat ----------------------------------------------------------------
    protected Hitbox hitBox = null;          // The enemy's attached hitbox.
    protected float stunTimer = 0.0f;        // If this is > 0, the enemy cannot move, attack or turn.
    /// <summary>
    /// The threshold before an enemy can get stunned.
    /// </summary>
    public AnimationCurve stunCurve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
    protected int currStunThresh = 0;        // The enemy's current stun threshold.
    protected float stunThreshTimer = 0.0f;  // The timer/guard for resetting the enemy's stun threshold damage.
    protected int forcePushback = 0;         // The direction that the enemy is being forcibly pushed back by.

    // Rendering -------------------------------------------------------------
    protected float offScreenTimer = 0.0f;  // Updates the enemy if off screen.
    protected int uniqueId = 0;

    // Movement --------------------------------------------------------------
    /// <summary>
    /// Decides whether the enemy will turn around if it reaches the end of a ledge.
    /// </summary>
    public bool turnAroundAtGap = true;
    /// <summary>
    /// Decides whether the enemy will stop moving if it reaches the end of a ledge.
    /// </summary>
    public bool stopAtGap = true;
    /// <summary>
    /// Decides whether the enemy will turn around if it reaches a wall.
    /// </summary>
    [Space(5)]
    public bool turnAroundAtWall = true;
    protected float baseRand = 1.0f;          // The enemy's randomized base speed
    protected Vector2 currDist = Vector2.zero; // The enemy's distance from the player.

    // Line of Sight ---------------------------------------------------------
    [Header("Line of Sight")]
    [Tooltip("The enemy's sight angle.")]
    public float sightAngle = 360.0f;
    [Tooltip("The distance to which this enemy can see the player./nSet to 0 to remove enemy line of sight.")]
    public float sightDistance = 10.0f;
    /// <summary>
    /// This enemy's target distance - used to determine when it can attack the player.
    /// </summary>
    public Vector2 targetDistance = Vector2.up;
    private static int orderOffset;

    // Functions:

    /// <summary>
    /// Called before the first frame.
    /// </summary>
    public void Start()
    {
        Initialize();
    }
    /// <summary>
    /// Sets up the enemy's initial state.
    /// </summary>
    protected void Initialize()
    {
        // Actor initialization.
        base.Initialize();

        // Creates a unique ID for the enemy.
        enemyIds++;
        // Each enemy takes the next value of the shared static counter, so Start order decides the
        // ids; the id modulo 5 picks which frame of every five this enemy runs its raycast checks
        // on.
        uniqueId = enemyIds;

        // Sets the enemy to its initial facing direction.
        hitBox = GetComponentInChildren<Hitbox>();
        SetFacingRight(facingRight);

        // Sets the base randomized speed.
        baseRand = Random.Range(1.0f - Mathf.Abs(baseRandRange), 1.0f + Mathf.Abs(baseRandRange));
        if (spineCon != null)
        {
            spineCon.SetRandSpeed(baseRand);
            if (orderInLayerRange > 0)
            {
                // The shared static counter walks through 0 to orderInLayerRange - 1 across
                // spawned enemies, so neighbours get different render offsets; the guard above
                // keeps the modulo away from zero.
                spineCon.SetLayerOffset(orderOffset % orderInLayerRange);
                orderOffset++;
            }
        }
        anim.speed = baseRand;
    }
    /// <summary>
    /// Updates the enemy's state every physics update.
    /// </summary>
    private void FixedUpdate()
    {
        // Gate updates during cautscenes.
        if (CutsceneEvent.active)
        {
            return;
        }

        // Update the hit stop if necessary.
        if (GetHitStop())
        {
            UpdateHitstop();
        }
        else
        {
            // Update the timer for when this enemy should turn off.
            if (Tools.OnCamera(transform.position, 30.0f))
            {
                // The grace period scales with baseRand, so with baseRand 1.2 an enemy keeps
                // updating for 6 seconds after leaving the camera area.
                offScreenTimer = 5.0f * baseRand;
            }
            else if (offScreenTimer >= 0.0f)
            {
                offScreenTimer -= Time.deltaTime;
            }

            // Update the enemy if it's on-camera.
            if (offScreenTimer >= 0.0f)
            {
                PhysUpdates();
                // Animator speed becomes 1 here, so the baseRand speed set during Initialize only
                // holds until the first on-camera physics step.
                anim.speed = 1.0f;
                UpdateStates();
            }
            else
            {
                anim.speed = 0.0f;
            }
            // The stun threshold keeps decaying even while the enemy is frozen off-camera, but it
            // does not advance during hit stop.
            UpdateStunThreshold();
        }
    }

    /// <summary>
    /// Updates all enemy states.
    /// </summary>
    protected virtual void UpdateStates()
    {
        // Skip state updates if there is an animation block.
        if (cutsceneAnimationBlock)
        {
            return;
        }

        // Update the enemy's raycast decision functions.
        UpdateChecks();

        // State updates.
        if (grounded && !GetStunned())
        {
            if (!cantReach)
            {
                Move();
            }
            // This is a second test and not an else, so Move can set cantReach and CheckForPaths
            // then re-evaluates it in the same update.
            if (cantReach)
            {
                CheckForPaths();
            }
        }
        else if (grounded)
        {
            stunTimer -= Time.deltaTime;
        }

        // Update the enemy's animation.
        UpdateAnimator();
    }

    /// <summary>
    /// Updates the enemy's state check raycasts.
    /// </summary>
    protected void UpdateChecks()
    {
        // Skip checks every 5 frames.
        if (!CheckUpdateFrame())
        {
            return;
        }

        // Determines the line of sight and triggers animations if in sight.
        hasLoS = CheckLoS();

        // Updates the current distance from the enemy (used to determine whether to jump).
        currDist.x = (Player.player.transform.position.x - transform.position.x) * FacingMult();
        currDist.y = Player.player.transform.position.y - transform.position.y;

        // Check if the player has reached its target.
        targetReached = currDist.x >= targetDistance.x && currDist.x <= targetDistance.y;

        // Update whether the enemy cannot reach its target: it can't reach its target and is at its line of sight.
        cantReach = cantReach && hasLoS;

        // Updates the enemy's grounded state.
        grounded = (rb.velocity.y <= 0.0f) && CheckGround();
    }

    /// <summary>
    /// Updates the enemy's animation.
    /// </summary>
    protected virtual void UpdateAnimator()
    {
        // Update the animation params

        // Grounded state
        anim.SetBool("Grounded", grounded);
        // FacingMult makes xDist positive when the player is in front and negative when behind,
        // whichever way the enemy faces.
        anim.SetBool("Launched", GetLaunched());
        anim.SetBool("Held", GetHeld());

        // Spine Params
        // For some reason, Unity's Animator handles Floats better than it handles Ints, which is why there are no int parameters for spines.

        // Set random value to the animator.
        anim.SetFloat("Random", Random.value);

        // Triggers whenever the enemy can see the player.
        anim.SetBool("Engaged", hasLoS);

        // Triggers whenever the enemy can't reach the player.
        anim.SetBool("TarReached", targetReached);
        anim.SetBool("CantReachTar", cantReach);

        // The enemy's distance to the player.
        anim.SetFloat("xDist", (Player.player.transform.position.x - transform.position.x) * FacingMult());
        anim.SetFloat("yDist", Player.player.transform.position.y - transform.position.y);

        // Falling animations.
        anim.SetBool("Falling", (rb.velocity.y < -1.0f) && !grounded && !GetStunned());
    }

    /// <summary>
    /// Updates the enemy's movement.
    /// </summary>
    protected void Move()
    {
        // Determines the current movement speed for the enemy.
        float currMoveSpeed = moveSpeed * baseRand;
        // If the enemy can't move, don't.
        if (moveSpeed != 0.0f)
        {
            // On frames where the checks are skipped both flags stay false, so turning around or
            // stopping only happens on the enemy's update frame; the jump-up and target checks
            // below still run every frame.
            bool canMove = false, gapAbove = false;
            if (CheckUpdateFrame())
            {
                // Wall check - winds up stopping just before the wall.
                canMove = CheckWall(FacingMult() * Mathf.Sign(currMoveSpeed));
                // Edge check - looks for gaps.
                gapAbove = !CheckEdge(FacingMult() * Mathf.Sign(currMoveSpeed));
                // Enemy check - looks for enemies that are waiting for the player to reach their target area.
                canMove = canMove || CheckEnemy(FacingMult());
            }

            // Turnaround / stop logic
            // Checks wall and gap cases.
            if (canMove || gapAbove)
            {
                // Checks if the enemy can jump over the gap.
                if (gapAbove)
                {
                    if (jumpGapIfAble && CheckJump())
                    {
                        // When dropping down toward a lower player is also possible, the drop is
                        // preferred and the gap jump is skipped.
                        if (!dropDownIfAbove || !(currDist.y <= jumpDropThreshold.y) || !CheckDrop())
                        {
                            anim.SetTrigger("Jump");
                            Jump();
                            return;
                        }
                    }
                    // Checks the turn-around vs stop binary for gaps
                    if (turnAroundAtGap)
                    {
                        TurnAround();
                    }
                    else if (stopAtGap)
                    {
                        // If a drop toward the player is possible, the enemy keeps walking off the
                        // ledge instead of stopping.
                        if (!dropDownIfAbove || !(currDist.y <= jumpDropThreshold.y) || !CheckDrop())
                        {
                            currMoveSpeed = 0.0f;
                            cantReach = true;
                        }
                    }
                }
                // Checks the turn-around vs stop binary for walls
                else
                {
                    if (turnAroundAtWall)
                    {
                        TurnAround();
                    }
                    else
                    {
                        currMoveSpeed = 0.0f;
                        cantReach = true;
                    }
                }
            }
        }

        // Jump check - overridden by wall-stops and gap-stops
        if (jumpUpIfBelow && currDist.y >= jumpDropThreshold.x)
        {
            // Check if the enemy needs to jump up to player.
            if (CheckJump(true))
            {
                anim.SetTrigger("Jump");
                Jump();
                return;
            }
        }

        // Updates the jump/drop check if the target is reached.
        if (targetReached)
        {
            // If the player is above the threshold - jump to reach the player.
            if ((currDist.y > jumpDropThreshold.x))
            {
                // Once the horizontal target is reached, a vertical offset outside the
                // jumpDropThreshold band marks the target unreachable unless the matching jump or
                // drop is allowed and available.
                cantReach = !jumpUpIfBelow || !CheckJump(true);
            }
            else if (currDist.y < jumpDropThreshold.y)
            {
                cantReach = !dropDownIfAbove || !CheckDrop();
            }
        }

        // Velocity update
        rb.velocity = new Vector2(currMoveSpeed * FacingMult(), rb.velocity.y);
    }

    /// <summary>
    /// Checks for whether an enemy has any valid paths to reach its target.
    /// </summary>
    private void CheckForPaths()
    {
        bool canJump = false, canDrop = false;
        bool gapAbove, wallPresent, enemyPresent;

        // Wall check - winds up stopping just before the wall.
        wallPresent = CheckWall(FacingMult());
        // Edge check - looks for gaps.
        gapAbove = !CheckEdge(FacingMult());
        // Enemy check - looks for enemies that are waiting for the player to reach their target area.
        enemyPresent = CheckEnemy(FacingMult());

        // Updates whether the enemy can still reach their target.
        cantReach = wallPresent || enemyPresent || gapAbove;
        // Any blocker first marks the target unreachable; the cases below clear it again when
        // turning, jumping or dropping gives a way past.
        if (cantReach)
        {
            // Gap case
            if (gapAbove)
            {
                if (turnAroundAtGap || !stopAtGap ||
                    ((dropDownIfAbove && (currDist.y <= jumpDropThreshold.y) && CheckDrop() ||
                      jumpGapIfAble && CheckJump())))
                {
                    cantReach = false;
                }
            }
            // Wall case
            else if (turnAroundAtWall)
            {
                cantReach = false;
            }
        }

        // Jump check - overridden by wall-stops and gap-stops
        if (jumpUpIfBelow && currDist.y >= jumpDropThreshold.x && CheckJump(true))
        {
            cantReach = false;
        }

        // Monitors whether the player has to be below/above the enemy to complete the path check.
        if (targetReached)
        {
            // Player above enemy - can only complete if it can jump to player.
            if ((currDist.y > jumpDropThreshold.x))
            {
                cantReach = !jumpUpIfBelow || !CheckJump(true);
            }
            // Player below enemy - can only complete if it can drop past the player.
            else if (currDist.y < jumpDropThreshold.y)
            {
                cantReach = !dropDownIfAbove || !CheckDrop();
            }
        }
    }
    /// <summary>
    /// Causes this enemy to turn around in the direction opposite its current facing direction.
    /// </summary>
    public void TurnAround()
    {
        // No longer can't reach player after turning around.
        cantReach = false;
        // Flips the direction the enemy is facing.
        SetFacingRight(!facingRight);
    }
    /// <summary>
    /// Causes the enemy to launch itself in the direction it's facting with enough
    /// velocity to reach the specified height.
    /// </summary>
    public void Jump()
    {
        if (grounded)
        {
            // The extra 2.2 factor (instead of 2) gives 1.1 times jumpHeight; with jumpHeight 2
            // and effective gravity 9.81 the speed is sqrt(43.16), about 6.57.
            Debug.Log("Hup!");

            // We want to get the necessary velocity to be able to reach the necessary height
            // velocity^2 / 2 * gravity = height.  The multiplier is an additional jump height.
            float jumpVel = Mathf.Sqrt(2.2f * jumpHeight * -Physics2D.gravity.y * rb.gravityScale);
            // We can then get the total jump (in airtime) by kinematics: a Delta_y = y_0 + v_y t_0 + .5 * t_0^2,
            // Where t_0 = 2 * v_y0 / gravity to get the total airtime, which turns out to be ~ 4 * v / gravity
            float airTime = (2.0f * jumpVel) / (-Physics2D.gravity.y * rb.gravityScale);
            // With airTime set, we can now determine the horizontal velocity.
            float xVel = jumpDist / airTime;

            // Scaling the whole vector by baseRand changes both the height and the distance
            // reached, so a randomized enemy can overshoot or fall short of what CheckJump tested.
            rb.velocity = new Vector2(xVel * FacingMult(), jumpVel) * baseRand;
            // Grounded is cleared immediately, so a second Jump call in the same step does
            // nothing.
            grounded = false;
        }
    }

    /// <summary>
    /// Checks for whether the enemy is currently grounded.
    /// </summary>
    private bool CheckGround() { return CheckGround(false); }

    /// <summary>
    /// Checks if this enemy has line of sight with the player.
    /// </summary>
    /// <returns>Whether this enemy has line of sight with the player.</returns>
    protected bool CheckLoS()
    {
        // Outside of sight distance - no line of sight
        if (DistToPlayer() > sightDistance * baseRand)
        {
            return false;
        }

        // Calculates the relative angle of the player from the enemy.
        float angle = Tools.Angle(transform.right * FacingMult(), Player.player.transform.position - transform.position) * -FacingMult();
        // Outside of the angle bounds - no line of sight.
        if (Mathf.Abs(angle - sightInclination) > (sightAngle / 2.0f))
        {
            return false;
        }

        // Check walls
        int layerMask = (1 << LayerMask.NameToLayer("Default"));
        bool hasLoS = true;
        // Every hit along the line must be tagged OneWay for sight to hold; any other
        // Default-layer collider in between blocks it.
        RaycastHit2D[] hits = Physics2D.LinecastAll(transform.position, Player.player.GetCol().bounds.center, layerMask);
        foreach (RaycastHit2D hit in hits)
        {
            hasLoS = hasLoS && hit.collider.tag == "OneWay";
        }

        if (debugSight)
        {
            Debug.DrawLine(transform.position, Player.player.GetCol().bounds.center, hasLoS ? Color.green : Color.red);
        }

        // Checks the head for another raycast if the player's hip isn't in sight.
        if (!hasLoS)
        {
            hasLoS = true;
            hits = Physics2D.LinecastAll(transform.position,
                Player.player.GetCol().bounds.center + Tools.EdgedBounds(Player.player.GetCol()).extents.y * Vector3.up,
                layerMask);
            foreach (RaycastHit2D hit in hits)
            {
                hasLoS = hasLoS && hit.collider.tag == "OneWay";
            }
            if (debugSight)
            {
                Debug.DrawLine(transform.position, Player.player.GetCol().bounds.center + Tools.EdgedBounds(Player.player.GetCol()).extents.y * Vector3.up,
                    hasLoS ? Color.green : Color.red);
            }
        }

        // Character is still in line of sight, so the raycast returns enemy.
        // (assuming that nothing else passes this check.
        return hasLoS;
    }

    /// <summary>
    /// Checks for whether the enemy can jump past a gap.
    /// </summary>
    /// <param name="apex">Whether the enemy needs to hit the apex of its jump.</param>
    /// <returns>Whether the enemy can successfully jump past a gap.</returns>
    private bool CheckJump(bool apex = false)
    {
        // Some variables:

        // The origin of the jump raycasts - at the feet, but offset to an inbounds point.
        Vector2 origin = (Vector2)col.bounds.center - Vector2.up * Tools.EdgedBounds(col).extents.y;
        int layerMask = (1 << LayerMask.NameToLayer("Default"));
        bool success = false;

        // Raycasts for a ground one jump's distance away from the enemy and sees if there's anything there.
        // Also offsets it by 1.0f above so that we can essentially raycast control the jump.
        if (!apex)
        {
            RaycastHit2D hit = Physics2D.Raycast(
                origin + jumpDist * FacingMult() * Vector2.right + Vector2.up,
                -Vector2.up, maxDrop + 1.0f, layerMask);
            // A zero hit distance means the ray started inside a collider, which is treated as no
            // landing.
            success = hit.collider != null && hit.distance > 0.0f;

            // Slope check - makes sure that whatever the enemy lands on isn't too steep.
            if (success)
            {
                success = Vector2.Angle(Vector2.up, hit.normal) < slopeLimit;
            }

            // Debug visualization
            Debug.DrawRay(
                origin + jumpDist * FacingMult() * Vector2.right + Vector2.up,
                -Vector2.up * (maxDrop + 1.0f),
                success ? Color.green : Color.red, 1.0f);
        }
        // Raycast at the apex of a jump's distance.
        else
        {
            RaycastHit2D hit = Physics2D.Raycast(
                origin + (jumpDist / 2.0f) * FacingMult() * Vector2.right + (jumpHeight + 1.0f) * Vector2.up,
                -Vector2.up, jumpHeight, layerMask);
            success = hit.collider != null && hit.distance > 0.0f;

            // Slope check - makes sure that whatever the enemy lands on isn't too steep.
            if (success)
            {
                success = Vector2.Angle(Vector2.up, hit.normal) < slopeLimit;
            }

            // Debug visualization
            Debug.DrawRay(
                origin + (jumpDist / 2.0f) * FacingMult() * Vector2.right + (jumpHeight + 1.0f) * Vector2.up,
                -Vector2.up * jumpHeight,
                success ? Color.green : Color.red, 1.0f);
        }

        return success;    // Success bool.
    }
    /// <summary>
    /// Checks for whether the enemy can drop past a gap.
    /// </summary>
    /// <returns>Whether the enemy can successfully jump past a gap.</returns>
    private bool CheckDrop()
    {
        // Some variables:

        // The origin of the jump raycasts - at the feet, but offset to an inbounds point.
        Vector2 origin = (Vector2)col.bounds.center - Vector2.up * Tools.EdgedBounds(col).extents.y;
        int layerMask = (1 << LayerMask.NameToLayer("Default"));
        bool success = false;

        // Raycasts to see if the enemy can reach straight down the max distance.
        RaycastHit2D hit = Physics2D.Raycast(
            origin + Vector2.right * FacingMult(),
            -Vector2.up, maxDrop, layerMask);
        success = hit.collider != null && hit.distance > 0.0f;

        // Slope check - makes sure that whatever the enemy lands on isn't too steep.
        if (success)
        {
            success = Vector2.Angle(Vector2.up, hit.normal) < slopeLimit;
        }

        // Debug visualization
        Debug.DrawRay(
            origin + Vector2.right * FacingMult(),
            -Vector2.up * maxDrop,
            success ? Color.green : Color.red, 1.0f);

        return success;                // Success bool.
    }

    /// <summary>
    /// Checks whether an enemy is waiting at the player's target.
    /// </summary>
    protected bool CheckEnemy(float dir)
    {
        // Skip if not using this flag.
        if (!stopAtWaitingEnemy || dir == 0.0f)
        {
            return false;
        }
        // Normalize directions.
        dir = dir >= 0 ? 1 : -1;

        bool stop = false;
        // Assume 0,0 anchor for all actors
        Bounds bounds = Tools.EdgedBounds(col);

        // Masks for Default
        LayerMask mask = (int)(1 << LayerMask.NameToLayer("Enemy")); // Enemy layer.
        RaycastHit2D[] hits = Physics2D.RaycastAll(
            bounds.center + Vector3.right * FacingMult() * bounds.extents.x,
            Vector2.right * FacingMult(), 0.1f, mask);
        foreach (RaycastHit2D hit in hits)
        {
            if (!stop && hit.collider != null && hit.collider.gameObject != this.gameObject)
                if (hit.collider.gameObject.GetComponent<Enemy>() != null)
                {
                    Enemy otherEnemy = hit.collider.gameObject.GetComponent<Enemy>();
                    // Only blocked enemies facing the same way count, so enemies queue behind a
                    // waiting one but don't stop for one coming toward them.
                    stop = stop || (otherEnemy.cantReach && otherEnemy.facingRight == facingRight);
                }
        }
        Tools.DrawArrowRay(
            bounds.center + Vector3.right * FacingMult() * bounds.extents.x,
            Vector2.right * FacingMult() * 0.1f, 0.2f,
            stop ? Color.green : Color.red);
        return stop;
    }

    /// <summary>
    /// Handles the enemy taking damage, stunning it past its threshold.
    /// </summary>
    public override void Damage()
    {
        if (spineCon != null && GetStunned())
        {
            spineCon.ResetAnim();
        }
        // The combo increases before the stun check and whether or not the enemy is stunned.
        Player.player.IncreaseCombo();
        // Stun when damaged past threshold; a threshold below 0 never stuns.
        if (stunThreshold >= 0 && currStunThresh >= stunThreshold * stunCurve.Evaluate((float)hurtBox.health / hurtBox.GetMaxHealth())){
            Stun();
        }
    }
    /// <summary>
    /// Puts this enemy into stun.
    /// </summary>
    /// <param name="stunTime">The time this enemy will stun for.</param>
    public void Stun(float stunTime = 1000.0f)
    {
        stunTimer = stunTime;
        anim.SetTrigger("Stun");
        // Reset stun
        currStunThresh = 0;
        stunThreshTimer = 0.0f;
    }
    /// <summary>
    /// Ends stunned state immediately.
    /// </summary>
    public void EndStun()
    {
        stunTimer = 0.0f;
    }

    /// <summary>
    /// Updates the stun threshold timer and amount.
    /// </summary>
    /// <param name="damage">The amount of damage that was taken by stun.</param>
    public void UpdateStunThreshold(int damage = 0)
    {
        // Decrement timer.
        if (damage <= 0)
        {
            stunThreshTimer -= Time.deltaTime;
            // The timer keeps counting below zero; the accumulated stun damage is cleared once it
            // has run out.
            if (stunThreshTimer <= 0.0f && currStunThresh > 0)
            {
                currStunThresh = 0;
            }
        }
        // Or reset the timer and add the damage.
        else
        {
            stunThreshTimer = stunThreshReset;
            currStunThresh += damage;
        }
    }
    /// <summary>
    /// Determines whether this enemy can take damage from another enemy.
    /// </summary>
    /// <param name="other">The other hitbox to take damage from.</param>
    /// <returns>Whether this enemy can take damage in the current state.</returns>
    public override bool CanDamage(Hitbox other)
    {
        // False if the enemy's in the wrong state to take damage - grounded.
        if (other != null)
        {
            // The hitbox flags filter by the enemy's state, and a null hitbox always passes.
            if (other.dontHitStunned && GetStunned())
            {
                return false;
            }
            if (!other.hitsGrounded && GetGrounded())
            {
                return false;
            }
            if (!other.hitsInAir && !GetGrounded())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Sets an enemy's animation.
    /// </summary>
    public void SetAnimation(string newAnim)
    {
        if (!cutsceneAnimationBlock)
        {
            spineCon.SetAnimation(newAnim);
        }
    }
    /// <summary>
    /// Sets up an update-skipping mechanism based on frame count.
    /// </summary>
    public bool CheckUpdateFrame()
    {
        // This is true on one frame in five, chosen by the enemy's id, to spread the raycast cost.
        return Time.frameCount % 5 == uniqueId % 5;
    }

    /// <summary>
    /// Returns the distance from the enemy to the player.
    /// </summary>
    /// <returns>The distance from the enemy to the player.</returns>
    private float DistToPlayer()
    {
        return Tools.QuickDist(transform.position, Player.player.transform.position);
    }
    /// <summary>
    /// Sets the enemy to face a specific direction.
    /// </summary>
    /// <param name="newRight">The direction (right or left) to set the enemy to face.</param>
    public virtual void SetFacingRight(bool newRight)
    {
        facingRight = newRight;
        if (spineCon)
            spineCon.transform.localScale = new Vector3(
                FacingMult() * Mathf.Abs(spineCon.transform.localScale.x),
                spineCon.transform.localScale.y,
                -FacingMult() * Mathf.Abs(spineCon.transform.localScale.z)
            );
        if (hitBox != null)
            hitBox.transform.localScale = new Vector3(
                FacingMult() * Mathf.Abs(hitBox.transform.localScale.x),
                hitBox.transform.localScale.y,
                hitBox.transform.localScale.z
            );
    }
    /// <summary>
    /// Returns whether this enemy is in the stunned state.
    /// </summary>
    public bool GetStunned() { return stunTimer > 0.0f; }
    /// <summary>
    /// Gets this enemy's grounded state.
    /// </summary>
    public bool GetGrounded() { return grounded; }
    /// <summary>
    /// Gets the pushback direction.
    /// </summary>
    public int GetForcePushback() { return forcePushback; }

    /// <summary>
    /// Attempt to displau visuals for enemy decisions.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (debugSight)
        {
            // Visual debugging - raycasts that represent the enemy's line of sight.
            float startAngle = facingRight ?
                sightAngle / 2.0f :
                180.0f - sightAngle / 2.0f,
            endAngle = facingRight ?
                -sightAngle / 2.0f :
                180.0f + sightAngle / 2.0f;
            // Effects line of sight by inclination.
            startAngle += sightInclination * FacingMult();
            endAngle += sightInclination * FacingMult();

            // Sight representation.
            Gizmos.color = Color.green;
            Gizmos.DrawRay(transform.position, sightDistance * Tools.DegToDir(startAngle));
            Gizmos.color = Color.blue;
            Gizmos.DrawRay(transform.position, sightDistance * Tools.DegToDir(endAngle));
            Tools.DrawArc(transform.position, startAngle, endAngle, sightDistance * baseRand, hasLoS ? Color.cyan : Color.red);

            // Jump/Drop target line - some tolerance.
            Gizmos.color = Color.white;
            Gizmos.DrawLine(
                transform.position + FacingMult() * transform.right * targetDistance.x + Vector3.up * jumpDropThreshold.x,
                transform.position + FacingMult() * transform.right * targetDistance.x + Vector3.up * jumpDropThreshold.y
            );
            Gizmos.DrawLine(
                transform.position + FacingMult() * transform.right * targetDistance.y + Vector3.up * jumpDropThreshold.x,
                transform.position + FacingMult() * transform.right * targetDistance.y + Vector3.up * jumpDropThreshold.y
            );
        }
    }

    /// <summary>
    /// Enemy Id distribution
    /// </summary>
    static protected int enemyIds = 0;
}
