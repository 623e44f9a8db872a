/*
 * Keeps level progress in static state that survives scene loads. A save marks a checkpoint and
 * its deactivatePoints as touched, records the checkpoint ID and scene, and snapshots every
 * registered CheckpointTrackable into latestObjects by ID. After a scene load, OnLevelWasLoaded
 * either moves the player to the saved checkpoint, when the same level was reloaded, or resets the
 * checkpoint state. Load then writes the snapshots back into matching trackables. Spawn points and
 * the justRespawned handshake handle respawns, and loading the hub world clears all saved state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One snapshot per tracked object; a healthInfo of 0 makes Load deactivate the hurtbox's object
/// instead of setting its health.
/// </summary>
[System.Serializable]
public class CheckpointInfo {
    public string ID;
    public int healthInfo;
    public Vector3 position;
    public bool waveStatus;
    public bool triggerStatus;
    public bool platformStopped;
    public bool orbCollected;
}

public class CheckpointManager : MonoBehaviour {

    /// <summary>
    /// Keyed by trackable ID and static, so it survives scene loads; only ClearEverything empties
    /// it.
    /// </summary>
    private static Dictionary<string, CheckpointInfo> latestObjects = new Dictionary<string, CheckpointInfo>();

    /// <summary>
    /// Holds the trackables registered in the current scene and is emptied on each level load; the
    /// ID list below keeps growing until ClearEverything.
    /// </summary>
    private static List<CheckpointTrackable> activeObjectsInstances = new List<CheckpointTrackable>();
    private static List<string> activeObjectsIDS = new List<string>();

    private static List<string> playedCutscenesIDS = new List<string>();

    public static bool recordingPlayerPos;
    public static string latestCheckpointID;
    public static string levelName;

    private static CheckpointManager privInstance;
    private static string previousLoadedScene;

    public List<Checkpoint> touchedPoints = new List<Checkpoint>();

    private SpawnPoint latestSpawnPoint;
    private static Room lastRegisteredRoom;

    /// <summary>
    /// Handshake: RespawnPlayer sets justRespawned, the first CheckRespawned call that sees it sets
    /// clearRespawned, and the next Update clears both, so callers see true from the respawn until
    /// that Update.
    /// </summary>
    private static bool justRespawned;
    private static bool clearRespawned;
    private const string LOADING_SCENE = "Loading";
    private const string HUB_WORLD = "HubWorld";
    /// <summary>
    /// Lazily creates a GameObject holding this component and marks it to persist across scene
    /// loads, so later accesses return the same manager.
    /// </summary>
    public static CheckpointManager Instance {
        get {
            if(privInstance == null) {
                privInstance = new GameObject().AddComponent<CheckpointManager>();
                privInstance.name = "CheckpointManager";
                DontDestroyOnLoad(privInstance);
            }
            return privInstance;
        }
    }

    public bool CheckCutsceneActivation(string custsceneID) {
        // True only for IDs that SaveCutscene has recorded since the last ClearEverything.
        if (playedCutscenesIDS.Contains(custsceneID)) return true;
        return false;
    }

    // Start is called before the first frame update
    void Start() {
        previousLoadedScene = SceneManager.GetActiveScene().name;
    }

    private void Update() {
        if (justRespawned && clearRespawned) {
            Debug.Log("Clear Respawned: " + Time.frameCount);
            justRespawned = false;
            clearRespawned = false;
        }
    }

    public void AddInstances(CheckpointTrackable obj) {
        // Repeat registrations from the trackable's getters and Start are ignored here.
        if(!activeObjectsInstances.Contains(obj)) {
            activeObjectsInstances.Add(obj);
            if(!activeObjectsIDS.Contains(obj.ID)) activeObjectsIDS.Add(obj.ID);
        }
    }

    public void SaveCutscene(string name) {
        if (!playedCutscenesIDS.Contains(name)) {
            playedCutscenesIDS.Add(name);
        }
    }

    public void Save(string ID = "", string sceneName = "", Checkpoint checkpoint = null) {
        // A checkpoint that is already touched returns before anything is saved. Null is never
        // added to the list, so a save without a checkpoint always goes on to the snapshot.
        if(touchedPoints.Contains(checkpoint)) return;
        if(checkpoint != null) {
            touchedPoints.Add(checkpoint);
            checkpoint.CallCBs();
            checkpoint.DeactivateCheckPoint();
            // Linked points are greyed out and marked as touched, so entering them later does not
            // trigger another save.
            for(int i = 0; i < checkpoint.deactivatePoints.Length; i++) {
                if(!touchedPoints.Contains(checkpoint.deactivatePoints[i]) && checkpoint.deactivatePoints[i] != null) {
                    checkpoint.deactivatePoints[i].DeactivateCheckPoint();
                    touchedPoints.Add(checkpoint.deactivatePoints[i]);
                }
            }
        }

        // Empty arguments, and the Loading scene, leave the last recorded checkpoint and level
        // unchanged.
        if(ID != string.Empty && sceneName != string.Empty && sceneName != LOADING_SCENE) {
            latestCheckpointID = ID;
            levelName = sceneName;
        }

        // Creates an entry the first time an ID is seen, then overwrites it on each save; entries
        // for objects no longer registered keep their last values.
        for(int i = 0; i < activeObjectsInstances.Count; i++) {
            if(!latestObjects.ContainsKey(activeObjectsInstances[i].ID)) latestObjects.Add(activeObjectsInstances[i].ID, new CheckpointInfo());
            
            // An object without a hurtbox is stored with 0 health.
            if(activeObjectsInstances[i].hurtBox != null) latestObjects[activeObjectsInstances[i].ID].healthInfo = activeObjectsInstances[i].hurtBox.GetHealth();
            else if(activeObjectsInstances[i] != null) latestObjects[activeObjectsInstances[i].ID].healthInfo = 0;

            if(activeObjectsInstances[i].trigger != null) latestObjects[activeObjectsInstances[i].ID].triggerStatus = activeObjectsInstances[i].trigger.IsActive();
            if(activeObjectsInstances[i].eventVar != null) latestObjects[activeObjectsInstances[i].ID].waveStatus = activeObjectsInstances[i].eventVar.HasFinished();
            if(activeObjectsInstances[i].platform != null) latestObjects[activeObjectsInstances[i].ID].platformStopped = activeObjectsInstances[i].platform.HasFinished();
            if(activeObjectsInstances[i].urpgradeOrb != null) latestObjects[activeObjectsInstances[i].ID].orbCollected = activeObjectsInstances[i].urpgradeOrb.GetCollected();
            // Delete the instance if it no longer exists
            if(activeObjectsInstances[i] == null) {
                // Stepping the index back after the removal keeps the next element from being
                // skipped.
                activeObjectsInstances.RemoveAt(i);
                i--;
            }
            else latestObjects[activeObjectsInstances[i].ID].position = activeObjectsInstances[i].transform.position;
        }
        Debug.Log("Game saved"); 
    }

    public void Load() {
        // Only trackables found in the loaded scene with a saved entry are restored; the others
        // keep their scene defaults.
        CheckpointTrackable[] objs = FindObjectsOfType<CheckpointTrackable>();

        for(int i = 0; i < objs.Length; i++) {
            if(latestObjects.ContainsKey(objs[i].ID)) {
                if(objs[i].hurtBox != null) {
                    // Zero health means the object was dead at save time, so it is hidden rather
                    // than revived.
                    if(latestObjects[objs[i].ID].healthInfo != 0) objs[i].hurtBox.SetHealth(latestObjects[objs[i].ID].healthInfo);
                    else objs[i].hurtBox.gameObject.SetActive(false);
                }
                if(objs[i].trigger != null) objs[i].trigger.SetActiveAtStart(latestObjects[objs[i].ID].triggerStatus);
                if(objs[i].eventVar != null) objs[i].eventVar.LoadProperties(latestObjects[objs[i].ID].waveStatus);
                if(objs[i].platform != null) objs[i].platform.LoadPlatformInfo(latestObjects[objs[i].ID].platformStopped);
                if(objs[i].urpgradeOrb != null) objs[i].urpgradeOrb.LoadOrbState(latestObjects[objs[i].ID].orbCollected);

                // The position is restored after the component states.
                objs[i].transform.position = latestObjects[objs[i].ID].position;
            }
        }
    }

    /// <summary>
    /// Order matters: the hub check may wipe everything, and the instance list is cleared so the
    /// new scene's trackables register afresh before Load runs.
    /// </summary>
    public void OnLevelWasLoaded() {
        if (SceneManager.GetActiveScene().name == HUB_WORLD) ClearEverything();

        latestSpawnPoint = null;

        activeObjectsInstances.Clear();
        // A match means the level of the last checkpoint was loaded again. For example, a save in
        // "A" followed by A → Loading → A matches, because the Loading scene is never stored as
        // previousLoadedScene.
        if(levelName == previousLoadedScene) {
            Checkpoint[] cps = FindObjectsOfType<Checkpoint>();
            for(int i = 0; i < cps.Length; i++) {
                if(cps[i].ID == latestCheckpointID) {
                    // The player takes the checkpoint's x and y but keeps their own z.
                    Player.player.transform.position = new Vector3(cps[i].transform.position.x, cps[i].transform.position.y, Player.player.transform.position.z);
                    Debug.Log("Respawn at " + Player.player.transform.position);
                }
            }
            for(int i = 0; i < touchedPoints.Count; i++) {
                if(touchedPoints[i] != null) touchedPoints[i].DeactivateCheckPoint();
            }
        }
        else {
            latestCheckpointID = string.Empty;
            Checkpoint.currentCheckpoint = null;
            touchedPoints.Clear();
        }


        Load();

        // Records the last scene other than Loading for the next comparison.
        if (SceneManager.GetActiveScene().name != LOADING_SCENE) previousLoadedScene = SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Swaps the list entry only; the new instance's ID is not added to the ID list.
    /// </summary>
    public void SwapTrackables(CheckpointTrackable oldInstnace, CheckpointTrackable newInstance) {
        activeObjectsInstances.Remove(oldInstnace);
        activeObjectsInstances.Add(newInstance);
    }

    // Since theres the possibility for platforms and cutscenes to have different positions in the same level, the ID needs to concatonate the x and y pos
    public static string GenerateID(string name, Transform t) {
        // Example: name "Door" at (3, -1.5) gives "Door3-1.5"; same-named objects at the same
        // position share one key.
        return name + t.position.x + t.position.y;
    }

    public static string GenerateCutsceneID(string name, Transform t, CutsceneEvent ce) {
        // Example: "Cut" at (2, 0) with activator "Gate" and 3 control points gives "Cut20Gate3";
        // no activator gives "none" in its place.
        string namePos = t.position.x.ToString() + t.position.y.ToString(); // Positional elements to determine uniqueness
        string ctrlPoint = ce.activator == null? "none" : ce.activator.name;
        string controlPoints = ce.controlPoints.Length.ToString();          // Custscene Event data to determine uniqueness
        return name + namePos + ctrlPoint + controlPoints;
    }

    public void RespawnPlayer() {
        if (latestSpawnPoint != null) {
            if(CameraMovement.main != null) CameraMovement.main.OverwriteRoom(lastRegisteredRoom);
            
            // Puts the player 1 unit above the bottom of the spawn collider: centre y 5 with
            // extents.y 2 gives y 4, one above the bottom at 3.
            Vector3 spawnPoint = latestSpawnPoint.col.bounds.center - new Vector3(0f, latestSpawnPoint.col.bounds.extents.y - 1f);
            spawnPoint.z = Player.player.transform.position.z;
            Player.player.transform.position = spawnPoint;

            // The camera is first switched to the registered room and refocused after the
            // teleport.
            if (CameraMovement.main != null) CameraMovement.main.FocusOnPlayer(true, lastRegisteredRoom);
            justRespawned = true;
        }
    }

    public static bool CheckRespawned() {
        if (justRespawned) {
            Debug.Log("CheckRespawned: " + Time.frameCount);
            clearRespawned = true;
        }
        return justRespawned;
    }

    public void UpdateSpawnPoint(SpawnPoint sp) {
        // The spawn point's own room is preferred; otherwise the camera's current room is
        // recorded.
        if (sp.spawnRoom != null) lastRegisteredRoom = sp.spawnRoom;
        else if(Camera.main.GetComponent<CameraMovement>() != null) lastRegisteredRoom = Camera.main.GetComponent<CameraMovement>().GetCurrentRoom();
        latestSpawnPoint = sp;
    }

    /// <summary>
    /// Clears the object, cutscene and touched-point data but leaves latestCheckpointID and
    /// levelName set.
    /// </summary>
    public void ClearEverything() {
        latestObjects.Clear();

        activeObjectsInstances.Clear();
        activeObjectsIDS.Clear();

        playedCutscenesIDS.Clear();

        touchedPoints.Clear();
    }
}
