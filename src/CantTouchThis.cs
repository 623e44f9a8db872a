/*
 * Upgrade with empty equip and unequip whose Damage override always returns true.
 */
using UnityEngine;

public class CantTouchThis : Upgrade
{
    public override void Equip()
    {
        
    }

    public override void Unequip()
    {

    }

    public override bool Damage()
    {
        return true;
    }
}
