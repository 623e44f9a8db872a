/*
 * Base for characters that probe the level with 2D casts and drive their animation. Initialize
 * builds the cast mask and fills in any component reference left empty. Every Check method sizes
 * its casts from Tools.EdgedBounds of the collider and from the transform's up and right vectors.
 * Ground and wall are told apart by comparing hit normals with slopeLimit. Animation calls go to
 * the Spine controller or the Animator, and a cutscene block stops SetAnimation. Hit, CanDamage,
 * Damage and Die are virtual hooks with logging defaults.
 */
using UnityEngine;

public class Actor : PhysObject
{
    [Header("Component References")]
    public Animator anim;
    public SpineController spineCon;
    public Hurtbox hurtBox;
    /// <summary>
    /// While true, SetAnimation is ignored; BlockAnimations sets it.
    /// </summary>
    protected bool cutsceneAnimationBlock;

    [Header("Raycast Variables")]
    public float groundDistance = 0.1f;
    public float wallDistance = 0.1f;
    public float wallJumpDistance = 0.1f;
    /// <summary>
    /// Offset from the top front corner to where the ledge probe starts; x is mirrored by facing
    /// direction, and y is also the probe's length.
    /// </summary>
    public Vector2 ledgeDistance = Vector2.one;
    /// <summary>
    /// Extra sideways step that CheckEdge tries when its first ray finds no floor.
    /// </summary>
    public float gapForgiveness = 0.2f;
    /// <summary>
    /// Largest angle in degrees between a hit normal and up for a surface to count as ground; walls
    /// use 90 minus this.
    /// </summary>
    public float slopeLimit = 50f;

    //Raycast mask
    protected LayerMask castMask;
    private string lastAnimationState;
    protected bool facingRight = true;
    protected Vector2 groundNorm = Vector2.up;
    protected MeshRenderer actorRenderer;

    //All inits
    protected void Initialize()
    {
        base.Initialize();
        // Casts skip every listed layer because the sum of their bits is inverted. OnlyPlayer is
        // excluded only for non-Player actors, so in these casts only the player hits it.
        castMask = ~((1 << LayerMask.NameToLayer("Player")) + (1 << LayerMask.NameToLayer("ForceEmitter")) +
            (1 << LayerMask.NameToLayer("Enemy")) + (1 << LayerMask.NameToLayer("IgnorePlayer")) +
            (1 << LayerMask.NameToLayer("Trigger")) + (1 << LayerMask.NameToLayer("NoGoo")) + (1 << LayerMask.NameToLayer("Rope"))
            + (1 << LayerMask.NameToLayer("GooBorder")) + ((this is Player) ? 0 : 1 << LayerMask.NameToLayer("OnlyPlayer")));

        //Get default references
        if (anim == null)
            anim = GetComponentInChildren<Animator>();

        if (spineCon == null)
            spineCon = GetComponentInChildren<SpineController>();

        if (hurtBox == null)
            hurtBox = GetComponentInChildren<Hurtbox>();

        if (actorRenderer == null)
            actorRenderer = GetComponentInChildren<MeshRenderer>();
    }

    //Checks if standing on solid ground
    protected bool CheckGround(bool checkCeil = false)
    {
        bool tarCheck = false;
        // The box has the collider's width and groundDistance height and sits just inside the
        // bottom edge, or the top edge when checkCeil flips the sign; it is angled to match the
        // actor's rotation.
        Bounds bnd = Tools.EdgedBounds(col);
        RaycastHit2D[] hits = Physics2D.BoxCastAll(bnd.center - (bnd.extents.y - groundDistance / 2) * transform.up * ((checkCeil) ? -1 : 1), 
            bnd.size.x * Vector3.right + groundDistance * Vector3.up, 
            Vector3.Angle(Vector3.up * ((checkCeil) ? -1 : 1), transform.up ), Vector2.up, groundDistance * ((checkCeil)? 1 : -1), castMask);
        foreach (RaycastHit2D hit in hits)
        {
            //Confirm check
            if (hit.collider != null && Tools.CheckOneWay(hit.collider.gameObject, -hit.normal, GetIgnorePlats()))
            {
                // One qualifying hit is enough. Its normal must be within slopeLimit of up (down
                // for ceilings), so with slopeLimit 50 a 30-degree slope is ground and a 60-degree
                // one is not.
                tarCheck = tarCheck || (Vector2.Angle(Vector2.up * ((checkCeil) ? -1 : 1), hit.normal) < slopeLimit);
            }
        }

        return tarCheck;
    }

