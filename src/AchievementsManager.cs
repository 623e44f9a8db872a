/*
 * Keeps an inspector-set list of achievements, reads their unlocked state from SaveManager, and
 * queues newly unlocked ones so they are shown one popup at a time. Achievement.Unlock saves the
 * flag, forwards the name to SteamStatHandler and pushes itself onto the manager's hold list,
 * which Update drains. All name lookups compare lower-cased names and scan the whole array. The
 * static instance must be set in Awake before any Unlock runs, because Unlock reaches the manager
 * through it directly.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Achievement {
    public string name;
    [TextArea(3, 5)]
    public string description;
    public Sprite icon;
    public bool hidden = false;
    /// <summary>
    /// Caches only a true result; while false, GetUnlocked reads the saved flag again on every
    /// call.
    /// </summary>
    bool unlocked = false;

    public bool GetUnlocked() {
        if (unlocked) return unlocked;

        // Uses the same "Achievement " + name key that Unlock writes, so a save made in an earlier
        // session marks it unlocked here.
        if (SaveManager.GetBool("Achievement " + name)) {
            unlocked = true;
        }
        return unlocked;
    }

    /// <summary>
    /// Unlock does not check whether the achievement is already unlocked, so each call queues
    /// another popup; the callers test GetUnlocked first. The show and aID parameters are not read.
    /// </summary>
    public void Unlock(bool show = true, string aID = "") {
        unlocked = true;
        SaveManager.Set("Achievement " + name, unlocked);
        SteamStatHandler.SetAchievement(name);
        AchievementsManager.instance.AddToHoldList(this);
    }
}

public class AchievementsManager : MonoBehaviour {
	public static AchievementsManager instance;

    public Achievement[] achievements;

    System.Collections.Generic.List<Achievement> holdList = new System.Collections.Generic.List<Achievement>();

    void Awake()
	{
		if (instance != null)
		{
			// Destroy(this) removes only this duplicate component, not its GameObject.
			Destroy(this);
			return;
		}
		else {
			instance = this;
            CheckAllAchievements();
        }
	}

    void Update() {
        
        // A queued achievement is shown only while no achievement popup is active, so the queue
        // drains one per popup in unlock order.
        if(holdList.Count>0 && MenuPopUpHandler.instance.GetActivePopupByType(PopupType.Achievement)==null) {
            MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.Achievement, holdList[0]));
            holdList.Remove(holdList[0]);
        }
    }

    /// <summary>
    /// Check if an achievement has been unlocked.
    /// </summary>
    /// <param name="achievementName">The name WITHOUT "_ACH_ID_" or ints.</param>
    public bool CheckAchievementStatus(string achievementName) {
        for (int i = 0; i < achievements.Length; i++) {
            if (achievements[i].name.ToLower() == achievementName.ToLower()) {
                return achievements[i].GetUnlocked();
            }
        }
        return false;
    }

    public void CheckAllAchievements() {
    }

    /// <summary>
    /// Yields a two-second wait after each unlocked achievement it finds and does nothing for
    /// locked ones.
    /// </summary>
    IEnumerator WaitToSendAchievementData() {
        bool complete = false;
        for (int i = 0; i < achievements.Length; i++) {
            complete = achievements[i].GetUnlocked();
            if (complete) {
                yield return new WaitForSeconds(2f);
            }
        }
    }
    
    /// <summary>
    /// Unlock an achievement.
    /// </summary>
    /// <param name="achievementName">Name of achievement WITHOUT "_ACH_ID_" or ints.</param>
    public void UnlockAchievement(string achievementName) {
        for (int i = 0; i < achievements.Length; i++) {
            if (achievements[i].name.ToLower() == achievementName.ToLower() && !achievements[i].GetUnlocked()) {
                achievements[i].Unlock(true, (i + 1).ToString());
            }
        }

        // Fires when every achievement but one is unlocked; with 10 entries, 9 unlocked is enough.
        // When "Top Notch Agent" is in the array, the recursive call unlocks it, the status check
        // then returns true, and the recursion stops.
        if(GetNumUnlocked() >= achievements.Length - 1 && CheckAchievementStatus("Top Notch Agent") == false) {
            UnlockAchievement("Top Notch Agent");
        }
    }

    public Achievement GetAchievementFromName(string acheivementName) {
        for(int i = 0; i < achievements.Length; i++) {
            if(achievements[i].name.ToLower() == acheivementName.ToLower()) {
                return achievements[i];
            }
        }
        return null;
    }

    public Achievement[] GetAllAchievements() {
        return achievements;
    }

    public int GetNumUnlocked() {
        int num = 0;
        for (int i = 0; i < achievements.Length; i++) {
            if (achievements[i].GetUnlocked()) {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// ContextMenu lets this be run from the inspector; it unlocks the first locked achievement in
    /// array order.
    /// </summary>
    [ContextMenu("Unlock Next")]
    public void UnlockNextAchievement() {
        for (int i = 0; i < achievements.Length; i++) {
            if (!achievements[i].GetUnlocked()) {
                achievements[i].Unlock(true, string.Empty);
                break;
            }
        }
    }

    public void AddToHoldList(Achievement newUnlockedAchievement) {
        holdList.Add(newUnlockedAchievement);
    }

    public int GetHoldListCount() {
        return holdList.Count;
    }
}
