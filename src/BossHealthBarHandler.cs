/*
 * Draws a boss health bar from two shader-driven images: a "Current" image showing present health
 * and an "Anim" image that trails behind to show the latest change. Initialize finds both images,
 * gives each its own material, resets both cutoffs to full and slides the bar on screen through
 * the animator. Each frame Update compares the hurtbox's health with the last value it saw. A drop
 * snaps the current image down and lets the trail drain after it; a gain snaps the trail up and
 * lets the current image fill toward it. Initialize must run before Update, which reads
 * bossHurtbox and both images.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHealthBarHandler : MonoBehaviour
{
    public Color baseHealthColor;
    public Color healthDecreaseColor;
    public Color healthIncreaseColor;
    public float timeUntilMovement;

    private Image health;
    private Image anim;
    private Hurtbox bossHurtbox;
    private int prevHealth;
    private int maxHealth;
    private float moveToPerc;
    private float timeUntilMovementTimer;
    private bool removeHealth;
    private bool addHealth;
    private bool movingOffScreen;
    private Animator animator;
    private bool initialized;

    public void Initialize(Hurtbox inHurtBox)
    {
        // The image search and material copies run only once, so a later Initialize for a new boss
        // reuses the same bar and only resets its cutoffs, hurtbox and health.
        if (!initialized)
        {
            animator = GetComponent<Animator>();

            foreach (Image bar in GetComponentsInChildren<Image>(true))
            {
                if (bar.name.Contains("Anim"))
                {
                    anim = bar;
                }
                else if (bar.name.Contains("Current"))
                {
                    health = bar;
                }
            }

            // Each image gets its own material copy, so setting _Color and _CutoffPerc here does
            // not change the shared material asset or other images that use it.
            anim.material = Instantiate(anim.material);
            anim.material.SetColor("_Color", healthDecreaseColor);
            health.material = Instantiate(health.material);
            health.material.SetColor("_Color", baseHealthColor);
            initialized = true;
        }

        health.material.SetFloat("_CutoffPerc", 1f);
        anim.material.SetFloat("_CutoffPerc", 1f);

        bossHurtbox = inHurtBox;
        maxHealth = inHurtBox.GetMaxHealth();
        prevHealth = maxHealth;

        animator.SetBool("On Screen", true);
    }

    private void Update()
    {
        if (prevHealth != bossHurtbox.GetHealth())
        {
            if (prevHealth < bossHurtbox.GetHealth())
            {
                IncreaseHealth(bossHurtbox.GetHealth());
            }
            else
            {
                DecreaseHealth(bossHurtbox.GetHealth());
            }
        }

        if (removeHealth)
        {
            // Exact float equality is reliable here because MoveTowards returns its target exactly
            // once the remaining gap is within the step.
            if (anim.material.GetFloat("_CutoffPerc") == health.material.GetFloat("_CutoffPerc"))
            {
                removeHealth = false;
                timeUntilMovementTimer = 0f;

                // Only a trail that has drained to zero, meaning health reached zero or below,
                // sends the bar off screen.
                if (anim.material.GetFloat("_CutoffPerc") == 0f)
                {
                    MoveOffScreen();
                }
            }
            else if (timeUntilMovementTimer >= timeUntilMovement)
            {
                // The step is per frame, not per second: draining from 1.0 to 0.6 takes 40 frames
                // once the delay has passed.
                anim.material.SetFloat("_CutoffPerc", Mathf.MoveTowards(anim.material.GetFloat("_CutoffPerc"), moveToPerc, 0.01f));
            }
            else
            {
                timeUntilMovementTimer += Time.deltaTime;
            }
        }
        else if (addHealth)
        {
            if (health.material.GetFloat("_CutoffPerc") == anim.material.GetFloat("_CutoffPerc"))
            {
                addHealth = false;
                timeUntilMovementTimer = 0f;
            }
            else if (timeUntilMovementTimer >= timeUntilMovement)
            {
                health.material.SetFloat("_CutoffPerc", Mathf.MoveTowards(health.material.GetFloat("_CutoffPerc"), moveToPerc, 0.01f));
            }
            else
            {
                timeUntilMovementTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Negative health is clamped to 0 so the ratio stays at or above zero. For example, 30 of 120
    /// gives 0.25: the current image jumps to 0.25 while the trail stays where it was.
    /// </summary>
    private void DecreaseHealth(int currentHealth)
    {
        if (currentHealth < 0)
        {
            currentHealth = 0;
        }

        timeUntilMovementTimer = 0f;
        moveToPerc = (float)currentHealth / maxHealth;
        health.material.SetFloat("_CutoffPerc", moveToPerc);
        prevHealth = currentHealth;

        // If a refill is under way, the trail is snapped down to the same ratio, so both cutoffs
        // match and the refill branch ends on the next frame.
        if (addHealth)
        {
            anim.material.SetFloat("_CutoffPerc", moveToPerc);
        }
        else
        {
            removeHealth = true;
            anim.material.SetColor("_Color", healthDecreaseColor);
        }
    }

    /// <summary>
    /// The trail jumps up to the new ratio in the increase colour, and Update then fills the
    /// current image up to it.
    /// </summary>
    private void IncreaseHealth(int currentHealth)
    {
        timeUntilMovementTimer = 0f;
        moveToPerc = (float)currentHealth / maxHealth;
        anim.material.SetFloat("_CutoffPerc", moveToPerc);
        prevHealth = currentHealth;

        // During a drain, the current image is snapped to the same ratio so both images meet and
        // the drain ends.
        if (removeHealth)
        {
            health.material.SetFloat("_CutoffPerc", moveToPerc);
        }
        else
        {
            addHealth = true;
            anim.material.SetColor("_Color", healthIncreaseColor);
        }
    }

    public void RemoveFromScreen()
    {
        // Deactivating first stops Update, which would otherwise read the hurtbox cleared on the
        // next line.
        gameObject.SetActive(false);
        bossHurtbox = null;
    }

    public void MoveOffScreen()
    {
        // Only the animator flag changes; the object stays active and can be brought back by
        // Initialize.
        animator.SetBool("On Screen", false);
    }
}
