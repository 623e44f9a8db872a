/*
 * Launches waves of bombs that are carried from one spawn position out to a set of points and then
 * dropped. SpawnWave creates one bomb per point, frozen (kinematic, collider off), and queues it
 * with a staggered delay. Each Update, QueueProcessor moves each queued bomb through waiting,
 * sliding toward its point, pausing, and release. Released bombs get physics and collision back
 * and leave the queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class BombWave : MonoBehaviour
{
    public GameObject bomb;
    public GameObject[] waveSpawnPoints;

    [Header ("Wave values")]
    public float bombSpawnDelay = 0.05f;
    public float carryingSpeed = 0.05f;
    public float dropOffWaitingTime = 0.5f;

    public List<BombSpawner> bombQueue = new List<BombSpawner>();

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        QueueProcessor();
    }

    /// <summary>
    /// Each entry is in one phase per frame, chosen by the first branch that matches.
    /// </summary>
    void QueueProcessor()
    {
       for (int i = 0; i < bombQueue.Count; i++)
        {
            if (bombQueue[i].currentBombTimer > 0)
            {
                bombQueue[i].currentBombTimer -= Time.deltaTime;
                bombQueue[i].myBomb.gameObject.SetActive(true);
            }
            else if (bombQueue[i].lerpValue != 1)
            {
                // carryingSpeed is added per frame, not per second, so 0.05 reaches 1 after 20
                // frames; the clamp lets the != 1 test end the slide exactly.
                bombQueue[i].lerpValue += carryingSpeed;
                bombQueue[i].lerpValue = Mathf.Clamp01(bombQueue[i].lerpValue);
                bombQueue[i].myBomb.transform.position = Vector3.Lerp(bombQueue[i].spawnPoint, bombQueue[i].carryLocation, bombQueue[i].lerpValue);
            }
            else if (bombQueue[i].dropOffTimer <= 0)
            {
                if (bombQueue[i].myBomb is TitanusBomb)
                {
                    ((TitanusBomb)bombQueue[i].myBomb).dropped = true;
                }
                bombQueue[i].rigidBody.isKinematic = false;
                bombQueue[i].collider.enabled = true;
                // Stepping i back after removal keeps the entry that shifted into slot i from
                // being skipped.
                bombQueue.RemoveAt(i);
                i--;
            }
            else
            {
                bombQueue[i].dropOffTimer -= Time.deltaTime;
            }
        }
    }
    public void SpawnWave(Vector3 spawnPosition)
    {
        for (int i = 0; i < waveSpawnPoints.Length; i++)
        {
            BombSpawner bomb = new BombSpawner();
            bomb.myBomb = Instantiate(this.bomb.gameObject, spawnPosition, Quaternion.identity).GetComponent<Bomb>();
            bomb.rigidBody = bomb.myBomb.GetComponent<Rigidbody2D>();
            bomb.collider = bomb.myBomb.GetComponent<Collider2D>();
            // Delays grow with the index: with 0.05, bombs wait 0, 0.05, 0.1 s and so on, so they
            // leave one after another.
            bomb.currentBombTimer = bombSpawnDelay * i;
            bomb.dropOffTimer = dropOffWaitingTime;
            bomb.spawnPoint = spawnPosition;
            bomb.carryLocation = waveSpawnPoints[i].transform.position;
            bomb.rigidBody.isKinematic = true;
            bomb.collider.enabled = false;

            bombQueue.Add(bomb);
        }
    }

    public class BombSpawner
    {
        public Bomb myBomb;
        public Rigidbody2D rigidBody;
        public Collider2D collider;
        public float currentBombTimer;
        public float dropOffTimer;
        public Vector3 spawnPoint;
        public Vector3 carryLocation;
        public float lerpValue;

    }

    
    


}
