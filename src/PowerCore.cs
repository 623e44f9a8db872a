/*
 * Pins a physics object in place while it sits in a receiver, and frees it again when the player's
 * hook targets it, switching that receiver off.
 */
using UnityEngine;

public class PowerCore : PhysObject
{
    private float gravityScale;

    private PowerCoreReceiver slottedReceiver;
    private SpriteRenderer spriteRenderer;

    public Color[] stateColors = new Color[3];

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Player.player.GetHookTar() == this)
        {
            EnableMovement();

            // Clearing the reference after Deactivate means the receiver is switched off only once
            // per grab, not on every frame.
            if (slottedReceiver != null)
            {
                slottedReceiver.Deactivate();
                slottedReceiver = null;
            }
        }
    }

    public void DisableMovement()
    {
        // Holds a zero velocity with an infinite duration, so the core stays put until
        // EnableMovement ends the hold.
        HoldVel(Vector2.zero, float.PositiveInfinity, false, true, true);
    }

    public void EnableMovement()
    {
        EndHoldVel(false);
    }

    public void SetNewReceiver(PowerCoreReceiver pwrCoreReceiver)
    {
        slottedReceiver = pwrCoreReceiver;
    }
}
