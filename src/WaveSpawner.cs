using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns the current wave's enemies one per spawnInterval, in array order, until the array is used
/// up.
/// </summary>
public class WaveSpawner : MonoBehaviour {
    public float spawnInterval;
    public float objectLifetime = Mathf.Infinity;
    public Vector2 launchForce = new Vector2(0, 0);


    [HideInInspector]
    public EnemySpawnInfo[] enemyInfoArray;

    [HideInInspector]
    public EventWave eventWhoSpawned;
    private EffectTrigger effectTrigger;

    protected float timer;
    protected List<GameObject> spawnedObjects;
    protected int currentObject;
    private WaveInfo currentWave;

    protected void Start() {
        spawnedObjects = new List<GameObject>();
        effectTrigger = GetComponent<EffectTrigger>();
    }

    public void RestartSpawner(WaveInfo w) {
        if(currentWave != w) {
            currentWave = w;
            currentObject = 0;
            // A new wave empties the enemy list; the caller must set enemyInfoArray afterwards,
            // and the same wave passed again changes nothing.
            enemyInfoArray = new EnemySpawnInfo[0];
        }
    }

    void Update() {
        // The timer keeps counting while idle, so the first enemy of a new wave can appear in the
        // very next frame.
        timer += Time.deltaTime;

        // remove gameobjects from lists if they're null
        spawnedObjects.RemoveAll(x => x == null);

        // Needs at least one enemy, the interval passed and enemies still left; a zero interval
        // spawns one enemy per frame.
        if (enemyInfoArray.Length > 0 && timer > spawnInterval && currentObject < enemyInfoArray.Length) {

            // if there's dialogue intro on spawn for next wave, initiate it so it will activate when a new one is spawned. Initialization is required to automatically play it at next spawn.
            if(currentWave.dialogueXMLFile!=string.Empty) {
                // Loaded before the spawn so the dialogue plays as this enemy appears.
                XMLReader.InitializeDialogueXMLFile(currentWave.dialogueXMLFile);
            }

            GameObject newObj = GameObject.Instantiate(enemyInfoArray[currentObject].enemyHurtbox.gameObject, transform.position, transform.rotation) as GameObject;
            InitializeObject(newObj);

            // give effect on spawn of enemy
            if(effectTrigger!=null) {
                effectTrigger.AnimPlayEffect(enemyInfoArray[currentObject].effectOnSpawn);
            }

            // add enemy hurtbox to list to be defeated list
            if(enemyInfoArray[currentObject].needToBeDefeated) {
                // eventWhoSpawned must be set for waves that contain needToBeDefeated enemies.
                eventWhoSpawned.AddEnemyToList(newObj.GetComponent<Hurtbox>());
            }

            currentObject++;
            timer = 0;
        }
    }

    protected virtual void InitializeObject(GameObject newObject) {
        spawnedObjects.Add(newObject);

        // Infinity means the object is never timed out; other values add a Suicide that lasts that
        // long.
        if (objectLifetime != Mathf.Infinity) {
            Suicide suicide = newObject.AddComponent<Suicide>();
            suicide.lifetime = objectLifetime;
        }
        if (newObject.GetComponent<Rigidbody2D>()) {
            // launchForce is scaled by 1000. Example: (0, 1) adds a force of 1000 upward.
            newObject.GetComponent<Rigidbody2D>().AddForce(launchForce * 1000);
        }
    }

    public virtual bool DidSpawnObject(GameObject suspiciousObject) {
        return spawnedObjects.Contains(suspiciousObject);
    }
}
