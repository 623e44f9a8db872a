/*
 * Runs Rogue Zahra's grappling hook as a state machine stepped in FixedUpdate. Fire resets the
 * hook and starts it extending from the hook origin toward a point or a PhysObject. CastHook moves
 * it along hookCurve for extendTime, then connects through HitPhys, or resets when there is no
 * target. While connected, RetractHook reels each step: light targets are pulled toward the origin
 * after a warm-up, while anchors and Heavy targets pull the player, and the hook resets once
 * within disconnectDist. After each step, the hand IK, line and hook end are redrawn from
 * currHookPos.
 */
using UnityEngine;

public class RZHook : MonoBehaviour
{
    [Header("Hook Settings")]
    public float extendTime = 1f;
    public float disconnectDist = 2f; 

    [Header("Reel Settings")]
    public float reelVel = 20f;
    public float reelAccel = 10f;
    /// <summary>
    /// Starts true and is restored by ResetHook. It is false only while connected, since a shot
    /// with no target resets on arrival.
    /// </summary>
    private bool extending = true;
    public float reelWarmUp = 0.5f;

    public AnimationCurve hookCurve;

    [Header("Hook Particle Effects")]
    public GameObject hookEnd;
    public string fireEffect;
    public string hookedEffect;

    [Header("IK Transforms")]
    public Transform handBone;
    public Transform handIK;
    public float boneOffset;

    private bool active = false;
    private float extendTimer = 0f;
    private float warmUpTimer = 0f;

    private PhysObject tarPhys;
    private bool isAnchor = false;
    private Vector2 currHookPos = Vector2.zero;
    private Vector2 target = Vector2.zero;

    private RogueZahra player;
    private LineRenderer line;

