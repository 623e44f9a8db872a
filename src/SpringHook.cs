/*
 * Drives the player's grappling hook through FixedUpdate while active. In hook mode CastHook moves
 * the tip along hookCurve toward the aim point or a preset object and sweeps for hits; a hooked
 * light object is reeled in, anchors and heavy objects pull the player instead, and an empty cast
 * flies back. In tether mode the line first reaches one object, then runs on from it to a second,
 * and the two are pulled together. Fire and CreateTether start a cycle, ResetHook ends it and
 * restores platform flags, and every active tick also repositions the hand IK, the line renderer
 * and the hook-end object.
 */
using UnityEngine;

public class SpringHook : MonoBehaviour
{
    [Header("Hook Settings")]
    public bool isTether;
    /// <summary>
    /// Sampled at extendTimer / extendTime, a 0 to 1 fraction, and scaled by maxDist to give how
    /// far the tip has travelled.
    /// </summary>
    public AnimationCurve hookCurve;

    [Header("Hook Particle Effects")]
    public GameObject hookEnd;
    public string fireEffect;
    public string hookedEffect;
    public string ziplineEffect;

    [Header("IK Transforms")]
    public Transform handBone;
    public Transform handIK;
    /// <summary>
    /// Largest distance the hook origin may sit from the hand bone toward the IK target.
    /// </summary>
    public float boneOffset;

    [Header("Default Highlight Effect")]
    public GameObject defaultHighlight;

    public float maxDist = 20f;
    public float extendTime = 1f;
    public float aimLockRadius = 1f;
    public float hitCheckRadius = .2f;
    /// <summary>
    /// A reel completes once the tip is within this distance; tether contact uses the same distance
    /// and the hang joint length builds on it.
    /// </summary>
    public float disconnectDist = 2f;

    [Header("Reel Settings")]
    public float reelVel = 20;
    public float reelAccel = 10;
    /// <summary>
    /// Seconds the player and a pulled target are frozen before a non-anchor reel begins.
    /// </summary>
    public float reelWarmUp = 0.5f;
    /// <summary>
    /// Copied into disconnectTimer by Fire; a reel that runs past it completes anyway.
    /// </summary>
    public float autoDisconnectTime = 10f;

    private bool active;
    /// <summary>
    /// True from Fire until the tip stops; false means either reeling a target or, with no target,
    /// flying back empty.
    /// </summary>
    private bool extending = true;

    /// <summary>
    /// Counts up while extending and down while an empty hook returns; ResetHook zeroes it.
    /// </summary>
    private float extendTimer;

    private Vector2 currHookPos = Vector2.zero;
    /// <summary>
    /// Aim point in world space, replaced each tick by a preset target's position when one exists.
    /// </summary>
    private Vector2 target = Vector2.zero;
    private float warmUpTimer;
    private float disconnectTimer;
    /// <summary>
    /// Set when an anchor refuses to disconnect, keeping the hook active with the player hanging
    /// from a joint.
    /// </summary>
    private bool dontDisconnect;
    
    private PhysObject tarPhys;
    /// <summary>
    /// True when the hooked object pulls the player rather than being pulled.
    /// </summary>
    private bool isAnchor;

    private Vector2 currTetherPos = Vector2.zero;
    /// <summary>
    /// First object of a tether; while it is set, the line starts at currTetherPos instead of the
    /// hook origin.
    /// </summary>
    private PhysObject tetherPhys;

    private Player player;

    /// <summary>
    /// Static and shared by every hook; ResetHook sets it to null.
    /// </summary>
    public static PhysObject hookedObject;

    private LayerMask mask;

    private LineRenderer line;

    private DistanceJoint2D hangJoint;

    // Start is called before the first frame update
    void Start()
    {
        player = Player.player;
        // Casts see every layer except Player, ForceEmitter, Trigger and Rope.
        mask = ~((1 << LayerMask.NameToLayer("Player")) + (1 << LayerMask.NameToLayer("ForceEmitter")) + (1 << LayerMask.NameToLayer("Trigger")) + (1 << LayerMask.NameToLayer("Rope")));

        line = GetComponent<LineRenderer>();
        if (hookEnd != null)
        {
            // Replaces the prefab reference with a hidden child instance, so later SetActive calls
            // act on the copy.
            hookEnd = Instantiate(hookEnd,transform.position,Quaternion.identity,gameObject.transform);
            hookEnd.SetActive(false);
        }

        FetchDefaultHighlight();
    }