    //Checks to see if it's touching a wall infront of it
    protected bool CheckWall(float dir, bool topCheck = false, bool normalizeDirection = true, bool checkWallJump = false)
    {
        // With no horizontal direction there is no wall to report.
        if (dir == 0)
            return false;

        // Reduces dir to ±1 so cast offsets use the full half-width; with normalizeDirection false
        // the raw value scales both the offset and the cast direction.
        if (normalizeDirection)
            dir = (dir >= 0) ? 1 : -1;

        bool tarCheck = false;
        Bounds bnd = Tools.EdgedBounds(col);
        RaycastHit2D[] hits;

        //Normal
        if (!topCheck)
        {
            // A thin box along the whole front side, swept wallDistance outward.
            hits = Physics2D.BoxCastAll(bnd.center + (bnd.extents.x - wallDistance / 2) * transform.right * dir, wallDistance * Vector3.right + col.bounds.size.y * Vector3.up,
                Vector3.Angle(Vector3.up, transform.up), transform.right * dir, wallDistance, castMask);
        }

        //Top
        else
        {
            // The top check is a single ray from the upper front corner; the wall-jump variant
            // only lengthens it to wallJumpDistance.
            if (!checkWallJump)
            {
                hits = Physics2D.RaycastAll(bnd.center + bnd.extents.x * transform.right * dir + bnd.extents.y * transform.up,
                            transform.right * dir, wallDistance, castMask);
            }

            else
            {
                hits = Physics2D.RaycastAll(bnd.center + bnd.extents.x * transform.right * dir + bnd.extents.y * transform.up,
                                            transform.right * dir, wallJumpDistance, castMask);
            }
        }

        foreach (RaycastHit2D hit in hits)
        {
            //Confirm check
            if (hit.collider != null && Tools.CheckOneWay(hit.collider.gameObject, transform.right * dir))
            {
                // A wall normal must lie within 90 minus slopeLimit of straight back. With
                // slopeLimit 50 that is 40 degrees, which covers just the surfaces too steep for
                // CheckGround.
                tarCheck = tarCheck || (Vector2.Angle(Vector2.right * -dir, hit.normal) < (90 - slopeLimit));
            }
        }

        return tarCheck;
    }

    //Checks for ledge above to grab
    protected Vector2 CheckLedge(float dir)
    {
        // Vector2.zero doubles as the no-ledge result, so callers compare against it.
        if (dir == 0)
            return Vector2.zero;

        dir = ((dir >= 0) ? 1 : -1);

        Vector2 hit = Vector2.zero;
        Bounds bnd = Tools.EdgedBounds(col);
        Vector2 origin = bnd.center + transform.right * bnd.extents.x * dir + transform.up * bnd.extents.y;
        // Example: ledgeDistance (1, 1) and dir -1 put the probe one unit left of and one unit
        // above the top-left corner. It then casts down one unit, back to the height of the top
        // edge.
        Vector2 pos = origin + Vector2.Scale(ledgeDistance, new Vector2(dir, 1));

        RaycastHit2D raycast = Physics2D.Raycast(pos, Vector2.down, ledgeDistance.y, castMask);
        // A distance of 0 means the probe began inside a collider, so that spot is no ledge top.
        // Objects tagged OneWay and steep surfaces are rejected too.
        if (raycast.collider != null && (raycast.collider.gameObject.tag != "OneWay" && raycast.distance != 0) && Vector2.Angle(Vector2.up, raycast.normal) < slopeLimit)
        {
            hit = raycast.point;
            Tools.DrawX(raycast.point, 0.5f, Color.white);
        }

        //Debug
        Debug.DrawLine(origin, pos, Color.gray);
        Tools.DrawArrowRay(pos, Vector3.down * ledgeDistance.y, 0.2f, (hit != Vector2.zero) ? Color.green : Color.red);

        return hit;
    }

