/* Script Details: This will handle the Changing of the two main graphical properties of
the health meters, along with the skill markers that are on the health meter.


Used by: Player
 */

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two stacked bars. "current" shows health now and "anim" trails it. On damage, current drops at
/// once and anim slides down after healthLossWaitTime. On heal, anim jumps up and current slides up
/// after healthGainWaitTime. Cutoffs are fractions of max health, 0..1.
/// </summary>
public class PlayerHealthBar : MonoBehaviour
{
    public static PlayerHealthBar instance;

    // The different object that will be held in the code
    private EffectTrigger effectTrigger;

    private Image background;
    private Image anim;
    private Image current;
    private Image flash;

    // flash sound values

    // the number of flash the sound flashed should stay the same in between fires
    public int flashesBetweenSound = 4;
    // the duriation in which we need to fire a sound in between
    private float flashesBetweenSoundTimer;

    [Header("Health Bar Colors")]
    public Color damageColor;
    public Color healColor;
    // when low health of a player, the bar will flash a certain color, there will also be a flash cutoff perc
    public Color lowHealthColor;

    // how long we should wait until the numbers change on the graphic
    public float healthLossWaitTime;
    public float healthGainWaitTime;

    // in order to call life loss, we need to know if we are actively calling the anim or the current
    private bool addingHealth;
    private bool removingHealth;

    private bool lowHealth;

    [Range(0f, 1f)]
    public float lowHealthThreshold;

    // low health flash 
    public AnimationCurve lowHealthFlash;
    public float lowHealthFlashDuration;
    private float lowHealthFlashTimer;

    // color stuff
    private Color originalHealthColor;
    private Color flashColor;

    //effect calls
    private float prevCurrentHealth;

    // internal timers
    private float healthLossWaitTimer;
    private float healthGainWaitTimer;

    private void Awake()
    {
        
        // The last instance to run Awake holds the static reference.
        instance = this;

        // Active children only. Every image found, named or not, gets its own material copy.
        Image[] imageArray = GetComponentsInChildren<Image>();

        foreach (Image image in imageArray)
        {
            image.material = Instantiate(image.material); /// we want to ensure that the meterial doesnt persist

            // The first matching key wins, so a name containing two keys goes to the earlier
            // branch.
            if (image.name.Contains("Current"))
            {
                current = image;
            }
            else if (image.name.Contains("Background"))
            {
                background = image;
            }
            else if (image.name.Contains("Anim"))
            {
                anim = image;
            }
            else if (image.name.Contains("Flash"))
            {
                flash = image;
            }
        }

        anim.material.SetFloat("_CutoffPerc", 1);
        current.material.SetFloat("_CutoffPerc", 1);
        flash.material.SetColor("_Color", new Color(1, 1, 1, 0));

        // Read before any low-health recolor, so it can be restored later.
        originalHealthColor = current.material.GetColor("_Color");

        effectTrigger = GetComponent<EffectTrigger>();
    }

    // Update is called once per frame
    public void Update()
    {
        // Health is compared against prevCurrentHealth, so each change is handled once. While it
        // still holds its default of 0, the first frame at full health takes the respawn branch.
        if (Player.player != null && Player.player.hurtBox != null)
        {
            if (Player.player.hurtBox.GetHealth() < prevCurrentHealth)        // remove the health
            {
                RemoveHealth(Player.player.hurtBox.GetHealth() > 0 ? Player.player.hurtBox.GetHealth() : 0);
            }
            else if (Player.player.hurtBox.GetHealth() > prevCurrentHealth) // add health
            {
                // Going from zero straight to max counts as a respawn. Both bars snap full and all
                // trail and low-health state is cleared, with no heal animation.
                if(prevCurrentHealth <= 0 && Player.player.hurtBox.GetHealth() == Player.player.hurtBox.GetMaxHealth())
                {
                    current.material.SetFloat("_CutoffPerc", 1);
                    anim.material.SetFloat("_CutoffPerc", 1);

                    prevCurrentHealth = Player.player.hurtBox.GetHealth();
                    current.material.SetColor("_Color", originalHealthColor);
                    flash.material.SetColor("_Color", new Color(1,1,1, 0));

                    flash.material.SetFloat("_CutoffPerc", 0);

                    lowHealth = false;
                    removingHealth = false;
                    addingHealth = false;
                }
                else
                {
                    AddHealth(Player.player.hurtBox.GetHealth());
                }
            }
        }

        // Flashing only runs while alive and while no level-end transition is active.
        // MenuController.instance must be set.
        if (lowHealth && Player.player != null && Player.player.hurtBox.GetHealth() > 0 && MenuController.instance.GetLevelEndInfo().GetState() == MenuObjectLevelEnd.LevelEndState.None)
        {
            FlashLowHealth();
        }


        if (removingHealth)
        {
            // begin the timer
            if(healthLossWaitTimer >= healthLossWaitTime)
            {
                // Steps are 0.01 per frame, not per second: going from 0.7 to 0.3 takes 40 frames.
                if (anim.material.GetFloat("_CutoffPerc") != current.material.GetFloat("_CutoffPerc"))
                {
                    // move the anim towards current
                    anim.material.SetFloat("_CutoffPerc", Mathf.MoveTowards(anim.material.GetFloat("_CutoffPerc"), current.material.GetFloat("_CutoffPerc"), .01f));

                }
                else // we reached the value (or are clamped to the end)
                {

                    // Exact equality is reached because MoveTowards returns the target once it is
                    // within one step.
                    removingHealth = false;
                    healthLossWaitTimer = 0;
                }
            }
            else
            {
                healthLossWaitTimer += Time.deltaTime;
            }
        }
        else if (addingHealth)
        {

            if (healthGainWaitTimer >= healthGainWaitTime)
            {
                if(current.material.GetFloat("_CutoffPerc") != anim.material.GetFloat("_CutoffPerc"))
                {
                    // move the current towards anim
                    current.material.SetFloat("_CutoffPerc", Mathf.MoveTowards(current.material.GetFloat("_CutoffPerc"), anim.material.GetFloat("_CutoffPerc"), .01f));
                }
                else // we reached the value (or are clamped to the end)
                {
                    addingHealth = false;
                    healthGainWaitTimer = 0;

                }
            }
            else 
            {
                healthGainWaitTimer += Time.deltaTime;
            }
        }
    }