    public void FetchDefaultHighlight() {
        if (defaultHighlight == null) {
            // Only loaded when none was assigned in the Inspector.
            defaultHighlight = (GameObject)Resources.Load("Hook_Indicator_Default");
        }
    }

    void FixedUpdate()
    {
        if (active)
        {
            if (!isTether)
            {
                // A tip with no target, or one still extending, goes through CastHook, which also
                // handles the empty return; only a hooked, stopped tip reels.
                if (tarPhys == null || extending)
                {
                    CastHook();
                } else
                {
                    RetractHook();
                }
            } else
            {
                UpdateTether();
            }

            // Hanging from a balloon damps the player's speed by 10 percent per tick, so 10
            // becomes 9, then 8.1.
            if (hangJoint != null && tarPhys is Balloon) {
                player.anim.SetInteger("HookTarType",1);
                player.GetRB().velocity = player.GetRB().velocity * .9f;
            } else {
                player.anim.SetInteger("HookTarType",0);
            }

            // IK runs first because it moves this transform, the origin that the line and hook end
            // are drawn from.
            UpdateIK();
            UpdateLine();
            UpdateEnd();
        }
        
    }

    void CastHook()
    {
        //update timer and position
        if (extending)
        {
            extendTimer += Time.deltaTime;
            if (extendTimer >= extendTime)
            {
                extendTimer = extendTime;
                extending = false;
            }
        }
        else
        {
            // Empty return: once the timer is back at zero ResetHook deactivates the hook, though
            // the rest of this tick still runs.
            extendTimer -= Time.deltaTime;
            if (extendTimer <= 0)
            {
                extendTimer = 0;
                ResetHook();
            }
        }

        //update target if it exists and set current position
        if (tarPhys != null)
        {
            // Keeps the aim on a preset target that may be moving.
            target = tarPhys.transform.position;
        }

        //raycast from current to last pos to check for hits
        if (extending && tarPhys == null)
        {
            // Sweeps a circle from the tip along its velocity for one tick's travel, so colliders
            // between this tick's and the next tick's positions are found.
            RaycastHit2D[] hit = Physics2D.CircleCastAll(currHookPos, hitCheckRadius, GetHookVel().normalized, GetHookVel().magnitude*Time.deltaTime, mask);
            for (int i = 0; i < hit.Length; i ++)
            {
                if (hit[i].collider != null)
                {
                    Collider2D hitObj = hit[i].collider;
                    // OneWay colliders are passed through.
                    if (hit[i].collider.tag != "OneWay") {
                        //check if this hit stops the hook
                        Tools.DrawX(hit[i].point, .5f, Color.red, 1f);
                        // Hit is false for a non-hookable PhysObject, Anchor or Enemy, letting the
                        // tip continue; any other collider, or a hookable object, stops it.
                        extending = !Hit(hitObj);
                    }
                }

                Tools.DrawCircle(hit[i].point, hitCheckRadius, (hit[i].collider != null ? Color.green : Color.red), 1f);
                //stop the hook if it has passed the target position
                if (Tools.QuickDist(transform.position, currHookPos) >= Tools.QuickDist(transform.position, target))
                {
                    extending = false;
                }

                //stop checking after first stop
                if (!extending)
                {
                    // Forces the loop to end.
                    i = hit.Length;
                }
            }
        }

        //check for collision to target
        if (tarPhys != null && tarPhys.hookable)
        {
            // Preset target: connects when the curve's reach covers the distance or extension has
            // ended. Example: maxDist 20 and a curve value of 0.5 give a reach of 10, so a target
            // 8 away connects.
            if (maxDist * hookCurve.Evaluate(extendTimer / extendTime) >= Tools.QuickDist(transform.position, tarPhys.transform.position) || !extending)
            {
                extending = false;
                HitPhys(tarPhys);
            }
        }

        //update position
        float h = maxDist;
        if (tarPhys != null)
        {
            // Raising h to the target distance lets a preset target beyond maxDist be reached at a
            // curve value of 1.
            h = Mathf.Max(h,Tools.QuickDist(transform.position,tarPhys.transform.position));
        }

        // Vector2.Lerp clamps the curve value to 0..1; with h 20 and a value of 0.25 the tip sits
        // 5 units toward the aim.
        currHookPos = Vector2.Lerp(transform.position, (Vector2)transform.position + (target - (Vector2)transform.position).normalized * h, hookCurve.Evaluate(extendTimer / extendTime));

        Tools.DrawCircle(currHookPos, hitCheckRadius, Color.gray, 0);

        Tools.DrawArrowLine(transform.position, currHookPos, 1, (extending ? Color.green : Color.red), 0f);
    }

