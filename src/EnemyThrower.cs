using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This class is responsible for allowing the instantiation of projectiles.
/// </summary>
public class EnemyThrower : MonoBehaviour
{
    // Throwables:
    [Header("Objects")]
    /// <summary>
    /// The maximum number of objects this enemy can spawn.
    /// </summary>
    public int maxObjects = 0;
    /// <summary>
    /// The types of objects that can be thrown.
    /// </summary>
    public GameObject[] throwObjects;
    /// <summary>
    /// The amount of seconds until projectiles despawn. Set to +Infinity to disable.
    /// </summary>
    public float objectLifetime = Mathf.Infinity;
    /// <summary>
    /// Whether or not to make projectiles immediately disappear if they're offscreen.
    /// </summary>
    public bool destroyIfOffScreen = true;
    /// <summary>
    /// Seconds to ignore collision with parent.
    /// </summary>
    [Tooltip("Seconds to ignore collision (between parent and projectiles) when spawning.")]
    public float ignoreCollisionTime = 0.5f;
    private Actor actor;            // The actor holding this thrower.
    private List<GameObject> spawnedObjects; // The objects spawned by this thrower.

    private int currObj = 0;        // The current object in the list of throwables.
    /// <summary>
    /// If this thrower is locked onto the player.
    /// </summary>
    public bool lockedOn = false;

    // Throwing:
    [Header("Throw Settings")]
    [Tooltip("Whether or not the angle should be locked when throwing projectiles. Recommended to use with AimAtAngle aiming.")]
    public bool lockAngle = true;
    [Tooltip("Whether to use the transverse angle to hit the player. Recommended to use with AimAtAngle aiming.")]
    public bool useHighAngle = true;
    [Tooltip("Whether or not to aim the angle at the player. If false, the projectiles will be thrown in the direction that the enemy is facing.")]
    public bool aimAtPlayer = true;
    [Tooltip("The throw force to use if not aiming at player.")]
    public Vector2 throwForce = Vector2.zero;
    [Tooltip("The gravity that the projectile will be subject to.")]
    public float projectileGravity = 0.5f;
    private Vector2 tarPos = Vector2.zero; // The target position

    [Tooltip("The offset from the actor's enter to spawn projectiles.")]
    public Vector2 spawnOffset = Vector2.zero;

    private float ignoreCollisionTimer = 0.0f; // Timer for ignoring collisions against projectiles.



    /// <summary>
    /// Initialize the object.
    /// </summary>
    private void Start()
    {
        actor = gameObject.GetComponentInParent<Actor>();
        spawnedObjects = new List<GameObject>();
    }
    /// <summary>
    /// Fixed update - handles the throwing velocity and clears object references.
    /// </summary>
    private void FixedUpdate()
    {
        // Assume the target position is the player's movement position if not locked onto a position.
        if (!lockedOn && aimAtPlayer)
        {
            UpdateTarget();
        }

        // Update the list of spawned objects every frame to ensure that we always have a refernce.
        UpdateObjectList();

        // Allow for collisions after some seconds.
        if (ignoreCollisionTimer > 0.0f)
        {
            ignoreCollisionTimer -= Time.deltaTime;
            // Restore collision.
            if (ignoreCollisionTimer <= 0.0f)
            {
                ResetIgnoreCol();
            }
        }
    }

