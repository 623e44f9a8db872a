/// <summary>
/// One enemy of a wave: the prefab (by its root Hurtbox), the spawner effect played as it appears,
/// and whether the wave waits for it to be defeated.
/// </summary>
[System.Serializable]
public class EnemySpawnInfo {
    public Hurtbox enemyHurtbox;
    public string effectOnSpawn = string.Empty;
    public bool needToBeDefeated = true;
}
