/*
 * Upgrade that ties the player's damage multiplier to the combo counter, one tenth per ten hits up
 * to 2.0. Each physics tick it recomputes its tier, and only on a change does it divide out its
 * last share and multiply in the new one.
 */
using UnityEngine;

public class ComboFiend : Upgrade
{
    [Header("Combo Fiend Options"),]
    private float currMultiplier = 1;
    private float lastMultiplier = 1;

    public override void Equip()
    {
    }

    public override void Unequip()
    {
        // Divides out only this perk's applied share, leaving other multipliers intact; the next
        // equip starts from no share.
        Player.player.SetDamageMult(Player.player.GetDamageMult() / lastMultiplier);
        lastMultiplier = 1;
    }

    private void FixedUpdate()
    {
        float comboCheck = Mathf.Min(Player.player.comboCounter, 100);
        comboCheck = Mathf.Floor(comboCheck / 10);
        // Example: combo 47 floors to 4, giving 1.4; combo 230 is capped at 100, giving 2.0.
        comboCheck = 1 + (comboCheck / 10);
        currMultiplier = comboCheck;

        if (currMultiplier != lastMultiplier)
        {
            Player.player.SetDamageMult(Player.player.GetDamageMult() / lastMultiplier);
            Player.player.SetDamageMult(Player.player.GetDamageMult() * currMultiplier);
            Debug.Log("Combo Bonus: x" + comboCheck);
            lastMultiplier = currMultiplier;
        }
    }
}