    void RetractHook()
    {
        //retract or follow enemy
        if (!dontDisconnect) {
            // While the player charges, the tip just follows the target and nothing is pulled.
            if (!player.GetCharging())
            {
                Reel();
            }
            else
            {
                currHookPos = tarPhys.transform.position;
            }
        } else {
            // Hanging: the tip stays on the anchor and the joint is made once.
            currHookPos = tarPhys.transform.position;
            if (hangJoint == null) {
                CreateHangJoint();
            }
        }

        //check for complete
        disconnectTimer -= Time.deltaTime;
        // An existing joint counts as complete, so each tick asks the anchor again whether it can
        // disconnect.
        if (Tools.QuickDist(transform.position, currHookPos) <= disconnectDist || disconnectTimer < 0 || hangJoint != null)
        {
            //complete reel
            if (tarPhys != null)
            {
                // Anchor-tagged targets launch the player; other targets are handed to InitGrab
                // only if grabbable.
                if (tarPhys.tag != "Anchor")
                {
                    if (tarPhys.grabbable)
                    {
                        player.InitGrab(tarPhys);
                    }
                }
                else //if anchor
                {
                    //if >= distance from anchor, attach to anchor when hook is done
                    if (tarPhys is Anchor)
                    {
                        // CanDisconnect false keeps the hook active, so the hanging branch above
                        // runs on later ticks.
                        dontDisconnect = !((Anchor)tarPhys).CanDisconnect(disconnectDist);
                        if (!dontDisconnect)
                        {
                            // The launch is reelVel toward the collider centre, which the anchor
                            // may replace.
                            Vector2 endVel = reelVel * Tools.QuickDir(transform.position, tarPhys.GetCol().bounds.center);
                            endVel = ((Anchor)tarPhys).GetVelOverride(endVel);
                            player.SetVel(endVel, true);
                            ((Anchor)tarPhys).CallDisconnectEffect();
                        }
                    } else
                    {
                        //just set vel if its not an anchor
                        player.SetVel(reelVel * Tools.QuickDir(transform.position, tarPhys.GetCol().bounds.center), true);
                    }
                }
            }

            // Otherwise the hook stays active and the player keeps hanging.
            if (!dontDisconnect) {
                ResetHook();
            }
        }
    }

    /// <summary>
    /// Hangs the player from the target's rigidbody with a joint added to the player's own
    /// GameObject; ResetHook destroys it.
    /// </summary>
    private void CreateHangJoint() {
        hangJoint = player.gameObject.AddComponent<DistanceJoint2D>();
        hangJoint.autoConfigureConnectedAnchor = false;
        hangJoint.autoConfigureDistance = false;
        // Length is disconnectDist plus the player's collider half-height, so 2 and 0.5 give 2.5.
        hangJoint.distance = disconnectDist + player.GetCol().bounds.extents.y;
        hangJoint.connectedBody = tarPhys.GetRB();
        hangJoint.anchor = Vector2.zero;
        hangJoint.connectedAnchor = Vector2.zero;
        // Only the maximum is enforced, so the player can move freely inside the length but not
        // beyond it.
        hangJoint.maxDistanceOnly = true;
    }

    public void UpdateLine()
    {
        //update line if it exists
        if (line != null && active)
        {
            line.enabled = true;
            // In tether mode the line starts at the moving tether point rather than the hand.
            Vector2 start = (Vector2)(tetherPhys == null ? transform.position : new Vector3(currTetherPos.x,currTetherPos.y,0));
            Vector2 end = new Vector3(currHookPos.x,currHookPos.y,0);
            for (int i = 0; i < line.positionCount; i ++)
            {
                // Spreads the points evenly; 5 points sit at fractions 0, 0.25, 0.5, 0.75 and 1.
                line.SetPosition(i,Vector2.Lerp((Vector2)start, (Vector2)end, i / (line.positionCount-1f)));
            }
        }
    }

    public void UpdateIK()
    {
        //update IK if it exists
        if (handBone != null)
        {
            // Z is flattened and the offset clamped to boneOffset, so a 1 unit gap with boneOffset
            // 0.3 puts the origin 0.3 toward the IK target.
            Vector3 dif = Tools.FlatZ(handIK.transform.position - handBone.transform.position);
            dif = dif.normalized * Mathf.Min(dif.magnitude, boneOffset);
            transform.position = handBone.transform.position + dif;
        }
        else
        {
            // Without a hand bone the hook fires from the player's position.
            transform.position = player.transform.position;
        }

        if (handIK != null)
        {
            // The IK hand follows the tip so the arm reaches toward it.
            handIK.position = currHookPos;
        }
    }

