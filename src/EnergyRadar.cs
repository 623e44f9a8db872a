using UnityEngine;

/// <summary>
/// Widens the beat pickup radius of the BeatSpawner. The spawner applies it at its Awake when it
/// is already active; Equip applies it to a spawner that exists; Unequip restores the radius.
/// </summary>
public class EnergyRadar : Upgrade
{
    public Vector2 collectionRadiusIncrease;

    private Vector2 prevRadiusIncrease;
    private bool applied;

    public void SetPrevRadiusIncrease(Vector2 prev)
    {
        prevRadiusIncrease = prev;
        applied = true;
    }

    public override void Equip()
    {
        if (!applied && BeatSpawner.instance != null)
        {
            SetPrevRadiusIncrease(BeatSpawner.instance.collectRadIncrease);
            BeatSpawner.instance.collectRadIncrease += collectionRadiusIncrease;
        }
    }

    public override void Unequip()
    {
        if (applied && BeatSpawner.instance != null)
        {
            BeatSpawner.instance.collectRadIncrease = prevRadiusIncrease;
        }
        applied = false;
    }
}
