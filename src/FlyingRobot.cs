/*
 * Flying enemy that drifts along `patrolDir` inside `patrolBounds`, bouncing off the bounds' edges
 * and off Default-layer colliders, and flies back when outside them. When not already aiming and
 * its cooldown has run out, it casts rays along `aimDirs` to find the player, and `Fire` launches
 * projectiles along the stored aim. `ClearCurrAim` drops the aim and restarts the cooldown. An
 * optional IK bone is eased toward the aim each step. Direction vectors are mirrored horizontally
 * by facing through `FlipAim`.
 */
using UnityEngine;

public class FlyingRobot : Enemy
{
    [Header("Flying Robot Options")]
    public Bounds patrolBounds;
    public Vector2 patrolDir = Vector2.one;
    int currAim = -1;
    public Vector2[] aimDirs;
    public float aimCooldown = 1.0f;
    public GameObject[] projectiles;
    int currProj;
    public float fireVel = 10.0f;
    public Vector2 shoulderPos = Vector2.zero;
    public float gunDist = 1.0f;

    [Header("IK Settings")]
    public GameObject IKBone;
    /// <summary>
    /// Rest offset of the IK bone from the shoulder, measured once in Start; UpdateIK returns the
    /// bone here when there is no aim.
    /// </summary>
    Vector2 IKStart;
    [Range(0, 1)]
    public float aimSpeed = 0.1f;

    float aimTimer;

    // Start is called before the first frame update
    void Start()
    {
        Initialize();
        // Inspector bounds are authored relative to the robot and become world bounds here;
        // SetBounds later supplies bounds that are already in world space.
        patrolBounds.center += transform.position;
        if (IKBone != null)
        {
            IKStart = IKBone.transform.position - transform.position - (Vector3) shoulderPos;
        }
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (GetHitStop())
        {
            UpdateHitstop();
            return;
        }
        PhysUpdates();

        // Seeing the camera refills a ten-second grace period; after that runs out the robot stops
        // updating states.
        if (Tools.OnCamera(transform.position, 30))
        {
            offScreenTimer = 10.0f;
        }
        else if (offScreenTimer >= 0)
        {
            offScreenTimer -= Time.deltaTime;
        }

        if (offScreenTimer >= 0)
        {
            PhysUpdates();
            UpdateStates();
        }
        else
        {
            // Only cancels one step of gravity, so the robot hangs in place instead of falling.
            rb.velocity = Vector2.zero - Physics2D.gravity * rb.gravityScale * Time.deltaTime;
        }

        UpdateStunThreshold();

    }
    protected override void UpdateStates()
    {
        if (cutsceneAnimationBlock)
        {
            return;
        }

        // A stored aim index counts as line of sight, even if the player has since moved out of
        // the ray.
        hasLoS = currAim != -1;
        if (!GetStunned())
        {
            if (aimTimer > 0)
            {
                aimTimer -= Time.deltaTime;
            }
            // Rays are cast only while there is no aim and the cooldown from ClearCurrAim has
            // expired.
            if (!hasLoS && aimTimer <= 0)
            {
                CheckAim();
            }
        }

        Move();

        if (IKBone != null)
        {
            UpdateIK();
        }

        UpdateAnimator();
    }

    protected void Move()
    {
        //New Movement
        if (Tools.EdgedBounds(col).Intersects(patrolBounds))
        {
            if (moveSpeed != 0)
            {
                CheckBounce();
                SetFacingRight(patrolDir.x >= 0);
            }
            // Subtracting one step of gravity cancels it: with gravity (0,-9.81), scale 1 and a
            // 0.02 s step, 0.196 is added upward and gravity takes it away again, leaving pure
            // patrol motion.
            rb.velocity = patrolDir.normalized * moveSpeed - Physics2D.gravity * rb.gravityScale * Time.deltaTime;
        }
        else
        {
            // Outside the patrol area, the robot heads for the nearest point of the bounds rather
            // than the center, at the same speed.
            Vector2 backToCenter = (Vector2)(patrolBounds.ClosestPoint(transform.position) - transform.position);
            SetFacingRight(backToCenter.x >= 0);
            rb.velocity = backToCenter.normalized * moveSpeed - Physics2D.gravity * rb.gravityScale * Time.deltaTime;
        }
    }

