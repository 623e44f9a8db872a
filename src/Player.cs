// Player.cs
//
// This masterclass handles all player physics and ability calculations

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player-controlled actor built around two state enums: actState for what the player is doing and
/// posState for where the player is. FixedUpdate refreshes both every physics step through
/// UpdateStates, then moves the body. The public entry points (Jump, StartDodge, Grab, Hook,
/// CheckAttack and the rest) only switch states, set timers or start actions. UpdateStates reacts
/// to those changes on later steps and copies the result into the animator.
/// </summary>
public class Player : Actor
{
    /// <summary>
    /// Singleton reference set by the first Player to run Awake. Any later Player destroys its own
    /// GameObject.
    /// </summary>
    public static Player player;
    /// <summary>
    /// When true, a player still rising in the Jumping state can catch a wall. When false, only the
    /// Falling and default air branches look for walls.
    /// </summary>
    public bool allowHangWhenRising;
    /// <summary>
    /// Only read by this class. Dodge turns a Dodging state into an active dodge only while this
    /// flag or dodgeActive is set.
    /// </summary>
    public bool dodgeReady;

    [Header("Grab/Throw Settings")]
    public GameObject throwBone;

    [Header("Beat Meter Settings")]
    public int beatMeter;
    /// <summary>
    /// Evaluated at chargePower / maxChargeTime when a hook charge is released. Its value
    /// multiplies maxChargeDamage, and the int cast drops the fraction.
    /// </summary>
    public AnimationCurve chargeDamageCurve;
    /// <summary>
    /// Evaluated at the same charge ratio. It scales both the launch speed (maxChargeSpeed) and how
    /// long that speed is held (chargeTravelTime).
    /// </summary>
    public AnimationCurve chargeSpeedCurve;

    [Header("Prefab Pointers")]
    public GameObject aimCursor;

    [Header("States (DEBUG)")]
    public ActionState actState;
    public PositionState posState;
    public ActionState lastActState;
    public PositionState lastPosState;
    /// <summary>
    /// Signature for jump listeners. Jump invokes jumpCallback with this player's GameObject on
    /// every jump that passes its checks.
    /// </summary>
    public delegate void ActionCallback(GameObject go = null);

    /// <summary>
    /// The numeric values are sent to the animator as the "ActState" integer, so renumbering
    /// changes which animator conditions match.
    /// </summary>
    public enum ActionState
    {
        Idle = 0,
        Moving = 1,
        Jumping = 2,
        Falling = 3,
        Hanging = 4,
        OnLedge = 5,
        Aiming = 6,
        Attacking = 7,
        Dodging = 8,
        Climbing = 9,
        Hurt = 10,
    }

    /// <summary>
    /// Sent to the animator as the "PosState" integer. OnWall is only entered by wall checks,
    /// climbing or Jump, and only left by explicit SetPosState calls.
    /// </summary>
    public enum PositionState
    {
        Grounded = 0,
        InAir = 1,
        OnWall = 2,
    }

    private GameObject landedEffectHolder;
    private GameObject spawnedWallHangParticle;
    /// <summary>
    /// Sign of the current horizontal input, or 0 after friction resets it. The animator's "Dir"
    /// falls back to jumpsSinceGrounded while this is 0.
    /// </summary>
    private int lastDir = 0;
    /// <summary>
    /// Largest velocity change Move may apply in one step. It ramps toward the max speed while
    /// input is held and drops to 0 on a direction change, no input or friction. The Grounded
    /// branch switches between Idle and Moving on whether it is positive.
    /// </summary>
    private float currAccel = 0.0f;
    private bool isCrouched;
    private int wallSide; //0=none,1=right,-1=left
    private bool lockFacing;
    /// <summary>
    /// One-shot block for Move: Move clears it at its end. dontMoveTimer sets it again every step
    /// while it runs.
    /// </summary>
    private bool dontMove;
    /// <summary>
    /// One-shot: forces the next WallHang to choose Hanging over OnLedge, then WallHang clears it.
    /// </summary>
    private bool dontHang;
    /// <summary>
    /// Makes the next ApplyFriction on the ground use the gradual slowdown branch. Move clears it
    /// each call.
    /// </summary>
    private bool forceSlip = false;
    /// <summary>
    /// Reset to -1 every grounded step, so the first jump makes it 0 and a second air jump makes it
    /// 1.
    /// </summary>
    private int jumpsSinceGrounded;
    /// <summary>
    /// Velocity saved at the end of UpdateStates. A goo bounce reads it when the landing contact
    /// has already flattened the current vertical speed.
    /// </summary>
    private Vector2 lastVel = Vector2.zero;
    private bool prevFacingRight = true;
    private ActionCallback jumpCallback;

    private PlayerInput playerIn;
    [Header("Speed Settings")]
    public float maxWalkVel = 5f;
    public float maxCrawlVel = 2.0f;
    public float wallVel = 2.0f;
    public float climbVel = 5.0f;
    public float walkAccel = 2.0f;
    public float airAccel = 2.0f;
    [Header("Jump Settings")]
    public float jumpHeight = 2.0f;
    public float jumpForgiveness = 0.1f;
    public float wallJumpForgiveness = 0.1f;
    public float wallJumpVel = 5.0f;
    public float wallJumpCooldown = 1f;
    public float dropDownTime = 0.4f;
    [Header("Dodge Settings")]
    public float groundDodgeSpeed = 10.0f;
    public float groundDodgeReadyTime = 0.5f;
    public float groundDodgeTime = 0.5f;
    public float airDodgeSpeed = 10.0f;
    public float airDodgeReadyTime = 0.5f;
    public float airDodgeTime = 0.5f;
    public float dodgeCooldown = 0.5f;
    public string dodgeEffect = "Dodge";
    public float dodgeHitstop = 0.2f;
    public int dodgeBeat = 5;
    /// <summary>
    /// Starts below zero so a dodge is available immediately. StartDodge requires a negative value,
    /// and Jump sets it back to -1 so a dodge is available right after any jump.
    /// </summary>
    private float dodgeCooldownTimer = -1f;
    /// <summary>
    /// Counts down only while UpdateClimb runs. The initial 1 delays climbing until about a second
    /// of climb checks has passed, and Jump sets 0.1 so the player does not stick again right after
    /// leaving a surface.
    /// </summary>
    private float climbCooldownTimer = 1f;
    [Header("Collision Settings")]
    public float crouchSpeed = 0.1f;
    /// <summary>
    /// Every layer except the listed ones. Each name adds its own bit, so + acts as a bitwise OR
    /// here. CheckSlope uses this for its ground rays.
    /// </summary>
    private LayerMask mask;
    /// <summary>
    /// Standing collider size captured in Awake. CheckCrouch resizes the BoxCollider2D relative to
    /// it and the edge radius below.
    /// </summary>
    private Vector2 colSize;
    private float colEdge;
    [Header("Friction Settings")]
    public float airFriction = 1.0f;
    public float groundFriction = 1.0f;
    public float slideFriction = 1.0f;
    /// <summary>
    /// x and y give the grab box offset from the collider center, with x mirrored by FacingMult. z
    /// and w give the box size used by CheckGrab.
    /// </summary>
    public Vector4 grabBounds = Vector4.one;
    public float pullGrabDist = 0.5f;
    /// <summary>
    /// Offset of the grab joint from the player. x is mirrored by FacingMult and y is negated when
    /// the anchor is built.
    /// </summary>
    public Vector2 grabOffset = Vector2.right;
    public float grabTime = 0.5f;
    /// <summary>
    /// x is the throw speed at zero aim length and y the speed at cursorRange. The default (0, 20)
    /// gives 10 for an aim five units long with the default range of 10.
    /// </summary>
    public Vector2 throwForceMinMax = Vector2.up * 20f;
    public Vector2 throwYourselfForceMinMax = Vector2.up * 10f;
    public float throwYBoost = 15f;
    public float throwTime = 5f;
    public float throwPushback = 0.5f;

    public float cursorRange = 10.0f;
    public float aimTime = 2.0f;
    public float aimSlow = 0.2f;

    [Header("Combat Settings")]
    public Vector2 defaultKnockback = new Vector2(10f, 5f);
    public float stunTime = 0.3f;
    public float invulnerabilitySecs = 1f;
    public float comboCountdown = 3f;
    public float deathWait = 1.5f;
    public float respawnWait = 1f;

    public int maxBeat = 100;
    public int beatSegmentSize = 20;
    public float beatHealTime = 2.0f;
    public float beatHealAmount = 1f;

    [Header("Hook Charge Settings")]
    public float chargeTravelTime = 1.0f;
    public float maxChargeTime = 3f;
    public int maxChargeDamage = 10;
    public float maxChargeSpeed = 30.0f;

    [Header("Goo Settings")]
    public float gooVelMod = 2f;
    public float gooAccelMod = 0.5f;
    public float gooFrictionMod = 0.5f;

    AttackController atkCon;
    SpringHook hook;
    SpringHook tether;
    HookSmash hookSmash;

    /// <summary>
    /// True from InitGrab until EndGrab, or until UpdateGrab finds the target or joint gone.
    /// </summary>
    bool isGrabbing;
    bool throwStarted;
    /// <summary>
    /// Held object. Many branches use non-null here to mean "holding", independently of isGrabbing.
    /// </summary>
    PhysObject grabTar;
    FixedJoint2D grabJoint;
    int grabStartLayer;
    Cursor currCursor;
    /// <summary>
    /// Set when HookSmash is requested while the hook is still pulling a target. InitGrab runs the
    /// smash once that target is grabbed.
    /// </summary>
    bool smashQueued;

    public int comboCounter;
    /// <summary>
    /// Timers count down by Time.deltaTime in UpdateStates and are treated as inactive at zero or
    /// below. aimTimer and throwTimer use unscaled time instead, because aiming slows the time
    /// scale.
    /// </summary>
    float jumpForgiveTimer;
    float wallJumpTimer;
    float grabTimer;
    float throwTimer;
    float invulnTimer;
    float dodgeTimer;
    float stunTimer;
    float dropDownTimer;
    /// <summary>
    /// Seconds the hook charge has been held. UpdateStates zeroes it whenever the state is not
    /// Attacking.
    /// </summary>
    float chargePower;
    float aimTimer;
    float beatHealTimer;
    float comboResetTimer;
    float dontMoveTimer;
    float respawnTimer;
    GameObject healEffect;

    /// <summary>
    /// Surface CheckClimb found: up for a ceiling, plus or minus right for a wall, zero when not
    /// climbing. UpdateStates clears it outside the Climbing state.
    /// </summary>
    Vector2 climbDir = Vector2.zero;
    /// <summary>
    /// Vector from the player to the aim point, recorded when a throw starts. When it is zero,
    /// Throw falls back to a default angle.
    /// </summary>
    Vector2 throwDir = Vector2.zero;
    bool dodgeActive;
    /// <summary>
    /// Colliders already dodged. CanDamage refuses their hits until UpdateDodge sees them destroyed
    /// or no longer overlapping the player.
    /// </summary>
    List<Collider2D> dodgeTars;

    float damageMultiplier = 1f;
    float damageResistance = 1f;
    /// <summary>
    /// Reset to 1 in UpdateStates once the player is grounded and not Hurt.
    /// </summary>
    float knockbackMultiplier = 1f;

    /// <summary>
    /// Keeps the death sound from replaying when Die is called again during the same death.
    /// </summary>
    bool playingDeathSound;
    bool success = false;

