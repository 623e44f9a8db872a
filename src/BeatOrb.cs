/*
 * A collectable orb that flies toward the player and adds beats to the player when collected. Once
 * homingDelay has counted down, each physics step measures the distance to the player. Within
 * homingRange.x the orb turns kinematic, disables its collider and moves toward the player at a
 * speed shaped by homingCurve; outside that range it goes back to normal physics. deathTimer
 * destroys the orb's parent unless homing has already set it to infinity. Collection goes through
 * Collectable's trigger callbacks into HitEffect, which destroys the parent object.
 */
using UnityEngine;

public class BeatOrb : Collectable {
    public Rigidbody2D rb;
    public Collider2D col;

    [Header("Homing Options")]
    public float homingDelay = 2f;
    /// <summary>
    /// x is the distance at which homing starts; the curve is sampled at InverseLerp(x, y, dist),
    /// so for example x=4, y=1 and dist=2.5 sample it at 0.5.
    /// </summary>
    public Vector2 homingRange;
    public AnimationCurve homingCurve;
    public float homingSpeed;

    public float deathTimer;
    public int beatAmount = 1;

    protected override void Initialize() {
        base.Initialize();
        // Makes the orb's parent a scene root, so moving or destroying its former grandparent no
        // longer carries the orb with it.
        transform.parent.parent = null;
        // Both components of the range are widened by the spawner's shared radius bonus.
        homingRange += BeatSpawner.instance.collectRadIncrease;
    }

    /* Called when the player gets touched */
    protected override void HitEffect(Collider2D col) {
        // Runs on both enter and stay, so an orb touched during its delay is still collected by a
        // later stay callback once the delay reaches zero.
        if(homingDelay <= 0f && col == Player.player.GetCol()) {
            base.HitEffect(col);
            collected = true;

            if(collectEffect != string.Empty && effectTrigger != null) effectTrigger.PlayEffect(collectEffect, null, Vector2.zero, transform.position);
            Player.player.AddBeat(beatAmount);
            // Destroying the parent also removes this orb and its sibling objects.
            Destroy(transform.parent.gameObject);
        }
    }

    void FixedUpdate() {
        // Once this timer runs out, destroy this orb
        if(deathTimer > 0) {
            // The lifetime pauses while a cutscene is active.
            if(!CutsceneEvent.active) deathTimer -= Time.deltaTime;
        }
        else Destroy(transform.parent.gameObject);
        
        // Attract this orb towards the player if they are close
        if(homingDelay > 0) homingDelay -= Time.deltaTime;
        else {
            float dist = Tools.QuickDist((Vector2)Player.player.transform.position, transform.position);
            if(dist <= homingRange.x) {         // When the distance is in range
                // Once homing has engaged, the orb never expires, even if the player later moves
                // out of range, because the else branch does not reset this timer.
                deathTimer = Mathf.Infinity;
                col.enabled = false;
                rb.isKinematic = true;
                // t is the distance moved this step: for example, a curve value of 0.5,
                // homingSpeed 10 and a 0.02 step give 0.1 units.
                float t = homingCurve.Evaluate(Mathf.InverseLerp(homingRange.x, homingRange.y, dist)) * homingSpeed * Time.deltaTime;
                rb.MovePosition(transform.position + (Vector3)Tools.QuickDir(transform.position, Player.player.transform.position) * t);
            } else {                            // When the distance exceeds the homing range
                col.enabled = true;
                rb.isKinematic = false;
            }
        }
    }

    /// <summary>
    /// Editor gizmos draw the start-homing radius in red and the other range end in green.
    /// </summary>
    void OnDrawGizmos() {
        Tools.DrawCircle(transform.position, homingRange.x, Color.red, 0f);
        Tools.DrawCircle(transform.position, homingRange.y, Color.green, 0f);
    }
}
