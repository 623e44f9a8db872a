/*
 * Runs a three-phase boss fight in which two Dash bodies share one health pool held on this
 * object's Hurtbox. Each frame Update merges and clamps that pool, plays any health-band dialogue,
 * and checks whether the current phase's health floor has been reached. Once it has, the matching
 * End method is called every frame. It waits for the Dash bodies to report readiness, then for a
 * phase-change timer, then for Switch objects, before the next Start method refills health and
 * rearranges the scene. Phase 0 is the rogue body alone, phase 1 adds the rift body, and phase 2
 * is the rift body alone with the mirror objects shown. Public methods route action names to
 * either body and play dialogue once per entry.
 */
using UnityEngine;

public class DashDirector : MonoBehaviour
{
    [Header("Phase Settings")]
    public float phaseChangeWaitTime = 1;
    /// <summary>
    /// Shared health at or below which phase 0 ends. SyncHealths also keeps health from dropping
    /// under this value during phase 0, so the phase ends exactly at it.
    /// </summary>
    public int soloEndHealth = 20;
    public int doubleEndHealth = 20;
    public float deathWaitTime = 4;

    //Class References
    public static DashDirector instance;
    [Header("Rogue Dash References")]
    public Dash rogueDash;
    public GameObject rogueWrapper;
    [Header("Rift Dash References")]
    public Dash riftDash;
    public GameObject riftWrapper;
    [Header("Mirror Fight References")]
    public GameObject backTile;
    public Camera mirrorCam;
    public GameObject mirrorZahra;
    public GameObject mirrorDash;
    [Header("Other References")]
    public Animator floor;
    public Animator laser;
    public Animator finalExplosion;
    public Switch soloEndDialogue;
    public Switch doubleStartSwitch;
    public Switch doubleEndDialogue;
    public Switch finalStartSwitch;
    public Switch finalEndDialogue;

    //Dialogue Settings
    [Header("Dialogue Settings")]
    public DialogueSpawner dialogueSpawner;
    public string[] dialogueSentences;
    /// <summary>
    /// Runs parallel to dialogueSentences and marks entries already shown, so each line plays at
    /// most once.
    /// </summary>
    bool[] dialogueHasPlayed;

    private Animator anim;
    private Hurtbox hurtbox;

    /// <summary>
    /// 0 is solo, 1 is double, and any other value is the final phase. Only StartDoublePhase and
    /// StartFinalPhase change it.
    /// </summary>
    private int phase = 0;
    /// <summary>
    /// Seconds gathered while an End method waits. It is reset by each Start method.
    /// </summary>
    private float phaseWaitTimer = 0;

    void Awake()
    {
        anim = GetComponent<Animator>();
        hurtbox = GetComponent<Hurtbox>();

        // Seeds both bodies with the shared starting health, so the first SyncHealths minimum does
        // not pull the pool below its start.
        rogueDash.hurtBox.SetHealth(hurtbox.GetHealth());
        riftDash.hurtBox.SetHealth(hurtbox.GetHealth());

        instance = this;

        dialogueHasPlayed = new bool[dialogueSentences.Length];
        for (int i = 0; i < dialogueHasPlayed.Length; i++)
        {
            dialogueHasPlayed[i] = false;
        }
    }

    private void Start()
    {
        // The mirror objects stay hidden until StartFinalPhase turns them on.
        mirrorDash.SetActive(false);
        mirrorZahra.SetActive(false);
        Player.player.SetFacingRight(false);
    }

    // Update is called once per frame
    void Update()
    {
        // SyncHealths runs first so CheckDialogue and CheckPhaseEnd see this frame's merged and
        // clamped health.
        SyncHealths();
        CheckDialogue();
        // Once a phase's floor is reached, its End method keeps running each frame, because it
        // waits on timers and switches across frames.
        if (phase == 0)
        {
            if (CheckPhaseEnd())
            {
                EndSoloPhase();
            }
        }
        else if (phase == 1)
        {
            if (CheckPhaseEnd())
            {
                EndDoublePhase();
            }
        }
        else
        {
            if (CheckPhaseEnd())
            {
                EndFinalPhase();
            }
        }
    }