    protected void CheckBounce()
    {
        Bounds currBounds = Tools.EdgedBounds(col);
        // Tests the collider's bounds shifted one step ahead, so the bounce happens before the
        // robot leaves the area.
        currBounds.center += (Vector3) patrolDir.normalized * moveSpeed * Time.deltaTime;

        // The sign of the direction picks the leading edge. With bounds center x 0, extents 5, and
        // a leading edge predicted at 5.1, the distance 5.1 is greater than 5, so x reverses.
        float checkSide = Mathf.Sign(patrolDir.x);
        if (Mathf.Abs(patrolBounds.center.x - (currBounds.center.x + currBounds.extents.x * checkSide)) > patrolBounds.extents.x)
        {
            patrolDir.x *= -1;
        }

        checkSide = Mathf.Sign(patrolDir.y);
        if (Mathf.Abs(patrolBounds.center.y - (currBounds.center.y + currBounds.extents.y * checkSide)) > patrolBounds.extents.y)
        {
            patrolDir.y *= -1;
        }

        RaycastHit2D[] bounceResult = new RaycastHit2D[1];
        ContactFilter2D filter = new ContactFilter2D();
        filter.SetLayerMask(1 << LayerMask.NameToLayer("Default"));
        // A one-slot buffer keeps only one hit; the cast covers exactly the distance of the coming
        // step.
        col.Cast(patrolDir.normalized, filter, bounceResult, moveSpeed * Time.deltaTime);

        for (int i = 0; i < bounceResult.Length; i++)
        {
            if (bounceResult[i].collider != null)
            {
                // An angle of at least 90 degrees means the surface faces against the motion;
                // Tools.CheckOneWay also has to pass before the direction is reflected.
                if (Vector2.Angle(bounceResult[i].normal, patrolDir) >= 90 && Tools.CheckOneWay(bounceResult[i].collider.gameObject, patrolDir, false))
                {
                    Debug.DrawRay(bounceResult[i].point, bounceResult[i].normal, Color.cyan, 5);
                    patrolDir = Vector2.Reflect(patrolDir, bounceResult[i].normal);
                }
            }
        }
    }

    protected void CheckAim()
    {
        int layerMask = (1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("Player"));

        for (int i = 0; i < aimDirs.Length; i++)
        {
            // Each ray starts at the mirrored shoulder and is as long as that aim vector. The
            // first collider hit on the Default or Player layer ends the ray, so walls block
            // sight.
            RaycastHit2D result = Physics2D.Raycast(transform.position + (Vector3)FlipAim(shoulderPos), FlipAim(aimDirs[i]), aimDirs[i].magnitude, layerMask);
            if (result.collider != null && result.collider.gameObject.tag == ("Player"))
            {
                currAim = i;
                // Setting the index to the length stops the loop, so the first matching direction
                // in the array wins.
                i = aimDirs.Length;
            }
        }
    }

    public void Fire()
    {
        if (currAim != -1)
        {
            GameObject projectile = Instantiate(projectiles[currProj], transform.position + (Vector3)FlipAim(shoulderPos), Quaternion.identity);
            PhysObject projectilePhysObject = projectile.GetComponent<PhysObject>();
            projectilePhysObject.SetVel(FlipAim(aimDirs[currAim]).normalized * fireVel);
            if (projectilePhysObject is Bomb)
            {
                (projectilePhysObject as Bomb).SetLastParent(hurtBox);
            }
            // Cycles through the projectile prefabs in order: with three prefabs the index goes 0,
            // 1, 2, 0.
            currProj = ++currProj % projectiles.Length;
        }
        else
        {
            Debug.Log("No aimDir");
        }
    }

    public void ClearCurrAim()
    {
        Debug.Log("ClearCurrAim");
        currAim = -1;
        aimTimer = aimCooldown;
    }
    void UpdateIK()
    {
        // The aimed target lies `gunDist` from the shoulder along the normalized aim; the rest
        // target is the mirrored start offset.
        Vector2 target = currAim != -1 ? FlipAim(aimDirs[currAim]).normalized * gunDist : FlipAim(IKStart);
        // Lerp moves the bone by the `aimSpeed` fraction of the remaining gap each step; 0.1
        // closes 10 percent per step.
        IKBone.transform.position = Vector3.Lerp(IKBone.transform.position, (Vector2)transform.position + FlipAim(shoulderPos) + target, aimSpeed);

        Quaternion targetRot = currAim != -1 ? Quaternion.LookRotation(Vector3.forward, -FacingMult() * Tools.Perp(FlipAim(aimDirs[currAim]))) : Quaternion.identity;
        IKBone.transform.rotation = Quaternion.Lerp(IKBone.transform.rotation, targetRot, aimSpeed);
    }

    Vector2 FlipAim(Vector2 aimDir)
    {
        aimDir.x *= FacingMult();
        return aimDir;
    }

    public void SetBounds(Bounds newBounds)
    {
        patrolBounds = newBounds;
    }

    private void OnDrawGizmos()
    {
        if (debugSight)
        {

            if (Application.isPlaying)
            {
                Tools.DrawBounds(patrolBounds, Color.green);
            }
            else
            {
                Tools.DrawBounds(patrolBounds.center + transform.position, patrolBounds.size, Color.green);
            }

            for (int i = 0; i < aimDirs.Length; i++)
            {
                // Integer division makes the active aim ray blink every two frames: frames 0 and 1
                // red, frames 2 and 3 blue.
                if (Time.frameCount / 2 % 2 == 0 && i == currAim)
                {
                    Debug.DrawRay(transform.position + (Vector3)FlipAim(shoulderPos), FlipAim(aimDirs[i]), Color.red);
                }
                else
                {
                    Debug.DrawRay(transform.position + (Vector3)FlipAim(shoulderPos), FlipAim(aimDirs[i]), Color.blue);
                }
            }
        }

    }
}
