/*
 * Drives the hand-based boss. Each physics step it feeds the animator a random value and its
 * health ratio, plays health-linked dialogue and fades two background sprites with remaining
 * health. Animation events call public methods such as SetHandsAttack, which sends an attack state
 * to the hands picked by a bit mask. Hands reach the boss through the static instance set in
 * Start.
 */
using UnityEngine;

public class Hancho : Enemy
{
    #region Variables

    /// <summary>
    /// Set in Start; HanchoHand reads projectileSpeed and the bottom hands through it.
    /// </summary>
    public static Hancho instance;

    [Header("Hancho Components")]
    public HanchoHand topLeftHand;
    public HanchoHand topRightHand;
    public HanchoHand bottomLeftHand;
    public HanchoHand bottomRightHand;

    /// <summary>
    /// ChangePhase swaps in one of these controllers; a phase at or past the array length is
    /// ignored.
    /// </summary>
    [Header("Phases")]
    public RuntimeAnimatorController[] hanchoPhases;

    public bool stunned;

    [Header("Finger Gun")]
    public float projectileSpeed;

    // dialogue variables
    [Header("Dialogue Settings")]
    public DialogueSpawner dialogueSpawner;
    public string[] dialogueSentences;
    /// <summary>
    /// Entry i turns true once sentence i has been spawned, so each sentence plays at most once.
    /// </summary>
    private bool[] dialogueHasPlayed;
    /// <summary>
    /// Counts only while the animator is enabled; dialogue keyed to the player's health waits until
    /// it reaches 15.
    /// </summary>
    private float dialogueStartTimer;


    [Header("Background Parts")]
    public SpriteRenderer leftHealth;
    public SpriteRenderer rightHealth;

    #endregion

    #region MonoBehaviour built-ins

    private void Start()
    {
        base.Start();
        instance = this;
        anim = GetComponent<Animator>();

        //create bool array 
        dialogueHasPlayed = new bool[dialogueSentences.Length];

        for (int i = 0; i < dialogueHasPlayed.Length; i++)
        {
            dialogueHasPlayed[i] = false;
        }
    }

    private float recoveryTimeSlowDown;

    private void FixedUpdate()
    {
        UpdateHanchoAnimator();
        RanchoDeadSlowdown();

        CheckDialogue();

        UpdateBackground();

        if (anim.enabled)
        {
            dialogueStartTimer += Time.deltaTime;
        }

    }

    #endregion

    public void GlobalHitstop(float time)
    {
        LevelManager.levelManager.SetGlobalHitstop(time);
    }

    [Header("Death Settings")]
    public float playerWaitTime = 6;

    /// <summary>
    /// Nothing yet for the globalslowdown
    /// </summary>
    private void RanchoDeadSlowdown()
    {
    }

    public void ChangePhase(int phase)
    {
        if (phase < hanchoPhases.Length)
        {
            anim.runtimeAnimatorController = hanchoPhases[phase];
        }
    }

    #region Logic functions
    /// <summary>
    /// Sends information to Ranchos animator
    /// </summary>
    private void UpdateHanchoAnimator()
    {
        anim.SetFloat("Random", Random.value);
        anim.SetFloat("healthRatio", (float)hurtBox.GetHealth() / (float)hurtBox.GetMaxHealth());
    }

    /// <summary>
    /// Bits 0 to 3 of intParameter pick the top-left, top-right, bottom-left and bottom-right
    /// hands, and stringParameter names the attack state. For example 5 (binary 0101) starts the
    /// attack on the top-left and bottom-left hands.
    /// </summary>
    public void SetHandsAttack(AnimationEvent evt)
    {
        // Flags
        int topLeft = evt.intParameter & 0b0001;
        int topRight = (evt.intParameter >>1) & 0b0001 ;
        int bottomLeft = (evt.intParameter >> 2) & 0b0001;
        int bottomRight = (evt.intParameter >> 3) & 0b0001;

        if (bottomLeft == 1)
        {
            bottomLeftHand.SetAttack(evt.stringParameter);
        }

        if (bottomRight == 1)
        {
            bottomRightHand.SetAttack(evt.stringParameter);
        }

        if (topLeft == 1)
        {
            topLeftHand.SetAttack(evt.stringParameter);
        }

        if (topRight == 1)
        {
            topRightHand.SetAttack(evt.stringParameter);
        }
    }

