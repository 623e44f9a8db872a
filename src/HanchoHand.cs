/*
 * Controls one boss hand whose attack routines are run by animation events after Hancho's
 * SetHandsAttack moves its animator into an attack state. It fires aimed shots, throws a fan of
 * projectiles with one balloon, holds and throws a bouncy ball, and grabs and throws the player.
 * While trackPlayer is set, Update rotates the spine object toward the player, steering Shoot.
 */
using UnityEngine;

public class HanchoHand : MonoBehaviour
{
    public SpineController spineCon;

    #region Variables

    [Header("Prefabs")]
    public GameObject fingerGunProjectile;
    public GameObject chuckStuffProjectile;
    public GameObject bouncyBall;
    public GameObject balloon;

    public float chuckStuffProjectileForce;
    public float angleBetweenShots;

    [Header("Bouncy Ball variable")]
    public Vector2 bouncyBallThrow;

    [Header("Gun Variables")]
    public bool trackPlayer;
    public bool isOnRight;

    [Header("Grab Variables")]
    public FollowObject grabFollow;
    public  bool grabbing;





    private Animator anim;
    
    private bool reachedPoint;
    private int direction;

    [Header("Attack control variables")]
    public float attackBlendTime = 1f;
    public int chuckStuffSpawnAmount = 8;
    public int grabDamage = 5;
    public float grabStun = 5f;
    public float grabHitstop = 0.5f;
    public Vector2 grabLaunch = Vector2.one;

    FollowObject ballFollower;

    Vector2 currDir;
    float currentAngleOffsetAmount;

    Spawner spawner;
    Hurtbox hurtbox;
    PhysObject phys;
    bool stunned;

    #endregion

    #region MonoBehaviour built-ins

    private void Start()
    {
        anim = GetComponent<Animator>();
        
        direction = (int)Mathf.Sign(transform.localScale.x);
        spawner = GetComponent<Spawner>();
        phys = GetComponent<PhysObject>();
        hurtbox = GetComponent<Hurtbox>();
        // Replaces any inspector value with the FollowObject on this hand; Grab checks this
        // component's enabled flag on both bottom hands.
        grabFollow = GetComponent<FollowObject>();
    }

    private void Update()
    {
        TrackPlayer();
    }

    #endregion

    #region Animation functions
    public void SetAnimation(string newAnim)
    {
        Debug.Log(this.name + " going to " + newAnim);
        spineCon.SetAnimation(newAnim);
    }

    /// <summary>
    /// Explode starts at once while other attacks cross-fade over attackBlendTime, which CrossFade
    /// treats as normalized time; clearing grabConnected keeps an earlier grab trigger from firing
    /// in the new state.
    /// </summary>
    public void SetAttack(string attack)
    {

        //attack state from hand

        if (attack != "Explode")
        {
            anim.CrossFade(attack, attackBlendTime);
        }
        else
            anim.Play(attack);

        anim.ResetTrigger("grabConnected");
      
    }

    #endregion

    #region References

    private void TrackPlayer()
    {
        if (trackPlayer)
        {
            // Aims at a point one unit below the player; the angle is negated and, for right-side
            // hands, shifted by 180 degrees, since those shots fire along the spine's negative
            // right axis.
            spineCon.transform.rotation = Quaternion.Euler(Vector3.forward *
                (-Tools.Angle(Vector2.right, Player.player.transform.position - Vector3.up - transform.position) - (isOnRight? 180f : 0f)));
             
        }
    }

    #endregion

    #region Still Hand Functions

    /// <summary>
    /// Used by animator to spawn a finger gun projectile
    /// </summary>
    public void Shoot()
    {
        // Spawns one unit along the spine's up axis; right-side hands fire along the spine's left
        // so both sides shoot along the aimed line.
        GameObject go = Instantiate(fingerGunProjectile, transform.position + spineCon.transform.up, Quaternion.identity);
        HanchoProjectileBehaviour hpb = go.GetComponent<HanchoProjectileBehaviour>();
        hpb.SetDirection(spineCon.transform.right * (isOnRight ? -1f: 1f));
        hpb.SetSpeed(Hancho.instance.projectileSpeed);
    }

