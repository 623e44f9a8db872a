/*
 * Persistent singleton that instantiates the beat prefab at requested positions, scaling how many
 * it spawns by dropCountMultiplier. On its first Awake it takes the collection-radius bonus from
 * the first active EnergyRadar upgrade. Callers go through the static SpawnBeat, which does
 * nothing while no instance exists.
 */
using UnityEngine;

public class BeatSpawner : MonoBehaviour {
    
    public static BeatSpawner instance;
    public GameObject beatPrefab;

    [HideInInspector]
    public Vector2 collectRadIncrease = Vector2.zero;

    [HideInInspector]
    public float dropCountMultiplier = 1.0f;

    void Awake()
    {
        if (instance != null)
        {
            // no duplicates
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this);
        }

        if(UpgradeManager.instance != null) {
            for (int i = 0; i < UpgradeManager.instance.activeUpgrades.Count; i++) {
                Upgrade currentUpgrade = UpgradeManager.instance.activeUpgrades[i].GetComponent<Upgrade>();
                if (currentUpgrade != null && currentUpgrade is EnergyRadar) {
                    EnergyRadar er = (EnergyRadar)currentUpgrade;
                    // The radar receives the increase as it stands before its own is added, which
                    // is zero on first Awake; the break means only the first EnergyRadar counts.
                    er.SetPrevRadiusIncrease(collectRadIncrease);
                    collectRadIncrease += er.collectionRadiusIncrease;
                    break;
                }
            }
        }
    }

    void Spawn(Vector2 position, int count = 1) {
        if (beatPrefab == null) {
            return;
        }

        // The count is scaled and rounded: count 2 with multiplier 1.6 gives RoundToInt(3.2) = 3
        // beats, and a multiplier of 0 spawns none.
        for(int i = 0; i < Mathf.RoundToInt((float)count * dropCountMultiplier); i++) {
            GameObject newObj = Instantiate(beatPrefab, position, Quaternion.identity) as GameObject;
        }
    }

    public static void SpawnBeat(Vector2 position, int count = 1) {
        if(instance != null) {
            instance.Spawn(position, count);
        }
    }
}