    private void UpdateBackground()
    {
        if (leftHealth != null && rightHealth != null)
        {
            Color col = leftHealth.color;

            float healthRatio = (float)hurtBox.GetHealth() / (float)hurtBox.GetMaxHealth();

            // Below 35% health the tint turns red, otherwise it keeps the left sprite's color;
            // alpha tracks the ratio, so 0.3 gives red at 30% opacity.
            if (healthRatio < 0.35f)
            {
                col = Color.red;
            }

            col.a = healthRatio;
            leftHealth.color = col;
            rightHealth.color = col;
        }
    }

    private void Stun()
    {
        Debug.Log("I got smanged at!");
        anim.SetTrigger("stun");
    }

    /// <summary>
    /// Checks dialogue depending on the animation.
    /// Play a string of dialogue depending on some specific events. 
    /// </summary>
    private void CheckDialogue()
    {
        // Dialogue based on hancho's health
        float healthRatio = (float)hurtBox.GetHealth() / (float)hurtBox.GetMaxHealth();
        if (healthRatio <= 0.8f)
        {
            // Boss health maps to sentences 1 to 5: 0.8 gives 5 - 4 = 1, 0.5 gives 5 - 3 = 2, and
            // 0 gives 5.
            PlayDialogue(5 - Mathf.CeilToInt(5 * healthRatio));
        }

        if (anim.enabled)
        {
            // Dialogue based on the player's health
            healthRatio = (float)Player.player.hurtBox.GetHealth() / (float)Player.player.hurtBox.GetMaxHealth();
            // Player health maps to sentences 5 to 9: 0.8 gives 9 - 4 = 5, 0.5 gives 6, 0 gives 9.
            // Index 5 is shared with the boss range, so it plays for whichever condition reaches
            // it first.
            if (healthRatio <= 0.8f && dialogueStartTimer >= 15)
            {
                Debug.Log("Hancho is saying" + (9 - Mathf.CeilToInt(5 * healthRatio)));
                PlayDialogue(9 - Mathf.CeilToInt(5 * healthRatio));
            }
        }
    }

    /// <summary>
    /// Out-of-range indices are ignored, and a played index is never spawned again.
    /// </summary>
    public void PlayDialogue(int index)
    {
        // Check if the given sentence is within range
        // Then Check to see if the dialogue has been played once
        if (index < dialogueSentences.Length && !dialogueHasPlayed[index])
        {
            dialogueSpawner.sentenceID = dialogueSentences[index];
            dialogueSpawner.CallSpawnDialogue(string.Empty);
            dialogueHasPlayed[index] = true;
        }
    }

    public void PlayerWait()
    {
        Player.player.GetPlayerIn().SetWait(playerWaitTime);
    }

    public void DestroyHand(int hand)
    {
    }

    public void InitHealthBar()
    {
        EnemyHPBarSpawner.instance.SpawnBossHealthBar(hurtBox);
    }
    public void ClearHealthBar()
    {
        EnemyHPBarSpawner.instance.ClearBossHealthBar();
    }

    #endregion

    public override void Hit(Hurtbox other)
    {
        // Grab contact counts only while a bottom hand is grabbing, and never on a dodging player.
        if (bottomLeftHand.grabbing || bottomRightHand.grabbing)
        {
            if (other.gameObject == Player.player.gameObject && !Player.player.GetDodgeActive() && !Player.player.GetDodging())
            {
                float diffToLeft = Tools.QuickDist(bottomLeftHand.transform.position, Player.player.transform.position);
                float diffToRight = Tools.QuickDist(bottomRightHand.transform.position, Player.player.transform.position);

                // The nearer bottom hand wins, ties go right; if the nearer hand is not grabbing,
                // nothing happens.
                if (diffToLeft < diffToRight)
                {
                    if (bottomLeftHand.grabbing)
                        bottomLeftHand.Grab();
                }
                else
                {      
                    if(bottomRightHand.grabbing)
                        bottomRightHand.Grab();
                }
            }
        }
    }


    public override bool CanDamage(Hitbox other)
    {
        // A fatal hit from an object whose name contains Fireball unlocks an achievement; the
        // damage decision stays with the base class.
        if (hurtBox.GetHealth() - other.damage <= 0)
        {
            if (other.name.Contains("Fireball"))
                AchievementsManager.instance.UnlockAchievement("Nice Shot!");
        }
        return base.CanDamage(other);
    }

    public override void Damage()
    {
        // Replaces the base damage reaction with the stun trigger unless stunned is set.
        if (!stunned)
        {
            Stun();
        }
    }

    public override void Die()
    {
        base.Die();
    }
}