    /// <summary>
    /// Throws the object forwards once.
    /// </summary>
    public void Throw(Vector2 throwVel)
    {
        // A maxObjects of 0 means there is no cap; otherwise throwing is skipped once the number
        // of live tracked projectiles reaches it.
        if (maxObjects != 0 && spawnedObjects.Count >= maxObjects) return;

        // Instantiate and iterate the array.
        GameObject thrownObj = Instantiate(throwObjects[currObj], transform.position + (Vector3)spawnOffset, Quaternion.identity);
        // Throws go through throwObjects in turn; an empty array fails on the index above.
        currObj = (currObj + 1) % throwObjects.Length;
        spawnedObjects.Add(thrownObj);

        // Apply velocity
        PhysObject thrownPhys = thrownObj.GetComponent<PhysObject>();
        Rigidbody2D thrownObjRb = thrownPhys.GetRB();
        if (thrownObjRb != null)
        {
            // Ignore collisions for the first bit
            Collider2D[] cols = new Collider2D[thrownObjRb.attachedColliderCount];
            thrownObjRb.GetAttachedColliders(cols);
            for (int i = 0; i < cols.Length; i++)
            {
                // Collision between the projectile and its thrower is turned off and then restored
                // by the timer; each new throw restarts the timer for every tracked projectile.
                Physics2D.IgnoreCollision(cols[i], actor.GetCol());
            }
            ignoreCollisionTimer = ignoreCollisionTime;

            // Set the gravity as necessary.
            projectileGravity = thrownObjRb.gravityScale;

            // Applies either an override or the computed throw velocity.
            thrownObjRb.velocity = throwVel != Vector2.zero ? throwVel : GetThrowVel();
        }

        // Sets the parent as necessary
        if (thrownPhys is Bomb)
        {
            ((Bomb)thrownPhys).SetLastParent(actor.hurtBox);
        }

        // Set lifetime as necessary.
        if (objectLifetime != Mathf.Infinity)
        {
            thrownObj.AddComponent<Suicide>().lifetime = objectLifetime;
        }
    }
    /// <summary>
    /// Throws the object with default settings - for call from animator.
    /// </summary>
    public void ThrowAnim()
    {
        Throw(Vector2.zero);
    }
    /// <summary>
    /// Gives the calculated throwing velocity.
    /// </summary>
    /// <returns>The calculated throwing velocity.</returns>
    public Vector2 GetThrowVel()
    {
        // If aiming at the player, use kinematic equations to calculate throwing velocity to hit.
        if (aimAtPlayer)
        {
            // Locked angle - angle is computed as a bounded system, given a max velocity.
            if (lockAngle)
            {
                // http://www.sagepub.com.au/sites/default/files/upm-binaries/10684_Chapter_33_JF_Templin.pdf
                // Converts to radians.
                float angle = Tools.Angle(throwForce, Vector2.right) * Mathf.PI / 180;
                // Other kinematics equations.
                float g = -Physics2D.gravity.y * projectileGravity;
                // We're computing a "bounded system" - where the angle is determined from the max throw force.
                // We use the Law of Cosines to determine the angle, using the fact that gravity is a constant in the equation.
                float a = Mathf.Abs(tarPos.x - transform.position.x),
                    b = tarPos.y - transform.position.y;

                // Checks to see if the angle determined from the distances and the throw angle is smaller -
                // i.e. forced to the lower high-angle range, or "capped out" by the throw force to give a small angle.
                if (Tools.Angle(new Vector2(a, b), Vector2.right) * Mathf.PI / 180 < angle)
                {
                    // Forces-cap on the throw speed (speed bounding system) to ensure it moves at or under the provided speed.
                    // https://study.com/academy/lesson/angled-energy-projectile-motion-calculations.html
                    // Determines the velocity from the physics equation
                    float velocity = Mathf.Sqrt(a * a * g / (a * Mathf.Sin(2.0f * angle) - 2.0f * b * Mathf.Cos(angle) * Mathf.Cos(angle)));
                    // The speed needed at the throwForce angle is capped at throwForce's length,
                    // so targets too far away are thrown short. If the denominator is zero or
                    // negative, the square root gives NaN or infinity.
                    velocity = Mathf.Min(velocity, throwForce.magnitude);
                    // Converts to a directional angle.
                    return Vector2.Scale(throwForce.normalized * velocity, Vector2.right * Mathf.Sign(tarPos.x - transform.position.x) + Vector2.up);
                }
                // About-to-limit - returns a max-velocity throw.
                else
                {
                    // When the target lies above the throw angle, the projectile is thrown
                    // straight at the target at full speed.
                    return new Vector2(a * Mathf.Sign(tarPos.x - transform.position.x), b).normalized * throwForce.magnitude;
                }
            }
            // Use arbitrary set angle.
            else
            {
                // Throws projectile of given velocity in parabola to target.
                // https://www.school-for-champions.com/science/motion_projectile_angle.htm#.XRjx2o5KhPY
                // Converts to radians.

                float velocity = throwForce.magnitude;
                // Other kinematics equations.
                float g = -Physics2D.gravity.y * projectileGravity;
                // We're computing a "bounded system" - where the angle is determined from the max throw force.
                // We use the Law of Cosines to determine the angle, using the fact that gravity is a constant in the equation.
                float a = Mathf.Abs(tarPos.x - transform.position.x),
                    b = tarPos.y - transform.position.y;

                // This uses the projectile launch angle formula, atan((v^2 +/- sqrt(v^4 - g(g a^2
                // + 2 v^2 b))) / (g a)); the plus sign gives the high arc. If the target is out of
                // range the root is NaN, and a = 0 divides by zero.
                float angle = Mathf.Atan(
                    (velocity * velocity +
                     (useHighAngle? 1 :-1) * Mathf.Sqrt(velocity*velocity*velocity*velocity - g * (g * a * a + 2.0f * velocity * velocity * b))) /
                    (g * a)) * Mathf.Rad2Deg;

                // Failsafe to 45 degrees if angle can't be reached.
                if (float.IsNaN(angle))
                {
                    angle = 45;
                }

                Vector2 totalV = Tools.DegToDir(angle) * velocity;
                // DegToDir returns a rightward vector, so x is mirrored to point toward the
                // target.
                if (Mathf.Sign(totalV.x) != Mathf.Sign(tarPos.x - transform.position.x)){
                    totalV.x *= -1;
                }
                return totalV;
            }
        }
        // The manual velocity is used if not aiming at the player.
        else
        {
            // throwForce is authored facing right and mirrored on x and y by facing.
            return throwForce * actor.FacingMult();
        }
    }
    /// <summary>
    /// Updates the target tracker if not locked onto the player.
    /// </summary>
    private void UpdateTarget()
    {
        tarPos = Player.player.transform.position;
        Tools.DrawCircle(tarPos, 1.0f, Color.red);
        Tools.DrawX(tarPos, 0.7f, Color.red);
    }
    /// <summary>
    /// Iterates through the list of spawned objects and removes references to destroyed or offscreen objects.
    /// </summary>
    private void UpdateObjectList()
    {
        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            if (spawnedObjects[i] != null)
            {
                // Projectiles more than the 30-unit camera margin off screen are destroyed and
                // dropped from tracking, which frees space under maxObjects.
                if (destroyIfOffScreen && !Tools.OnCamera(spawnedObjects[i].transform.position,30.0f))
                {
                    Destroy(spawnedObjects[i]);
                    spawnedObjects[i] = null;
                }
                if (spawnedObjects[i] == null)
                {
                    spawnedObjects.RemoveAt(i);
                    // The index is moved back after RemoveAt so the next element, which shifted
                    // into this slot, is not skipped.
                    i--;
                }
            }
            else
            {
                spawnedObjects.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// Resets ignoring collisions with enemies that have been spawned.
    /// </summary>
    private void ResetIgnoreCol()
    {
        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            if (spawnedObjects[i] != null)
            {
                Rigidbody2D spawnedObjectRb = spawnedObjects[i].GetComponent<Rigidbody2D>();
                // Ignore collisions for the first bit
                Collider2D[] cols = new Collider2D[spawnedObjectRb.attachedColliderCount];
                spawnedObjectRb.GetAttachedColliders(cols);
                for (int j = 0; j < cols.Length; j++)
                {
                    Physics2D.IgnoreCollision(cols[j], actor.GetCol(), false);
                }
            }
        }
    }

    /// <summary>
    /// Attemtps to trace trajectory on screen.
    /// </summary>
    public void DrawTrajectory(Vector2 currPos, Vector2 currVel)
    {
        // Steps 200 fixed timesteps with simple Euler integration using projectileGravity.
        for (int i = 0; i < 200; i++)
        {
            Debug.DrawLine(currPos, currPos + currVel * Time.fixedDeltaTime, Color.cyan);
            currPos = currPos + currVel * Time.fixedDeltaTime;
            currVel = currVel + Physics2D.gravity * projectileGravity * Time.fixedDeltaTime;
        }
    }
}
