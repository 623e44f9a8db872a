using UnityEngine;

public class Turret : Actor {
    [Header("Turret Settings")]
    public EnemyThrower thrower; // usually references the gas bomb object inside turret mouth
    public Transform ikBone; // initialized as null, only assigns if you have IK bone assigned in animation frames clip

    public bool trackTarget;
    [Range(0, 360)]
    public float viewAngle = 90;
    public float viewDist = 20;
    [Range(0, 360)]
    public float trackAngle = 90; // the total angle that the turret will track towards
    public bool useLoS = true;

    protected bool hasLoS;

    protected Vector2 trackDir = Vector2.right;

    void Start() {
        Initialize();
    }

    protected void Initialize() {
        base.Initialize();
        if (thrower == null) {
            thrower = GetComponent<EnemyThrower>();
        }
        trackDir = transform.right;
    }

    /// <summary>
    /// Fixed steps stop during cutscenes; during hitstop only the hitstop advances and sight and
    /// aim are frozen.
    /// </summary>
    void FixedUpdate() {
        if (CutsceneEvent.active) return;
        if (GetHitStop()) {
            UpdateHitstop();
        }
        else {
            // Without a thrower hasLoS stays at its last value and the animator is not updated.
            if (thrower != null) {
                UpdateStates();
            }
        }
    }

    public void Fire() {
        // Untracked, trackDir is only the unit facing, so the thrower works out the velocity itself.
        thrower.Throw(trackTarget ? trackDir : Vector2.zero);
    }

    protected virtual void UpdateStates() {
        hasLoS = CheckLoS();
        UpdateView();
        UpdateAnimator();
    }

    private void UpdateView() {
        if (hasLoS && trackTarget) {
            trackDir = thrower.GetThrowVel();
            // The aim is clamped to trackAngle centred on the facing. Example: facing 0 with
            // trackAngle 90 allows -45 to 45 degrees.
            float baseAngle = Tools.Angle(transform.right, Vector2.right);
            trackDir = Tools.ClampAngle(trackDir, baseAngle - trackAngle / 2, baseAngle + trackAngle / 2);
            if(ikBone!=null) {
                // The IK target sits one trackDir away from the turret, so its distance follows
                // the length of the throw velocity.
                ikBone.position = (Vector2)transform.position + trackDir;
            }
        }
    }

    private void UpdateAnimator() {
        anim.SetBool("hasLoS", hasLoS);
    }

    private bool CheckLoS() {
        if (DistToPlayer() > viewDist) {
            return false;
        }

        float angleToPlayer = Vector2.Angle(transform.right, Player.player.transform.position - transform.position);
        // viewAngle is the full cone, so half of it is allowed on each side of transform.right.
        if (Mathf.Abs(angleToPlayer) > viewAngle / 2) {
            return false;
        }

        if (useLoS) {
            // Only check against the default layer
            int layer = 1 << LayerMask.NameToLayer("Default");

            bool seesPlayer = true; // stays true if everything hit by the linecast is a one-way platform
            RaycastHit2D[] hits = Physics2D.LinecastAll(transform.position, Player.player.GetCol().bounds.center, layer);
            for (int i = 0; i < hits.Length; i++) {
                // Any hit that is not tagged OneWay blocks sight; no hits means the player is
                // visible.
                seesPlayer = seesPlayer && hits[i].collider.tag == "OneWay";
            }
            Debug.DrawLine(transform.position, Player.player.GetCol().bounds.center, seesPlayer ? Color.green : Color.red);

            // Double check that the other half of the collider cannot see the player instead of just the middle.
            if (!seesPlayer) {
                seesPlayer = true;
                // A second ray goes to the top edge of the player's collider, so a player half
                // hidden behind cover can still be seen.
                hits = Physics2D.LinecastAll(transform.position, Player.player.GetCol().bounds.center + (Tools.EdgedBounds(Player.player.GetCol()).extents.y * Vector3.up), layer);
                for (int i = 0; i < hits.Length; i++) {
                    seesPlayer = seesPlayer && hits[i].collider.tag == "OneWay";
                }
                Debug.DrawLine(transform.position, Player.player.GetCol().bounds.center + (Tools.EdgedBounds(Player.player.GetCol()).extents.y * Vector3.up), seesPlayer ? Color.green : Color.red);
            }

            return seesPlayer;
        }
        else
            return true;
    }

    private float DistToPlayer() {
        return Tools.QuickDist(transform.position, Player.player.transform.position);
    }

    ////////////////////////////////////////////////////
    // Utility Functions
    ////////////////////////////////////////////////////

    void OnDrawGizmos() {
        float baseAngle = Tools.Angle(transform.right, Vector2.right);
        Tools.DrawArc(transform.position, baseAngle + viewAngle / 2, baseAngle - viewAngle / 2, viewDist, hasLoS ? Color.green : Color.red);
        // Display view angle
        Gizmos.color = hasLoS ? Color.green : Color.red;
        Gizmos.DrawRay(transform.position, viewDist * Tools.DegToDir(baseAngle + viewAngle / 2));
        Gizmos.DrawRay(transform.position, viewDist * Tools.DegToDir(baseAngle - viewAngle / 2));

        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(transform.position, viewDist * Tools.DegToDir(baseAngle + trackAngle / 2));
        Gizmos.DrawRay(transform.position, viewDist * Tools.DegToDir(baseAngle - trackAngle / 2));

        Gizmos.color = Color.white;
        Gizmos.DrawRay(transform.position, transform.right * viewDist);
    }
}
