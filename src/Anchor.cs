/*
 * A physics object that runs its hitstop or physics step each FixedUpdate and can be tied to a
 * MovementSystem found on a parent. It rewrites a velocity passed in according to its override
 * settings and plays connect and disconnect effects by name.
 */
using UnityEngine;

public class Anchor : PhysObject
{
    [Header("Anchor Settings")]
    public bool overrideXVel;
    public bool useFacingForX = true;
    public float xOverride;
    public bool overrideYVel;
    public float yOverride;

    public MovementSystem zipline;

    public string connectEffect;
    public string disconnectEffect;

    private Animator anim;

    private void Start()
    {
        Initialize();

        if (zipline == null)
        {
            zipline = gameObject.GetComponentInParent<MovementSystem>();
        }

        if (anim == null)
            anim = GetComponent<Animator>();
    }

    void FixedUpdate()
    {
        if (GetHitStop())
            UpdateHitstop();
        else
            PhysUpdates();
    }

    //Gets Overriden velocity
    public Vector2 GetVelOverride(Vector2 playerVel)
    {
        // Every call fires the Bounce trigger, whether or not any override is set.
        if(anim != null)
            anim.SetTrigger("Bounce");

        if (overrideXVel)
        {
            // Mathf.Sign keeps the incoming horizontal direction and returns 1 for 0; for example,
            // xOverride 8 and an x of -3 give -8.
            playerVel.x = xOverride * (useFacingForX ? Mathf.Sign(playerVel.x) : 1);
        }
        if (overrideYVel)
        {
            playerVel.y = yOverride;
        }

        return playerVel;
    }

    //Checks to see if it needs to disconenct (mainly for ziplines)
    public virtual bool CanDisconnect(float disconnectDist)
    {
        bool canDisconnect = true;

        // A run-once zipline lets go only within disconnectDist of its last waypoint; otherwise
        // disconnecting is always allowed.
        if (zipline != null && zipline.runOnce)
        {
            canDisconnect = (Tools.QuickDist(transform.position, zipline.movements[zipline.movements.Length - 1].waypoint.transform.position) <= disconnectDist);
        }

        return canDisconnect;
    }

    //Triggers disconnect effect
    public void CallDisconnectEffect()
    {
        // An empty effect name skips playback.
        if (effectTrigger != null && disconnectEffect != string.Empty)
            effectTrigger.PlayEffect(disconnectEffect);
    }

    //Triggers connect effect
    public void CallConnectEffect()
    {
        if (effectTrigger != null && connectEffect != string.Empty)
            effectTrigger.PlayEffect(connectEffect);
    }
}
