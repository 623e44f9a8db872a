/*
 * Unlocks the "All Skill" achievement when a collider carrying a Player enters this trigger while
 * no upgrades are active.
 */
using UnityEngine;

public class TriggerCheckAllSkill : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D col) {
        if(col.GetComponent<Player>() != null && UpgradeManager.instance.activeUpgrades.Count == 0) {
            AchievementsManager.instance.UnlockAchievement("All Skill");
        }
    }
}
