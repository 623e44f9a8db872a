using UnityEngine;

/// <summary>
/// Zone the player respawns in after a hazard; the player entering it makes it the latest one.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    public Collider2D col;
    public Room spawnRoom;

    private void Awake()
    {
        if (col == null)
            col = GetComponent<Collider2D>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
            CheckpointManager.Instance.UpdateSpawnPoint(this);
    }
}
