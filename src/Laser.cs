using UnityEngine;

public class Laser : MonoBehaviour
{
    [Header("Effect Objects")]
    public ParticleSystem endEffect;

    private BoxCollider2D col; //Rect based collider to act as laser beam
    private Hitbox hitbox; //What the laser can damage
    private LineRenderer line; //Optional graphics component drawing laser
    private LayerMask mask; //Layers to collide with and stop at
    private float tarDist; //Distance to raycast target object
    private float currDist; //Current distance active laser is rending at

    public bool active = true;
    public float maxDist = 10f; //Max distance at which the laser can be drawn
    public float extendSpeed = 50f; //Speed at which the laser animates between targetLength and currentLength

    private void Start()
    {
        if(col == null)
            col = GetComponent<BoxCollider2D>();
        if (hitbox == null)
            hitbox = GetComponent<Hitbox>();
        if (line == null)
            line = GetComponent<LineRenderer>();
        // Only the Default and PhysObject layers stop the beam.
        mask = (1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("PhysObject"));
    }

    private void FixedUpdate()
    {
        if(active)
            FireLaser();
        UpdateLaser();
    }

    //Raycast to find closest object
    private void FireLaser()
    {
        // Casts from the pivot along local right; when nothing is hit within maxDist, the beam
        // runs at full length.
        RaycastHit2D rayCollide = new RaycastHit2D();
        rayCollide = Physics2D.Raycast(transform.position, transform.right, maxDist, mask);
        if(rayCollide.collider != null)
        {
            tarDist = rayCollide.distance;
        }
        else
        {
            tarDist = maxDist;
        }
    }

    //Animates the length of laser
    private void UpdateLaser()
    {
        //Extend Laser
        if(active)
        {
            col.enabled = true;
            line.enabled = true;

            //Extend laser's current distance as needed
            currDist = Mathf.Min(tarDist, Mathf.MoveTowards(currDist, tarDist, extendSpeed * Time.deltaTime));

            //Set laser's collider bounds
            col.offset = Vector2.right * currDist / 2;
            col.size = Vector2.right * currDist + Vector2.up * col.size.y;

            //Set graphics length to collider length (optional)
            line.startWidth = col.size.y;
            line.endWidth = col.size.y;
            // Line point 1 is set in local space, so the LineRenderer is expected to use local
            // coordinates.
            line.SetPosition(1, Vector2.right * currDist);

            //Render end effects
            if (endEffect != null)
            {
                // The end effect plays only once the beam has reached its target, placed at the
                // beam tip in world space.
                if(currDist>=tarDist)
                {
                    if (!endEffect.isPlaying)
                        endEffect.Play();
                    endEffect.transform.position = transform.position + transform.right * currDist;
                }
                else
                {
                    endEffect.Stop();
                }
            }
        }
        //Retract Laser
        else
        {
            // While retracting, the collider keeps its last size and only the drawn line shrinks.
            currDist = Mathf.MoveTowards(currDist, 0f, extendSpeed * Time.deltaTime);
            line.SetPosition(1, Vector2.right * currDist);

            //Disable end effects
            if (endEffect != null)
                endEffect.Stop();

            //IMPORTANT: Disable the collider and mesh when length is 0 to prevent unexpected collisions from zero scale collider
            if (currDist <= 0)
            {
                col.enabled = false;
                line.enabled = false;
            }
        }
    }

    //Draw a directional line like laser beam in editor
    private void OnDrawGizmos()
    {
        Tools.DrawArrowRay(transform.position, transform.right * maxDist, 0.5f, Color.white, 0);
        Tools.DrawArrowRay(transform.position, transform.right * currDist, 0.5f, Color.green, 0);
    }

}