    void Start()
    {
        player = GetComponentInParent<RogueZahra>();
        line = GetComponent<LineRenderer>();

        if(hookEnd != null)
        {
            hookEnd = Instantiate(hookEnd, transform.position, Quaternion.identity, gameObject.transform);
            hookEnd.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        if (active) {
            if(extending)
                CastHook();
            else
                RetractHook();

            UpdateIK();
            UpdateLine();
            UpdateEnd(); 
        }
    }

    private void CastHook() {
        extendTimer += Time.deltaTime;
        if (extendTimer >= extendTime) {
            // Clamping makes the final lerp use the curve at exactly 1.
            extendTimer = extendTime;
            extending = false;
            // Connects to tarPhys if there is one; a shot with no target simply ends here.
            if (tarPhys == null) {
                ResetHook();
                return;
            }
            HitPhys(tarPhys);
        }

        if (tarPhys != null)
        {
            // A set target is followed as it moves, so the end point is refreshed each step.
            target = tarPhys.transform.position;
        }

        //Move towards target skewed to max speed at later part
        currHookPos = Vector2.Lerp(transform.position, target, hookCurve.Evaluate(extendTimer/extendTime));
    }

    private void RetractHook() {       
        Reel();
        // Reel has just moved currHookPos to the target's collider centre, so this compares the
        // origin with the target.
        if (Tools.QuickDist(transform.position, currHookPos) <= disconnectDist) {
            if(tarPhys != null)
            {
                if(tarPhys.tag == "Anchor")
                    player.SetVel(reelVel * Tools.QuickDir(transform.position, tarPhys.GetCol().bounds.center)); 
            }   
            ResetHook();
        }      
    }

    #region Getters
    public bool GetActive()
    {
        return active;
    }

    public bool GetConnected()
    {
        return active && (tarPhys != null);
    }

    public Vector2 GetHookVel()
    {
        if(active && extending)
        {
            // Evaluates the curve one deltaTime ahead and divides the step by deltaTime, giving a
            // finite-difference velocity for the flying hook.
            float playbackTime = extendTimer + ((Time.deltaTime) * (extending ? 1 : -1));

            Vector2 hookPos = Vector2.Lerp(transform.position, target, hookCurve.Evaluate(playbackTime / extendTime));

            return (hookPos - currHookPos) / (Time.deltaTime);
        }

        return Vector2.zero;
    }

    public Vector2 GetReelVel()
    {
        if(active && !extending)
        {
            // Only reached after HitPhys has connected, so tarPhys is set here.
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

    public GameObject GetTarGameObject() {
        return tarPhys != null ? tarPhys.gameObject : null;
    }

    public LineRenderer GetLine()
    {
        return line;
    }
    #endregion

    public bool IsHooked(PhysObject target)
    {
        return !extending && target == tarPhys;
    }

    public bool IsHooked(GameObject target) {
        return !extending && (tarPhys != null && target == tarPhys.gameObject);
    }

    public void UpdateLine()
    {
        if(line != null && active)
        {
            line.enabled = true;

            Vector2 startingPos = transform.position;
            Vector2 newPos = new Vector3(currHookPos.x, currHookPos.y, 0);

            for(int i = 0; i < line.positionCount; i++)
            {
                // Points are spaced evenly: with 5 positions, the fractions are 0, 0.25, 0.5, 0.75
                // and 1.
                line.SetPosition(i, Vector2.Lerp(startingPos, newPos, i/(line.positionCount - 1f)));
            }
        }
    }

    public void UpdateIK()
    {
        if(handBone != null)
        {
            // The origin sits toward the IK target, at most boneOffset from the hand bone: a
            // 3-unit gap with boneOffset 0.5 places it 0.5 away.
            Vector2 dir = Tools.FlatZ(handIK.transform.position - handBone.transform.position);
            dir = dir.normalized * Mathf.Min(dir.magnitude, boneOffset);
            transform.position = handBone.transform.position + (Vector3)dir;
        }
        else
        {
            transform.position = player.transform.position;
        }

        if(handIK != null)
        {
            // Moving the IK target to the hook makes the next step's direction point at the hook.
            handIK.position = currHookPos;
        }
    }

    public void UpdateEnd()
    {
        if (hookEnd != null) { 
            // Shown while flying, or while active with no target.
            if (active && (!GetConnected() || extending))
            {
                hookEnd.SetActive(true);
                hookEnd.transform.rotation = Quaternion.Euler(Vector3.forward * -Tools.Angle((Vector2.right), currHookPos - (Vector2)transform.position));
                // Drawn one step back along the player's velocity.
                hookEnd.transform.position = (Vector3)(currHookPos - player.GetRB().velocity * (Time.deltaTime)); ;

                Tools.DrawX(currHookPos, 0.5f, Color.red);
            }
            else
                hookEnd.SetActive(false);
        }
    }

    public void Fire(Vector2 tarPos, PhysObject newPhys = null) {
        ResetHook();
        active = true;
        extending = true;
        currHookPos = transform.position;
        target = tarPos;
        player.effectTrigger.PlayEffect(fireEffect, null, (target - (Vector2)player.transform.position).normalized);

        if (newPhys != null) {
            tarPhys = newPhys;
            // With a target, the player is held at zero velocity for the whole extension.
            player.HoldVel(Vector2.zero, extendTime, false, true);
        }
    }

    public void ResetHook() {
        player.effectTrigger.CheckPurgeList(hookedEffect, true);
        active = false;
        if (isAnchor) {
            // Anchored hooks switch platform ignoring back off on reset.
            player.SetIgnorePlats(false);
        }
        if (line != null)
            line.enabled = false;
        if (hookEnd != null)
            hookEnd.SetActive(false);
        tarPhys = null;
        isAnchor = false;
        extending = true;
        extendTimer = 0;
        warmUpTimer = 0;
    }

    void Reel() {
        currHookPos = tarPhys.GetCol().bounds.center;
        if (!isAnchor) {
            if (warmUpTimer > 0) {
                warmUpTimer -= Time.deltaTime;
            } else
                tarPhys.SetVel(Vector2.MoveTowards(tarPhys.GetRB().velocity, -reelVel * Tools.QuickDir(transform.position, tarPhys.GetCol().bounds.center), reelAccel * reelVel * (Time.deltaTime)));
        } else {
            // When anchored, the player is accelerated toward the target in the same way instead.
            player.SetVel(Vector2.MoveTowards(player.GetRB().velocity, reelVel * Tools.QuickDir(transform.position, tarPhys.GetCol().bounds.center), reelAccel * reelVel * (Time.deltaTime)));
        }
    }

    private void HitPhys(PhysObject target) {
        target.HookHit();
        player.effectTrigger.PlayEffect(hookedEffect, target.gameObject);
        // Anchor-tagged targets and those Heavy or heavier are treated as anchors, which Reel
        // pulls the player toward.
        isAnchor = target.gameObject.tag == "Anchor" || target.weight >= PhysObject.Weight.Heavy;

        tarPhys = target;

        // A hooked Player has its hold ended and is stunned for extendTime.
        if (target is Player) {
            target.EndHoldVel();
            ((Player)target).SetStunned(extendTime);
        }

        // Before reeling a light target, both sides are held still for reelWarmUp while Reel
        // counts warmUpTimer down.
        if (!isAnchor && reelWarmUp > 0) {
            warmUpTimer = reelWarmUp;
            player.HoldVel(Vector2.zero, reelWarmUp, false, true);
            target.HoldVel(Vector2.zero, reelWarmUp, false, true);
        }
    }
}