    //Checks just outside of edge
    protected bool CheckEdge(float dir)
    {
        bool hit = false;
        Bounds bnd = Tools.EdgedBounds(col);
        // dir scales the sideways offset, so ±1 puts the ray on a side edge. The ray starts half
        // of groundDistance above the bottom and reaches 1.5 times groundDistance below it.
        Vector2 origin = bnd.center - (bnd.extents.y - groundDistance / 2) * transform.up + bnd.extents.x * transform.right * dir;

        //Normal
        RaycastHit2D[] raycasts = Physics2D.RaycastAll(origin, -transform.up, groundDistance * 2, castMask);

        foreach (RaycastHit2D raycast in raycasts)
        {
            // A hit counts as floor if it passes the one-way test for the ray's surface and is no
            // steeper than slopeLimit.
            if (raycast.collider != null && Tools.CheckOneWay(raycast.collider.gameObject, -raycast.normal, false))
            {
                hit = hit || (Vector2.Angle(Vector2.up, raycast.normal) < slopeLimit);
            }
        }

        //If fail, then check near edge
        if (!hit)
        {
            hit = false;
            // The second try steps gapForgiveness further out with a shorter ray, so floor just
            // past a narrow gap still counts.
            origin += (Vector2)(transform.right) * dir * gapForgiveness;
            raycasts = Physics2D.RaycastAll(origin, -transform.up, groundDistance, castMask);

            foreach (RaycastHit2D raycast in raycasts)
            {
                if (raycast.collider != null && Tools.CheckOneWay(raycast.collider.gameObject, -raycast.normal, false))
                {
                    hit = hit || (Vector2.Angle(Vector2.up, raycast.normal) < slopeLimit);
                }
            }
        }

        Tools.DrawArrowRay(origin, -transform.up * groundDistance * 2, 0.2f, (hit ? Color.green : Color.red));

        return hit;
    }

    public void SetAnimation(string newAnim)
    {
        // Only calls that are applied update lastAnimationState, so it reports what SetAnimation
        // actually started.
        if (!cutsceneAnimationBlock)
        {
            spineCon.SetAnimation(newAnim);
            lastAnimationState = newAnim;
        }
    }

    //Pauses anmations
    public void PauseAnim(bool pause)
    {
        if (anim != null)
            anim.enabled = !pause;

        if (spineCon != null)
            spineCon.Pause(pause);
    }

    /// <summary>
    /// Besides blocking SetAnimation, this disables the Animator and turns off Spine looping while
    /// blocked; unblocking restores both.
    /// </summary>
    public void BlockAnimations(bool block)
    {
        cutsceneAnimationBlock = block;

        if (anim != null)
            anim.enabled =! block;

        if (spineCon != null)
            spineCon.loop = !block;
    }

    //Sets the animation time
    public void SetTime(float time)
    {
        if (spineCon != null)
        {
            spineCon.SetTime(time);
        }
    }

    public void ForceAnim(string animation)
    {
        // Goes straight to the Animator without the cutscene check that SetAnimation makes.
        anim.Play(animation);
    }

    public virtual void Hit(Hurtbox other)
    {

    }

    public virtual bool CanDamage(Hitbox other)
    {
        Debug.Log("Ah, bullets.  My one weakness.");
        // The virtual default always allows the damage.
        return true;
    }


    public virtual void Damage()
    {
        Debug.Log("Actor - Ow " + gameObject.name);
    }

    public virtual void Die()
    {
        Debug.Log("Blegh " + gameObject.name);
    }

    public float FacingMult()
    {
        // Returns 1 or -1 for flipping directional values by facing.
        return ((facingRight) ? 1 : -1);
    }

    public bool GetFacingRight()
    {
        return facingRight;
    }

    public string GetLastAnimationState()
    {
        return lastAnimationState;
    }

    public Renderer GetRenderer()
    {
        return actorRenderer;
    }
}
