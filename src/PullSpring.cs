/*
 * A spring handle that slides along axis through a target point. The target is the parent's
 * position plus offset, mirrored by the parent's scale sign, or a fixed anchor. While the player
 * is set and the hook is not reporting this step, it drags the player toward the target, or moves
 * itself away when tagged Anchor. With no player it snaps back: StartRetract derives speed, damage
 * and knockback from how far it was pulled, launches itself toward the target with HoldVel, and on
 * arrival snaps into place, goes kinematic and damages tarHitbox.
 */
using UnityEngine;

public class PullSpring : PhysObject
{
    [Header("Parent Settings")]
    public GameObject parent;
    private Player player;
    private Vector2 anchor = Vector2.zero;
    private bool hooked = false;
    public Vector2 offset = Vector2.zero;
    public Hurtbox tarHitbox;
    private bool pulling = false;

    [Header("Behaviour Settings")]
    public Vector2 axis = Vector2.right;
    public float maxDist = 10;
    public float maxRetract = 10;
    public float maxDamage = 10;
    public Vector2 maxKnockback = Vector2.one;
    public AnimationCurve velCurve, damageCurve;

    private bool retracting = false;
    private float currVel = 0;
    private float currDamage = 0;
    private Vector2 currKnockback = Vector2.zero;

    // Start is called before the first frame update
    void Start()
    {
        Initialize();
        if (parent != null)
        {
            if (tarHitbox == null)
                tarHitbox = parent.GetComponentInParent<Hurtbox>();
            if (tarHitbox == null)
                tarHitbox = parent.GetComponentInChildren<Hurtbox>();
        }
        if (tarHitbox == null)
        {
            Debug.Log("No health script found on " + name);
        }
        if (parent == null)
        {
            // Without a parent, the target is fixed where the spring starts, because GetTar adds
            // offset back onto anchor.
            anchor = transform.position - (Vector3)offset;
        }
        LinePointer l = gameObject.AddComponent<LinePointer>();
        if (parent != null)
        {
            l.targetObject = parent;
        } else
        {
            l.SetTargetPos(anchor);
        }
        
    }

    void FixedUpdate()
    {
        if (parent != null)
            anchor = parent.transform.position;
        // hooked is used once: one PhysUpdates step runs and the flag clears, so SetHooked(true)
        // must be called every physics step to stay in that mode.
        if (hooked == false)
        {
            if (player != null)
            {
                if (gameObject.tag != "Anchor")
                    PullPlayer();
                else
                    Extend();
            }
            else
            {
                Retract();
            }
        } else
        {
            PhysUpdates();
            pulling = true;
            hooked = false;
        }
        DrawDebugs();
    }

    private void PullPlayer()
    {
        rb.isKinematic = false;
        pulling = true;
        // t is the pulled distance along axis over maxDist. Example: 5 units on axis with maxDist
        // 10 gives t = 0.5, so the speed is velCurve(0.5) scaled between 0 and maxWalkVel. Past
        // maxDist, t itself is used instead of the curve.
        float t = (Tools.Proj(transform.position - (Vector3)GetTar(), axis).magnitude / maxDist);
        Vector2 newVel = Tools.LerpClampless(0, player.maxWalkVel, t < 1 ? velCurve.Evaluate(t) : t) * Tools.QuickDir(transform.position, GetTar());
        player.SetVel(newVel);
    }

    private void Extend()
    {
        pulling = true;
        float t = (Tools.Proj(transform.position - (Vector3)GetTar(), axis).magnitude / maxDist);
        // Speed runs from the strength of gravity when unpulled down to 0 when the curve reaches
        // 1. Projecting onto axis and adding GetTar keeps the spring on the line through the
        // target.
        float spd = Tools.LerpClampless(-Physics2D.gravity.y, 0, t < 1 ? velCurve.Evaluate(t) : t);
        rb.MovePosition(Tools.Proj((Vector2)Vector2.MoveTowards(transform.position, GetTar() - axis.normalized * maxDist, spd * Time.deltaTime) - GetTar(), axis) + GetTar());
    }

    private void Retract()
    {
        // pulling is set only while hooked, pulling or extending, so the retract launch starts
        // once per release.
        if (pulling == true)
            StartRetract();
        if (retracting == true)
        {
            rb.MovePosition(Tools.Proj((Vector2)Vector2.MoveTowards(transform.position, GetTar(), currVel * Time.deltaTime) - GetTar(), axis) + GetTar());
            // Arrival is when the remaining distance is less than one step's travel; the spring
            // then snaps exactly onto the target.
            if (Tools.QuickDist(transform.position, GetTar()) < currVel * Time.deltaTime)
            {
                EndRetract();
            }
        }
    }
    private void StartRetract()
    {
        pulling = false;
        retracting = true;
        float t = Tools.Proj(transform.position - (Vector3)GetTar(), axis).magnitude / maxDist;
        currVel = maxRetract * velCurve.Evaluate(t);
        currDamage = maxDamage * damageCurve.Evaluate(t);
        currKnockback = maxKnockback * damageCurve.Evaluate(t);
        // The hold lasts maxDist/maxVel seconds. It only creates a damaging hitbox if launchable
        // is set, which is why the launch hit is checked for null next.
        HoldVel(((Vector2)GetTar() - (Vector2)transform.position).normalized * currVel, maxDist / maxVel, true);
        if (GetLaunchHit() != null)
        {
            // Knockback keeps its vertical part and points horizontally toward the target.
            GetLaunchHit().knockback = Vector2.Scale(currKnockback, Mathf.Sign(GetTar().x - transform.position.x) * Vector2.right + Vector2.up);
            GetLaunchHit().damage = Mathf.CeilToInt(currDamage);
        }
    }
    private void EndRetract()
    {
        retracting = false;
        rb.velocity = Vector2.zero;
        transform.position = GetTar();
        rb.isKinematic = true;
        if (tarHitbox != null)
            HitParent();
        EndHoldVel();
    }

    private void HitParent()
    {
        Debug.Log("boop");
        Debug.Log("Damage: " + Mathf.CeilToInt(currDamage));
        float hitX = parent != null ? parent.transform.position.x : tarHitbox.transform.position.x;
        // Knockback points horizontally from the spring toward the parent, or toward the Hurtbox
        // when there is no parent. Damage is currDamage rounded up.
        tarHitbox.Damage(Mathf.CeilToInt(currDamage), Vector2.Scale(currKnockback, Mathf.Sign(hitX - transform.position.x) * Vector2.right + Vector2.up));
    }

    //Getters/setters
    public void SetPlayer(Player newPlayer)
    {
        player = newPlayer;
    }
    public void SetHooked(bool newHooked)
    {
        hooked = newHooked;
    }

    private Vector2 GetTar()
    {
        if (parent != null)
        {
            // A parent with negative x scale mirrors the offset in x, so the target follows a
            // flipped parent.
            return anchor + Vector2.Scale(offset, (Vector2)Tools.Sign(parent.transform.lossyScale));
        } else
        {
            return anchor + offset;
        }
    }

    private void DrawDebugs()
    {
        //Line
        Debug.DrawLine(GetTar() + axis * maxDist, GetTar() - axis * maxDist, new Color(1, 1, 1, 0.1f));
        //X
        Tools.DrawX(GetTar(), 1, Color.green);
        // The line tints from green toward red as the pull approaches maxDist.
        Debug.DrawLine(GetTar(), transform.position, Tools.HSVLerp(Color.green, Color.red, Tools.Proj((Vector2)transform.position - GetTar(), axis).magnitude / maxDist));
    }
}
