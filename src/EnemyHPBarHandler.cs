/*
 * Keeps a small slider over an enemy, following its world position and showing its health
 * fraction. The spawner sets owner, barOffset and timeUntilDespawn before Start caches the slider
 * and the owner's components. Each frame the bar checks its owner, moves, refreshes its fill and
 * counts toward hiding itself, in that order. Reset shows it again with a fresh countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHPBarHandler : MonoBehaviour
{
    [HideInInspector]
    public GameObject owner;
    [HideInInspector]
    public Vector3 barOffset;
    [HideInInspector]
    public float timeUntilDespawn;
    private Enemy enemy;
    private Slider hpSlider;
    private float despawnCounter;
    private Hurtbox linkedHurtbox;

    // Start is called before the first frame update
    void Start()
    {
        hpSlider = GetComponent<Slider>();
        enemy = owner.GetComponent<Enemy>();
        linkedHurtbox = owner.GetComponent<Hurtbox>();
    }

    // Update is called once per frame
    void Update()
    {
        CheckIfDead();
        MoveHPBar();
        UpdateHPPercent();
        DeactivateCountdown();
    }

    private void CheckIfDead()
    {
        // A destroyed owner compares equal to null in Unity, so the bar hides itself. The
        // following steps then skip their work because activeInHierarchy is already false.
        if (owner == null)
        {
            Deactivate();
        }
    }

    private void MoveHPBar()
    {
        if (gameObject.activeInHierarchy)
        {
            // The owner's position plus the offset is projected to the screen, then back into the
            // canvas camera's world space.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(owner.transform.position + barOffset);
            transform.position = MenuController.instance.GetCanvasCamera().ScreenToWorldPoint(screenPos);
        }
    }

    private void UpdateHPPercent()
    {
        // Health at or below zero leaves the slider at its last value.
        if (hpSlider != null && gameObject.activeInHierarchy && linkedHurtbox != null && linkedHurtbox.GetHealth() > 0)
        {
            hpSlider.value = (float)linkedHurtbox.GetHealth() / linkedHurtbox.GetMaxHealth();
        }
    }

    private void DeactivateCountdown()
    {
        // A despawn time of 0 (the spawner's default) keeps the bar shown.
        if (timeUntilDespawn > 0 && despawnCounter >= timeUntilDespawn)
        {
            Deactivate();
        }
        else
        {
            despawnCounter += Time.deltaTime;
        }
    }

    /// <summary>
    /// Restarting the counter keeps the bar visible for another full timeUntilDespawn seconds.
    /// </summary>
    public void ResetCountdownTimer()
    {
        despawnCounter = 0f;
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        ResetCountdownTimer();
    }

    public void Reset()
    {
        ResetCountdownTimer();
        gameObject.SetActive(true);
    }
}
