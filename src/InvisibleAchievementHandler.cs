using UnityEngine;

public static class InvisibleAchievementHandler {
    /// <summary>
    /// Starts true, so the achievement needs SetFalse before CheckAchievement.
    /// </summary>
    public static bool seen = true; // false allows player to get invisible achievement

    public static void SetFalse() {
        seen = false;
    }

    public static void SetTrue() {
        seen = true;
    }

    public static void CheckAchievement() {
        if(seen == false) {
            AchievementsManager.instance.UnlockAchievement("I'm Invisible");
        }
    }
}
