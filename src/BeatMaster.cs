/*
 * Upgrade that, on physics ticks, adds beatPerSecond beats to the player about once each second.
 */
using UnityEngine;

public class BeatMaster : Upgrade
{
    [Header("Beat Master Options"),]
    public int beatPerSecond = 1;
    private float beatTimer = 1;

    public override void Equip()
    {
    }

    public override void Unequip()
    {

    }

    private void FixedUpdate()
    {
        if (beatTimer <= 0)
        {
            Player.player.AddBeat(beatPerSecond);
            // Adding rather than resetting keeps the overshoot, so -0.02 becomes 0.98.
            beatTimer += 1;
        }
        else
        {
            beatTimer -= Time.deltaTime;
        }
    }
}
