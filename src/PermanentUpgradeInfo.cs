using UnityEngine;

/// <summary>
/// A permanent upgrade, given at unlockLevel.
/// </summary>
[System.Serializable]
public class PermanentUpgradeInfo
{
    public string name;
    public Sprite image;
    public int unlockLevel;
}
