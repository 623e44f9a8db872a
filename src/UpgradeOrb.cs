/*
 * An upgrade collectable whose save key is built from the level name and orbID and looked up in
 * the save file. Orbs already saved there show a ghost and ignore the player. Initialize is
 * guarded by a flag, so Start, ForceInit and LoadOrbState can each call it in any order.
 * Collecting records the start position in the static orbsCollected, plays the effect, destroys
 * the orb and shows a popup. LoadOrbState reapplies a checkpoint's collected state by spawning the
 * ghost.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeOrb : Collectable {
    private bool initialized;
    private bool showGhost;
    private Vector3 startPos;

    public static List<Vector3> orbsCollected = new List<Vector3>();

    public int orbID = 1;
    public string levelName = string.Empty;

    protected override void Initialize() {
        if(!initialized) {
            base.Initialize();
            // The position at start-up is stored and becomes the key in orbsCollected.
            startPos = transform.position;
            // Uses an empty level name when no level manager exists.
            uID = "Upgradium" + (LevelManager.levelManager != null ? LevelManager.levelManager.levelName : string.Empty) + orbID;
            if(LevelManager.levelManager != null) LevelManager.levelManager.AddLevelOrb(this);
            // Example: level "Forest" with orbID 2 gives the key "UpgradiumForest2".
            if(SaveManager.GetBool(uID)) {
                Debug.Log("Gotchu fam! " + uID);
                showGhost = true;
                SpawnGhost();
            }
            initialized = true;
        }
    }

    protected override void HitEffect(Collider2D col) {
        base.HitEffect(col);

        // A ghosted orb, one already in the save file, cannot be collected again.
        if (col == Player.player.GetCol() && !showGhost) {
            Debug.Log("Nabbed " + uID + ". " + UpgradeManager.orbCount + " orbs collected");
            collected = true;
            orbsCollected.Add(startPos);
            // Play Effect
            if(collectEffect != string.Empty && effectTrigger != null) effectTrigger.PlayEffect(collectEffect, null, Vector2.zero, transform.position);
            // Destroy Gameobject
            Destroy(gameObject);
            // Destroy takes effect at the end of the frame, so the popup below is still created.
            MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.Upgradium, string.Empty));
        }
    }

    public void LoadOrbState(bool orbCollected) {
        if(!initialized) Initialize();
        // Either the checkpoint snapshot or this start position in the static list marks the orb
        // as collected.
        if(orbCollected || orbsCollected.Contains(startPos)) {
            collected = true;
            if(!initialized) Initialize();
            SpawnGhost();
        }

    }

    void OnEnable() {
        // Re-enabling an orb that is already in the save file spawns its ghost again.
        if(showGhost)SpawnGhost();
    }

    void SpawnGhost() {
        Debug.Log(levelName);
        // Hides the first child MeshRenderer's object, searching inactive children too.
        if(gameObject.GetComponentInChildren<MeshRenderer>(true)) {
            Debug.Log("Hello");
            gameObject.GetComponentInChildren<MeshRenderer>(true).gameObject.SetActive(false);
        }
        // Outside the Arcade level the ghost is placed as a child of the orb.
        if(levelName != "Arcade") {
            Instantiate(Resources.Load<GameObject>("Prefabs/Upgradium Collected"), transform);
        } else {
            // In Arcade the orb itself is switched off and the ghost goes under the root object,
            // placed at the local position of the child named "WP (2)", or at zero if that child
            // is absent.
            gameObject.SetActive(false);
            gameObject.GetComponent<Collider2D>().enabled = false;
            Debug.Log(transform.root.name);
            GameObject ghost = Instantiate(Resources.Load<GameObject>("Prefabs/Upgradium Collected"), transform.root);
            Vector3 pos = Vector3.zero;
            foreach(Transform T in transform.root) {
                if(T.name == "WP (2)") {
                    Debug.Log("Ding");
                    pos = T.localPosition;
                    break;
                }
            }
            // A name containing "1" shifts the ghost 0.5 right, any other name 0.5 left; it also
            // moves 0.5 down and is scaled to 1.5.
            pos.x += (name.Contains("1") ? .5f : -.5f);
            pos.y -= .5f;
            ghost.transform.localPosition = pos;
            ghost.transform.localScale = Vector3.one * 1.5f;
        }
    }
}
