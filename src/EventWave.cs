using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Wave event: once started (by its activator Trigger or StartEvent from a callback) it feeds its
/// waves to the WaveSpawner one after another. A wave ends when all of its needToBeDefeated enemies
/// have spawned and are dead; after the last one the event is finished and onFinish runs.
/// </summary>
public class EventWave : MonoBehaviour {
    public WaveSpawner spawner;
    public WaveInfo[] waves = new WaveInfo[0];
    public Trigger activator;
    public float timeBetweenWaves;
    public bool showWaveCounter = true;
    public UnityEvent onFinish;

    private List<Hurtbox> enemiesToDefeat = new List<Hurtbox>();
    private int currentWave = -1;
    private int toRegister;
    private float waveTimer;
    private bool started;
    private bool finished;
    private MenuPopUp waveCounter;

    void Start() {
        if (spawner == null) spawner = GetComponent<WaveSpawner>();
    }

    void Update() {
        if (!started && activator != null && activator.ActivatedOnce()) StartEvent();
        if (!started || finished) return;

        // Destroyed enemies compare equal to null; ones kept by dontDestroyOnDeath sit at 0 health.
        enemiesToDefeat.RemoveAll(h => h == null || h.GetHealth() <= 0);
        if (toRegister > 0 || enemiesToDefeat.Count > 0) {
            waveTimer = timeBetweenWaves;
            return;
        }
        waveTimer -= Time.deltaTime;
        if (waveTimer <= 0) NextWave();
    }

    public void StartEvent() {
        if (started || finished) return;
        started = true;
        if (showWaveCounter && MenuPopUpHandler.instance != null)
            waveCounter = MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.MonsterCloset, waves.Length));
        NextWave();
    }

    void NextWave() {
        currentWave++;
        if (currentWave >= waves.Length) {
            Finish();
            return;
        }
        WaveInfo w = waves[currentWave];
        toRegister = 0;
        for (int i = 0; i < w.enemies.Length; i++)
            if (w.enemies[i].needToBeDefeated) toRegister++;

        spawner.eventWhoSpawned = this;
        // RestartSpawner empties the array, so the wave's enemies are given after it.
        spawner.RestartSpawner(w);
        spawner.enemyInfoArray = w.enemies;
        if (waveCounter != null) waveCounter.UpdateCurrentWave(currentWave + 1);
    }

    void Finish() {
        finished = true;
        if (waveCounter != null) waveCounter.DismissPopup();
        waveCounter = null;
        if (onFinish != null) onFinish.Invoke();
    }

    public void AddEnemyToList(Hurtbox enemy) {
        toRegister--;
        if (enemy != null) enemiesToDefeat.Add(enemy);
    }

    public bool HasFinished() {
        return finished;
    }

    /// <summary>
    /// Checkpoint restore: a finished event stays finished and never spawns again; otherwise it
    /// waits to be started anew.
    /// </summary>
    public void LoadProperties(bool isFinished) {
        finished = isFinished;
        started = isFinished;
        currentWave = -1;
        toRegister = 0;
        enemiesToDefeat.Clear();
    }
}
