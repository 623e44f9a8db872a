/*
 * Enemy that, while `decoyReady` is set, turns the first incoming hit into a decoy: the damage is
 * refused, the HP bar is hidden and the slice animation plays. `Lunge` holds a set velocity for a
 * given time. States update only within ten seconds of last being on camera.
 */
using UnityEngine;

public class Ninja : Enemy
{
    [Header("Ninja Options")]
    public bool decoyReady;
    public Vector2 lungeVel = Vector2.zero;

    // Start is called before the first frame update
    void Start()
    {
        Initialize();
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
            UpdateStates();
        }

        UpdateStunThreshold();

    }

    public override bool CanDamage(Hitbox other)
    {
        if (decoyReady)
        {
            // Only the first hit after the flag is set is refused, because DeployDecoy clears the
            // flag.
            DeployDecoy();
            return false;
        }
        return true;
    }

    public void Lunge(float lungeTime)
    {
        HoldVel(lungeVel, lungeTime, false, false, true);
    }

    void DeployDecoy()
    {
        decoyReady = false;
        hurtBox.DisableHPBar();
        anim.Play("SliceReady");
    }
}