    /// <summary>
    /// The shared pool takes the lower of the two body healths, so damage to either body counts.
    /// Example: rogue at 80 and rift at 95 gives a pool of 80, and both bodies are then set to 80.
    /// In phases 0 and 1 the pool is clamped to the floor. With soloEndHealth 20 and rogue hit down
    /// to 12, the pool becomes max(20, 12) = 20, so overkill is discarded.
    /// </summary>
    void SyncHealths()
    {
        hurtbox.SetHealth(
            Mathf.Min(
                rogueDash.hurtBox.GetHealth(),
                riftDash.hurtBox.GetHealth()
            )
        );

        if (phase == 0)
        {
            hurtbox.SetHealth(
                Mathf.Max(
                    soloEndHealth,
                    hurtbox.GetHealth()
                )
            );
        }
        else if (phase == 1)
        {
            hurtbox.SetHealth(
                Mathf.Max(
                    doubleEndHealth,
                    hurtbox.GetHealth()
                )
            );
        }

        // Only bodies still above zero are overwritten, so a body at zero is not raised back by
        // the copy.
        if (rogueDash.hurtBox.GetHealth() > 0)
        {
            rogueDash.hurtBox.SetHealth(hurtbox.GetHealth());
        }

        if (riftDash.hurtBox.GetHealth() > 0)
        {
            riftDash.hurtBox.SetHealth(hurtbox.GetHealth());
        }

        // Both bodies get flagged hurt once the floor is reached. The Start methods clear the
        // flag.
        if (CheckPhaseEnd())
        {
            rogueDash.hurt = true;
            riftDash.hurt = true;
        }
    }

