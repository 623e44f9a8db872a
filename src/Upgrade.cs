using UnityEngine;

/// <summary>
/// An equippable upgrade on its prefab. Upgrades whose effect the game checks by name
/// (UpgradeManager.CheckEquipped) carry this base component alone.
/// </summary>
public class Upgrade : MonoBehaviour
{
    public Sprite image;
    public int unlockLevel;

    public virtual void Equip()
    {
    }

    public virtual void Unequip()
    {
    }

    /// <summary>
    /// True cancels the player's reaction to a hit that landed.
    /// </summary>
    public virtual bool Damage()
    {
        return false;
    }

    /// <summary>
    /// False stops a hit from landing on the player.
    /// </summary>
    public virtual bool CanDamage(Hitbox other)
    {
        return true;
    }
}
