/*
 * Runs Freya's boss arena from her health ratio, which is computed each frame. From that ratio,
 * Update drives an Animator, retires goo stabilizers, grows or shrinks one of three room splat
 * sets, and moves two boxer rigidbodies toward a shared target. gooStabilizers, stabilizerSockets
 * and dragonSockets are parallel arrays indexed together. The public methods each perform one
 * action: attacks, splashes, floor breaking, throwing or damaging the player, dialogue, and the
 * health bar. They share the stabilizer state and healthRatio with the per-frame updates.
 */
using UnityEngine;

public class FreyaDirector : MonoBehaviour
{
    [Header("References")]
    public Freya freya;

    public SpineController gooCore;
    public SpriteRenderer coreVisual;
    public Animator anim;
    public EffectTrigger effectTrigger;
    public Material[] coreMaterials;

    [Header("Goo Stabilizers")]
    public PhysObject[] gooStabilizers;
    /// <summary>
    /// Parallel to gooStabilizers and needs at least as many entries, because both are read at the
    /// same index.
    /// </summary>
    public FollowObject[] stabilizerSockets;

    [Header("Room Splats")]
    public bool splatEnabled;
    public GameObject[] stickySplats;
    public GameObject stickyTile;
    public GameObject[] acidSplats;
    public GameObject acidTile;
    public GameObject[] bouncySplats;
    public GameObject bouncyTile;
    /// <summary>
    /// Maps splatLerp from 0 to 1 onto the splats' y scale.
    /// </summary>
    public AnimationCurve splatCurve;


    /// <summary>
    /// Seconds for a full grow or shrink. At 0.5, splatLerp moves by 2 per second.
    /// </summary>
    public float splatSpeed = .5f;

    [Header("Bursts")]
    public ParticleSystem[] burstEffects;
    public float burstKnockup = 5;
    
    [Header("Dragon Variables")]
    public GameObject[] dragonSockets;

    [Header("Boxer Variables")]
    public Rigidbody2D boxerLeft;
    public GameObject boxerLeftGuide;
    /// <summary>
    /// At 0 the left boxer sits at its guide, and at 1 it sits at boxerTarget. rightLerp works the
    /// same way for the right boxer.
    /// </summary>
    public float leftLerp = 0;
    public Rigidbody2D boxerRight;
    public GameObject boxerRightGuide;
    public float rightLerp = 0;
    public GameObject boxerTarget;
    /// <summary>
    /// When true, boxerTarget's x follows the player each frame while its y is kept.
    /// </summary>
    public bool trackPlayer;

    [Header("Final Variables")]
    public GameObject floorLeft;
    public GameObject floorRight;
    public GameObject breakableFloor;
    public GameObject tunnelTransition;
    public float floorBreakKnockup = 10;
    public float floorBreakStunTime = 5;
    public float floorBreakBlockInputTime = 5;
    public Vector2 throwForce = Vector2.one;

    public GameObject finalHandBack;
    public GameObject finalHandFore;
    public GameObject finalRoom;

    //Attack Prefab References
    [Header("Attack Prefabs")]
    public GameObject acidSpit;
    public float spitForce = 8f;
    public GameObject bounceSplat;

    //Dialogue Settings
    [Header("Dialogue Settings")]
    public DialogueSpawner dialogueSpawner;
    public string[] dialogueSentences;
    bool[] dialogueHasPlayed;

    //Various
    private float healthRatio = 1;
    private bool stabilizersActive = true;
    /// <summary>
    /// 0 is sticky, 1 is acid, and anything else is bouncy. It is only recomputed while splats are
    /// fully retracted, so the type never changes mid-animation.
    /// </summary>
    private int activeSplat;
    private float splatLerp;

    // Start is called before the first frame update
    void Start()
    {
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }

        dialogueHasPlayed = new bool[dialogueSentences.Length];
        for (int i = 0; i < dialogueHasPlayed.Length; i++)
        {
            dialogueHasPlayed[i] = false;
        }