    //Awake instantiates local references to components and the player singleton
    private void Awake()
    {
        // The first instance becomes the singleton and a duplicate schedules its own destruction.
        // The rest of Awake still runs for both.
        if (player == null)
        {
            player = this;
        }
        else
        {
            Destroy(gameObject);
        }
        Initialize();
        playerIn = GetComponent<PlayerInput>();

        // Excludes the player, enemies, triggers, ropes, goo borders and similar layers so ground
        // rays only hit level geometry.
        mask = ~((1 << LayerMask.NameToLayer("Player")) + (1 << LayerMask.NameToLayer("ForceEmitter")) + (1 << LayerMask.NameToLayer("Enemy")) + (1 << LayerMask.NameToLayer("IgnorePlayer")) + (1 << LayerMask.NameToLayer("Trigger")) + (1 << LayerMask.NameToLayer("Rope")) + (1 << LayerMask.NameToLayer("GooBorder")) + (1 << LayerMask.NameToLayer("NoGoo")));
        // The casts require col to be a BoxCollider2D; any other collider type throws here.
        colSize = ((BoxCollider2D)col).size;
        colEdge = ((BoxCollider2D)col).edgeRadius;
        anim = GetComponent<Animator>();

        atkCon = GetComponentInChildren<AttackController>();
        spineCon = GetComponentInChildren<SpineController>();
        // Child SpringHooks flagged isTether become the tether and the rest the hook. If several
        // of one kind exist, the last one found wins.
        SpringHook[] springHooks = GetComponentsInChildren<SpringHook>();
        for (int i = 0; i < springHooks.Length; i++)
        {
            if (springHooks[i].isTether)
            {
                tether = springHooks[i];
            }
            else
            {
                hook = springHooks[i];
            }
        }
        hookSmash = GetComponentInChildren<HookSmash>();

        // When the upgrade manager exists, max health becomes current health plus the upgrade
        // bonus, health is refilled to that value, and all upgrades are equipped.
        UpgradeManager.CheckInstance();
        if (UpgradeManager.instance != null)
        {
            hurtBox.SetMaxHealth(hurtBox.health + UpgradeManager.BonusHealth());
            hurtBox.SetHealth(hurtBox.GetMaxHealth());
            UpgradeManager.instance.EquipAll();
        }
    }

    //FixedUpdate runs physics updates on a timer
    //States are updated before others to account for state changes
    //Hitstop is set directly here to have priority over dependent components
    private void FixedUpdate()
    {
        // During hitstop only the hitstop update runs, so states, movement and pushback all pause.
        if (GetHitStop())
        {
            UpdateHitstop();
        }
        else
        {
            UpdateStates();
            if (!CheckActState(ActionState.Dodging)) PhysUpdates();
            // Input steering is skipped on walls, while dodging, during the wall-jump lock, while
            // a velocity is held, while the hook is connected, and once a heal has charged past
            // 0.2 s. Skipping it during the lock lets a wall jump keep its launch speed.
            if (!CheckPosState(PositionState.OnWall) && !CheckActState(ActionState.Dodging) && wallJumpTimer <= 0f && !GetHoldVel() && !hook.GetConnected() && !(beatHealTimer > 0.2f))
            {
                Move(playerIn.currMove.x);
            }
            // Runs after movement so overlaps created this step are separated in the same step.
            Pushback();
        }
    }

    //UpdateStates euns all timed and basic updates to player states
    //These updates are run inside FixedUpdate
    void UpdateStates()
    {
        if (!enabled) return;

        // Three landing outcomes. An air attack still running on touchdown is ended, except the
        // attack whose info is named "Air Laser". Otherwise, bouncy goo under either bottom corner
        // bounces the player. Otherwise the player lands normally.
        if (CheckGround())
        {
            if (CheckPosState(PositionState.InAir) && CheckActState(ActionState.Attacking) && atkCon.GetActiveAttackInfo().name != "Air Laser")
            {
                atkCon.EndAttack();
            }
            else if (CheckPosState(PositionState.InAir) && (CheckGoo(Vector2.down, Vector2.right * col.bounds.extents.x, false, false, true) || CheckGoo(Vector2.down, -Vector2.right * col.bounds.extents.x, false, false, true)))
            {
                atkCon.EndAttack();
                effectTrigger.PlayEffect("Bounce", gameObject);
                // The bounce speed is the larger of the reflected fall speed plus one gravity step
                // and a full jump speed. Falling at -10 with gravity -9.81, a 0.02 s step and
                // GetGrav 1, it gives about 10.2; a full jump of height 2 at gravity scale 1 gives
                // about 6.26.
                if (Mathf.Abs(rb.velocity.y) > 0.1f) //Prevents slopes from changing added upward velocity
                {
                    rb.velocity = new Vector2(rb.velocity.x, Mathf.Max(-rb.velocity.y - Physics2D.gravity.y * Time.fixedDeltaTime * GetGrav(), Mathf.Sqrt(2f * jumpHeight * -Physics2D.gravity.y * rb.gravityScale)));

                }
                else
                {
                    // The contact has already flattened the vertical speed, so the fall speed
                    // saved on the previous step is reflected instead.
                    rb.velocity = new Vector2(rb.velocity.x, Mathf.Max(-lastVel.y - Physics2D.gravity.y * Time.fixedDeltaTime * GetGrav(), Mathf.Sqrt(2f * jumpHeight * -Physics2D.gravity.y * rb.gravityScale)));
                }
            }
            else
            {
                // The landing effect plays only on the change into Grounded, not on every grounded
                // step.
                if (!CheckPosState(PositionState.Grounded))
                {
                    effectTrigger.PlayEffect("Landing");
                }

                // Landing also restores the air lunge through the attack controller.
                SetPosState(PositionState.Grounded);
                atkCon.ResetAirLunge(true);
            }
        }
        else if (!CheckPosState(PositionState.OnWall))
        {
            SetPosState(PositionState.InAir);
        }
        UpdateDodge();
        if (isGrabbing || grabTimer > 0)
        {
            UpdateGrab();
        }
        // The coyote-time window only drains in the air. The Grounded branch below refills it
        // every step.
        if (CheckPosState(PositionState.InAir) && jumpForgiveTimer > 0)
        {
            jumpForgiveTimer -= Time.deltaTime;
        }
        // Move clears dontMove after each call, so the timer sets it again every step until it
        // runs out.
        if (dontMoveTimer > 0)
        {
            dontMove = true;
            dontMoveTimer -= Time.deltaTime;
        }
        // Keeps wallSide at 0 during the wall-jump lock, so a jump in this window cannot count as
        // another wall jump off the old side.
        if (wallJumpTimer > 0)
        {
            wallJumpTimer -= Time.deltaTime;
            wallSide = 0;
        }
        // When the stun ends, the player gets at least invulnerabilitySecs of invulnerability, and
        // a Hurt state returns to Idle.
        if (stunTimer > 0)
        {
            stunTimer -= Time.deltaTime;
            if (stunTimer <= 0)
            {
                invulnTimer = Mathf.Max(invulnTimer, invulnerabilitySecs); //Min Invulnerability Off-Damage
                if (CheckActState(ActionState.Hurt))
                {
                    SetActState(ActionState.Idle);
                }
            }
        }
        if (invulnTimer > 0)
        {
            invulnTimer -= Time.deltaTime;
            // On the step the timer reaches zero, the hurtbox becomes vulnerable again.
            hurtBox.SetInvulnerable(invulnTimer > 0);
        }
        if (dropDownTimer > 0f)
        {
            dropDownTimer -= Time.deltaTime;
            if (dropDownTimer <= 0f)
            {
                // Platform collision, switched off by DropDown, returns when the drop-down time
                // ends.
                SetIgnorePlats(false);
            }
        }
        if (respawnTimer > 0f)
        {
            respawnTimer -= Time.deltaTime;
            // Each step of the timer calls Respawn(false). The call made as the timer crosses zero
            // performs the reset or respawn.
            Respawn(false);
        }
        // The combo only decays while not airborne, so an aerial combo lasts until landing plus
        // comboCountdown.
        if (comboCounter > 0 && !CheckPosState(PositionState.InAir))
        {
            comboResetTimer -= Time.deltaTime;
            if (comboResetTimer <= 0f)
            {
                comboCounter = 0;
            }
        }
        if (climbDir != Vector2.zero && !CheckActState(ActionState.Climbing))
        {
            climbDir = Vector2.zero;
        }
        if (dodgeCooldownTimer >= 0)
        {
            dodgeCooldownTimer -= Time.deltaTime;
        }
        // The state machine runs only when the player is free: not attacking, dodging, hurt or
        // charging a heal. In those states it leaves actState to the code that set it.
        if (!CheckActState(ActionState.Attacking) && !CheckActState(ActionState.Dodging) && !CheckActState(ActionState.Hurt) && beatHealTimer <= 0f)
        {
            // Facing unlocks once nothing pins it: no grab, no wall-jump lock and no active hook.
            if (lockFacing && !isGrabbing && wallJumpTimer <= 0 && !hook.GetActive())
            {
                lockFacing = false;
            }
            if (currCursor != null)
            {
                facingRight = currCursor.DirTo(transform.position).x > 0;//Fcing towards where player is aiming
            }
            if (lockFacing && hook.GetActive())
            {
                // Facing only follows the hook point when it is more than half a unit away
                // horizontally, which avoids flipping while the hook is almost straight above or
                // below.
                if (Mathf.Abs(hook.GetHookPos().x - transform.position.x) > 0.5f)
                {
                    facingRight = transform.position.x <= hook.GetHookPos().x; //Fcing towards where player is aiming
                }
            }
            // Horizontal input sets facing unless facing is locked.
            if (playerIn.currMove.x != 0 && !lockFacing)
            {
                prevFacingRight = facingRight;
                facingRight = playerIn.currMove.x > 0 ? true : false;
            }
            // An attack left active while the state is no longer Attacking is ended here.
            if (atkCon.GetActive())
            {
                atkCon.EndAttack();
            }

            switch (posState)
            {
                case PositionState.Grounded:
                    // Standing on ground refills the jump forgiveness and resets the jump count
                    // every step.
                    jumpForgiveTimer = jumpForgiveness;
                    jumpsSinceGrounded = -1;
                    switch (actState)
                    {
                        // Idle and Moving switch only on whether Move is currently accelerating,
                        // not on speed.
                        case ActionState.Moving:
                            if (currAccel <= 0)
                            {
                                SetActState(ActionState.Idle);
                            }
                            break;
                        case ActionState.Idle:
                            if (currAccel > 0)
                            {
                                SetActState(ActionState.Moving);
                            }
                            break;
                        // When the throw timer runs out, Grab(false) auto-throws (or releases an
                        // anchor). When the aim timer runs out, Hook(false) fires at the cursor.
                        case ActionState.Aiming:
                            if (isGrabbing)
                            {
                                throwTimer -= Time.unscaledDeltaTime;
                                if (throwTimer <= 0f && !throwStarted)
                                {
                                    Grab(false);
                                }
                            }
                            else
                            {
                                aimTimer -= Time.fixedUnscaledDeltaTime;
                                if (aimTimer <= 0f)
                                {
                                    Hook(false);
                                }
                            }
                            break;
                        // Any other state on the ground, such as Jumping, Falling or Hanging after
                        // a landing, becomes Idle, or Moving if input is accelerating.
                        default:
                            SetActState(ActionState.Idle);
                            if (currAccel > 0)
                            {
                                SetActState(ActionState.Moving);
                            }
                            break;
                    }
                    break;
                case PositionState.InAir:
                    // Runs before the air states so a surface found this step can switch the
                    // player to Climbing or OnWall first.
                    UpdateClimb();
                    switch (actState)
                    {
                        case ActionState.Jumping:
                            // Releasing jump adds an extra gravity step each frame, which cuts the
                            // jump short. This is skipped during the wall-jump lock so wall jumps
                            // keep their arc.
                            if (!playerIn.GetJumpHold() && wallJumpTimer <= 0f)
                            {
                                rb.velocity += Physics2D.gravity * Time.deltaTime;
                            }
                            if (rb.velocity.y <= 0)
                            {
                                SetActState(ActionState.Falling);
                            }
                            // Catching a wall while rising needs allowHangWhenRising, no crouch,
                            // hook or grab, input toward the wall and no wall-jump lock.
                            if (allowHangWhenRising && !isCrouched && !hook.GetActive() && !isGrabbing && CheckWall(playerIn.currMove.x) && wallJumpTimer <= 0f)
                            {
                                SetPosState(PositionState.OnWall);
                                SetActState(ActionState.Hanging);
                            }
                            break;
                        case ActionState.Falling:
                            // A falling player hangs on a wall when pushing toward it and the
                            // top-checked wall test passes.
                            if (!isCrouched && !isGrabbing && !hook.GetActive() && CheckWall(playerIn.currMove.x, true))
                            {
                                SetPosState(PositionState.OnWall);
                                SetActState(ActionState.Hanging);
                            }
                            break;
                        case ActionState.Aiming:
                            if (isGrabbing)
                            {
                                throwTimer -= Time.unscaledDeltaTime;
                                if (throwTimer <= 0f && !throwStarted)
                                {
                                    Grab(false);
                                }
                            }
                            else
                            {
                                aimTimer -= Time.fixedUnscaledDeltaTime;
                                if (aimTimer <= 0f)
                                {
                                    Hook(false);
                                }
                            }
                            break;
                        // Nothing here, because UpdateClimb already ran above this switch.
                        case ActionState.Climbing:
                            break;
                        // Covers states carried into the air, such as Idle or Moving after walking
                        // off a ledge. They become Falling and may immediately catch a wall.
                        default:
                            SetActState(ActionState.Falling);
                            if (!isCrouched && !isGrabbing && !hook.GetActive() && CheckWall(playerIn.currMove.x, true))
                            {
                                SetPosState(PositionState.OnWall);
                                SetActState(ActionState.Hanging);
                            }
                            break;
                    }
                    break;
                case PositionState.OnWall:
                    // WallHang decides each step whether to keep hanging, grab a ledge or drop
                    // off. It is skipped while aiming, stunned or holding something.
                    if (!CheckActState(ActionState.Aiming) && !GetStunned() && !isGrabbing)
                    {
                        WallHang();
                    }

                    switch (actState)
                    {
                        case ActionState.Hanging:
                            // While hanging, upward speed bleeds off faster unless jump is held.
                            if (!playerIn.GetJumpHold())
                            {
                                if (rb.velocity.y > 0)
                                {
                                    rb.velocity += Physics2D.gravity * Time.deltaTime;
                                }
                            }
                            UpdateClimb();

                            break;
                        case ActionState.OnLedge:
                            break;
                        case ActionState.Climbing:
                            UpdateClimb();
                            break;
                        case ActionState.Aiming:
                            // Unlike the ground and air branches, the throw here does not check
                            // throwStarted before calling Grab(false).
                            if (isGrabbing)
                            {
                                throwTimer -= Time.unscaledDeltaTime;
                                if (throwTimer <= 0f)
                                {
                                    Grab(false);
                                }
                            }
                            else
                            {
                                aimTimer -= Time.fixedUnscaledDeltaTime;
                                if (aimTimer <= 0f)
                                {
                                    Hook(false);
                                }
                            }
                            break;
                        default:
                            SetActState(ActionState.Hanging);
                            if (!playerIn.GetJumpHold())
                            {
                                if (rb.velocity.y > 0)
                                {
                                    rb.velocity += Physics2D.gravity * Time.deltaTime;
                                }
                            }
                            UpdateClimb();
                            break;
                    }

                    break;
            }
        }
        else if (CheckActState(ActionState.Attacking) && CheckPosState(PositionState.InAir))
        {
            UpdateClimb();
        }
        if (anim != null)
        {
            //Pass state cases to animator
            anim.SetInteger("PosState", (int)GetPosState());
            anim.SetInteger("ActState", (int)GetActState());
            // When no direction is held, the jump count is sent instead: -1 on the ground, 0 or
            // more in the air.
            anim.SetInteger("Dir", lastDir != 0 ? lastDir : jumpsSinceGrounded);
            // Stationary means grounded with a speed below 1, because the magnitude is floored to
            // 0.
            anim.SetBool("Stationary", Mathf.FloorToInt(rb.velocity.magnitude) == 0 && CheckPosState(PositionState.Grounded));
            anim.SetBool("Crouched", isCrouched);
            anim.SetBool("Grabbing", isGrabbing);
            anim.SetBool("Stunned", stunTimer > 0);
            anim.SetBool("Hooking", hook.GetActive());
            anim.SetBool("Aiming", CheckActState(ActionState.Aiming) && !throwStarted);
            anim.SetBool("Dodge Active", dodgeActive);
            anim.SetBool("Respawning", respawnTimer > 0f);
            anim.SetBool("Success", success);
            anim.SetBool("UpgradeDodge", UpgradeManager.instance.CheckEquipped("Hot Diggity Dodge"));
        }
        if (spineCon != null)
        {
            // Mirrors the skeleton by FacingMult on x and by the facing sign on z.
            spineCon.transform.localScale = new Vector3(FacingMult(), 1f, facingRight ? 1f : -1f);
        }
        if (!CheckActState(ActionState.Hurt) && CheckPosState(PositionState.Grounded) && knockbackMultiplier != 1f)
        {
            knockbackMultiplier = 1f;
        }

        // Any path out of Aiming or Attacking destroys the leftover cursor here.
        if (!CheckActState(ActionState.Aiming) && !CheckActState(ActionState.Attacking) && currCursor != null)
        {
            Destroy(currCursor.gameObject);
        }

        if (!CheckActState(ActionState.Attacking))
        {
            // HookCharge keeps the state at Attacking while charging, so leaving that state drops
            // any stored charge.
            chargePower = 0f;
        }
        lastVel = rb.velocity;
    }