    public void AddHealth(float newHp)
    {
        // A heal cancels any damage trail still in progress.
        if(removingHealth)
        {
            removingHealth = false;
            // InstantHeal 
            anim.material.SetFloat("_CutoffPerc", current.material.GetFloat("_CutoffPerc"));
        }

        // heal code
        anim.material.SetFloat("_CutoffPerc", GetHealthPercent());
        // Material.color writes the same "_Color" property the other calls use.
        anim.material.color = healColor;

        // With max 10, previous 4 and now 7, anim sits at 0.7 in healColor and current rises from
        // 0.4 to 0.7.
        current.material.SetFloat("_CutoffPerc", prevCurrentHealth / Player.player.hurtBox.GetMaxHealth());

        addingHealth = true;
        // we update this here
        prevCurrentHealth = Player.player.hurtBox.GetHealth();

        // Leaving low health needs the fraction strictly above the threshold. Entering needs
        // strictly below, so at exactly the threshold the state is kept.
        if ((float)Player.player.hurtBox.GetHealth() / (float)Player.player.hurtBox.GetMaxHealth() > lowHealthThreshold && lowHealth)
        {
            current.material.SetColor("_Color", originalHealthColor);
            flash.material.SetColor("_Color", new Color(1, 1, 1, 0));
            lowHealth = false;
        }
    }

    public void RemoveHealth(float newHp)
    {
        // we first call the anim to the new health values 
        current.material.SetFloat("_CutoffPerc", GetHealthPercent());
        anim.material.color = damageColor;

        // With max 10, previous 7 and now 3, current shows 0.3 and anim starts at 0.7 in
        // damageColor, then slides down.
        anim.material.SetFloat("_CutoffPerc", prevCurrentHealth / Player.player.hurtBox.GetMaxHealth());

        // we then move the current health bar to current health
        removingHealth = true;
        // Updated only after the line above has read the old value.
        prevCurrentHealth = Player.player.hurtBox.GetHealth();

        if ((float)Player.player.hurtBox.GetHealth() / (float)Player.player.hurtBox.GetMaxHealth() < lowHealthThreshold && lowHealth == false)
        {
            current.material.SetColor("_Color", lowHealthColor);

            // The flash overlay covers the same fraction as the current bar.
            flash.material.SetFloat("_CutoffPerc", GetHealthPercent());
            lowHealth = true;
        }
    }

    /// <summary>
    /// Setting prevCurrentHealth to max stops the next frame at full health from being read as a
    /// heal.
    /// </summary>
    public void ResetHealthStats()
    {
        // blank the values, with the correct alterations
        if (Player.player != null)
        {
            prevCurrentHealth = Player.player.hurtBox.GetMaxHealth();
        }
        anim.material.SetFloat("_CutoffPerc", 1);
        current.material.SetFloat("_CutoffPerc", 1);

        current.material.SetColor("_Color", originalHealthColor);

        addingHealth = false;
        removingHealth = false;
        lowHealth = false;
    }

    // Helper functions
    private float GetHealthPercent()
    {
        // A max health of 0 gives infinity or NaN here.
        return ((float)GetPlayerHealthClamped() ) / ((float)Player.player.hurtBox.GetMaxHealth());
    }

    private int GetPlayerHealthClamped() // this will clamp the current health either from 0 or the max health so we dont have wierd values on screen
    {
        if (Player.player.hurtBox.GetHealth() > 0)
        {
            return Player.player.hurtBox.GetHealth();
        }
        else // we should return 0 , the minimum player health is 0
        {
            return 0;
        }
    }

    /// <summary>
    /// Called every frame while low. The timer loops over 0..lowHealthFlashDuration, so the curve
    /// is sampled only over that range.
    /// </summary>
    private void FlashLowHealth()
    {
        // Only alpha is changed below, so the overlay keeps whatever RGB was last set.
        flashColor = flash.material.GetColor("_Color");
        flash.material.SetFloat("_CutoffPerc", GetHealthPercent());
        
        // we can lerp for t overtime
        
        // do low health flash
        if(lowHealthFlashTimer <= lowHealthFlashDuration)
        {
            lowHealthFlashTimer += Time.deltaTime;
        }
        else
        {
            lowHealthFlashTimer = 0;
        }

        // One sound every flashesBetweenSound loops: a duration of 0.5 with 4 flashes gives one
        // every 2 s. Subtracting instead of zeroing keeps the overshoot, so the spacing does not
        // drift.
        if (flashesBetweenSoundTimer >= lowHealthFlashDuration * flashesBetweenSound)
        {
            effectTrigger.PlayEffect("lowHealth");
            flashesBetweenSoundTimer -= lowHealthFlashDuration * flashesBetweenSound;

        }
        else
        {
            flashesBetweenSoundTimer += Time.deltaTime;
        }

     
        // when we first trigger the low health, we change the alpha multiplier arrund the curve, then we lower it, then we repeat 
        flashColor.a = lowHealthFlash.Evaluate(lowHealthFlashTimer);
        flash.material.SetColor("_Color", flashColor);
    }
}