        // Defaults the foreground hand to follow the player when it has a FollowObject with no
        // target set.
        FollowObject follow = finalHandFore.GetComponent<FollowObject>();
        if (follow != null && follow.physObject == null)
        {
            follow.physObject = Player.player;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The tiny addend avoids dividing by zero when max health is 0 and forces float division.
        // It also puts full health just under 1: 100/100.0001 ≈ 0.999999.
        healthRatio = freya.hurtBox.GetHealth() / (freya.hurtBox.GetMaxHealth() + 0.0001f);

        UpdateAnim();
        UpdateStabilizers();
        UpdateSplats();
        UpdateBoxer();
    }

    #region Animation Functions

    public void SetAnimation(string newAnim)
    {
        freya.spineCon.SetAnimation(newAnim);
    }

    #endregion

    #region Update Function Helpers

    void UpdateAnim()
    {
        anim.SetFloat("healthRatio", healthRatio);
        anim.SetBool("stabilizersActive", stabilizersActive);
    }

    /// <summary>
    /// Stabilizer i is destroyed once healthRatio ≤ i/Length. With three stabilizers, index 2 goes
    /// at 2/3, index 1 at 1/3 and index 0 at zero, so the highest index falls first. A stabilizer
    /// the player holds while its socket still follows is released and made unhookable, with a
    /// hitstop and an effect. Destroyed entries read as null and are skipped afterward.
    /// </summary>
    void UpdateStabilizers()
    {
        bool inactive = true;
        for (int i = 0; i < gooStabilizers.Length; i++)
        {
            if (gooStabilizers[i] != null)
            {
                if (gooStabilizers[i].GetHeld() && stabilizerSockets[i].enabled)
                {
                    stabilizerSockets[i].enabled = false;
                    gooStabilizers[i].hookable = false;

                    LevelManager.levelManager.SetGlobalHitstop(.5f);
                    effectTrigger.PlayEffect("StabilizerGrabbed");
                }

                if (healthRatio <= ((1f / gooStabilizers.Length) * i))
                {
                    Destroy(gooStabilizers[i].gameObject);
                    stabilizerSockets[i].enabled = false;

                    // endVulnerable is triggered only while Freya's collider is enabled.
                    if (freya.GetCol().enabled)
                    {
                        anim.SetTrigger("endVulnerable");
                    }
                }
                inactive = inactive && !stabilizerSockets[i].enabled;
            }
        }
        // Stays true while any surviving stabilizer's socket is enabled, and becomes false once
        // none survive.
        stabilizersActive = !inactive;
    }

    void UpdateSplats()
    {
        if (splatEnabled)
        {
            splatLerp = Mathf.Min(splatLerp + (Time.deltaTime / splatSpeed), 1);
        }
        else
        {
            splatLerp = Mathf.Max(splatLerp - (Time.deltaTime / splatSpeed), 0);
        }

        if (splatLerp == 0)
        {
            // With 3 stabilizers, ratio 0.9 gives 3 - ceil(2.7) = 0 (sticky), 0.5 gives 3 - 2 = 1
            // (acid), and 0.2 gives 3 - 1 = 2 (bouncy).
            activeSplat = (int)(gooStabilizers.Length - Mathf.Ceil(healthRatio * gooStabilizers.Length));
        }

        Vector3 scale;

        // The hazard tile switches on past the halfway point, while the splat visuals show as soon
        // as they pass 0.05.
        if (activeSplat == 0)
        {
            stickyTile.SetActive(splatLerp > .5f);
            for (int i = 0; i < stickySplats.Length; i++)
            {
                scale = stickySplats[i].transform.localScale;
                scale.y = splatCurve.Evaluate(splatLerp);
                stickySplats[i].transform.localScale = scale;
                stickySplats[i].SetActive(splatLerp > .05f);
            }
        }
        else if (activeSplat == 1)
        {
            acidTile.SetActive(splatLerp > .5f);
            for (int i = 0; i < acidSplats.Length; i++)
            {
                scale = acidSplats[i].transform.localScale;
                scale.y = splatCurve.Evaluate(splatLerp);
                acidSplats[i].transform.localScale = scale;
                acidSplats[i].SetActive(splatLerp > .05f);
            }
        }
        else
        {
            bouncyTile.SetActive(splatLerp > .5f);
            for (int i = 0; i < bouncySplats.Length; i++)
            {
                scale = bouncySplats[i].transform.localScale;
                scale.y = splatCurve.Evaluate(splatLerp);
                bouncySplats[i].transform.localScale = scale;
                bouncySplats[i].SetActive(splatLerp > .05f);
            }
        }
    }