    /// <summary>
    /// Used by animator to untrigger the rotate agnle to player
    /// </summary>
    public void ResetAim()
    {
        spineCon.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Chuck stuff hand attack
    /// </summary>
    public void ChuckStuff()
    {
        //direction is up
        currDir = Vector3.up;

        // The integer upper bound is exclusive, so with 8 shots this picks 1 to 7: one later shot
        // becomes the balloon, never the first, straight-up shot.
        int randomNum = Random.RandomRange(1, chuckStuffSpawnAmount);
        // Shots fan out from straight up, each turned by angleBetweenShots with a sign set by
        // which side of Hancho the hand is on; 8 shots at 20 degrees span 0 to 140 degrees.
        for (int i = 0; i < chuckStuffSpawnAmount; i++)
        {
            Debug.DrawRay(transform.position, currDir, Color.yellow, 5f);
            

            // Shoot
            GameObject go;
            if (randomNum == i)
            {
                go = SpawnChuckStuffProjectile(currDir, chuckStuffProjectileForce, balloon);
            }
            else
            {
                go = SpawnChuckStuffProjectile(currDir, chuckStuffProjectileForce);
            }

            // Rotate the directions
            currDir = Tools.RotateBy(currDir, angleBetweenShots * Mathf.Sign(transform.position.x - Hancho.instance.transform.position.x));
            
        }

    }

    private GameObject SpawnChuckStuffProjectile(Vector2 direction, float force, GameObject balloon = null)
    {
        Rigidbody2D go;
        // The parameter shadows the balloon field; without it the regular prefab is used. Either
        // prefab needs a Rigidbody2D.
        if (balloon == null)
        {
            go = Instantiate(chuckStuffProjectile, transform.position, Quaternion.identity).GetComponent<Rigidbody2D>();
        }
        else
        {
            go = Instantiate(balloon, transform.position, Quaternion.identity).GetComponent<Rigidbody2D>();
        }

        go.bodyType = RigidbodyType2D.Dynamic;
        go.velocity = direction * force;

        return go.gameObject;
    }

    #endregion


    #region Ball Functions

    /// <summary>
    /// spawn ball
    /// </summary>
    public void SpawnBall()
    {
        // Only one ball is held at a time; it follows the hand with its collider off until
        // ThrowBall.
        if (ballFollower == null)
        {
            GameObject go = Instantiate(bouncyBall, transform.position, Quaternion.identity);
            ballFollower = go.GetComponent<FollowObject>();
            ballFollower.target = gameObject;
           
            go.GetComponent<Collider2D>().enabled = false;

        }
    }

    public void ThrowBall()
    {
        if (ballFollower != null)
        {
            // Stops following, turns collision back on and launches with the fixed bouncyBallThrow
            // velocity.
            ballFollower.enabled = false;
            ballFollower.gameObject.GetComponent<Collider2D>().enabled = true;
            ballFollower.physObject.GetRB().velocity = bouncyBallThrow;
        }
    }

    #endregion

    #region Grab And Summon

    public void Grab()
    {
        // Skipped while either bottom hand's follower is enabled; otherwise the player is stunned
        // for grabStun and the animator moves on via grabConnected.
        if (!Hancho.instance.bottomLeftHand.grabFollow.enabled && !Hancho.instance.bottomRightHand.grabFollow.enabled)
        {
            Player.player.SetStunned(grabStun);
            anim.SetTrigger("grabConnected");
        }
    }

    public void ThrowPlayer()
    {
        Player.player.hurtBox.Damage(grabDamage, grabLaunch);
    }




    #endregion


    #region Die

    /// <summary>
    /// Destroy Object
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }

    #endregion

    #region Stunt

    public void EndStun()
    {
        // Ending the stun restores this hand to full health and tells Hancho.
        hurtbox.SetHealth(hurtbox.GetMaxHealth());
        anim.SetBool("stun", false);
        Hancho.instance.EndStun();
        stunned = false;
    }

    #endregion
}
