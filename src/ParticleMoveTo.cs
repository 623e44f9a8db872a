/*
 * Draws a particle system's particles toward a target point once a delay has passed. Each frame,
 * once the wait counter reaches timeUntilMovement, it reads up to 25 particles and moves them
 * toward the target. Particles that reach the target are ended, and the rest are written back. The
 * target comes from goHere when it is set, otherwise from SetMoveToPosition.
 */
using UnityEngine;

public class ParticleMoveTo : MonoBehaviour
{
    public ParticleSystem ps;
    public float timeUntilMovement;
    public GameObject goHere;
    public bool play;

    bool startChange;
    bool reachedDest;
    float waitTimer;
    Vector3 moveToPosition;
    ParticleSystem.Particle[] changeParticles = new ParticleSystem.Particle[25];

    private void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if(goHere != null)
        {
            moveToPosition = goHere.transform.position;
        }

        // The counter only grows while the system plays, so paused time does not count toward the
        // delay.
        if (waitTimer >= timeUntilMovement)
        {
            int count = ps.GetParticles(changeParticles);

            for (int i = 0; i < count; i++)
            {
                if (startChange == true)
                {
                    changeParticles[i].angularVelocity = 0;
                    changeParticles[i].velocity = Vector3.zero;
                }

                // The step is 0.4 units per frame and the result gets z = 0, so a particle 1 unit
                // away lands on the target on the third frame.
                changeParticles[i].position = Vector2.MoveTowards(changeParticles[i].position,
                    moveToPosition, 0.4f);

                if ((new Vector2(changeParticles[i].position.x,
                    changeParticles[i].position.y) == new Vector2
                    (moveToPosition.x, moveToPosition.y)))
                {
                    if(reachedDest == false)
                    {
                        reachedDest = true;
                    }
                    // Zero lifetime makes the system drop the particle once it is written back.
                    changeParticles[i].remainingLifetime = 0f;
                }
            }

            startChange = false;
            // GetParticles fills a copy, so edits take effect only through this call.
            ps.SetParticles(changeParticles, count);
        }
        else
        {
            if (ps.isPlaying)
            {
                waitTimer += Time.deltaTime;
            }
        }
    }

    public void SetMoveToPosition(Vector3 pos)
    {
        moveToPosition = pos;
    }

    public bool GetReachedPos()
    {
        return reachedDest;
    }
}