    /// <summary>
    /// Each boxer is moved to a point a fraction of the way from its guide toward boxerTarget. With
    /// leftLerp 0.25, a guide at x 0 and a target at x 8, the left boxer goes to x 2.
    /// </summary>
    void UpdateBoxer()
    {
        Vector2 target;
        if (trackPlayer)
        {
            target = boxerTarget.transform.position;
            target.x = Player.player.transform.position.x;
            boxerTarget.transform.position = target;
        }

        target = boxerLeftGuide.transform.position;
        target += (Vector2)(boxerTarget.transform.position - boxerLeftGuide.transform.position) * leftLerp;
        boxerLeft.MovePosition(target);

        target = boxerRightGuide.transform.position;
        target += (Vector2)(boxerTarget.transform.position - boxerRightGuide.transform.position) * rightLerp;
        boxerRight.MovePosition(target);
    }

    #endregion

    public void PlayerWait(float time)
    {
        Player.player.GetPlayerIn().SetWait(time);
    }

    /// <summary>
    /// type indexes burstEffects, and Freya is also pushed straight up by burstKnockup.
    /// </summary>
    public void Burst(int type)
    {
        burstEffects[type].Play();
        freya.SetVel(Vector2.up * burstKnockup);
    }

    /// <summary>
    /// Points each surviving socket back at itself and re-enables it. It then clears any pending
    /// endVulnerable trigger so an older request does not fire later.
    /// </summary>
    public void RecallStabilizers()
    {
        for (int i = 0; i < gooStabilizers.Length; i++)
        {
            if (gooStabilizers[i] != null)
            {
                stabilizerSockets[i].target = stabilizerSockets[i].gameObject;
                stabilizerSockets[i].enabled = true;
            }
        }
        anim.ResetTrigger("endVulnerable");
    }

    public void ResetStabilizerVulnerablity()
    {
        for (int i = 0; i < gooStabilizers.Length; i++)
        {
            if (gooStabilizers[i] != null)
            {
                gooStabilizers[i].hookable = true;
            }
        }
    }

    /// <summary>
    /// Uses the same index formula as activeSplat, so N stabilizers need N+1 materials, because a
    /// ratio of 0 gives index N. Below a ratio of 0.25 it sets finalForce on Freya, which changes
    /// how her Damage reacts.
    /// </summary>
    public void CheckMaterial()
    {
        coreVisual.material = coreMaterials[(int)(gooStabilizers.Length - Mathf.Ceil(healthRatio * gooStabilizers.Length))];

        if (healthRatio < .25f)
        {
            freya.finalForce = true;
        }
    }

    public void SetHitstop(float hitstop)
    {
        LevelManager.levelManager.SetGlobalHitstop(hitstop);
    }

    #region DialogueFunctions
    public void PlayDialogue(int index)
    {
        if (index < dialogueSentences.Length && !dialogueHasPlayed[index])
        {
            dialogueSpawner.sentenceID = dialogueSentences[index];
            dialogueSpawner.CallSpawnDialogue(string.Empty);
            dialogueHasPlayed[index] = true;
        }
    }
    #endregion

    #region UISpawningFunctions
    public void InitHealthBar()
    {
        EnemyHPBarSpawner.instance.SpawnBossHealthBar(freya.hurtBox);
    }

    public void ClearHealthBar()
    {
        EnemyHPBarSpawner.instance.ClearBossHealthBar();
    }
    #endregion