    public void UpdateEnd()
    {
        //update the hook end if it exists
        if (hookEnd != null)
        {
            // Visible while flying out, flying back empty or still extending toward a target;
            // hidden once attached and stopped.
            if (active && (!GetConnected() || extending))
            {
                hookEnd.SetActive(true);
                hookEnd.transform.rotation = Quaternion.Euler(Vector3.forward * -Tools.Angle(Vector2.right, currHookPos - (Vector2)transform.position));
                // Set back by one tick of player movement.
                hookEnd.transform.position = currHookPos - player.GetRB().velocity * Time.deltaTime;
                Tools.DrawX(currHookPos, .5f, Color.red);
            }
            else
            {
                hookEnd.SetActive(false);
            }
        }
    }
    

    void Reel()
    {
        // The tip rides the target's collider centre during the reel.
        currHookPos = tarPhys.GetCol().bounds.center;

        if (!isAnchor)
        {

            // Matches the HoldVel freeze set in HitPhys; pulling waits until it runs out.
            if (warmUpTimer > 0)
            {
                warmUpTimer -= Time.deltaTime;
            }
            else
            {
                // Steers the target's velocity toward -reelVel along QuickDir from the hook to the
                // target, changing by at most reelAccel × reelVel × dt per tick, e.g. 10 × 20 ×
                // 0.02 = 4.
                tarPhys.SetVel(Vector2.MoveTowards(tarPhys.GetRB().velocity, (-reelVel) * Tools.QuickDir(transform.position, tarPhys.GetCol().bounds.center), reelAccel * reelVel * Time.deltaTime),true);
            }
        }
        else
        {
            // An anchor reel pulls the player instead and restores the air lunge.
            player.GetAtkCon().ResetAirLunge(true);
            player.SetVel(Vector2.MoveTowards(player.GetRB().velocity, reelVel * Tools.QuickDir(transform.position, tarPhys.GetCol().bounds.center), reelAccel * reelVel * Time.deltaTime), true);
        }
        
    }

    /// <summary>
    /// Only PhysObject, Anchor and Enemy tags can attach, and only with a hookable PhysObject;
    /// otherwise the tip passes on.
    /// </summary>
    bool Hit(Collider2D hit)
    {
        //check that hit is relevant
        if (hit.tag == "PhysObject" || hit.tag == "Anchor" || hit.tag == "Enemy")
        {
            PhysObject obj = hit.GetComponent<PhysObject>();
            if (obj != null && obj.hookable)
            {
                HitPhys(obj);
                return true;
            }
            return false;
        }
        else
        {
            // Any other tag, such as terrain, stops the tip without attaching.
            return true;
        }
    }

    void HitPhys(PhysObject target)
    {
        target.HookHit();

        player.effectTrigger.PlayEffect(hookedEffect, target.gameObject, new Vector2(), new Vector2());

        // Anchors and Heavy or heavier objects pull the player instead of being pulled.
        isAnchor = (target.gameObject.tag == "Anchor" || target.weight >= PhysObject.Weight.Heavy);
        if (isAnchor)
        {
            // The player passes through platforms while being pulled; ResetHook restores this only
            // for anchor hooks.
            player.SetIgnorePlats(true);

            //check if connected to moving platform
            if (target is Anchor && target.transform.parent != null && target.transform.parent.GetComponent<MovingPlatform>() != null)
            {
                ((Anchor)target).CallConnectEffect();
            }

        }
        //set the target for this hook
        tarPhys = target;
        // Enemies drop any held velocity and are stunned with an argument of 1000.
        if (target is Enemy) {
            target.EndHoldVel(false);
            ((Enemy)target).Stun(1000);
        }

        //start hook warm up if it reels the player
        if (!isAnchor && reelWarmUp > 0)
        {
            warmUpTimer = reelWarmUp;

            // Both are frozen in place for the warm-up that Reel waits out.
            player.HoldVel(Vector2.zero, reelWarmUp, false, true, true);
            target.HoldVel(Vector2.zero, reelWarmUp, false, true, true);
        }

        Hitbox hitbox = target.GetComponentInChildren<Hitbox>();
        // Flagged hitboxes switch sides: they hit enemies only if they hit players before, and
        // stop hitting players.
        if (hitbox != null && hitbox.dontHitAfterHook) {
            hitbox.hitsEnemies = hitbox.hitsPlayers;
            hitbox.hitsPlayers = false;
        }
        // Cleared again in ResetHook.
        target.SetIgnorePlats(true);
    }

