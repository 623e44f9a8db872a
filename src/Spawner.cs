/*
 * Spawns prefabs on a timer. Update adds time only while fewer than maxObjects spawned objects
 * exist. Each time the timer passes spawnInterval, it spawns one object if the spawner is on
 * camera, or spawnWhenOffCamera is set, and the player is within spawnRange. Spawn picks prefabs
 * in order or at random, and InitializeObject tracks each object, sets its lifetime and launches
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spawner : MonoBehaviour {

	public bool spawnWhenOffCamera;
	public bool waitForTrigger;

	public float initialDelay = 0;
	public float spawnInterval;
	public float spawnRange = 10000;

	public GameObject[] spawnPrefabs;
	public bool randomize = false;
	protected float timer = 0;

	/// <summary>
	/// 0 means no limit on live spawned objects.
	/// </summary>
	public int maxObjects = 0;

	public float objectLifetime = Mathf.Infinity;
	public Vector2 launchForce = new Vector2(0f, 0f);

	protected List<GameObject> spawnedObjects;
	protected int currentObject = 0;

	// Use this for initialization
	protected virtual void Start () {
		spawnedObjects = new List<GameObject> ();
		// A negative start delays the first spawn; initialDelay 2 with spawnInterval 3 gives a
		// first spawn after 5 seconds.
		timer = timer - initialDelay;
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		// With waitForTrigger set, Update does nothing, and objects appear only through direct
		// Spawn calls.
		if (!waitForTrigger) {
			if (spawnPrefabs.Length > 0) {
				// The timer pauses at the cap, so no backlog builds up while full.
				if ((maxObjects == 0) || (spawnedObjects.Count < maxObjects))
					timer += Time.deltaTime;
			}
			// Destroyed objects compare equal to null, so removing them frees slots under
			// maxObjects.
			spawnedObjects.RemoveAll (x => x==null);
			if (timer >= spawnInterval) {
				if ((Tools.OnCamera (transform.position) || spawnWhenOffCamera)) {
					if(Tools.QuickDist(transform.position, Player.player.transform.position) <= spawnRange) {
						Spawn ();
					}
				}
				// Subtracting keeps the fractional overrun. A skipped spawn, off camera or out of
				// range, still uses up the interval.
				timer = timer - spawnInterval;
			}
		}
	}

	public void Spawn (Vector2 position = new Vector2()) {
		if (spawnPrefabs.Length > 0) {
			if ((maxObjects == 0) || (spawnedObjects.Count < maxObjects)) {
				if (randomize) {
					currentObject = Random.Range (0, spawnPrefabs.Length);
				}
				GameObject newSpawn = Object.Instantiate (spawnPrefabs [currentObject], transform.position, transform.rotation) as GameObject;
				// A requested position of exactly (0, 0) counts as none and keeps the spawner's
				// position.
				if (position != new Vector2 ()) {
					newSpawn.transform.position = position;
				}
				InitializeObject (newSpawn);

				currentObject = (currentObject + 1) % spawnPrefabs.Length;
			}
		}
	}

	protected virtual void InitializeObject (GameObject newObject) {
		spawnedObjects.Add (newObject);

		// With the default Infinity, no Suicide component is added.
		if (objectLifetime != Mathf.Infinity) {
			Suicide s = newObject.AddComponent<Suicide> ();
			s.lifetime = objectLifetime;
		}

		if (newObject.GetComponent<Rigidbody2D> ()) {
			// The launch force is scaled by 1000, so (0, 2) applies (0, 2000).
			newObject.GetComponent<Rigidbody2D> ().AddForce (launchForce * 1000);
		}
	}

	public virtual bool DidSpawnObject (GameObject suspiciousObject) {
		return (spawnedObjects.Contains (suspiciousObject));
	}
}
