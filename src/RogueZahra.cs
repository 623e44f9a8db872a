/*
 * Runs a boss that picks actions by weighted chance. Each physics step outside hitstop it measures
 * the player's distance along its facing, caches its health ratio, counts down the action timer,
 * turns toward the player, moves while grounded and feeds these values to the animator. Evaluate
 * chooses Hops, Footsies, Taunt, Heal or BulletHell from the decision zone matching that distance,
 * and each choice plays its entry state. CanDamage lets one hit per dodge window be dodged and
 * blocks hits while the shield is active.
 */
using UnityEngine;

public class RogueZahra : Enemy
{
    /// <summary>
    /// DecisionZone weights read state through this, so it must be set before Evaluate runs.
    /// </summary>
    public static RogueZahra instance;

    #region Variables
    public RZAttackController atkCon;
    public RZHook hook;

    public enum ActionState { None, Hops, Footsies, Taunt, Heal, BulletHell}
    private ActionState actState;
    /// <summary>
    /// Counts down each step while positive; Hops and Footsies set it and the animator reads it as
    /// actTimer.
    /// </summary>
    private float actTimer;
    /// <summary>
    /// Set when Zahra's attack connects, cleared whenever an attack starts or ends or a new action
    /// is chosen.
    /// </summary>
    private bool attackHit;


    [Header("Taunt Settings")]
    public bool dodging;
    /// <summary>
    /// While dodging is true the first hit is refused with a dodge; this flag blocks further dodges
    /// until dodging turns false.
    /// </summary>
    private bool dodgeActive;



    [Header("Bullet Hell Settings")]
    public PhysObject anchor;
    public GameObject shield;
    public GameObject bulletHell;

    [Header("Death")]
    public bool dead;

    [Header("Dialogue Settings")]
    public DialogueSpawner dialogueSpawner;
    public string[] dialogueSentences;
    private bool[] dialogueHasPlayed;

    public bool facePlayer = true;

    /// <summary>
    /// Scanned in array order and the first zone whose range covers the player wins, so a later
    /// zone with a range no larger than an earlier one is never chosen.
    /// </summary>
    [Header("Rogue Zahra Settings")]
    public DecisionZone[] decisionZones;

    [System.Serializable]
    public class DecisionZone
    {
        public float range;

        [Header("Action Weights")]
        public float hops;
        public float footsies;
        public float taunt;
        public float heal;
        public float bulletHell;

        /// <summary>
        /// Sum of the weights now available: the running action weighs 0, so it is skipped unless
        /// every weight is 0; Heal needs health below 95% and BulletHell below 50%.
        /// </summary>
        public float Total()
        {
            return Hops() + Footsies() + Taunt() + Heal() + BulletHell();
        }
        public float Hops()
        {
            if (instance.CheckActState(ActionState.Hops))
                return 0f;

            return hops;
        }

        public float Footsies()
        {
            if (instance.CheckActState(ActionState.Footsies))
                return 0f;

            return footsies;
        }

        public float Taunt()
        {
            if (instance.CheckActState(ActionState.Taunt))
                return 0f;

            return taunt;
        }



        public float Heal()
        {
            if (instance.CheckActState(ActionState.Heal))
                return 0f;

            return instance.GetHealthRatio() < 0.95f ? heal : 0f;
        }

        public float BulletHell()
        {
            if (instance.CheckActState(ActionState.BulletHell))
                return 0f;

            return instance.GetHealthRatio() < 0.5f ? bulletHell : 0f;
        }
    }

    [Header("Hops Settings")]
    public float hopsTime = 10f;

    [Header("Footsies Settings")]
    public float footsiesTime = 4f;

    [Header("Healing Settings")]
    public int healAmount = 5;
    public float aimSlow = 0.25f;
    private float healthRatio = 1;

    #endregion


    #region MonoBehaviour built-ins

    private void Start()
    {
        instance = this;

        if (atkCon == null)
        {
            atkCon = GetComponentInChildren<RZAttackController>();
        }

        //create bool array 
        dialogueHasPlayed = new bool[dialogueSentences.Length];

        for (int i = 0; i < dialogueHasPlayed.Length; i++)
        {
            dialogueHasPlayed[i] = false;
        }

        Initialize();
    }

    private void FixedUpdate()
    {
        // During hitstop only the hitstop countdown runs; movement, state and animator updates
        // wait.
        if (GetHitStop())
        {
            UpdateHitstop();
            return;
        }

        PhysUpdates();
        UpdateStates();
    }

    protected override void UpdateStates()
    {
        UpdateChecks();

        // Max health is padded by 0.0001 so a zero maximum cannot divide by zero; full health
        // therefore reads just under 1, still above the 0.95 heal cutoff.
        healthRatio = hurtBox.GetHealth() / (hurtBox.GetMaxHealth() + 0.0001f);

        if (actTimer > 0)
            actTimer -= Time.deltaTime;

        if (facePlayer)
            FacePlayer();

        // Clearing the dodge lock as soon as dodging ends lets the next dodge window refuse a hit
        // again.
        if (dodgeActive)
            dodgeActive = dodging;

        if (grounded)
        {
            // Do actions and Movement
            Move();
        }

        // Updates the animator
        UpdateAnimator();
    }