    public void Fire(Vector2 tarPos, PhysObject newPhys = null)
    {
        // Clears any previous hook first, which also returns extending and extendTimer to their
        // start values.
        ResetHook();

        active = true;
        extending = true;

        currHookPos = transform.position;
        target = tarPos;
        // Counts down only in RetractHook.
        disconnectTimer = autoDisconnectTime;

        player.effectTrigger.PlayEffect(fireEffect, null, (target - (Vector2)player.transform.position).normalized, new Vector2());

        if (newPhys != null)
        {
            tarPhys = newPhys;
            // With a preset target the player is frozen for the full extend time while the tip
            // flies to it.
            player.HoldVel(Vector2.zero, extendTime, false, true, true);
        }
    }

    public void CreateTether(PhysObject obj1, PhysObject obj2)
    {
        // ResetHook leaves extending true and the timer at zero, so the tether starts casting;
        // FixedUpdate only routes here when isTether is set.
        ResetHook();
        tetherPhys = obj1;
        tarPhys = obj2;
        active = true;
    }

    void UpdateTether()
    {
        //check if one object is null
        if (tarPhys == null || tetherPhys == null)
        {
            // Either end being destroyed ends the tether.
            ResetHook();
            return;
        }

        if (extending)
        {
            //cast tether from the player to the second target
            CastTether();
        } else
        {
            //reel in the tether from the first to the second
            ReelTether();
        }
    }

    void CastTether()
    {
        // One timer covers both phases: below extendTime the line reaches the first object, and
        // from extendTime to twice that it runs on to the second.
        extendTimer += Time.deltaTime;

        //if the hook hasn't reached the second target yet
        if (extendTimer < extendTime)
        {
            // The far end stays at the hand while the tether point flies out.
            currHookPos = transform.position;
            Vector2 center = tetherPhys.GetCol().bounds.center;
            currTetherPos = Vector2.Lerp(transform.position, (Vector2)transform.position + (center - (Vector2)transform.position).normalized * maxDist, hookCurve.Evaluate(extendTimer / extendTime));

            //stop current hooking if it no longer covers the necessary distance
            if (extendTimer >= extendTime || maxDist * hookCurve.Evaluate(extendTimer / extendTime) >= Tools.QuickDist(transform.position, tetherPhys.GetCol().bounds.center))
            {
                // Reaching the first object early snaps the timer to extendTime so the next tick
                // starts the second phase; that object ignores platforms and, if an enemy, is
                // frozen and stunned.
                tetherPhys.SetIgnorePlats(true);
                if (tetherPhys is Enemy) {
                    tetherPhys.HoldVel(Vector2.zero,reelWarmUp,false,true,true);
                    ((Enemy)tetherPhys).Stun(1000);
                }
                extendTimer = extendTime;
            }

            
        } else //now connect from one target to the other
        {
            currTetherPos = tetherPhys.GetCol().bounds.center;

            Vector2 center = tarPhys.GetCol().bounds.center;
            // Modulo gives progress within the second phase, so extendTime 1 and timer 1.3 give
            // 0.3.
            currHookPos = Vector2.Lerp(currTetherPos, center, hookCurve.Evaluate((extendTimer % extendTime) / extendTime));

            // Connected when twice extendTime has passed or the reach from the first object covers
            // the gap; extending false then hands over to ReelTether.
            if (extendTimer >= 2 * extendTime || maxDist * hookCurve.Evaluate((extendTimer % extendTime) / extendTime) >= Tools.QuickDist(currTetherPos,tarPhys.GetCol().bounds.center))
            {
                tarPhys.SetIgnorePlats(true);
                if (tarPhys is Enemy) {
                    tarPhys.HoldVel(Vector2.zero,reelWarmUp,false,true,true);
                    tetherPhys.HoldVel(Vector2.zero,reelWarmUp,false,true,true);
                    ((Enemy)tarPhys).Stun(1000);
                }
                extending = false;
            }
        }

    }

