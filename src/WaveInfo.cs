/// <summary>
/// One wave of an EventWave: its enemies in spawn order and an optional dialogue XML loaded
/// before they spawn.
/// </summary>
[System.Serializable]
public class WaveInfo {
    public EnemySpawnInfo[] enemies = new EnemySpawnInfo[0];
    public string dialogueXMLFile = string.Empty;
}
