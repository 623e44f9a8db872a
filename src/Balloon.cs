/*
 * A hookable balloon that waits until the player's hook holds it, then turns kinematic and drifts
 * upward, steered sideways by the player's move input. While it is held, each physics step moves
 * it, bounces it off Default-layer surfaces and ages its lifetime, tinting the sprite along
 * colorOverLife. Once the hook lets go, it spawns the Hurtbox's spawnOnDeath object, if there is
 * one, and destroys itself.
 */
using UnityEngine;

public class Balloon : Anchor
{
    public Gradient colorOverLife;
    public SpriteRenderer visual;
    [Header("Balloon Settings")]
    public Vector2 acceleration = Vector2.one;
    public Vector2 dragRate = Vector2.right;
    public Vector2 maxVels = Vector2.one;
    [Range(0f, 1f)]
    public float bounceAmount = 0.5f;
    public float lifetime = 5;
    private bool allowDisconnect = false;
    private bool connected = false;
    private float startLifetime;


    // Start is called before the first frame update
    void Start()
    {
        Initialize();
        if (visual == null)
            visual = gameObject.GetComponentInParent<SpriteRenderer>();
        startLifetime = lifetime;
        if (visual != null)
            visual.color = colorOverLife.Evaluate(0);
    }

    void FixedUpdate()
    {
        if (GetHitStop() == true)
        {
            UpdateHitstop();
            return;
        }

        // Before the first hook, the balloon only polls the hook. On the step it becomes hooked it
        // switches to kinematic and starts moving on the next step.
        if (connected == false)
        {
            connected = Player.player.GetHook().IsHooked(this);
            if (connected == true)
            {
                rb.bodyType = RigidbodyType2D.Kinematic;
            }
            return;
        }

        UpdateMovement();
        UpdateLifetime();
        // Checked again after moving, so losing the hook destroys the balloon in the same step.
        connected = Player.player.GetHook().IsHooked(this);
        if (connected == false)
        {
            Hurtbox h = GetComponent<Hurtbox>();
            if (h != null && h.spawnOnDeath != null)
                Instantiate(h.spawnOnDeath, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    private void UpdateMovement()
    {
        rb.velocity += Player.player.GetPlayerIn().currMove.x * Vector2.right * acceleration.x * Time.deltaTime;
        rb.velocity += Vector2.up * acceleration.y * Time.deltaTime;
        Vector2 reduceVel = rb.velocity;
        // Horizontal drag applies only when there is no horizontal input, so steering is never
        // damped. Vertical drag always works against the upward acceleration.
        if (Player.player.GetPlayerIn().currMove.x == 0)
        {
            reduceVel.x = Mathf.MoveTowards(rb.velocity.x, 0.0f, dragRate.x * Time.deltaTime);
        }
        reduceVel.y = Mathf.MoveTowards(rb.velocity.y, 0.0f, dragRate.y * Time.deltaTime);
        rb.velocity = reduceVel;
        // Each axis is clamped separately, which gives a box-shaped limit rather than a speed
        // limit.
        rb.velocity = Vector2.right * Mathf.Clamp(rb.velocity.x, -maxVels.x, maxVels.x) + Vector2.up * Mathf.Clamp(rb.velocity.y, -maxVels.y, maxVels.y);
        BounceCheck();
    }

    private void UpdateLifetime()
    {
        // Example: lifetime 5 with 2.5 s elapsed gives gradient position 1 - 2.5/5 = 0.5. The
        // floor at 0 stops the position at 1.
        lifetime = Mathf.Max(lifetime - Time.deltaTime, 0);
        if (visual != null)
            visual.color = colorOverLife.Evaluate(1f - lifetime / startLifetime);
    }
    private void BounceCheck()
    {
        RaycastHit2D[] hits = new RaycastHit2D[1];
        ContactFilter2D cFil = new ContactFilter2D();
        cFil.SetLayerMask(1 << LayerMask.NameToLayer("Default"));
        col.Cast(rb.velocity.normalized, cFil, hits, rb.velocity.magnitude * Time.deltaTime);
        if (hits[0].collider != null && Vector2.Angle(hits[0].normal, rb.velocity.normalized) >= 90)
        {
            if (Tools.CheckOneWay(hits[0].collider.gameObject, rb.velocity))
            {
                rb.velocity = Vector2.Reflect(rb.velocity, hits[0].normal);
                // The part along the normal is scaled by bounceAmount and the part along the
                // surface is kept. Example: with 0.5, (0, 4) into a ceiling reflects to (0, -4)
                // and ends as (0, -2).
                rb.velocity = Tools.Proj(rb.velocity * bounceAmount, hits[0].normal) + Tools.Proj(rb.velocity, Tools.Perp(hits[0].normal));
            }
        }
    }

    public override bool CanDisconnect(float disconnectDist)
    {
        // True once lifetime has run out or SetDisconnect has allowed it.
        return allowDisconnect || lifetime <= 0;
    }
    public void SetDisconnect(bool newDis = true)
    {
        allowDisconnect = newDis;
    }
}