    /// <summary>
    /// Does nothing until the rogue body reports it is waiting for the phase change. After that,
    /// each frame it blocks input, pauses the director animator, removes the black hole and adds to
    /// the timer. Once phaseChangeWaitTime has passed, the first frame turns on soloEndDialogue.
    /// Later frames wait for doubleStartSwitch to become active and then start phase 1.
    /// </summary>
    void EndSoloPhase()
    {
        if (rogueDash.WaitingForPhaseChange())
        {
            // This short wait is renewed every frame, so input stays blocked for as long as this
            // branch keeps running.
            Player.player.GetPlayerIn().SetWait(0.05f);
            phaseWaitTimer += Time.deltaTime;
            anim.enabled = false;
            rogueDash.RemoveBlackHole();

            if (phaseWaitTimer >= phaseChangeWaitTime)
            {
                // The isActive check makes the dialogue switch flip only once, instead of toggling
                // back every frame.
                if (!soloEndDialogue.isActive)
                {
                    soloEndDialogue.FlipCurrentState();
                }
                else
                {
                    if (doubleStartSwitch.isActive)
                    {
                        StartDoublePhase();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moving to phase 1 and refilling the pool to max makes CheckPhaseEnd false again, which stops
    /// EndSoloPhase from being called. The hurt flags are cleared so both bodies start fresh.
    /// </summary>
    void StartDoublePhase()
    {
        Debug.Log("StartDoublePhase");
        phase = 1;
        phaseWaitTimer = 0;

        hurtbox.SetHealth(hurtbox.GetMaxHealth());
        rogueDash.hurtBox.SetHealth(hurtbox.GetHealth());
        riftDash.hurtBox.SetHealth(hurtbox.GetHealth());
        rogueDash.hurt = false;
        riftDash.hurt = false;

        // The rogue wrapper gets x scale 1 and the rift wrapper gets -1, so the two bodies start
        // mirrored.
        rogueWrapper.transform.localScale = Vector3.one;

        rogueDash.anim.Play("IntroUnmasked");

        riftDash.gameObject.SetActive(true);
        riftWrapper.transform.localScale = new Vector3(-1, 1, 1);
        riftDash.anim.Play("IntroUnmasked");

        // Places the player one unit above the director.
        Player.player.transform.position = transform.position + Vector3.up;

        anim.enabled = true;
        anim.Play("Double Intro");
    }

    void EndDoublePhase()
    {
        // Both bodies must report waiting before the transition begins. Otherwise it follows the
        // same sequence as EndSoloPhase.
        if (rogueDash.WaitingForPhaseChange() && riftDash.WaitingForPhaseChange())
        {
            Player.player.GetPlayerIn().SetWait(0.05f);
            phaseWaitTimer += Time.deltaTime;
            anim.enabled = false;
            rogueDash.RemoveBlackHole();
            riftDash.RemoveBlackHole();

            if (phaseWaitTimer >= phaseChangeWaitTime)
            {
                if (!doubleEndDialogue.isActive)
                {
                    doubleEndDialogue.FlipCurrentState();
                }
                else
                {
                    if (finalStartSwitch.isActive)
                    {
                        StartFinalPhase();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refills the pool and hides the rogue body, so the rift body fights alone. The mirror camera
    /// is parented to the main camera so that it moves with the view.
    /// </summary>
    void StartFinalPhase()
    {
        Debug.Log("StartFinalPhase");
        phase = 2;
        phaseWaitTimer = 0;

        hurtbox.SetHealth(hurtbox.GetMaxHealth());
        rogueDash.hurtBox.SetHealth(hurtbox.GetHealth());
        riftDash.hurtBox.SetHealth(hurtbox.GetHealth());
        rogueDash.hurt = false;
        riftDash.hurt = false;

        // SyncHealths still reads rogueDash.hurtBox each frame and copies the pool back into it
        // while it is above zero.
        rogueDash.gameObject.SetActive(false);

        riftWrapper.transform.localScale = Vector3.one;
        riftDash.anim.Play("IntroUnmasked");
        Player.player.transform.position = transform.position + Vector3.up;

        anim.enabled = true;
        anim.Play("Final Intro");

        backTile.SetActive(false);
        mirrorDash.SetActive(true);
        mirrorZahra.SetActive(true);
        mirrorCam.gameObject.SetActive(true);
        mirrorCam.transform.parent = Camera.main.transform;
    }

    /// <summary>
    /// Gives the player hurtbox buddhaMode every frame. On any frame where the rift body is not
    /// reporting WaitingForPhaseChange, it plays the dying animations and explosions, clears the
    /// roulette and black holes, recenters the player, unlocks achievements and blocks input for
    /// deathWaitTime. After that, the timer and health bar clearing run every frame.
    /// </summary>
    void EndFinalPhase()
    {
        Player.player.hurtBox.buddhaMode = true;
        if (!riftDash.WaitingForPhaseChange())
        {
            riftDash.anim.Play("Dying");
            laser.Play("Standby");
            floor.Play("Standby");
            finalExplosion.Play("FinalExplosions");

            riftDash.ClearRoulette();
            Player.player.transform.position = transform.position + Vector3.up;
            rogueDash.RemoveBlackHole();
            riftDash.RemoveBlackHole();
            AchievementsManager.instance.UnlockAchievement("Unmasked");
            if (UpgradeManager.instance.CheckEquipped("Glass Cannon"))
            {
                AchievementsManager.instance.UnlockAchievement("Ace The Test");
            }

            Player.player.GetPlayerIn().SetWait(deathWaitTime);
        }
        phaseWaitTimer += Time.deltaTime;
        ClearHealthBar();
        // Unity reports a destroyed component as null, so after the deferred Destroy takes effect
        // later frames skip this.
        if (anim != null)
        {
            Destroy(anim);
        }

        // After deathWaitTime has passed, the closing dialogue switch is flipped, once, because of
        // the isActive check.
        if (phaseWaitTimer >= deathWaitTime)
        {
            Debug.Log("Then Perish");
            if (!finalEndDialogue.isActive)
            {
                finalEndDialogue.FlipCurrentState();
            }
        }
    }

    /// <summary>
    /// Ignored once the phase floor is reached, so no new attack starts during a transition.
    /// Dialogue 1 is requested on every call but only plays the first time. Unknown action names
    /// fall to default and do nothing.
    /// </summary>
    public void SetRogueAction(string action)
    {
        if (CheckPhaseEnd())
        {
            return;
        }

        PlayDialogue(1);

        switch (action)
        {
            case "Charge":
                rogueDash.Charge();
                break;
            case "LaserPillars":
                rogueDash.LaserPillars();
                break;
            case "Teleport":
                rogueDash.Teleport();
                break;
            case "DropGround":
                rogueDash.DropGround();
                break;
            case "RouletteSpin":
                rogueDash.RouletteSpin();
                break;
            case "Taunt":
                // Taunt also shows one unplayed line from the taunt pool.
                PlayTauntDialogue();
                rogueDash.Taunt();
                break;
            case "BlackHoleBomb":
                rogueDash.BlackHoleBomb();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same routing as SetRogueAction but for the rift body, without the dialogue calls.
    /// </summary>
    public void SetRiftAction(string action)
    {

        if (CheckPhaseEnd())
        {
            return;
        }

        switch (action)
        {
            case "Charge":
                riftDash.Charge();
                break;
            case "LaserPillars":
                riftDash.LaserPillars();
                break;
            case "Teleport":
                riftDash.Teleport();
                break;
            case "DropGround":
                riftDash.DropGround();
                break;
            case "RouletteSpin":
                riftDash.RouletteSpin();
                break;
            case "Taunt":
                riftDash.Taunt();
                break;
            case "BlackHoleBomb":
                riftDash.BlackHoleBomb();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Negates the x scale of the matching wrapper and sets y and z to 1. Any Dash other than
    /// rogueDash, null included, flips the rift wrapper.
    /// </summary>
    public void FlipWrapper(Dash dash)
    {
        if (dash == rogueDash)
        {
            rogueWrapper.transform.localScale = new Vector3(-rogueWrapper.transform.localScale.x, 1, 1);
        }
        else
        {
            riftWrapper.transform.localScale = new Vector3(-riftWrapper.transform.localScale.x, 1, 1);
        }
    }

    /// <summary>
    /// Tests bands from the lowest ratio upward, so only the band holding the current ratio fires.
    /// For example, at 45 of 100 in phase 0 the ratio 0.45 picks index 4. If a single hit drops
    /// health from 95 to 60, index 3 fires and index 2 never plays, because later ratios are always
    /// lower.
    /// </summary>
    void CheckDialogue()
    {
        if (phase == 0)
        {
            if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .3f)
            {
                PlayDialogue(5);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .5f)
            {
                PlayDialogue(4);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .7f)
            {
                PlayDialogue(3);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .9f)
            {
                PlayDialogue(2);
            }
        }
        else if (phase == 1)
        {
            if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .3f)
            {
                PlayDialogue(16);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .45f)
            {
                PlayDialogue(14);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .6f)
            {
                PlayDialogue(13);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .75f)
            {
                PlayDialogue(11);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .9f)
            {
                PlayDialogue(10);
            }
        }
        else
        {
            if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .3f)
            {
                PlayDialogue(24);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .45f)
            {
                PlayDialogue(22);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .6f)
            {
                PlayDialogue(21);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .75f)
            {
                PlayDialogue(19);
            }
            else if ((float)hurtbox.health / (float)hurtbox.GetMaxHealth() < .9f)
            {
                PlayDialogue(17);
            }
        }
    }

    /// <summary>
    /// The taunt pool is indices 6 to 9, since integer Random.Range excludes its upper bound. The
    /// guard makes sure at least one index is unplayed, so the retry loop can end. After all four
    /// have played, nothing happens. This needs dialogueSentences to have at least ten entries,
    /// because dialogueHasPlayed is sized from it.
    /// </summary>
    void PlayTauntDialogue()
    {
        if (!dialogueHasPlayed[6] || !dialogueHasPlayed[7] || !dialogueHasPlayed[8] || !dialogueHasPlayed[9])
        {

            int random = Random.Range(6, 10);
            while (dialogueHasPlayed[random])
            {
                random = Random.Range(6, 10);
            }

            PlayDialogue(random);
        }
    }

    /// <summary>
    /// Indexes past the end of the sentence array are ignored. Marking the entry afterward keeps
    /// repeated calls from spawning the same line again.
    /// </summary>
    public void PlayDialogue(int index)
    {
        if (index < dialogueSentences.Length && !dialogueHasPlayed[index])
        {
            dialogueSpawner.sentenceID = dialogueSentences[index];
            dialogueSpawner.CallSpawnDialogue(string.Empty);
            dialogueHasPlayed[index] = true;
        }
    }

    public void InitHealthBar()
    {
        EnemyHPBarSpawner.instance.SpawnBossHealthBar(hurtbox);
    }

    public void ClearHealthBar()
    {
        EnemyHPBarSpawner.instance.ClearBossHealthBar();
    }

    public void PlayerWait(float time)
    {
        Player.player.GetPlayerIn().SetWait(time);
    }

    /// <summary>
    /// In phases 0 and 1 the SyncHealths clamp means this is true exactly when health sits at the
    /// floor. The final phase ends at zero.
    /// </summary>
    bool CheckPhaseEnd()
    {
        if (phase == 0)
        {
            return hurtbox.GetHealth() <= soloEndHealth;
        }
        else if(phase == 1)
        {
            return hurtbox.GetHealth() <= doubleEndHealth;
        }
        else
        {
            return hurtbox.GetHealth() <= 0;
        }
    }
}