    protected void UpdateChecks()
    {
        // Scaled by FacingMult so the sign is relative to Zahra's facing; FacePlayer turns her
        // whenever it is negative.
        currDist.x = (Player.player.transform.position.x - transform.position.x) * FacingMult();
        currDist.y = Player.player.transform.position.y - transform.position.y;

        grounded = rb.velocity.y <= 0.1f && CheckGround(false);

        // At zero health with dialogue running, the boss bar is cleared and the object destroyed.
        if (hurtBox.GetHealth() <= 0 && DialogueHandler.dialogueInProgress)
        {
            ClearHealthBar();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Updates the animator based on the variables
    /// </summary>
    protected virtual void UpdateAnimator()
    {
        // Set Bools
        anim.SetBool("grounded", grounded);

        // Set floats
        anim.SetFloat("currX", currDist.x);
        anim.SetFloat("currY", currDist.y);
        anim.SetBool("attackHit", attackHit);

        anim.SetFloat("random", Random.value);

        anim.SetFloat("actTimer", actTimer);
        anim.SetBool("playerAttacking", Player.player.CheckActState(Player.ActionState.Attacking));
        anim.SetFloat("healthRatio", healthRatio);
        anim.SetBool("dead", dead);
    }

    #endregion

    [ContextMenu("Evaluate")]
    public void Evaluate()
    {
        DrawEvaluation();


        attackHit = false;

        // Find the zone Zahra based on distance
        int i = 0;

        anim.ResetTrigger("damaged");

        // With ranges 3, 8 and 15, a player 5 units ahead selects zone 1, one behind with negative
        // distance selects zone 0, and beyond 15 leaves i at the length.
        for (; i < decisionZones.Length; i++)
        {
            if (decisionZones[i].range >= currDist.x)
                break;
        }

        // Out of range, do neutral
        if (i >= decisionZones.Length)
        {
            Debug.Log("Player too far away");
            SetActState(ActionState.None);
            return;
        }

        // Roulette pick: u falls in 0 to the total, weights are subtracted in fixed order and the
        // first that brings u to 0 or below wins. With hops 2, footsies 1, taunt 1 and u = 2.5,
        // Footsies runs. If every weight is 0, Hops runs.
        float totalWeight = decisionZones[i].Total();

        // u is where RNG is
        float u = totalWeight * Random.value;
        Debug.Log("Evaulating " + u + " in Zone " + i);

        // Evaluate
        u -= decisionZones[i].Hops();
        if (u <= 0)
        {
            Hops();
            return;
        }

        u -= decisionZones[i].Footsies();
        if (u <= 0)
        {
            Footsies();
            return;
        }

        u -= decisionZones[i].Taunt();
        if (u <= 0)
        {
            Taunt();
            return;
        }

        u -= decisionZones[i].Heal();
        if (u <= 0)
        {
            Heal();
            return;
        }

        u -= decisionZones[i].BulletHell();
        if (u <= 0)
        {
            BulletHell();
            return;
        }
    }

    #region Attacks
    public void SetAttack(string attack)
    {
        attackHit = false;
        atkCon.SetAttack(attack);
    }

    public void EndAttack()
    {
        attackHit = false;
        atkCon.EndAttack();
    }


    public void PlayWhiffSound()
    {
        atkCon.PlayWhiff();
    }


    public void Lunge()
    {
        atkCon.Lunge();
    }

    #endregion

    #region Behaviours


    public void Hops()
    {
        Debug.Log("Execute Hops");
        actTimer = hopsTime;
        // Pushed to the animator right away so the entry state sees the new timer before the next
        // update.
        anim.SetFloat("actTimer", actTimer);
        SetActState(ActionState.Hops);
        anim.Play("HopsEntry");
    }

    public void Footsies()
    {
        Debug.Log("Execute Footsies");
        actTimer = footsiesTime;
        anim.SetFloat("actTimer", actTimer);
        SetActState(ActionState.Footsies);
        anim.Play("FootsiesEntry");
    }

    public void Taunt()
    {
        // Picks an unplayed line among the first four before entering the taunt.
        PlayTauntDialogue();

        Debug.Log("Execute Taunt");

        SetActState(ActionState.Taunt);

        anim.Play("TauntEntry");
    }

    public void Heal()
    {
        Debug.Log("Execute Heal");

        SetActState(ActionState.Heal);

        anim.Play("HealEntry");
    }

    public void BulletHell()
    {
        PlayDialogue(4);

        Debug.Log("Execute BulletHell");

        SetActState(ActionState.BulletHell);

        anim.Play("BulletHellEntry");
    }


    #endregion


    #region Decisions

    private void DrawEvaluation()
    {
        for (int i = 0; i < decisionZones.Length; i++)
        {
            // Zones shade from green for the first to red for the last, and each is drawn 0.1
            // lower so overlapping ranges stay visible.
            Color col = Tools.HSVLerp(Color.green, Color.red, i / (decisionZones.Length - 1f));
            Vector2 point = (Vector2)transform.position + (Vector2)transform.right * FacingMult() * decisionZones[i].range + Vector2.down * (i * 0.1f);

            Debug.DrawLine(transform.position + Vector3.down * (i * 0.1f), point, col, 5f);
            Debug.DrawRay(point, Vector2.up, col, 5f);
            Debug.DrawRay(point, Vector2.down, col, 5f);
        }

        if (Player.player != null)
        {
            Tools.DrawX(new Vector2(Player.player.transform.position.x, transform.position.y), 1f, Color.cyan, 5f);
        }
    }

    #endregion

    #region Facing

    private void FacePlayer()
    {
        if (currDist.x < 0)
            SetFacingRight(!GetFacingRight());

    }

    #endregion

    #region Special Functions for Animator

    public void HealHealth()
    {
        hurtBox.Heal(healAmount);
    }

    public void AimSlowdown()
    {
        // Slows time to aimSlow (0.25 by default) and locks the scale; Damage and HookToAnchor
        // undo both.
        Tools.SetTimeScale(aimSlow, false);
        Tools.lockTimeScale = true;
        SetFacingRight(anchor.transform.position.x - transform.position.x > 0);
    }

    public void HookToAnchor()
    {
        // Releases the lock set by AimSlowdown before restoring normal speed and firing at the
        // anchor.
        Tools.lockTimeScale = false;
        Tools.SetTimeScale(1, false);
        hook.Fire(anchor.transform.position, anchor);
        SetFacingRight(anchor.transform.position.x - transform.position.x > 0);
        
    }

    public void HoverHold(float holdTime)
    {
        hook.ResetHook();
        HoldVel(Vector2.zero, holdTime, false, true, true);
    }

    public void GlobalHitstop(float time)
    {
        LevelManager.levelManager.SetGlobalHitstop(time);
    }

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

    private void PlayTauntDialogue()
    {
        // Needs at least four sentences; the guard ensures an unplayed index among 0 to 3 exists
        // so the retry loop ends, and once all four have played a taunt is silent.
        if (!dialogueHasPlayed[0] || !dialogueHasPlayed[1] || !dialogueHasPlayed[2] || !dialogueHasPlayed[3])
        { 

            int index = Random.Range(0, 4);
            while (dialogueHasPlayed[index])
            {
                index = Random.Range(0, 4);
            }
            PlayDialogue(index);
        }
    }

    #endregion

    public void InitHealthBar()
    {
        EnemyHPBarSpawner.instance.SpawnBossHealthBar(hurtBox);
    }

    public void ClearHealthBar()
    {
        EnemyHPBarSpawner.instance.ClearBossHealthBar();
    }

    public override void Hit(Hurtbox other)
    {
        // Only a touch on the player's hurtbox that the player accepts for the current hitbox
        // counts; it is forwarded to the attack controller and recorded for the animator.
        if (other.phys == (PhysObject)Player.player && Player.player.CanDamage(atkCon.GetHitbox()))
        {
            atkCon.Hit(other);
            attackHit = true;
        }
    }

    public override bool CanDamage(Hitbox other)
    {
        // Checks run in order: a dodge window refuses the first hit, an active shield refuses all,
        // and only then does the base decide.
        if (dodging && !dodgeActive)
        {
            dodgeActive = true;
            anim.SetTrigger("dodge");
            return false;
        }
        
        if (shield != null && shield.activeInHierarchy)
        {
            return false;
        }

        if (hurtBox.GetHealth() - other.damage <= 0)
        {
            if (other.name.Contains("Fireball"))
                AchievementsManager.instance.UnlockAchievement("Nice Shot!");
        }
        return base.CanDamage(other);

    }

    public override void Damage()
    {

        // Emergency Reset Timescale Change, if Zahra has not had hit stop but the timescale was pulled, reset it
        if (Tools.lockTimeScale)
        {
            // Restores normal time if a hit lands during the aim slowdown, so the slowed scale
            // does not persist.
            Tools.lockTimeScale = false;
            Tools.SetTimeScale(1f, false);
        }

        // These states are interuptable


        if (anim.GetCurrentAnimatorStateInfo(0).IsName("HealEntry") || anim.GetCurrentAnimatorStateInfo(0).IsName("Hook") || anim.GetCurrentAnimatorStateInfo(0).IsName("Jump"))
        {
            anim.SetTrigger("damaged");
        }

        base.Damage();
    }

    public override void Die()
    {
        AchievementsManager.instance.UnlockAchievement("Don't Beat Yourself Up");
        base.Die();
    }

    #region Accessors and Mutators
    public ActionState GetActState() { return actState; }
    public void SetActState(ActionState action) { if (!CheckActState(action)) actState = action; }
    public bool CheckActState(ActionState action) { return actState == action; }

    public float GetHealthRatio() { return healthRatio; }
    #endregion
}