    void ReelTether()
    {
        currHookPos = tarPhys.transform.position;
        currTetherPos = tetherPhys.transform.position;
        // Non-anchor ends are driven along this direction at reelVel in opposite senses; an
        // anchor-tagged end is left alone, so only the other one moves.
        Vector2 dir = Tools.QuickDir(tarPhys.GetCol().bounds.center, tetherPhys.GetCol().bounds.center);
        if (tetherPhys.tag != "Anchor")
        {
            tetherPhys.SetVel(-reelVel * dir,true);
        }
        if (tarPhys.tag != "Anchor")
        {
            tarPhys.SetVel(reelVel * dir, true);
        }

        // Within disconnectDist the tether ends; if neither end is an anchor, enemies take 1
        // damage with knockback along dir and other objects get their velocities reversed.
        if (Tools.QuickDist(currTetherPos,currHookPos) <= disconnectDist)
        {
            if (tarPhys.tag != "Anchor" && tetherPhys.tag != "Anchor")
            {
                //check for if collided object is an enemy
                if (tetherPhys is Enemy) {
                    ((Enemy)tetherPhys).hurtBox.Damage(1,dir*reelVel,.2f);
                } else {
                    tetherPhys.SetVel(dir * reelVel,true);
                }

                if (tarPhys is Enemy) {
                    ((Enemy)tarPhys).hurtBox.Damage(1,-dir*reelVel,.2f);
                } else {
                    tarPhys.SetVel(-dir * reelVel,true);
                }
            }

            ResetHook();
        }
    }

    public void ResetHook()
    {
        // Purges the hooked effect before anything else is cleared.
        player.effectTrigger.CheckPurgeList(hookedEffect,true);

        active = false;
        dontDisconnect = false;

        if (tarPhys != null)
        {
            // Undoes the platform ignoring set on the target in HitPhys or the tether cast.
            tarPhys.SetIgnorePlats(false);
        }

        if (tetherPhys != null)
        {
            tetherPhys.SetIgnorePlats(false);
            tetherPhys = null;
        }

        if (hangJoint != null) {
            // Removes the hang joint from the player.
            Destroy(hangJoint);
        }

        // The player's own platform flag is only touched when an anchor hook set it.
        if (isAnchor)
        {
            player.SetIgnorePlats(false);
        }

        if (line != null)
        {
            line.enabled = false;
        }

        if (hookEnd != null)
        {
            hookEnd.SetActive(false);
        }

        // Returns to the state Fire and CreateTether expect: no target, extending, timer zero.
        tarPhys = null;
        isAnchor = false;
        extending = true;
        extendTimer = 0;
        warmUpTimer = 0;

        hookedObject = null;
    }

    public bool GetActive()
    {
        return active;
    }

    public bool GetConnected()
    {
        // Connected means active with a target, whether still flying to it or reeling.
        return active && tarPhys != null;
    }

    public Vector2 GetHookVel()
    {
        // Finite difference over one tick: next curve position minus current, divided by dt, so
        // 0.4 units over 0.02 s gives 20.
        if (active && extending)
        {
            //get the next position of the hook
            float newTimer = extendTimer + Time.deltaTime * (extending ? 1 : -1);
            Vector2 nextPos = Vector2.Lerp(transform.position, (Vector2)transform.position + (target - (Vector2)transform.position).normalized * maxDist, hookCurve.Evaluate((newTimer) / extendTime));

            return (nextPos - currHookPos) / Time.deltaTime;
        }

        return Vector2.zero;
    }

    public Vector2 GetReelVel()
    {
        if (active && !extending)
        {
            // Reel velocity along QuickDir from the hook origin to the target's collider centre.
            return reelVel * Tools.QuickDir(transform.position, tarPhys.GetCol().bounds.center);
        }

        return Vector2.zero;
    }

    public void SetHookPos(Vector2 newPos)
    {
        currHookPos = newPos;
    }

    public Vector2 GetHookPos()
    {
        return currHookPos;
    }

    public PhysObject GetTarPhys()
    {
        return tarPhys;
    }

    public GameObject GetTarGameObject()
    {
        return tarPhys != null ? tarPhys.gameObject : null;
    }

    public LineRenderer GetLine()
    {
        return line;
    }

    /// <summary>
    /// Both overloads report true only after extension ends, and match either end of a tether.
    /// </summary>
    public bool IsHooked(PhysObject target)
    {
        return !extending && (target == tarPhys || target == tetherPhys);
    }

    public bool IsHooked(GameObject target)
    {
        return !extending && ((tarPhys != null && target == tarPhys.gameObject) || (tetherPhys != null && target == tetherPhys.gameObject));
    }
}
