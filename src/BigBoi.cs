/*
 * Enemy that runs only hitstop while it is active; otherwise it runs physics and, while it was
 * recently on camera, its state logic, a health-ratio animator value and a wall check during a
 * charge. Hitting a wall mid-charge, or taking a hit whose object name contains Explosion,
 * triggers the Dizzy animation.
 */
using UnityEngine;

public class BigBoi : Enemy
{
    [Header("BigBoi Options")]
    public bool charging = false;

    // Start is called before the first frame update
    void Start()
    {
        Initialize();
    }

    void FixedUpdate()
    {
        if (GetHitStop())
        {
            UpdateHitstop();
            return;
        }
        PhysUpdates();
        
        // Being on camera refills the timer to 10 seconds, so states keep updating for about 10
        // seconds after leaving view.
        if (Tools.OnCamera(transform.position))
            offScreenTimer = 10;
        else if (offScreenTimer >= 0)
            offScreenTimer -= Time.deltaTime;

        if (offScreenTimer >= 0)
        {
            UpdateStates();
            BigBoiAnimator();

            if (charging)
                CheckCharge();
        }

        UpdateStunThreshold();
    }

    void BigBoiAnimator()
    {
        anim.SetFloat("HealthRatio", (float)hurtBox.health / hurtBox.GetMaxHealth());
    }

    public override bool CanDamage(Hitbox other)
    {
        if (other.gameObject.name.Contains("Explosion"))
        {
            Debug.Log("Ka-Bomb!");
            anim.SetTrigger("Dizzy");
        }
        return true;        
    }

    void CheckCharge()
    {
        if (CheckWall(FacingMult()))
        {
            Debug.Log("Doof!");
            anim.SetTrigger("Dizzy");
            charging = false;
        }
    }
}
