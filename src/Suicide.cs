/*
 * Destroys its GameObject after a countdown, on a wall hit in the direction of travel, or on a
 * hard enough impact, optionally spawning an object first. Update lowers lifetime by frame time
 * and, when restartIfInteracted is on, refills it while the player grabs or hooks this object's
 * PhysObject. Every destruction path goes through DestroyObject.
 */
using UnityEngine;

public class Suicide : MonoBehaviour
{
    public float lifetime = Mathf.Infinity;
    public bool restartIfInteracted;
    public bool spawnObjectOnSuicide;
    public GameObject objectToSpawnOnSuicide;

    public bool destroyOnVelImpact;
    public float destroyImpactVelocity;

    public bool destroyOnWallHit;
    
    bool grabbed;
    float initialLifetime;
    PhysObject myPhysics;
    Animator myAnimator;
    float prevVelocityMag;

    // Start is called before the first frame update
    void Start()
    {
        // Stores the inspector lifetime as the refill value; with the default Infinity the
        // countdown never reaches zero.
        initialLifetime = lifetime;
        myPhysics = GetComponent<PhysObject>();
        myAnimator = GetComponent<Animator>();

        // Grab detection compares against the PhysObject, so without one the restart feature is
        // turned off.
        if (restartIfInteracted && myPhysics == null)
        {
            restartIfInteracted = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (restartIfInteracted)
        {
            // Any frame in which the player's grab or hook target is this object restores the full
            // lifetime, so the countdown only runs while the object is free.
            grabbed = ((Player.player.GetGrabTar() == myPhysics) || (Player.player.GetHookTar() == myPhysics));

            if (grabbed)
            {
                lifetime = initialLifetime;
            }
            else
            {
                lifetime -= Time.deltaTime;
            }
        }
        else
        {
            lifetime -= Time.deltaTime;
        }

        // The wall hit is tested first; either condition destroys the object in the same frame.
        if (destroyOnWallHit && HitCheck())
        {
            DestroyObject();
        }
        else if (lifetime <= 0)
        {
            DestroyObject();
        }
    }

    bool HitCheck()
    {
        if (myPhysics == null)
        {
            return false;
        }
        RaycastHit2D[] results = new RaycastHit2D[1];

        ContactFilter2D contactFilter = new ContactFilter2D();

        contactFilter.SetLayerMask(1 << LayerMask.NameToLayer("Default"));

        // Casts the collider along the velocity over the distance covered in one frame, against
        // the Default layer only, keeping one hit in the one-element buffer.
        myPhysics.GetCol().Cast(myPhysics.GetRB().velocity.normalized, contactFilter, results, myPhysics.GetRB().velocity.magnitude*Time.deltaTime);

        if (results[0].collider != null)
        {
            // Counts only surfaces being moved into: an angle of 90 degrees or more between normal
            // and velocity means approaching, and Tools.CheckOneWay must also pass.
            if (Vector2.Angle(results[0].normal, myPhysics.GetRB().velocity.normalized) >= 90)
            {
                if (Tools.CheckOneWay(results[0].collider.gameObject, myPhysics.GetRB().velocity))
                {
                    return true;
                }
            }
        }
        return false;
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Impact speed is the collision's relative velocity, and only colliders with a Rigidbody2D
        // count; the logged value is the other body's own speed.
        if (col.gameObject.GetComponent<Rigidbody2D>() && destroyOnVelImpact)
        {
            Debug.Log(col.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude);
            if (col.relativeVelocity.magnitude >= destroyImpactVelocity)
            {
                DestroyObject();
            }
        }
    }

    public void CheckSuicideVelocity()
    {
        if (destroyOnVelImpact)
        {
            Debug.Log(prevVelocityMag);
            if (prevVelocityMag >= destroyImpactVelocity)
            {
                // Lifetime is refilled before destruction when the stored speed reaches
                // destroyImpactVelocity.
                lifetime = initialLifetime;
                DestroyObject();
            }
        }
    }

    public void ResetTimer()
    {
        lifetime = initialLifetime;
    }

    void DestroyObject()
    {
        if (spawnObjectOnSuicide && objectToSpawnOnSuicide != null)
        {
            // The spawned object takes this object's position but keeps its prefab rotation.
            Instantiate(objectToSpawnOnSuicide, transform.position, objectToSpawnOnSuicide.transform.rotation);
        }

        Destroy(gameObject);
    }
}