    //UpdateDodge handles timed dodging effects on the player
    //Updated separately in paralled to UpdateStates for priority-based access to update results
    void UpdateDodge()
    {
        // While Dodging, dodgeTimer first measures the ready window set by StartDodge. If Dodge
        // activates, it measures the active window, and reaching zero ends the dodge.
        if (CheckActState(ActionState.Dodging))
        {
            dodgeTimer -= Time.deltaTime;
            if (dodgeTimer <= 0f)
            {
                EndDodge();
            }
        }
        else
        {
            // An active dodge whose state was changed elsewhere is shut down here.
            if (dodgeActive)
            {
                Debug.Log("We dodged straight into the d-dimension");
                dodgeTimer = 0f;
                EndDodge();
            }
            // Dodged colliders are pruned only outside the dodge, once they are destroyed or stop
            // overlapping. The i-- keeps the index on the element that shifted into the removed
            // slot.
            if (dodgeTars != null && dodgeTars.Count > 0)
            {
                for (int i = 0; i < dodgeTars.Count; i++)
                {
                    if (dodgeTars[i] == null || !dodgeTars[i].bounds.Intersects(col.bounds))
                    {
                        Debug.Log("We're clear");
                        dodgeTars.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }

    //UpdateGrab handles continuous updates (when the player is holding someone)
    //Updated separately in paralled to UpdateStates for priority-based access to update results
    void UpdateGrab()
    {
        // The grab window set by StartGrab retries Grab(false) every step. InitGrab zeroes
        // grabTimer as soon as a grab succeeds.
        if (grabTimer > 0)
        {
            Grab(false);
            grabTimer -= Time.deltaTime;
        }
        else if (grabTar == null || grabJoint == null)
        {
            isGrabbing = false;
        }
        else if (CheckActState(ActionState.Aiming))
        {
            // While aiming a throw, the held object follows the throw bone. If the cursor is gone,
            // the grab ends.
            if (currCursor != null)
            {
                if (throwBone != null)
                {
                    grabJoint.connectedAnchor = throwBone.transform.position;
                }
            }
            else
            {
                EndGrab();
            }
        }
        else
        {
            // grabJoint lives on the target, so this is the target's tag. Holding an anchor turns
            // the player away from the held input direction.
            if (grabJoint.tag == "Anchor")
            {
                if (playerIn.currMove.x != 0)
                {
                    facingRight = playerIn.currMove.x < 0; //Fcing towt away from where player is aiming
                }
            }
            else
            {
                // A pull spring turns the player toward the spring's parent. A held enemy is
                // turned to face the opposite way from the player.
                PullSpring pull = grabJoint.gameObject.GetComponent<PullSpring>();
                if (pull != null)
                {
                    facingRight = transform.position.x <= pull.parent.transform.position.x;
                }
                if (grabTar is Enemy)
                {
                    ((Enemy)grabTar).SetFacingRight(!facingRight);
                }
            }
            // Re-anchors the joint every step so the held object follows facing changes. The
            // target anchor mirrors grabOffset by facing and by the sign of the target's x scale.
            // The connected anchor is the player position plus grabOffset with x mirrored by
            // FacingMult and y negated.
            grabJoint.anchor = Vector2.Scale(grabOffset, new Vector2(-FacingMult() * Mathf.Sign(grabTar.transform.localScale.x), -1f));
            grabJoint.connectedAnchor = (Vector2)transform.position + Vector2.Scale(grabOffset, new Vector2(FacingMult(), -1f));
        }
    }

    //UpdateClimb handles ledge climboing mechanics
    /*.The climb direction is calculated in three sections.First we use the current velocity to determine the ideal climb direction, with the max speed being
     * the absolute player velocity relative to the climb surface normal.An ideal climb velocity is then chosen as the output velocity if the player is still
     * nearby the surface, or a wall or ground can be checked in the same ideal climb velocity direction.Climb normals are passed to the rb2D velocity 
     * alongside the surface normal for each frame in order to push the player up against the surface for a smooth climb*/
    void UpdateClimb()
    {
        // The cooldown only drains while climbing is being checked.
        if (climbCooldownTimer > 0f)
        {
            climbCooldownTimer -= Time.deltaTime;
        }
        // Climbing needs an expired cooldown and no held object, hook, aim, dodge, ledge hold or
        // stun.
        if (climbCooldownTimer <= 0f && grabTar == null && !hook.GetActive() && !CheckActState(ActionState.Aiming) && !CheckActState(ActionState.Dodging) && !CheckActState(ActionState.OnLedge) && !GetStunned())
        {
            climbDir = CheckClimb();

            if (climbDir != Vector2.zero)
            {
                if (atkCon.GetActive())
                {
                    EndAttack();
                }
                // A sideways climbDir is a wall, so the player is set OnWall and faces it. An
                // upward one is a ceiling, and the player stays InAir.
                if (climbDir.y < Mathf.Abs(climbDir.x))
                {
                    SetPosState(PositionState.OnWall);
                    lockFacing = true;
                    facingRight = climbDir.x > 0;
                }
                else
                {//Keep player in normal normal state to avoid gravity bugs
                    SetPosState(PositionState.InAir);
                }
                // Stick input is projected onto Tools.Perp of the surface direction and scaled by
                // climbVel, so only the part of the input along the surface moves the player.
                Vector2 climbMove = Tools.Proj(playerIn.currMove, Tools.Perp(climbDir)) * climbVel;//Export climb velocity and proj it onto the climbNorm
                // When climbing upward with no sticky goo about 1.05 units above, toward the wall
                // side, the player has reached the top. Movement stops and a ledge grab is tried.
                if (climbMove.y > 0 && !CheckGoo(Vector2.right * wallSide, Vector2.up * 1.05f, true))//Check if player is at the top of the wall and move them onto the ledge
                {
                    climbMove = Vector2.zero;
                    Vector2 ledge = CheckLedge(wallSide);
                    if (ledge != Vector2.zero)
                    {
                        SetActState(ActionState.OnLedge);
                        LedgeGrab(ledge);
                    }
                }
                if (!CheckActState(ActionState.OnLedge))
                {
                    SetActState(ActionState.Climbing);
                }
                // Held for two fixed steps and renewed every step a surface is found.
                HoldVel(climbMove, Time.fixedDeltaTime * 2f, false, false, false);
                // Climb animation speed follows climb speed clamped to 0..1, negated when moving
                // down so the animation plays backwards.
                spineCon.playSpeed = Mathf.Clamp01(climbMove.magnitude) * (climbMove.y < 0 ? -1 : 1);
            }
        }
    }

    //Move tkes control input and applies it in addition to current velocity
    //Also handles max velocity, priming to other velocities, and changing minimum velocity (also considered friction)
    void Move(float moveDir)
    {
        // Busy or hurt states zero the input but still go through the friction path below.
        if (CheckActState(ActionState.Aiming) || CheckActState(ActionState.Attacking) || CheckActState(ActionState.Hurt) || CheckActState(ActionState.Climbing) || grabTimer > 0 || beatHealTimer > 0 ||
            (hook.GetActive() && (CheckPosState(PositionState.Grounded) || hook.GetConnected()))) //Block Movement altogether if player is busy or hurt
        {
            moveDir = 0;
        }
        if (moveDir > 0 || moveDir < 0)
        {
            if (grabJoint != null && grabJoint.tag == "Anchor") //Plyr cant move if grab hook is present
            {
                moveDir = 0;
            }
        }
        // Mathf.Sign(0) is 1, so with no input lastDir briefly becomes 1 until ApplyFriction below
        // sets it back to 0.
        if (lastDir != Mathf.Sign(moveDir) || moveDir == 0)//Resetddd accel when player changes direction or stops moving
        {
            currAccel = 0f;
            lastDir = (int)Mathf.Sign(moveDir);
        }
        // Slippery goo only counts while grounded. It changes max speed, acceleration and friction
        // through the goo modifiers.
        bool slip = CheckPosState(PositionState.Grounded) && CheckGoo(Vector2.down, Vector2.zero, false, true, false);
        // Pushing into a wall counts as no input, so friction applies. This CheckWall call also
        // records wallSide.
        if (!dontMove && moveDir != 0 && !CheckWall(moveDir))
        {
            Vector2 addVel = rb.velocity; //Plyr will always recieve acceleration unless moving against max speed
            Vector2 right = transform.right; //Movement needs to be up agnostic
            // Below walking speed, the target is the current speed along transform.right plus a
            // full-speed push in the input direction, then clamped to GetMaxVel. At 2 units/s with
            // input 1 and maxWalkVel 5, the unclamped sum is 7.
            if (Tools.Proj(rb.velocity, right).magnitude <= GetMaxVel(slip))//Plr is under the speed they would get from walking
            {
                addVel = Tools.Proj(rb.velocity, (Vector2)transform.right) + Tools.Proj((Vector2)(transform.right * moveDir * GetMaxVel(slip)), right);
                addVel = Tools.Clamp(addVel, -addVel.normalized * GetMaxVel(slip), addVel.normalized * GetMaxVel(slip));
            }
            else if (Vector2.SqrMagnitude(rb.velocity) > Vector2.SqrMagnitude(rb.velocity + right * moveDir * GetMaxVel(slip)))
            {//Player is moving towards maximum speed in their desired direction from a higher speed
                addVel = Tools.Proj(rb.velocity, right) + right * moveDir * GetMaxVel(slip);
            }
            else
            {
                // Above walking speed in the same direction, friction lowers the speed instead of
                // input adding to it.
                addVel = ApplyFriction(slip);
            }

            // Acceleration grows by GetAccel per second, up to GetMaxVel. With walkAccel 2 and
            // 0.02 s steps it gains 0.04 per step, so it takes 125 steps to reach 5.
            currAccel = Mathf.MoveTowards(currAccel, GetMaxVel(slip), GetAccel(slip) * Time.deltaTime);

            // The vertical part of the velocity is kept, so input only steers along
            // transform.right.
            addVel += Tools.Proj(rb.velocity, transform.up);
            // The velocity moves toward the target by at most currAccel per step, which gives the
            // ramp-up. On slippery goo gooAccelMod scales that step.
            rb.velocity = Vector2.MoveTowards(rb.velocity, addVel, currAccel * (slip ? gooAccelMod : 1f));
        }
        else
        {
            ApplyFriction(slip);
        }
        // Both one-shot flags last for exactly one Move call.
        dontMove = false;
        forceSlip = false;
    }

    //ApplyFriction counteracts player movement by applying opposite force outside of player control|Takes into account Ground/Air friction
    Vector2 ApplyFriction(bool slip = false)
    {
        // Clears the acceleration ramp so the next input starts again from zero.
        currAccel = 0f;
        lastDir = 0;
        if (CheckPosState(PositionState.Grounded))//Only changes vellocity on x axis if state is grounded
        {
            // If player is grounded
            if (Mathf.Abs(Tools.Proj(rb.velocity, Tools.Perp(groundNorm)).magnitude) > GetMaxVel() || slip || forceSlip)//Decelerate rb forward direction if rb is moving faster than max velocity - deceleration is anti-gravity capped
            {
                // Speed along the ground tangent drops by GetFriction per second. Subtracting
                // gravity's tangent part stops slopes from pulling the player, and the speed along
                // the normal is kept so the body stays pressed to the ground.
                rb.velocity = Tools.Proj(rb.velocity, Tools.Perp(groundNorm)).normalized * Mathf.MoveTowards(Tools.Proj(rb.velocity, Tools.Perp(groundNorm)).magnitude, 0f, GetFriction(slip) * Time.deltaTime) - Tools.Proj(Physics2D.gravity * Time.deltaTime, Tools.Perp(groundNorm)) + Tools.Proj(rb.velocity, groundNorm);
                Debug.DrawRay(transform.position, rb.velocity, Color.magenta);
            }
            else//Counteract forward velocity, but maintain velocity down ground normal to keep rb on the ground
            {
                // At normal speed, sideways motion stops at once while the along-normal part is
                // kept and gravity's pull down the slope is cancelled.
                rb.velocity = Tools.Proj(rb.velocity, groundNorm) - Tools.Proj(Physics2D.gravity * Time.deltaTime, Tools.Perp(groundNorm));
            }
        }
        else if (CheckPosState(PositionState.InAir) && !CheckActState(ActionState.Hurt))
        {
            // In the air only x is slowed. Hurt skips this so knockback carries fully.
            rb.velocity = new Vector2(Mathf.MoveTowards(rb.velocity.x, 0f, airFriction * Time.deltaTime), rb.velocity.y);
        }
        // Returns the velocity already adjusted above. Move uses it as its target when the player
        // is over speed in the input direction.
        return rb.velocity;
    }

    //RegisterJumpCB adds a function to the jump callback
    public void RegisterJumpCB(ActionCallback jumpCB)
    {
        // Multicast: registering the same method twice makes it run twice per jump.
        jumpCallback += jumpCB;
    }

    //DeregisterJumpCB removes a function from the jump callback
    public void DeregisterJumpCB(ActionCallback jumpCB)
    {
        jumpCallback -= jumpCB;
    }

    //Pushback checks for enemies in the player's hurtbox and pushes them out perpendicularly////With pushing, NEVER pass original objects by Reference (use clones)
    void Pushback()
    {
        // Pushback only applies in free or attacking states, not while hanging, climbing, aiming
        // or hurt.
        if (CheckActState(ActionState.Idle) || CheckActState(ActionState.Moving) || CheckActState(ActionState.Attacking) || CheckActState(ActionState.Falling) || CheckActState(ActionState.Jumping) || CheckActState(ActionState.Dodging))//Only do pushback in certain states
        {
            Bounds bounds = Tools.EdgedBounds(col);
            LayerMask pushMask = 1 << LayerMask.NameToLayer("Enemy");
            Collider2D[] hits = Physics2D.OverlapBoxAll(bounds.center, bounds.size, 0f, pushMask);
            for (int i = 0; i < hits.Length; i++)
            {
                Enemy tar = hits[i].GetComponent<Enemy>();
                // Only grounded enemies that accept pushback are moved. During a dodge only
                // immovable enemies push back, so the player passes through the rest.
                if (tar != null && !tar.ignorePushback && tar.GetGrounded() && (!CheckActState(ActionState.Dodging) || tar.weight == PhysObject.Weight.Immovable))
                {
                    // The z of Tools.Intersects is used as the overlap depth. Only a positive
                    // depth is resolved.
                    float dist = Tools.Intersects(bounds, Tools.EdgedBounds(tar.GetCol())).z;
                    if (dist > 0f)
                    {
                        LayerMask enemyMask = 1 << LayerMask.NameToLayer("Default");//Mask close walls for enemy intersection
                        RaycastHit2D closeWallCol = new RaycastHit2D();
                        Bounds enemyBounds = Tools.EdgedBounds(tar.GetCol());
                        // Share of the overlap the enemy moves: 0.2 normally, 0.1 heavy, 0
                        // immovable. The player takes the rest. An overlap of 0.5 against a normal
                        // enemy moves the enemy 0.1 away and the player 0.4 the other way.
                        float plrOffShare = 0.2f;

                        if (tar.weight == PhysObject.Weight.Heavy)
                        {
                            plrOffShare = 0.1f;
                        }
                        else if (tar.weight == PhysObject.Weight.Immovable)
                        {
                            plrOffShare = 0f;
                        }
                        else
                        {
                            plrOffShare = 0.2f;
                        }
                        // Casts from the enemy's far edge outward by the overlap depth on the
                        // Default layer. A wall there means the enemy cannot move, and the player
                        // takes all of the correction.
                        closeWallCol = Physics2D.Raycast(enemyBounds.center + enemyBounds.extents.x * Vector3.right * Mathf.Sign(enemyBounds.center.x - col.bounds.center.x), Vector3.right * Mathf.Sign(enemyBounds.center.x - col.bounds.center.x), dist, enemyMask);
                        if (closeWallCol.collider != null)
                        {
                            plrOffShare = 0f;
                        }
                        float movePlr = Mathf.Sign(enemyBounds.center.x - col.bounds.center.x) * dist;
                        // A non-zero forced pushback on the enemy replaces the push direction with
                        // its own sign.
                        if (tar.GetForcePushback() != 0)
                        {
                            movePlr = Mathf.Abs(movePlr) * Mathf.Sign(tar.GetForcePushback());
                        }
                        tar.transform.position += plrOffShare * movePlr * Vector3.right;
                        transform.position += (1 - plrOffShare) * -movePlr * Vector3.right;
                    }
                }
            }
        }
    }

    //Jump allows the player to jump from the ground, and decides if it is appropriate to wall jump|If it is a wall jump, it tells the player to take off in the opposite direction
    public void Jump()
    {
        if (CheckActState(ActionState.Climbing) || CheckActState(ActionState.OnLedge))
        {
            // Leaving a climb or ledge briefly blocks climbing and drops the held climb velocity
            // so the jump velocity can apply.
            climbCooldownTimer = 0.1f;
            EndHoldVel(false);
        }
        //Wall check/move from wall jump and normal jump
        if (CheckPosState(PositionState.InAir) && !isGrabbing)
        {
            if (CheckWall(1, true, true, true))
            {
                Debug.Log("Right wall");
                SetPosState(PositionState.OnWall);
                SetActState(ActionState.Hanging);
                wallSide = 1;
                jumpForgiveTimer = 0.1f;
            }
            if (CheckWall(-1, true, true, true))
            {
                Debug.Log("Left Wall");
                SetPosState(PositionState.OnWall);
                SetActState(ActionState.Hanging);
                wallSide = -1;
                jumpForgiveTimer = 0.1f;
            }
        }
        // The jump happens when grounded or within the forgiveness window. It also needs no aiming
        // or dodging, no ceiling above a crouch, no held pull spring and an attack that can be
        // interrupted.
        if (!CheckActState(ActionState.Aiming) && !CheckActState(ActionState.Dodging) && (!CheckPosState(PositionState.InAir) || jumpForgiveTimer > 0f) && (!isCrouched || !CheckGround(true)) && !(grabTar is PullSpring) && atkCon.CanInterupt())//Check contexts
        {
            if (CheckActState(ActionState.Hanging))
            {
                SoundManager.Play("Zahra/Movement/Wall Jump");
            }
            else
            {
                SoundManager.Play("Zahra/Combat/Jump");
            }

            float tarSpeedX = 0f;
            // Counts as a wall jump when hanging, when climbing sideways, or inside the
            // forgiveness window right after leaving a wall with a known side.
            if (CheckActState(ActionState.Hanging) || (Mathf.Abs(climbDir.x) > 0 || (jumpForgiveTimer > 0f && CheckPosState(PositionState.InAir) && (CheckLastPosState(PositionState.OnWall) && wallSide != 0) && (!CheckPosState(PositionState.InAir) || wallJumpTimer <= 0f))))//Jump off of wall
            {
                // Launches away from the wall. With wallSide 1 and wallJumpVel 5, the player
                // leaves at -5 facing left. Facing is locked, and the wall-jump timer blocks input
                // steering and the early gravity cut.
                tarSpeedX = -wallSide * wallJumpVel;
                wallJumpTimer = wallJumpCooldown;
                lastDir = -wallSide;
                facingRight = tarSpeedX > 0;
                lockFacing = true;
                anim.Play("Wall Jump", -1, 0f);
            }

            if (jumpCallback != null)
            {
                jumpCallback(this.gameObject);
            }
            wallSide = 0;
            atkCon.EndAttack();
            // Vertical speed is sqrt(2 · jumpHeight · g · gravityScale), the speed that rises
            // exactly jumpHeight. A height of 2 at gravity 9.81 and scale 1 gives about 6.26. A
            // normal jump keeps the current horizontal speed.
            SetVel(new Vector2(tarSpeedX == 0f ? rb.velocity.x : tarSpeedX, Mathf.Sqrt(2f * jumpHeight * -Physics2D.gravity.y * rb.gravityScale)), true);//Launch player in jump with export
            jumpForgiveTimer = 0;
            dodgeCooldownTimer = -1;
            jumpsSinceGrounded++;
            SetPosState(PositionState.InAir);
            SetActState(ActionState.Jumping);
        }
        // Jumping while the hook holds a balloon tells the balloon to let go.
        if (hook.GetActive() && hook.GetTarPhys() is Balloon)
        {
            ((Balloon)hook.GetTarPhys()).SetDisconnect(true);
        }
    }

    public void DropDown()
    {
        // Dropping through is only allowed from an idle grounded stance.
        if (CheckPosState(PositionState.Grounded) && CheckActState(ActionState.Idle))
        {
            //Only let player drop down if they are on a one-way platform
            RaycastHit2D rc = Physics2D.Raycast(transform.position, transform.up * -1f, 1f, LayerMask.GetMask("Default"));
            // A ray one unit down on Default that hits anything not tagged OneWay cancels the
            // drop. No hit at all allows it.
            if (rc.collider != null && rc.collider.tag != "OneWay")
            {
                return;
            }


            SoundManager.Play("Zahra/Combat/Jump");
            SetPosState(PositionState.InAir);
            SetActState(ActionState.Falling);
            // Platforms are ignored until UpdateStates sees dropDownTimer run out.
            SetIgnorePlats(true);
            dropDownTimer = dropDownTime;
        }
    }

    public void StartDodge()
    {
        // A dodge needs no stun, hook, aim, climb, wall or held object, an expired cooldown, and
        // the player not already launched.
        if (!GetStunned() && !hook.GetActive() && !CheckActState(ActionState.Aiming) && !CheckActState(ActionState.Climbing) && !CheckActState(ActionState.Dodging) && dodgeCooldownTimer < 0 && !CheckPosState(PositionState.OnWall) && grabTar == null && !GetLaunched())
        {
            if (atkCon.CanInterupt())
            {
                // A dodge started during hitstop ends the hitstop so it can take effect at once.
                if (GetHitStop())
                {
                    EndHitstop();
                }
                if (dodgeTars == null)
                {
                    dodgeTars = new List<Collider2D>();
                }
                if (CheckPosState(PositionState.Grounded))
                {
                    bool slip = CheckGoo(Vector2.down, Vector2.zero, false, true, false);
                    // A ground dodge holds input.x times groundDodgeSpeed for the ready window,
                    // with the goo multiplier on slippery ground. With no input it holds zero
                    // speed.
                    HoldVel(groundDodgeSpeed * playerIn.currMove.x * Vector2.right * (slip ? gooVelMod : 1f), groundDodgeReadyTime, false, true, true);
                    // If nothing activates the dodge before this window ends, UpdateDodge ends it.
                    dodgeTimer = groundDodgeReadyTime;
                }
                else
                {
                    // An air dodge changes no velocity; it only drops any held velocity.
                    EndHoldVel(false);
                    dodgeTimer = airDodgeReadyTime;
                }
                dodgeCooldownTimer = dodgeCooldown;
                atkCon.EndAttack();
                SetActState(ActionState.Dodging);
                anim.SetTrigger("Dodge");

            }
        }
    }

    public bool Dodge(Collider2D dodgeTar)
    {
        // Activation needs the Dodging state plus dodgeReady or an already active dodge. CanDamage
        // calls this with the incoming hit's collider.
        if (CheckActState(ActionState.Dodging) && (dodgeReady || dodgeActive))
        {

            // The first activation swaps the ready window for the active duration and awards
            // dodgeBeat.
            if (!dodgeActive)
            {
                Debug.Log("Dodge activated");
                dodgeTimer = CheckPosState(PositionState.Grounded) ? groundDodgeTime : airDodgeTime;
                AddBeat(dodgeBeat);
                dodgeActive = true;
            }
            // Each new collider dodged triggers one global hitstop and one effect, then is
            // remembered so it cannot hurt the player.
            if (dodgeTar != null && !dodgeTars.Contains(dodgeTar))
            {
                LevelManager.levelManager.SetGlobalHitstop(dodgeHitstop);
                if (effectTrigger != null && dodgeEffect != string.Empty)
                {
                    effectTrigger.PlayEffect(dodgeEffect, null, default, transform.position);
                }
                dodgeTars.Add(dodgeTar);
            }

            return true;
        }
        // Outside an active dodge, a collider already dodged still counts as dodged until
        // UpdateDodge prunes it.
        if (dodgeTars != null && dodgeTars.Contains(dodgeTar))
        {
            return true;
        }
        return false;
    }

    public void EndDodge()
    {
        EndHoldVel(false);
        dodgeActive = false;
        // The state is only reset if it is still Dodging, so a state set meanwhile (for example
        // Hurt) is kept.
        if (CheckActState(ActionState.Dodging))
        {
            SetActState(ActionState.Idle);
        }
    }

    public void StartGrab()
    {
        if (!CheckPosState(PositionState.OnWall) && !hook.GetActive() && !CheckActState(ActionState.Aiming) && !isCrouched && !CheckActState(ActionState.Attacking))
        {
            // The first press opens a grab window that UpdateGrab retries. A press while holding
            // advances the grab instead: aim, throw or release.
            if (!isGrabbing && grabTimer <= 0)
            {
                grabTimer = grabTime;
            }
            else if (isGrabbing)
            {
                Grab(false);
            }
        }
    }

    public void Grab(bool isPull = false)
    {
        // Not holding: plays the grab animation and grabs whatever grabbable object CheckGrab
        // finds. With isPull true, nothing is grabbed.
        if (!isGrabbing && !hook.GetActive() && !CheckActState(ActionState.Aiming) && !CheckActState(ActionState.Climbing) && !CheckActState(ActionState.Attacking))
        {
            anim.SetTrigger("Grab");
            PhysObject tempTar = CheckGrab();
            if (tempTar != null && tempTar.grabbable && !isPull)
            {
                InitGrab(tempTar);
            }
        }
        else if (!isPull && isGrabbing && !throwStarted)
        {
            if (grabTar is PullSpring)
            {
                EndGrab();
            }
            else if (!CheckActState(ActionState.Aiming))
            {
                Aim(grabTar.GetCol().bounds.center);
                currCursor.useArrow = true;
                throwTimer = throwTime;
            }
            else if (grabTar.tag != "Anchor")
            {
                anim.SetTrigger("Throw");
                throwStarted = true;
                // The throw direction is taken from Aim, which keeps the point at least two units
                // from the player. The release itself happens in Throw.
                throwDir = Aim() - (Vector2)transform.position;
                EndAim();
            }
            else
            {
                EndGrab();
            }
        }
    }

    //Used for animation events
    public void Throw()
    {
        if (grabTar != null)
        {
            SoundManager.Play("Zahra/Combat/Throw");
            if (throwDir == Vector2.zero)
            {
                // Without an aim, the throw goes forward at throwYBoost degrees up. At 15 degrees
                // that is (1, 0.268) before normalizing.
                throwDir = new Vector2(FacingMult(), Mathf.Tan(throwYBoost * Mathf.Deg2Rad)).normalized;
            }
            // The target is placed along the throw direction at its current distance from the
            // collider center, keeping its own z.
            Vector3 newPos = (Vector2)Tools.EdgedBounds(col).center + throwDir.normalized * Tools.QuickDist(Tools.EdgedBounds(col).center, grabTar.transform.position);
            newPos.z = grabTar.transform.position.z;
            grabTar.SetCanLaunch(true);
            grabTar.transform.position = newPos;
            // Throw speed goes from x to y of throwForceMinMax as the aim length goes from 0 to
            // cursorRange. A default, normalized direction has length 1, so with the defaults it
            // gets 2.
            grabTar.GetRB().velocity = throwDir.normalized * Mathf.Lerp(throwForceMinMax.x, throwForceMinMax.y, Mathf.InverseLerp(0f, cursorRange, throwDir.magnitude));
            if (CheckPosState(PositionState.InAir))
            {
                // Throwing in midair pushes the player backwards at throwPushback times the throw
                // speed.
                rb.velocity = throwDir.normalized * Mathf.Lerp(throwForceMinMax.x, throwForceMinMax.y, Mathf.InverseLerp(0f, cursorRange, throwDir.magnitude)) * -throwPushback;
            }

            throwDir = Vector2.zero;
            throwStarted = false;
            EndGrab();
        }
    }

    //Internal callback to initialize grab after grab is confiremd
    public void InitGrab(PhysObject tempTar)
    {
        isGrabbing = true;
        grabTimer = 0;
        grabTar = tempTar;
        // Grabbing while the hook is out releases the facing lock the hook set.
        if (hook.GetActive())
        {
            lockFacing = false;
        }

        //Scale tare to idle size/rotation to better align for grabbing
        grabTar.transform.localScale = Vector3.one;
        grabTar.transform.rotation = Quaternion.identity;
        if (grabTar is Enemy)
        {
            ((Enemy)grabTar).SetFacingRight(true);
        }

        //Create grabbing join to tar
        grabJoint = grabTar.gameObject.AddComponent<FixedJoint2D>();
        grabJoint.autoConfigureConnectedAnchor = false;
        grabJoint.anchor = Vector2.zero;
        grabJoint.connectedAnchor = (Vector2)transform.position + Vector2.Scale(grabOffset, new Vector2(FacingMult(), -1f));
        // The target's collider is switched off and it moves to the IgnorePlayer layer. The
        // original layer is stored for EndGrab.
        grabJoint.GetComponent<Collider2D>().enabled = false;
        grabStartLayer = grabJoint.gameObject.layer;
        grabJoint.gameObject.layer = LayerMask.NameToLayer("IgnorePlayer");
        // A pull spring is stopped and linked to this player. Facing is locked unless it is tagged
        // Anchor.
        if (tempTar is PullSpring)
        {
            tempTar.GetRB().velocity = Vector2.zero;
            ((PullSpring)tempTar).SetPlayer(this);
            if (grabJoint.tag != "Anchor")
            {
                lockFacing = true;
            }
        }
        // A long stun keeps a held enemy inert. Releasing the grab does not lower it here.
        if (grabTar is Enemy)
        {
            ((Enemy)grabTar).Stun(1000);
        }
        // An anchor locks the player facing toward it.
        if (grabJoint.tag == "Anchor")
        {
            lockFacing = true;
            facingRight = transform.position.x <= grabJoint.transform.position.x; //Fcing towt away from where player is aiming
        }
        // A smash requested while the hook was pulling this target runs now that it is held.
        if (smashQueued)
        {
            HookSmash();
        }
    }

    public void Hook(bool starting = true)
    {
        // While aiming, the hook only proceeds for a non-tether cursor, so hook and tether aims
        // cannot be mixed.
        if (hook != null && !isGrabbing && !throwStarted && !CheckActState(ActionState.Dodging) && !CheckActState(ActionState.Climbing) && (!CheckActState(ActionState.Aiming) || !currCursor.isTether) && atkCon.CanInterupt())
        {
            if (CheckActState(ActionState.Attacking))
            {
                EndAttack();
            }
            if (!hook.GetActive())
            {
                // Pressing starts aiming one facing unit in front of the collider center.
                // Releasing (starting false) fires.
                if (starting)
                {
                    Aim(Tools.EdgedBounds(col).center, FacingMult() * Vector2.right);
                    aimTimer = aimTime;
                }
                else if (CheckActState(ActionState.Aiming))
                {
                    Vector2 firePos = Aim();
                    Vector2 diff = (Vector2)transform.position - firePos;
                    // Fires when the aim point is more than half a unit away or a target is
                    // locked. Aim pushes any offset cursor out to two units, so this fails only
                    // when the cursor sits exactly on the player's position.
                    if (diff.magnitude > 0.5f || currCursor.GetLockTar() != null)
                    {
                        hook.Fire(firePos, currCursor.GetLockTar());
                        // Facing stays locked while the hook is out. UpdateStates turns the player
                        // toward the hook point.
                        lockFacing = true;
                    }
                    EndAim();
                }
            }
        }
    }

    public void CheckTether(bool starting = true)
    {
        // The tether needs the main hook to be inactive. While aiming, it only proceeds for a
        // tether cursor.
        if (tether != null && !isGrabbing && !CheckActState(ActionState.Dodging) && !CheckActState(ActionState.Climbing) && !hook.GetActive() && (!CheckActState(ActionState.Aiming) || currCursor.isTether) && atkCon.CanInterupt())
        {
            if (CheckActState(ActionState.Attacking))
            {
                EndAttack();
            }
            if (!tether.GetActive())
            {
                if (starting)
                {
                    Aim(Tools.EdgedBounds(col).center, FacingMult() * Vector2.right);
                    currCursor.isTether = true;
                    aimTimer = aimTime;
                }
                else
                {
                    PhysObject[] tars = currCursor.GetTetherTars();
                    // A tether is only created when the cursor reports exactly two targets. The
                    // aim ends either way.
                    if (tars.Length == 2)
                    {
                        tether.CreateTether(tars[0], tars[1]);
                    }
                    EndAim();
                }
            }
            else if (tether.GetConnected() && starting)
            {
                Debug.Log("Cleanup");
                tether.ResetHook();
                CheckTether(true);
            }
        }
    }

    public Vector2 Aim(Vector2 origin = default(Vector2), Vector2 offset = default(Vector2))
    {
        // Calling Aim outside the Aiming state, or without a cursor, starts an aim: it slows time,
        // sets Aiming and spawns a cursor. A held object gets cursorRange and no lock radius; the
        // hook gets its own range and lock radius.
        if (!CheckActState(ActionState.Aiming) || currCursor == null)//Start Aiming
        {
            Tools.SetTimeScale(aimSlow, false);
            SetActState(ActionState.Aiming);
            Vector3 newPos = origin + offset;
            newPos.z = transform.position.z;
            currCursor = Instantiate(aimCursor, newPos, Quaternion.identity).GetComponent<Cursor>();
            if (isGrabbing)
            {
                currCursor.Setup(cursorRange, 0f);
            }
            else
            {
                currCursor.Setup(hook.maxDist, hook.aimLockRadius);
            }
        }

        // The returned point is at least two units from the player. A cursor one unit to the right
        // returns a point two units to the right.
        if (currCursor.transform.position != transform.position)
        {
            if ((currCursor.transform.position - transform.position).magnitude < 2)
            {
                return transform.position + (currCursor.transform.position - transform.position).normalized * 2;
            }
        }
        return currCursor.transform.position;
    }

    public void EndAim()
    {
        if (CheckActState(ActionState.Aiming) && currCursor != null)
        {
            // SetActState restores the time scale when leaving Aiming. Destroying the cursor and
            // dropping held velocity finish the aim.
            SetActState(CheckPosState(PositionState.Grounded) ? ActionState.Idle : ActionState.Falling);
            Destroy(currCursor.gameObject);
            EndHoldVel(false);
        }
    }

    public void EndGrab()
    {
        // Requires an existing grabJoint: it re-enables the target's collider, restores its
        // original layer and unlinks a pull spring.
        grabJoint.GetComponent<Collider2D>().enabled = true;
        grabJoint.gameObject.layer = grabStartLayer;
        if (grabTar is PullSpring)
        {
            ((PullSpring)grabTar).SetPlayer(null);
        }
        lockFacing = false;
        Destroy(grabJoint);
        grabTar = null;
        isGrabbing = false;
        smashQueued = false;
    }

    void WallHang()
    {
        // The player stays on the wall while pushing into it, or while pushing up on a ledge.
        // Input chooses the side for the ledge check, falling back to wallSide.
        if (CheckWall(playerIn.currMove.x, true) || (playerIn.currMove.y > 0 && CheckActState(ActionState.OnLedge)))//Control input should decide hang before wall-stick
        {
            Vector2 ledge = CheckLedge(playerIn.currMove.x != 0 ? playerIn.currMove.x : wallSide);
            SetActState(ledge != Vector2.zero && !dontHang ? ActionState.OnLedge : ActionState.Hanging);
            jumpForgiveTimer = wallJumpForgiveness;

            currAccel = 0f;
            lastDir = 0;

            // Hanging stops sideways motion and limits the slide to wallVel downward. Upward speed
            // is kept.
            if (CheckActState(ActionState.Hanging))//Just slow to wall velocity
            {
                rb.velocity = new Vector2(0f, Mathf.Max(rb.velocity.y, -wallVel));
            }
            else
            {
                LedgeGrab(ledge);
            }
        }
        else if (!CheckActState(ActionState.Climbing))
        {
            SoundManager.Play("Zahra/Movement/Ledge Release");
            if (spawnedWallHangParticle != null)
            {
                Destroy(spawnedWallHangParticle);
            }
            SetPosState(PositionState.InAir);
            SetActState(ActionState.Falling);
        }
        dontHang = false;
    }

    //Callaed to move player from ledge position to grounded ledge position
    void LedgeGrab(Vector2 ledge)
    {
        if (rb.velocity.magnitude > 0)
        {
            SoundManager.Play("Zahra/Movement/Ledge Grab");
        }
        // Zeroes the velocity, then adds one step of upward speed equal to gravity so this step's
        // gravity is cancelled.
        rb.velocity = Vector2.zero;
        rb.velocity += -Physics2D.gravity * Time.deltaTime;
        // Places the body under the ledge point by its half height plus a tenth of
        // ledgeDistance.y, and back from the wall by its half width plus ledgeDistance.x on the
        // wallSide.
        Vector3 newPos = ledge - (Tools.EdgedBounds(col).extents.y + ledgeDistance.y * 0.1f) * Vector2.up - Vector2.right * (Tools.EdgedBounds(col).extents.x + ledgeDistance.x) * wallSide;
        newPos.z = transform.position.z;
        transform.position = newPos;
    }

    public override bool CanDamage(Hitbox other)
    {
        // Checked first: an active dodge against a dodgeable hit swallows it and registers the
        // collider.
        if (CheckActState(ActionState.Dodging) && other != null && other.dodgeable && Dodge(other.GetCollider()))
        {
            return false;
        }
        if (other != null)
        {
            if (dodgeTars != null && dodgeTars.Contains(other.GetCollider()))
            {
                Debug.Log("NOOO!");
                return false;
            }

            // Hit filters: stunned immunity for hitboxes that skip stunned targets, then grounded
            // or airborne immunity. OnWall counts as not grounded.
            if (other.dontHitStunned && GetStunned())
            {
                return false;
            }
            if (!other.hitsGrounded && CheckPosState(PositionState.Grounded))
            {
                return false;
            }
            if (!other.hitsInAir && !CheckPosState(PositionState.Grounded))
            {
                return false;
            }
        }
        // The upgrade manager has the last word, and it is also asked when other is null.
        if (!UpgradeManager.instance.CanDamage(other))
        {
            return false;
        }

        return true;
    }

    public override void Damage()
    {
        // Upgrades can cancel the damage reaction completely.
        if (!UpgradeManager.instance.Damage())
        {
            return;
        }
        // Being hurt cancels the hook, the grab and any throw in progress.
        if (hook.GetActive())
        {
            hook.ResetHook();
        }
        if (grabTar != null)
        {
            EndGrab();
        }
        throwStarted = false;
        SoundManager.Play("Zahra/Combat/Hurt");
        if (CheckActState(ActionState.Aiming))
        {
            // Restores normal time when hit while aiming.
            Tools.SetTimeScale(1f);
        }
        // Hurt blocks the state machine until stunTimer runs out in UpdateStates.
        SetActState(ActionState.Hurt);
        stunTimer = stunTime;
    }

    public override void Die()
    {
        if (!playingDeathSound)
        {
            SoundManager.Play("Zahra/Combat/Death");
        }
        // Records a death unless the active scene is the arcade level.
        if (GameManager.instance != null && GameManager.instance.GetActiveSceneName() != "Arcade Level")
        {
            LevelManager.diedInLevel = true;
        }
        playingDeathSound = true;
        Respawn(true);
    }

    public void Respawn(bool starting = true)
    {

        // Starting only works while no respawn is running, which makes repeated Die calls
        // harmless.
        if (starting && respawnTimer <= 0f)
        {
            //Trigger death state
            hurtBox.SetInvulnerable(true);
            hook.ResetHook();
            EndAim();
            if (grabTar != null)
            {
                EndGrab();
            }
            atkCon.EndAttack();
            throwStarted = false;
            // At zero health the player is frozen for 999 seconds and waits deathWait before the
            // scene reset. Otherwise it plays the exit animation for respawnWait before being
            // moved to a checkpoint.
            if (hurtBox.health <= 0)
            {
                anim.Play("Death");
                respawnTimer = deathWait;
                player.HoldVel(Vector2.zero, 999);
                player.SetStunned(999);
            }
            else
            {
                anim.Play("RespawnExit");
                respawnTimer = respawnWait;
                player.HoldVel(Vector2.zero, respawnWait);
                player.SetStunned(respawnWait);
            }

        }
        else
        {
            // Called each step while the timer runs. It restarts the matching animation if
            // something else has replaced it.
            if (hurtBox.health <= 0)
            {
                if (anim.GetCurrentAnimatorClipInfo(0).Length > 0 && anim.GetCurrentAnimatorClipInfo(0)[0].clip.name != "Death")
                {
                    anim.Play("Death");
                }
            }
            else
            {
                if (anim.GetCurrentAnimatorClipInfo(0).Length > 0 && anim.GetCurrentAnimatorClipInfo(0)[0].clip.name != "RespawnExit")
                {
                    anim.Play("RespawnExit");
                }
            }

            // When the timer ends: without an active transition, a death resets the scene, while a
            // respawn starts a transition and waits 0.26 s more. Once a transition is active, the
            // player is moved to the checkpoint and unfrozen.
            if (respawnTimer <= 0f)
            {
                if (!LevelTransition.transitionActive)
                {
                    if (hurtBox.health <= 0)
                    {
                        anim.enabled = false;
                        GameManager.instance.ResetScene();
                    }
                    else
                    {
                        GameManager.instance.CreateTransition("", false);
                        respawnTimer = 0.26f; //Correspond to when the RespawnEnter/exit animations set the player in the middle of screen contact when creating a transition
                    }
                }
                else
                {
                    CheckpointManager.Instance.RespawnPlayer();
                    SetStunned(0f);
                    respawnTimer = 0f;
                    hurtBox.SetInvulnerable(false);
                    anim.Play("Spawn");
                }

            }
        }
    }

    public void AddBeat(int newBeat)
    {
        // Capped at maxBeat but not floored. With maxBeat 100, adding 30 to 85 gives 100.
        beatMeter = Mathf.Min(beatMeter + newBeat, maxBeat);
    }

    public bool UseBeat(int segments = 1)
    {
        // All or nothing: with beatSegmentSize 20 and 45 beat, UseBeat(2) leaves 5 and UseBeat(3)
        // returns false and spends nothing.
        if (beatMeter >= beatSegmentSize * segments)
        {
            beatMeter -= beatSegmentSize * segments;
            return true;
        }
        return false;
    }

    public bool CheckBeat(int segments = 1)
    {
        return beatMeter >= beatSegmentSize * segments;
    }

    public void CheckHeal(bool heal)
    {
        // Healing needs the heal input, Idle, at least one full segment and missing health.
        // Anything else cancels the charge.
        if (heal && CheckActState(ActionState.Idle) && CheckBeat() && hurtBox.health < hurtBox.GetMaxHealth())
        {
            // The looping heal effect only appears once the charge has run past 0.1 s.
            if (healEffect == null && beatHealTimer > 0.1f)
            {
                healEffect = effectTrigger.PlayEffect((beatHealTime > 1f ? "Healing" : "HealingFast"), null, default, default);
                healEffect.transform.parent = transform;
            }
            beatHealTimer += Time.deltaTime;

            anim.SetBool("Healing", true);
            // Each full beatHealTime heals the rounded-up beatHealAmount and spends one segment.
            // With the defaults, every 2 s heals 1 and costs 20 beat.
            if (beatHealTimer >= beatHealTime)
            {
                Debug.Log("Mmm, goodberries!");
                hurtBox.Heal(Mathf.CeilToInt(beatHealAmount));
                // Restarts just above zero so heal blocking stays active between heals.
                beatHealTimer = 0.001f;
                UseBeat();
                healEffect = effectTrigger.PlayEffect((beatHealTime > 1f ? "Healing" : "HealingFast"), null, default, default);
                healEffect.transform.parent = transform;
            }
        }
        else
        {
            if (healEffect != null)
            {
                Destroy(healEffect);
            }
            beatHealTimer = 0f;
            anim.SetBool("Healing", false);
        }
    }

    public void Teleport(Vector3 targetPos, bool carryObjects, bool restart)
    {
        StartCoroutine(TeleportCoroutine(targetPos, carryObjects, restart));
    }

    private IEnumerator TeleportCoroutine(Vector3 targetPos, bool carryObjects, bool restart)
    {
        // Hides the player and waits for the level transition before moving, so the jump is not
        // visible.
        PlayerInput.Pause();
        MeshRenderer animMesh = spineCon.GetComponent<MeshRenderer>();
        animMesh.enabled = false;

        LevelManager.levelManager.StartTransition();
        hook.ResetHook();
        while (!LevelManager.levelManager.IsOnTransition())
        {
            yield return new WaitForEndOfFrame();
        }
        transform.position = targetPos;
        // Without carryObjects, anything held is dropped before arrival.
        if (!carryObjects && isGrabbing)
        {
            EndGrab();
        }
        rb.velocity = Vector2.zero;

        if (!CutsceneEvent.active)
        {
            CameraMovement.main.FocusOnPlayer(true);
        }
        // The scaled 0.5 s wait lets the camera settle before the player reappears and input
        // resumes. Input stays paused if dialogue is holding the player.
        yield return new WaitForSeconds(0.5f);
        animMesh.enabled = true;
        LevelManager.levelManager.EndTransition();
        if (!DialogueHandler.DialoguePausingPlayer())
        {
            PlayerInput.Unpause();
        }
    }

    bool CheckGround(bool checkCeil = false)
    {
        // Ground is ignored while Jumping or rising faster than 4. The ground normal and rotation
        // are reset upright so the player does not snap back to a slope at takeoff.
        if (!CheckActState(ActionState.Jumping) && rb.velocity.y <= 4f)
        {
            return base.CheckGround(checkCeil);
        }
        else
        {
            groundNorm = Vector2.up;
            if (transform.up != Vector3.up)
            {
                transform.rotation = Quaternion.identity;
            }
            return false;
        }
    }

    bool CheckWall(float dir, bool topCheck = false)
    {
        // Records the side of any wall found. The int cast truncates, so a fractional dir such as
        // 0.7 records 0.
        bool checkedWall = CheckWall(dir, topCheck, true);
        if (checkedWall)
        {
            wallSide = (int)dir;
        }
        return checkedWall;
    }


    Vector2 CheckLedge(float dir)
    {
        return base.CheckLedge(dir);
    }

    Vector2 CheckSlope(Bounds bounds)
    {
        Vector2 newNorm = Vector2.up;
        RaycastHit2D rcLeft = new RaycastHit2D();
        // Casts down from the left and right bottom corners, reaching groundDistance past the
        // bottom. Only hits within slopeLimit degrees of vertical count.
        bool checkLeft = (rcLeft = Physics2D.Raycast(bounds.center - transform.right * bounds.extents.x, -transform.up, groundDistance + bounds.extents.y, mask)).collider != null && Vector2.Angle(Vector2.up, rcLeft.normal) < slopeLimit;
        if (checkLeft)
        {
            Debug.DrawRay(rcLeft.point, rcLeft.normal * 0.5f, Color.yellow, 0.1f);
        }
        RaycastHit2D rcRight = new RaycastHit2D();
        bool checkRight = (rcRight = Physics2D.Raycast(bounds.center + transform.right * bounds.extents.x, -transform.up, groundDistance + bounds.extents.y, mask)).collider != null && Vector2.Angle(Vector2.up, rcRight.normal) < slopeLimit;
        if (checkRight)
        {
            Debug.DrawRay(rcRight.point, rcRight.normal * 0.5f, Color.cyan, 0.2f);
        }
        if (!checkRight && rcRight)
        {
            Debug.DrawRay(rcRight.point, rcRight.normal * 0.5f, Color.red, 0.2f);
        }
        Vector2 tempNormal = Vector2.zero;//Compare if either left or right slope normals will return a valid climbing slope
        // One valid side gives its normal. Two equal normals give that normal.
        if (checkLeft ^ checkRight)//If only one side intersects the slope, choose that one
        {
            if (checkLeft)
            {
                tempNormal = rcLeft.normal;
            }
            else
            {
                tempNormal = rcRight.normal;
            }
        }
        else if (checkLeft && checkRight)
        {
            if (rcLeft.normal == rcRight.normal)
            {
                tempNormal = rcLeft.normal;
            }
            else if (rcLeft.normal.x > rcRight.normal.x)
            {
                tempNormal = Tools.Perp(rcLeft.point - rcRight.point);
                if (Vector2.Angle(tempNormal, Vector2.up) > 90)
                {
                    tempNormal *= -1;
                }
            }
            else if (rb.velocity.x > 0)
            {
                tempNormal = rcLeft.normal;
            }
            else
            {
                tempNormal = rcRight.normal;
            }
        }
        else
        {
            // With no valid hit, the grounded player keeps its last normal and an airborne player
            // uses straight up.
            tempNormal = CheckPosState(PositionState.Grounded) ? groundNorm : Vector2.up;
        }
        Tools.DrawArrowRay(bounds.center - transform.up * bounds.extents.y, tempNormal * 5f, 1f, Color.white);
        groundNorm = tempNormal;
        // The player is rotated so its up axis matches the chosen normal, which Move and
        // ApplyFriction then follow.
        if (transform.up != (Vector3)tempNormal)
        {
            transform.rotation = Quaternion.LookRotation(Vector3.forward, tempNormal);
        }
        return tempNormal;
    }

    bool CheckCrouch()
    {
        if (!CheckActState(ActionState.Aiming) && !CheckActState(ActionState.Attacking))
        {
            bool lastCrouch = isCrouched;
            // The player crouches on down input, or stays crouched while a ceiling is overhead.
            // Crouching also needs ground, no held object and no hook.
            isCrouched =
                (playerIn.currMove.y < 0 || (isCrouched && CheckGround(true))) && CheckPosState(PositionState.Grounded) && !GetIsGrabbing() && !hook.GetActive();

            if (!lastCrouch && isCrouched)
            {
                SoundManager.Play("Zahra/Movement/Crouch");
            }
            Vector2 targetSize = Vector2.zero;
            if (isCrouched)
            {
                targetSize.x = -0.5f;
                // The crouched height is half the padded height minus both edges. A height of 2
                // with edge radius 0.1 gives 2.2 / 2 - 0.2 = 0.9.
                targetSize.y = (colSize.y + colEdge * 2) / 2f - colEdge * 2;
            }
            else
            {
                targetSize.x = 0f;
                targetSize.y = colSize.y;
            }
            // In the air the height target is 1.5 unless climbing.
            if (CheckPosState(PositionState.InAir) && !CheckActState(ActionState.Climbing))
            {
                targetSize = new Vector2(0.125f, 1.5f);
            }
            ((BoxCollider2D)col).size = new Vector2(colSize.x, Mathf.MoveTowards(((BoxCollider2D)col).size.y, targetSize.y, crouchSpeed));

            // Shifts the collider down by half the lost height so its bottom stays in place. At
            // height 0.9 from 2 the offset is -0.55.
            col.offset = -Vector2.up * (colSize.y - ((BoxCollider2D)col).size.y) / 2f;
            // Crouching knocks the player off a wall.
            if (isCrouched && CheckPosState(PositionState.OnWall))
            {
                SetPosState(PositionState.InAir);
                SetActState(ActionState.Falling);
            }
        }

        return isCrouched;
    }

    Vector2 CheckClimb()
    {
        // The direction follows horizontal velocity, or wallSide when not moving sideways.
        float dir = rb.velocity.x != 0 ? Mathf.Sign(rb.velocity.x) : wallSide;
        // Rising faster than moving sideways, or input against the motion, checks the ceiling
        // first. Otherwise the wall is checked first. Only sticky goo counts as climbable.
        if (rb.velocity.y > Mathf.Abs(rb.velocity.x) || Mathf.Sign(dir) == -Tools.Sign(playerIn.currMove.x))
        {
            if (CheckGround(true) && CheckGoo(Vector2.up, Vector2.zero, true))
            {
                return Vector2.up;
            }
            else if (CheckWall(dir) && CheckGoo(Vector2.right * dir, Vector2.zero, true))
            {
                wallSide = (int)Mathf.Sign(dir);
                return Vector2.right * Mathf.Sign(dir);
            }
        }
        else
        {
            if (CheckWall(dir, true) && CheckGoo(Vector2.right * dir, Vector2.zero, true))
            {
                wallSide = (int)Mathf.Sign(dir);
                return Vector2.right * Mathf.Sign(dir);
            }
            else if (CheckGround(true) && CheckGoo(Vector2.up, Vector2.zero, true))
            {
                return Vector2.up;
            }
        }
        return Vector2.zero;
    }

    PhysObject CheckGrab()
    {
        //col becomes unwieldy with a flip whenever actor colliders become childed
        Tools.DrawBounds((Vector2)Tools.EdgedBounds(col).center + Vector2.Scale(Tools.Vec4XY(grabBounds), new Vector2(FacingMult(), 1f)), (Vector3)Tools.Vec4ZW(grabBounds), Color.green);
        // Only the single collider OverlapBox returns is tested, so a non-grabbable overlap hides
        // grabbable ones next to it.
        Collider2D colHit = Physics2D.OverlapBox((Vector2)Tools.EdgedBounds(col).center + Vector2.Scale(Tools.Vec4XY(grabBounds), new Vector2(FacingMult(), 1f)), Tools.Vec4ZW(grabBounds), 0f, (1 << LayerMask.NameToLayer("PhysObject")) + (1 << LayerMask.NameToLayer("IgnorePlayer")) + (1 << LayerMask.NameToLayer("Enemy")));
        if (colHit != null)
        {
            PhysObject phys = colHit.GetComponent<PhysObject>();
            if (phys != null && phys.grabbable)
            {
                return phys;
            }
        }
        return null;
    }

    protected bool CheckEnemy(float dir)
    {
        if (dir == 0)
        {
            return false;
        }
        dir = dir >= 0 ? 1 : -1;
        bool checkEn = false;
        Bounds bounds = Tools.EdgedBounds(col);
        LayerMask enMask = 1 << LayerMask.NameToLayer("Enemy");
        // The ray follows facing, not dir. Only Heavy enemies whose center lies on the dir side
        // count.
        RaycastHit2D[] hits = Physics2D.RaycastAll(bounds.center, Vector2.right * FacingMult(), bounds.extents.x + wallDistance, enMask);
        for (int i = 0; i < hits.Length; i++)
        {
            if (!checkEn)
            {
                if (hits[i].collider != null && hits[i].collider.gameObject != gameObject)
                {
                    Enemy checkEnemy = hits[i].collider.gameObject.GetComponent<Enemy>();
                    if (checkEnemy != null && checkEnemy.weight == PhysObject.Weight.Heavy)
                    {
                        checkEn = checkEn || Mathf.Sign(hits[i].collider.bounds.center.x - bounds.center.x) == dir;
                    }
                }
            }
        }
        Tools.DrawArrowRay(bounds.center, Vector2.right * FacingMult() * bounds.extents.x, 0.2f, checkEn ? Color.green : Color.red);
        return checkEn;
    }

    bool CheckGoo(Vector2 dir, Vector2 offset = default(Vector2), bool sticky = false, bool slippery = false, bool bouncy = false)
    {
        bool checkGoo = true;
        LayerMask gooMask = 1 << LayerMask.NameToLayer("GooBorder");
        Bounds bounds = Tools.EdgedBounds(col);
        // The ray reaches 1.5 times the collider extents along dir. Down with extents (0.5, 1)
        // gives a ray 1.5 units long.
        Vector2 dirVec = Vector2.Scale(bounds.extents * 1.5f, dir);
        RaycastHit2D rc = Physics2D.Raycast((Vector2)bounds.center + offset, dirVec.normalized, dirVec.magnitude, gooMask);
        // Any goo hit passes by default. Each requested kind adds an AND on the hit object's name,
        // so several flags must all match.
        checkGoo &= rc.collider != null;
        if (checkGoo)
        {
            if (sticky)
            {
                checkGoo &= rc.collider.gameObject.name.Contains("Sticky") && !rc.collider.gameObject.name.Contains("Intert");
                if (checkGoo)
                {
                    // A sticky hit must carry a GooTile, and id 1 is excluded.
                    GooTile gooRef = rc.collider.gameObject.GetComponent<GooTile>();
                    checkGoo &= gooRef.GetGooID() != 1;
                }
            }
            if (slippery)
            {
                checkGoo &= rc.collider.gameObject.name.Contains("Slippery") && !rc.collider.gameObject.name.Contains("Intert");
            }
            if (bouncy)
            {
                checkGoo &= rc.collider.gameObject.name.Contains("Bouncy") && !rc.collider.gameObject.name.Contains("Intert");
            }
        }
        return checkGoo;
    }

    public void CheckAttack(int button, Vector2 dir)
    {
        // Attacks are blocked while holding, aiming, climbing, hurt, or in a dodge that has not
        // activated.
        if (!isGrabbing && !CheckActState(ActionState.Aiming) && !CheckActState(ActionState.Climbing) && !CheckActState(ActionState.Hurt) && (!CheckActState(ActionState.Dodging) || dodgeActive))
        {
            if (!hook.GetActive() && atkCon.CheckAttack(button, dir))
            {
                anim.Play(atkCon.GetAnim());
                // Sets the animator state at once without waiting for the next UpdateStates.
                anim.SetInteger("ActState", (int)GetActState());//Asd of redundant actstate for quick animator response
                jumpForgiveTimer = 0f;
                // Attacking off a wall drops the player into the air.
                if (CheckPosState(PositionState.OnWall))
                {
                    SetPosState(PositionState.InAir);
                }
                if (playerIn.currMove.x != 0)
                {
                    facingRight = playerIn.currMove.x > 0 ? true : false;
                }
            }
        }
    }

    public override void Hit(Hurtbox other)
    {
        atkCon.Hit(other);
    }

    public void IncreaseCombo()
    {
        comboCounter++;
        comboResetTimer = comboCountdown;
    }

    public void HookCharge(bool release = false)
    {
        // Charging only works while the hook is out and attached to a physics object.
        if (hook.GetActive() && hook.GetTarPhys() != null)
        {

            if (!CheckActState(ActionState.Attacking))
            {
                SetActState(ActionState.Attacking);
            }
            if (!release)
            {
                if (chargePower == 0)
                {
                    SoundManager.Play("Zahra/Hook/Hook Charge");
                }
                // Charge time is counted in seconds. The tint moves from white toward red as it
                // fills.
                chargePower += Time.deltaTime;
                spineCon.colorShift = Tools.HSVLerp(Color.white, Color.red, chargePower / maxChargeTime);
                // Passes minus one step of gravity to SetVel for the player, and for an enemy
                // target, during each charge call.
                player.SetVel(-Physics2D.gravity * Time.deltaTime);
                if (hook.GetTarPhys() is Enemy)
                {
                    hook.GetTarPhys().SetVel(-Physics2D.gravity * Time.deltaTime);
                }
                // Reaching maxChargeTime releases automatically.
                if (chargePower >= maxChargeTime)//Overcharged - release
                {
                    HookCharge(true);
                }
            }
            else if (chargePower > 0)
            {

                SoundManager.Stop("Hook Charge");

                Tools.DrawArrowRay(transform.position, hook.GetReelVel(), 1.0f, Color.white, 1f);
                float chargeRatio = chargePower / maxChargeTime;
                Vector2 igConVec = hook.GetReelVel().normalized;
                // On the ground, a pull aimed below horizontal is flattened to a sideways launch.
                if (CheckPosState(PositionState.Grounded) && Vector2.Angle(Vector2.up, igConVec) > 90f)
                {
                    igConVec = new Vector2(Mathf.Sign(igConVec.x), 0);
                }
                // With ratio 0.5 and both curves at 0.5, the launch holds 15 units/s for 0.5 s and
                // deals 5 damage.
                HoldVel(igConVec * maxChargeSpeed * chargeSpeedCurve.Evaluate(chargeRatio), chargeTravelTime * chargeSpeedCurve.Evaluate(chargeRatio), true, false, true);
                GetLaunchHit().damage = (int)(maxChargeDamage * chargeDamageCurve.Evaluate(chargeRatio));
                playerIn.ResetHold(1);
                hook.ResetHook();
                spineCon.colorShift = Color.white;
                chargePower = 0f;
            }
        }
        else if (chargePower > 0)
        {
            chargePower = 0;
            SetActState(ActionState.Idle);
        }
    }

    public void HookSmash()
    {
        if (!CheckActState(ActionState.Aiming) && !throwStarted)
        {
            // Smashing a held non-anchor costs two segments. Without them nothing happens except
            // clearing the queue.
            if (grabTar != null && grabTar.tag != "Anchor" && !hookSmash.GetIsActive())
            {
                if (UseBeat(2))
                {
                    SetActState(ActionState.Attacking);
                    anim.SetTrigger("Smash");
                    hookSmash.StartSmash(grabTar);
                }
                smashQueued = false;
            }
            else if (hook.GetActive() && hook.GetTarPhys() != null && hook.GetTarPhys().tag != "Anchor")
            {
                smashQueued = true;
            }
        }
    }

    public void EndHookSmash()
    {
        if (hookSmash.GetIsActive())
        {
            SetActState(ActionState.Idle);
            hookSmash.EndSmash();
        }
    }

    public void ResetAnimatorDefaultValues()
    {
        anim.SetInteger("ActState", 0);
        anim.SetInteger("PosState", 0);
        anim.SetInteger("Grab", 0);
        anim.SetBool("Crouched", false);
        anim.SetBool("Grabbing", false);
        anim.SetBool("Stunned", false);
        anim.SetBool("Hooking", false);
        anim.SetBool("Stationary", false);
        anim.SetBool("Aiming", false);
        anim.SetBool("Dodge Active", false);
        anim.SetBool("Respawning", false);

        anim.ResetTrigger("Throw");
        anim.ResetTrigger("Smash");
        anim.ResetTrigger("Dodge");
        anim.SetBool("Success", false);
    }

    public void StartRecovery()
    {
        atkCon.StartRecovery();
    }

    public void EndAttack()
    {
        atkCon.EndAttack();
    }

    public void PlayWhiffSound()
    {
        atkCon.PlayWhiff();
    }

    public void Lunge()
    {
        atkCon.Lunge();
    }

    public ActionState GetActState()
    {
        return actState;
    }

    public void SetActState(ActionState action)
    {
        // Setting the same state again is ignored, so lastActState always holds the previous
        // different state. Leaving Aiming restores normal time.
        if (!CheckActState(action))
        {
            lastActState = actState;
            actState = action;
            if (lastActState == ActionState.Aiming)
            {
                Tools.SetTimeScale(1f);
            }
        }
    }

    public bool CheckActState(ActionState action)
    {
        return actState == action;
    }

    public bool CheckLastActState(ActionState action)
    {
        return lastActState == action;
    }

    public PositionState GetPosState()
    {
        return posState;
    }

    public void SetPosState(PositionState pos)
    {
        // Same rule as SetActState: lastPosState only changes on a real transition. Jump relies on
        // it to detect just having left a wall.
        if (!CheckPosState(pos))
        {
            lastPosState = posState;
            posState = pos;
        }
    }

    public bool CheckPosState(PositionState pos)
    {
        return posState == pos;
    }

    public bool CheckLastPosState(PositionState pos)
    {
        return lastPosState == pos;
    }

    public bool GetCrouched()
    {
        return isCrouched;
    }

    public bool GetDodging()
    {
        return CheckActState(ActionState.Dodging);
    }

    public bool GetDodgeActive()
    {
        return dodgeActive;
    }

    public bool GetIsGrabbing()
    {
        return isGrabbing;
    }

    public PlayerInput GetPlayerIn()
    {
        return playerIn;
    }

    public void SetDontMove(bool newDontMove = true)
    {
        dontMove = newDontMove;
    }

    public void SetDontHang(bool newDontHang = true)
    {
        dontHang = newDontHang;
    }
    // Forces player onto slippery ground for a single frame
    public void SetForceSlip(bool newSlip = true)
    {
        forceSlip = newSlip;
    }

    public void SetJumpForgive(float time)
    {
        jumpForgiveTimer = time;
        // While falling, wallSide is cleared so this forgiveness gives a normal jump rather than a
        // wall jump.
        if (CheckActState(ActionState.Falling))
        {
            wallSide = 0;
        }
    }

    public float GetLastDir()
    {
        return lastDir;
    }

    public float GetWallJumpTimer()
    {
        return wallJumpTimer;
    }

    public int GetJumpsSinceGrounded()
    {
        return jumpsSinceGrounded;
    }

    public void SetFacingRight(bool newRight)
    {
        facingRight = newRight;
    }

    public float GetBeatHealTimer()
    {
        return beatHealTimer;
    }

    public void SetSuccess(bool newSucc)
    {
        success = newSucc;
    }

	private float GetMaxVel(bool slip = false)
	{
        // Crawling and slippery goo scale the speed limit. Crawling at 2 with gooVelMod 2 gives 4.
        return (isCrouched ? maxCrawlVel : maxWalkVel) * (slip ? gooVelMod : 1f);
    }

	private float GetAccel(bool slip = false)
	{
        return (CheckPosState(PositionState.Grounded) ? walkAccel : airAccel) * (slip ? gooAccelMod : 1f);
    }

	private float GetFriction(bool slip = false)
	{
        // On the ground, crouching uses slideFriction and standing uses groundFriction. In the air
        // airFriction applies. Goo scales each of them.
        return (CheckPosState(PositionState.Grounded) ? isCrouched ? slideFriction : groundFriction : airFriction) * (slip ? gooFrictionMod : 1f);
    }

    public bool GetStunned()
    {
        return stunTimer > 0;
    }

    public void SetStunned(float newStun)
    {
        // Overwrites the stun outright. Respawn uses this both to freeze the player and to free
        // it.
        stunTimer = newStun;
    }

    public bool GetInvuln()
    {
        return invulnTimer > 0;
    }

    public void SetInvuln(float time)
    {
        // Overwrites the timer; UpdateStates applies it to the hurtbox on its next step.
        invulnTimer = time;
    }

    public float GetDamageMult()
	{
        return damageMultiplier;
	}

    public void SetDamageMult(float newMult)
	{
        damageMultiplier = newMult;
	}
    public float GetDamageRes()
	{
        return damageResistance;
	}

    public void SetDamageRes(float newRes)
	{
        damageResistance = newRes;
	}

    public bool GetRespawning()
	{
        return respawnTimer > 0;
	}


    public void SetThrowTimer(float time)
    {
        throwTimer = time;
    }

    public void SetDontMoveTimer(float time)
    {
        dontMoveTimer = time;
    }

    public SpringHook GetHook()
    {
        return hook;
    }

    public SpringHook GetTether()
    {
        return tether;
    }

    public HookSmash GetHookSmash()
    {
        return hookSmash;
    }

    public AttackController GetAtkCon()
    {
        return atkCon;
    }

    public Cursor GetCursor()
    {
        return currCursor;
    }

    public PhysObject GetGrabTar()
    {
        return grabTar;
    }

    public PhysObject GetHookTar()
    {
        return hook.GetTarPhys();
    }

    public bool GetCharging()
    {
        return chargePower > 0;
    }

    private void OnDrawGizmos()
    {    
    }
}
