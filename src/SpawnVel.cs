/*
 * Gives a newly spawned Rigidbody2D a randomized starting velocity once, then removes itself; the
 * gizmos show the possible range in the editor.
 */
using UnityEngine;

public class SpawnVel : MonoBehaviour
{
    [Range(0,1)]
    public float forceRand;
    [Range(0,1)]
    public float dirRand;
    public Vector2 spawnVel = Vector2.zero;

    // Start is called before the first frame update
    void Start()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb == null){
            Destroy(this);
            return;
        }

        // Scales the length by a random factor in [1 - forceRand, 1 + forceRand] and keeps the
        // direction; for example, length 4 with forceRand 0.25 ends between 3 and 5.
        spawnVel = spawnVel.normalized*(spawnVel.magnitude + spawnVel.magnitude*Random.Range(-forceRand, forceRand));

        // 180 = 360/2, we can't technically get the precise half rotation, so we do this
        spawnVel = spawnVel.RotateBy(180f*Random.Range(-dirRand, dirRand));

        rb.velocity = spawnVel;
        // Removing the component after one use means the velocity is set only at spawn; without a
        // Rigidbody2D it removes itself and does nothing.
        Destroy(this);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Green rays mark the longest possible velocity and red rays the shortest, both at the
        // ±dirRand*180 rotation limits and drawn at a tenth of the length.
        Gizmos.DrawRay(transform.position, (spawnVel/10f).RotateBy(-dirRand*180f)*(1+forceRand));
        Gizmos.DrawRay(transform.position, (spawnVel/10f).RotateBy(dirRand*180f)*(1+forceRand));

        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, (spawnVel/10f).RotateBy(-dirRand*180f)*(1-forceRand));
        Gizmos.DrawRay(transform.position, (spawnVel/10f).RotateBy(dirRand*180f)*(1-forceRand));
    }
}
