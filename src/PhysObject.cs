/*
 * Custom 2D physics layered on a Rigidbody2D that each physics step runs either a hitstop
 * countdown or the regular update. During hitstop the body is frozen and its velocity is saved,
 * then restored when the timer ends. Otherwise a held velocity (HoldVel) is forced each step with
 * gravity off until its timer runs out or a cast predicts a wall hit; when no velocity is held,
 * speed is clamped to maxVel. Bodies that reach autoLaunchVel get a child trigger Hitbox that
 * exists while they stay fast, and one-way platforms nearby can be made non-colliding on request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class PhysObject : MonoBehaviour
{
    public enum Weight {Weightless, Normal, Heavy, Immovable}

    [Header("Custom Physics")]
    public Weight weight = Weight.Normal;
    public float maxVel = 10;

    [Header("Launch Variables")]
    public float autoLaunchVel = -1; //If it is above a certain velocity, it begins killing things.
    private Vector2 holdVel = Vector2.zero;
    private bool bounceOnHit = true, stopOnHit = true;
    public int launchDamage = 2;
    public Vector2 launchKnockback = Vector2.one;
    public float launchHitstop = 0.2f;
    public string launchHitEffect = string.Empty;
    public int launchSelfDamage;
    public bool canKnockback = true;
    [Header("Interaction Flags")]
    public bool grabbable;
    public bool hookable;
    public bool launchable;
    public bool flammable;
    public bool magnetic;
    public bool alwaysIgnorePlats = false;
    [Header("Effect Trigger")]
    public EffectTrigger effectTrigger;
    protected Rigidbody2D rb;
    protected Collider2D col;
    private Vector2 preHitStopVel = Vector2.zero;
    /// <summary>
    /// Above zero means a held velocity is active. GetHoldVel reads this, and gravity is zeroed
    /// while it lasts.
    /// </summary>
    private float holdVelTimer = 0;
    private Hitbox launchHit;
    private int startLayer;
    private float startGrav;
    private bool canLaunch;
    private float hitStopTimer = 0;
    private RigidbodyConstraints2D startConstraints;
    private bool ignorePlats;
    /// <summary>
    /// Colliders whose collision with this body is currently switched off, so they can be switched
    /// back on as a group.
    /// </summary>
    private List<Collider2D> ignoredCols;


    void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Must run before any physics step, because it caches rb, col and the starting gravity that
    /// later steps restore. Subclasses that define their own Start call it themselves.
    /// </summary>
    protected void Initialize()
    {
        rb = gameObject.GetComponent<Rigidbody2D>();
        col = gameObject.GetComponent<Collider2D>();
        if (effectTrigger == null)
            effectTrigger = GetComponent<EffectTrigger>();

        ignoredCols = new List<Collider2D>();

        startLayer = gameObject.layer;
        startGrav = rb.gravityScale;
        
        if (hookable && !GetComponent<HookHighlight>())
            gameObject.AddComponent<HookHighlight>();
    }

    void FixedUpdate()
    {
        if (GetHitStop() == true)
        {
            UpdateHitstop();
        } else {
            PhysUpdates();
        }
    }

    protected void PhysUpdates()
    {
        // Velocity clamping is skipped while a velocity is held, so a held launch may exceed
        // maxVel.
        if (holdVelTimer > 0)
        {
            UpdateHoldVel();
        } else
        {
            ClampVelocity();
        }
        if (GetHoldVel() == true)
            rb.gravityScale = 0;
        else
            rb.gravityScale = startGrav;
        // With alwaysIgnorePlats set, ignored platforms are never restored.
        if (alwaysIgnorePlats == false)
            ResetIgnoredCols();
        UpdateAutoLaunch();
        UpdateIgnorePlats();
    }

    protected void ResetIgnoredCols()
    {
        //Resets collision ignoring if it's not supposed to be done.
        if (ignorePlats == false && ignoredCols.Count > 0)
        {
            for (int i = 0; i < ignoredCols.Count; i++)
            {
                // Passing false switches collision back on for each collider collected by
                // AddIgnore.
                Physics2D.IgnoreCollision(col, ignoredCols[i], false);
            }
            ignoredCols.Clear();
        }
    }

    protected void UpdateHoldVel()
    {
        if (holdVelTimer > 0)
        {
            RaycastHit2D hitOut = new RaycastHit2D();
            // A zero held velocity never checks for walls and simply counts down.
            if (holdVel.magnitude > 0 && CheckHoldVel(out hitOut) == true)
            {
                HoldVelHit(hitOut);
            } else
            {
                SetVel(holdVel);
                holdVelTimer -= Time.deltaTime;
                if (holdVelTimer <= 0)
                    EndHoldVel();
            }
        }
    }

    protected void UpdateAutoLaunch()
    {
        if (autoLaunchVel > 0 && GetHoldVel() == false)
        {
            // canLaunch must be set externally through SetCanLaunch. Falling below the threshold
            // clears it again, so each launch needs a fresh SetCanLaunch(true).
            if (rb.velocity.magnitude >= autoLaunchVel && canLaunch == true)
            {
                if (launchHit == null)
                    CreateLaunchHit();

                RaycastHit2D hitOut = new RaycastHit2D();

                holdVel = rb.velocity;
                // holdVel is set to the current velocity only so CheckHoldVel can judge the
                // surface's facing. A predicted hit reflects the body at 80% speed.
                if (CheckHoldVel(out hitOut) == true)
                    SetVel(Vector2.Reflect(rb.velocity * 0.8f, hitOut.normal));
            }

            else if (rb.velocity.magnitude < autoLaunchVel)
            {
                if (launchHit != null)
                {
                    Destroy(launchHit.gameObject);
                }
                SetCanLaunch(false);
            }
        }

    }

    protected void UpdateIgnorePlats()
    {
        //Ignore plat collisions
        if (ignorePlats == true || alwaysIgnorePlats == true)
        {
            Debug.Log("Are we ignoring plats?");
            Tools.DrawCircle(col.bounds.center, col.bounds.extents.magnitude * 1.2f, Color.cyan);
            // The search radius is 1.2 times the half-diagonal of the collider's bounds, covering
            // Default and OneWay layers. Only colliders tagged OneWay are ignored.
            Collider2D[] cols = Physics2D.OverlapCircleAll(col.bounds.center, col.bounds.extents.magnitude * 1.2f, (1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("OneWay")));
            for (int i = 0; i < cols.Length; i++)
            {
                //Ignore the colliders we aren't already ignoring.
                if (cols[i] != null && ignoredCols.Contains(cols[i]) == false)
                {
                    if (cols[i].gameObject.tag == "OneWay")
                    {
                        Debug.Log("Ignore " + cols[i].name);
                        AddIgnore(cols[i]);
                    }
                }
            }
        }
    }

    protected void ClampVelocity()
    {
        // Example: maxVel 10 and velocity (8, 8), whose magnitude is about 11.3, is rescaled to
        // about (7.07, 7.07), keeping the direction.
        if (rb.velocity.magnitude > maxVel)
        {
            SetVel(rb.velocity.normalized * maxVel);
        }
    }

    //I don't know if I like this. HitStop is a normal function that just stops time.
    public void HitStop(float stopTime)
    {
        // A repeat call during hitstop only resets the timer. It keeps the velocity and
        // constraints saved by the first call, so resuming restores the state from before the
        // first stop.
        if (GetHitStop() == false)
        {
            //Set it so we aren't already hitstopped.
            preHitStopVel = rb.velocity;
            startConstraints = rb.constraints;
            rb.constraints = RigidbodyConstraints2D.FreezeAll;
            if (this is Actor)
            {
                ((Actor)this).PauseAnim(true);
            }
        }
        hitStopTimer = stopTime;
    }
    protected void UpdateHitstop()
    {
        if (GetHitStop() == true)
        {
            // Uses Time.deltaTime inside FixedUpdate, where Unity returns the fixed step, so the
            // countdown matches physics steps.
            hitStopTimer -= Time.deltaTime;
            if (hitStopTimer <= 0)
            {
                EndHitstop();
            }
        }
    }
    protected void EndHitstop()
    {
        hitStopTimer = 0;
        if (this is Actor)
        {
            ((Actor)this).PauseAnim(false);
        }
        rb.constraints = startConstraints;
        rb.velocity = preHitStopVel;
    }
    
    public void HoldVel(Vector2 vel, float time, bool isLaunch = false, bool bounce = true, bool stop = true)
    {
        // A launch is accepted only by launchable bodies, while a plain velocity hold is always
        // accepted. A launch also creates the damaging hitbox if it does not exist yet.
        if (isLaunch == false || launchable == true)
        {
            holdVel = vel;
            SetVel(holdVel);
            holdVelTimer = time;
            bounceOnHit = bounce;
            stopOnHit = stop;
            if (isLaunch == true && launchHit == null)
            {
                CreateLaunchHit();
            }
        }
    }

    public void HoldVel(PhysObject other)
    {
        if (other.GetHoldVel() == true)
        {
            Vector2 vel;
            float time;
            bool damage, bounce, stop;
            // Copies the other body's current velocity and remaining time. It counts as a launch
            // exactly when the other body currently owns a launch hitbox.
            other.GetHoldVelInfo(out vel, out time, out damage, out bounce, out stop);
            HoldVel(vel, time, damage, bounce, stop);
        }
    }

    protected bool CheckHoldVel(out RaycastHit2D hitOut)
    {        
        RaycastHit2D[] hits = new RaycastHit2D[1];
        ContactFilter2D cFil = new ContactFilter2D();
        cFil.SetLayerMask(1 << LayerMask.NameToLayer("Default"));
        // The collider is swept along the current velocity for exactly one step's travel, against
        // the Default layer only.
        col.Cast(rb.velocity.normalized, cFil, hits, rb.velocity.magnitude * Time.deltaTime);
        hitOut = hits[0];
        if (hitOut.collider != null)
        {
            // A hit counts only when the surface faces against the held direction (angle of at
            // least 90 degrees) and Tools.CheckOneWay accepts the collider for that direction.
            if (Vector2.Angle(hitOut.normal, holdVel.normalized) >= 90 && Tools.CheckOneWay(hitOut.collider.gameObject, holdVel))
            {
                return true;
            } else
            {
                return false;
            }
        }
        return false;
    }

    protected virtual void HoldVelHit(RaycastHit2D hit)
    {
        if (bounceOnHit == true)
        {
            // The reflection is applied before stopOnHit is checked, so with both flags set the
            // body leaves along the bounce with gravity restored.
            holdVel = Vector2.Reflect(holdVel, hit.normal);
            SetVel(holdVel);
        }
        if (stopOnHit == true)
        {
            EndHoldVel(true);
        }
        if (effectTrigger != null)
        {
            effectTrigger.PlayEffect(launchHitEffect, null, -hit.normal);
        }
    }

    public void EndHoldVel(bool wallHit = false)
    {
        holdVelTimer = 0;
        rb.gravityScale = startGrav;
        if (launchHit != null)
        {
            Destroy(launchHit.gameObject);
        }
        // A Player is put back into Falling unless an attack is active or it is on a ledge.
        if (this is Player && ((Player)this).GetAtkCon().GetActive() == false)
        {
            if (((Player)this).CheckActState(Player.ActionState.OnLedge) == false)
            ((Player)this).SetActState(Player.ActionState.Falling);
        }
    }

    protected void CreateLaunchHit()
    {
        //Add hitbox
        GameObject tarObj = new GameObject(gameObject.name + "_LaunchHit");
        tarObj.layer = LayerMask.NameToLayer("Trigger");
        tarObj.tag = "HitBox";
        tarObj.transform.parent = transform;
        tarObj.transform.localPosition = Vector3.zero;
        tarObj.transform.localRotation = Quaternion.identity;
        tarObj.transform.localScale = Vector3.one;
        if (col is BoxCollider2D)
        {
            BoxCollider2D boxcol = tarObj.AddComponent<BoxCollider2D>();
            boxcol.isTrigger = true;
            boxcol.offset = col.offset;
            // The trigger is enlarged past the solid box by its edge radius on each side plus 0.2
            // (0.1 per side), so it touches targets before the solid collider does.
            boxcol.size = ((BoxCollider2D)col).size + (Vector2.one * ((BoxCollider2D)col).edgeRadius * 2);
            boxcol.size = boxcol.size + (Vector2.one * 0.2f);

        } else if (col is CircleCollider2D)
        {
            CircleCollider2D circcol = tarObj.AddComponent<CircleCollider2D>();
            circcol.isTrigger = true;
            circcol.offset = col.offset;
            circcol.radius = ((CircleCollider2D)col).radius;
            // The circle trigger is likewise 0.1 larger in radius than the solid collider.
            circcol.radius = circcol.radius + 0.1f;
        }
        launchHit = tarObj.AddComponent<Hitbox>();
        launchHit.hitStop = launchHitstop;
        launchHit.selfDamage = launchSelfDamage;
        launchHit.knockback = launchKnockback;
        // Each target is hit at most once, and already-launched bodies are not hit.
        launchHit.onlyHitOnce = true;
        launchHit.damage = launchDamage;
        launchHit.knockbackFromCenter = true;
        launchHit.hitsLaunched = false;
        if (launchHitEffect != string.Empty)
        {
            launchHit.hitEffect = launchHitEffect;
        }
        // A launched player hurts no enemies, and other launched bodies (a thrown crate, a
        // knocked-back enemy) hurt no players.
        if (this is Player)
        {
            launchHit.hitsEnemies = false;
        } else
        {
            launchHit.hitsPlayers = false;
        }
    }

    public void TeleportInX(float newX)
    {
        // Moves by an offset rather than to a coordinate: newX 3 shifts the object 3 units right.
        transform.position += Vector3.right * newX;
    }
    public void TeleportInY(float newY)
    {
        transform.position += Vector3.up * newY;
    }

    //Getters/setters
    public Rigidbody2D GetRB()
    {
        return rb;
    }
    public Collider2D GetCol()
    {
        return col;
    }

    public void SetVel(Vector2 newVel, bool endHoldVel = false)
    {
        if (endHoldVel == true && GetHoldVel() == true)
            EndHoldVel();
        rb.velocity = newVel;
    }

    public bool GetHoldVel()
    {
        return holdVelTimer > 0;
    }

    public void GetHoldVelInfo(out Vector2 vel, out float time, out bool dealDamage, out bool bounce, out bool stop)
    {
        // Reports the rigidbody's current velocity, which can differ from holdVel, for example
        // right after a bounce.
        vel = rb.velocity;
        time = holdVelTimer;
        dealDamage = GetLaunched();
        bounce = bounceOnHit;
        stop = stopOnHit;
    }

    public Hitbox GetLaunchHit()
    {
        return launchHit;
    }

    public bool GetLaunched()
    {
        return launchHit != null;
    }

    public void SetCanLaunch(bool newCanLaunch)
    {
        canLaunch = newCanLaunch;
    }

    //Is it being hitstopped?
    public bool GetHitStop()
    {
        return hitStopTimer > 0;
    }

    public bool GetIgnorePlats()
    {
        return ignorePlats || alwaysIgnorePlats;
    }

    public void SetIgnorePlats(bool newIgnore)
    {
        ignorePlats = newIgnore;
    }

    public bool GetBounceOnHit()
    {
        return bounceOnHit;
    }
    public void SetBounceOnHit(bool newHit)
    {
        bounceOnHit = newHit;
    }

    public float GetGrav()
    {
        return startGrav;
    }
    public void SetGrav(float newGrav)
    {
        // This changes the gravity that is restored after a held velocity, not the live
        // gravityScale.
        startGrav = newGrav;
    }

    public bool GetHeld()
    {
        // Held means either caught on the player's hook or the player's current grab target.
        return Player.player.GetHook().IsHooked(this) || Player.player.GetGrabTar() == this;
    }

    public void AddIgnore(Collider2D other)
    {
        Physics2D.IgnoreCollision(col, other, true);
        ignoredCols.Add(other);
    }

    public virtual void HookHit()
    {

    }
}
