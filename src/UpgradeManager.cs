using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent keeper of the player's level, orb count and equipped upgrades. CheckInstance makes it
/// from the "Prefabs/UpgradeManager" prefab, whose upgradePrefabs list holds every upgrade. Orbs
/// are the saved "Upgradium" flags; slots are the saved "UpgradeSlot_"+i indexes into
/// upgradePrefabs (20 = empty). Equipped upgrades are the active objects in activeUpgrades.
/// </summary>
public class UpgradeManager : MonoBehaviour
{
    public const int EmptySlot = 20;

    public static UpgradeManager instance;
    public static int playerLevel;
    public static int orbCount;

    // Orbs needed for each level: levelThresholds[n] reaches level n + 1.
    public int[] levelThresholds = new int[0];
    public int bonusHealthPerLevel;
    public List<GameObject> upgradePrefabs = new List<GameObject>();
    public List<GameObject> activeUpgrades = new List<GameObject>();

    public static void CheckInstance()
    {
        if (instance == null)
        {
            Instantiate(Resources.Load<UpgradeManager>("Prefabs/UpgradeManager"));
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        orbCount = 0;
        foreach (KeyValuePair<string, byte> orb in SaveManager.Search("Upgradium"))
        {
            if (orb.Value != 0)
            {
                orbCount++;
            }
        }
        playerLevel = 0;
        CheckLevel();

        int slots = SaveManager.Search("UpgradeSlot_").Count;
        for (int i = 0; i < slots; i++)
        {
            Upgrade saved = GetSlotUpgrade(i);
            if (saved != null)
            {
                Activate(saved.name);
            }
        }
    }

    public static void GetOrb()
    {
        orbCount++;
        CheckLevel();
    }

    static void CheckLevel()
    {
        while (instance != null && playerLevel < instance.levelThresholds.Length && orbCount >= instance.levelThresholds[playerLevel])
        {
            playerLevel++;
        }
    }

    public static void ResetOrbsAndLevel()
    {
        orbCount = 0;
        playerLevel = 0;
    }

    public static int BonusHealth()
    {
        return instance != null ? playerLevel * instance.bonusHealthPerLevel : 0;
    }

    /// <summary>
    /// The upgrade saved in the slot, or null when it is empty or no slot was ever saved.
    /// </summary>
    public Upgrade GetSlotUpgrade(int slot)
    {
        if (SaveManager.Search("UpgradeSlot_").Count == 0)
        {
            return null;
        }
        int index = SaveManager.GetInt("UpgradeSlot_" + slot);
        return index < upgradePrefabs.Count ? upgradePrefabs[index].GetComponent<Upgrade>() : null;
    }

    public int GetUpgradeIndex(Upgrade upgrade)
    {
        for (int i = 0; i < upgradePrefabs.Count; i++)
        {
            if (upgradePrefabs[i].name == upgrade.name)
            {
                return i;
            }
        }
        return EmptySlot;
    }

    public void EquipAll()
    {
        foreach (GameObject upgrade in activeUpgrades)
        {
            if (!upgrade.activeSelf)
            {
                upgrade.SetActive(true);
                upgrade.GetComponent<Upgrade>().Equip();
            }
        }
    }

    public void DequipAll()
    {
        foreach (GameObject upgrade in activeUpgrades)
        {
            if (upgrade.activeSelf)
            {
                upgrade.GetComponent<Upgrade>().Unequip();
                upgrade.SetActive(false);
            }
        }
    }

    public void DeactivateAll()
    {
        DequipAll();
        foreach (GameObject upgrade in activeUpgrades)
        {
            Destroy(upgrade);
        }
        activeUpgrades.Clear();
    }

    public void ActivateAndEquip(string upgradeName)
    {
        GameObject upgrade = Activate(upgradeName);
        if (upgrade != null)
        {
            upgrade.SetActive(true);
            upgrade.GetComponent<Upgrade>().Equip();
        }
    }

    /// <summary>
    /// Adds an unequipped copy of the named upgrade prefab, kept under this persistent object.
    /// </summary>
    GameObject Activate(string upgradeName)
    {
        foreach (GameObject prefab in upgradePrefabs)
        {
            if (prefab.name == upgradeName)
            {
                GameObject upgrade = Instantiate(prefab, transform);
                upgrade.name = prefab.name;
                upgrade.SetActive(false);
                activeUpgrades.Add(upgrade);
                return upgrade;
            }
        }
        return null;
    }

    public bool CheckEquipped(string upgradeName)
    {
        foreach (GameObject upgrade in activeUpgrades)
        {
            if (upgrade.activeSelf && upgrade.name == upgradeName)
            {
                return true;
            }
        }
        return false;
    }

    public bool CanDamage(Hitbox other)
    {
        foreach (GameObject upgrade in activeUpgrades)
        {
            if (upgrade.activeSelf && !upgrade.GetComponent<Upgrade>().CanDamage(other))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// False when an equipped upgrade cancels the player's hit reaction.
    /// </summary>
    public bool Damage()
    {
        foreach (GameObject upgrade in activeUpgrades)
        {
            if (upgrade.activeSelf && upgrade.GetComponent<Upgrade>().Damage())
            {
                return false;
            }
        }
        return true;
    }
}
