using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of permanent upgrades that the level end announces and the upgrade menu shows.
/// </summary>
public class UpgradePermanentsHolder : MonoBehaviour
{
    public static UpgradePermanentsHolder instance;

    public List<PermanentUpgradeInfo> upgrades = new List<PermanentUpgradeInfo>();

    void Awake()
    {
        instance = this;
    }
}
