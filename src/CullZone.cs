/*
 * Switches a list of scene objects on while the player stands inside activeBounds and off
 * otherwise; both bounds are in the zone's local space. SearchBounds builds the list from the
 * editor menu, keeping objects inside cullBounds that pass name, layer and hierarchy filters.
 * Awake turns the contents off at once, and each zone then checks on its own staggered frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CullZone : MonoBehaviour {
	public Bounds cullBounds, activeBounds;
	public List<GameObject> contents;
	public int updateRate = 10;
	/// <summary>
	/// A random phase in 0..updateRate-1, so zones sharing an updateRate check on different frames.
	/// </summary>
	private int offset;
	/// <summary>
	/// Starts true so that the DisableContents call in Awake actually runs.
	/// </summary>
	private bool contentsEnabled = true;

	private void Awake() {
		offset = Random.Range(0, updateRate);
		DisableContents();
	}
	 
	private void Update() {
		if (Time.frameCount == 0 || (Time.frameCount + offset) % updateRate == 0) {
			CheckPlayerPos();
		}
	}

	private void CheckPlayerPos() {
		if (CheckActive(Player.player.transform.position)) {
			EnableContents();
		} else {
			DisableContents();
		}
	}

	[ContextMenu("Search Bounds")]
	private void SearchBounds() {
		contents = new List<GameObject>((GameObject[])FindObjectsOfType(typeof(GameObject)));
		Debug.Log("Found " + contents.Count + " objects in scene.");
		for (int i = 0; i < contents.Count; i++) {
			if (!CheckValidObject(contents[i])) {
				// Stepping i back keeps the next entry from being skipped after a removal.
				contents.RemoveAt(i);
				i--;
			} else {
				Debug.DrawRay(contents[i].transform.position, Vector2.up, Color.yellow, 10f);
			}
		}
		Debug.Log("Cull bounds contains " + contents.Count + " objects.");
	}

	[ContextMenu("Enable Contents")]
	private void EnableContents() {
		if (!contentsEnabled) {
			// The coroutine's loop runs inside StartCoroutine before its first yield, so the
			// objects change state this frame.
			StartCoroutine(EnableCoroutine());
			contentsEnabled = true;
		}
	}
	private IEnumerator EnableCoroutine() {
		for (int i = 0; i < contents.Count; i++) {
			if (contents[i] != null) {
				contents[i].SetActive(true);
			} else {
				contents.RemoveAt(i);
				i--;
			}
		}
		yield return null;
	}

	[ContextMenu("Disable Contents")]
	private void DisableContents() {
		if (contentsEnabled) {
			StartCoroutine(DisableCoroutine());
			contentsEnabled = false;
		}
	}
	private IEnumerator DisableCoroutine() {
		for (int i = 0; i < contents.Count; i++) {
			if (contents[i] != null) {
				contents[i].SetActive(false);
			} else {
				contents.RemoveAt(i);
				i--;
			}
		}
		yield return null;
	}

	private bool CheckValidObject(GameObject obj) {
		if (obj.transform.root == transform.root) return false;
		if (!obj.activeSelf) return false;
		if (obj.name.StartsWith("_")) return false;
		if (obj.name.StartsWith("UpgradeOrb")) return false;
		if (obj.name.StartsWith("Checkpoint")) return false;
		if (obj.name.StartsWith("AmbienceManager")) return false;
		if (obj.transform.root.gameObject.name.StartsWith("_")) return false;
		if (obj.layer == LayerMask.NameToLayer("UI")) return false;
		if (obj.layer == LayerMask.NameToLayer("Enemy")) return false;
		if (obj.transform.root.gameObject.layer == LayerMask.NameToLayer("Enemy")) return false;
		if (obj.layer == LayerMask.NameToLayer("Landscape")) return false;
		// A child is dropped while its root is still listed, since toggling the root already
		// covers it.
		if (obj.transform != obj.transform.root && contents.Contains(obj.transform.root.gameObject)) return false;
		if (!CheckCull(obj.transform.position)) return false;
		return true;
	}

	private bool CheckCull(Vector3 pos) {
		// Converts the point to local space first, so the bounds move, rotate and scale with the
		// zone.
		return cullBounds.Contains(transform.InverseTransformPoint(pos));
	}

	private bool CheckActive(Vector3 pos) {
		return activeBounds.Contains(transform.InverseTransformPoint(pos));
	}

	[ContextMenu("Clear Contents")]
	private void ClearContents() {
		contents = new List<GameObject>();
	}
}
