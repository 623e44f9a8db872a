/*
 * Static achievement hooks whose bodies are all empty, so calling them has no effect.
 */
using UnityEngine;

public static class SteamStatHandler {
    public static void Initialize() {
    }

    public static void SetAchievement(string name) {
    }

    public static void ResetAchievements() {
    }
}