    /// <summary>
    /// Retargets each surviving socket to the dragon socket at the same index. Sockets are not
    /// re-enabled here.
    /// </summary>
    public void ActivateDragonSockets()
    {
        for (int i = 0; i < gooStabilizers.Length; i++)
        {
            if (gooStabilizers[i] != null)
            {
                stabilizerSockets[i].target = dragonSockets[i];
            }
        }
    }

    #region AttackFunctions
    /// <summary>
    /// Fires only while stabilizers are active, launching along gooCore's right axis at spitForce.
    /// </summary>
    public void AcidSpit()
    {
        if (stabilizersActive)
        {
            GameObject bullet = Instantiate(acidSpit, gooCore.transform.position, Quaternion.identity);
            bullet.GetComponent<PhysObject>().SetVel(gooCore.transform.right * spitForce);
        }
    }

    public void BounceSplat()
    {
        if (stabilizersActive)
        {
            // Spawns one unit above boxerTarget and fires straight down at speed 40.
            GameObject bullet = Instantiate(bounceSplat, boxerTarget.transform.position + Vector3.up, Quaternion.identity);
            bullet.GetComponent<PhysObject>().SetVel(Vector3.down * 40);
            effectTrigger.PlayEffect("BouncySplash", boxerTarget);
        }
    }

    public void DestroyLeftFloor()
    {
        effectTrigger.PlayEffect("FinalSplash", floorLeft);
        Destroy(floorLeft);
    }

    public void DestroyRightFloor()
    {
        effectTrigger.PlayEffect("FinalSplash", floorRight);
        Destroy(floorRight);
    }

    /// <summary>
    /// Removes the breakable floor, then knocks the player up, stuns them, blocks their input and
    /// turns them to face left.
    /// </summary>
    public void DestroyFloor()
    {
        Destroy(breakableFloor);
        Player.player.SetVel(Vector2.up * floorBreakKnockup);
        Player.player.SetStunned(floorBreakStunTime);
        Player.player.GetPlayerIn().SetWait(floorBreakBlockInputTime);
        Player.player.SetFacingRight(false);
    }

    public void EnableTunnelTransition()
    {
        tunnelTransition.SetActive(true);
    }

    public void DamagePlayer(int damage)
    {
        Player.player.hurtBox.Damage(damage, Vector2.zero, 0);
        Player.player.SetStunned(1);
        LevelManager.levelManager.SetGlobalHitstop(.2f);
    }

    public void ThrowPlayer()
    {
        Player.player.SetCanLaunch(true);
        Player.player.SetVel(throwForce);
        Player.player.SetStunned(1);
    }

    public void BackSplash()
    {
        effectTrigger.PlayEffect("FinalSplashHand", finalHandBack);
    }

    public void ForeSplash()
    {
        effectTrigger.PlayEffect("FinalSplashHand", finalHandFore);
    }

    public void HandBurst()
    {
        effectTrigger.PlayEffect("FinalBurstSmall", finalHandFore);
        effectTrigger.PlayEffect("FinalBurstSmall", finalHandBack);
    }

    /// <summary>
    /// Spawns the room at Freya's x, at a fixed y of -90.5 and z of 0.
    /// </summary>
    public void SpawnFinalRoom()
    {
        Instantiate(finalRoom, 
            Vector3.right * freya.transform.position.x + 
            Vector3.up * -90.5f, 
            Quaternion.identity);
    }

    #endregion

    /// <summary>
    /// Repeats the formula from UpdateBoxer to draw where each boxer is being pulled: cyan for left
    /// and blue for right. It only draws while the left boxer is active.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (boxerLeft.gameObject.activeInHierarchy)
        {
            Vector2 target;

            target = boxerLeftGuide.transform.position;
            target += (Vector2)(boxerTarget.transform.position - boxerLeftGuide.transform.position) * leftLerp;
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(target, 2);

            target = boxerRightGuide.transform.position;
            target += (Vector2)(boxerTarget.transform.position - boxerRightGuide.transform.position) * rightLerp;
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(target, 2);
        }
    }
}
