/*
 * Creates enemy and boss health bars as children of one scene-wide spawner and tracks them for
 * bulk removal; a second spawner destroys itself in Awake. SpawnHPBar fills in the handler's
 * fields before its Start runs. Only one boss bar exists at a time: later boss spawns
 * re-initialize it. ClearAllHealthBars destroys every tracked bar, the boss bar included.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyHPBarSpawner : MonoBehaviour
{
    public static EnemyHPBarSpawner instance;
    public GameObject enemyHealthBarPrefab;
    public GameObject bossHealthBarPrefab;
    public Vector3 bossHealthBarPosition;

    private BossHealthBarHandler currentBossHealthBar;
    private List<GameObject> healthBars = new List<GameObject>();

    void Awake()
    {
        if(instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
    }

    public EnemyHPBarHandler SpawnHPBar(GameObject owner, Vector2 healthBarOffset, int timeUntilDisappear = 0)
    {
        // Callers get null when the owner or prefab is missing and must check for it.
        if(owner == null || enemyHealthBarPrefab == null)
            return null;

        Vector3 offset = new Vector3(healthBarOffset.x, healthBarOffset.y, 0f);
        GameObject newBar = Instantiate(enemyHealthBarPrefab, gameObject.transform);
        newBar.transform.SetParent(gameObject.transform);
        EnemyHPBarHandler newHPHandler = newBar.GetComponent<EnemyHPBarHandler>();
        newHPHandler.owner = owner;
        newHPHandler.barOffset = offset;
        // The default of 0 produces a bar that never hides itself on a timer.
        newHPHandler.timeUntilDespawn = timeUntilDisappear;
        healthBars.Add(newBar);
        return newHPHandler;
    }

    public void SpawnBossHealthBar(Hurtbox bossHurtbox)
    {
        // Unity's null check is also true after ClearAllHealthBars destroyed the bar, so a fresh
        // one is created in that case.
        if(currentBossHealthBar == null)
        {
            Debug.Log("Spawn hella bar");
            GameObject newBar = Instantiate(bossHealthBarPrefab, transform);
            newBar.transform.localPosition = bossHealthBarPosition;
            currentBossHealthBar = newBar.GetComponent<BossHealthBarHandler>();
            healthBars.Add(newBar);
        }

        currentBossHealthBar.Initialize(bossHurtbox);
    }

    public void ClearAllHealthBars()
    {
        for(int i = 0; i < healthBars.Count; i++)
        {
            if(healthBars[i] != null)
            {
                Destroy(healthBars[i]);
            }
        }

        healthBars.Clear();
    }

    public void ClearBossHealthBar()
    {
        // The bar is only animated off screen; it stays in the list and is reused by the next boss
        // spawn.
        if(currentBossHealthBar != null)
        {
            Debug.Log("Clear hella bar");
            currentBossHealthBar.MoveOffScreen();
        }
    }
}
