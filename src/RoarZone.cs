/*
 * A trigger zone for the Titanus roar. While enabled, it pushes the player in the boss's facing
 * direction and sets off any bomb inside. Enabling it stuns the player, resets the hook and, after
 * a short countdown, disables the player component until the zone is disabled.
 */
using UnityEngine;

public class RoarZone : MonoBehaviour
{

    public float maxVelocity = 10f;
    Titanus titanus;
    float forcePush = 0;
    bool disablePlayer = false;
    const float deactivatePlayerTime = 0.1f;
    float deactivatePlayerCountdown;
    void Start()
    {
        titanus = FindObjectOfType<Titanus>();
    }

    // Update is called once per frame
    void Update()
    {
        if (disablePlayer)
        {
           // Checked before decrementing, so the player is switched off on the first frame after
           // the countdown drops below zero.
           if(deactivatePlayerCountdown < 0)
            {
                disablePlayer = false;
                Player.player.enabled = false;
            }
            deactivatePlayerCountdown -= Time.deltaTime;
        }

    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            int direction = titanus.GetFacingRight() ? 1 : -1;
            // forcePush is added to x velocity on each stay callback, clamped to ±maxVelocity; y
            // is kept.
            Player.player.SetVel(new Vector2(Mathf.Clamp(Player.player.GetRB().velocity.x + forcePush * direction, -maxVelocity, maxVelocity), Player.player.GetRB().velocity.y));
        }
        else
        {
            TitanusBomb bomb = other.GetComponent<TitanusBomb>();
            if (bomb != null)
            {
                // Zeroing explosionDelay before dealing 1000 damage lets the bomb go off with no
                // wait.
                bomb.explosionDelay = 0;
                bomb.GetComponent<Hurtbox>().Damage(1000, Vector2.zero, 0);
            }
        }
    }

    private void OnEnable()
    {
        forcePush = 3f;
        Player.player.ResetAnimatorDefaultValues();
        Player.player.SetStunned(0.2f);
        Player.player.GetHook().ResetHook();
        deactivatePlayerCountdown = deactivatePlayerTime;
        disablePlayer = true;
    }

    private void OnDisable()
    {
        Player.player.enabled = true;
    }
}
