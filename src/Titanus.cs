/*
 * Boss enemy whose actions are mostly started by public methods setting flags, with
 * SetAnimationTime taking an AnimationEvent. FixedUpdate and UpdateStates then act on those flags
 * each physics step: walking, charging, jumps to the stomp corners, holding a bitten player,
 * camera shake and a camera zoom. Health stages swap animator controllers from `behaviours`, and
 * dying switches to the last one. Separate timers end invulnerability and a state-change lock even
 * during hitstop or when off camera. TitanusExplosionHitbox is an explosion hitbox that ignores
 * the boss.
 */
using UnityEngine;

public class Titanus : Enemy
{
    [Header("Boss")]
    public GameObject stompLocation1;
    public GameObject stompLocation2;

    public GameObject exitDoor;
    public CameraShakeAsset shakeAsset;
    public float shakeTimer = 0.1f;
    private float shakeTimer_internal;
    private CameraMovement camMov;

    [Header("Throw Settings")]
    public GameObject[] throwObjects;
    public Vector2[] throwDirs;

    [Header("Behaviours")]
    public RuntimeAnimatorController[] behaviours;

    public float stompJumpHeight = 2.0f;
    public float biteJumpHeight = 2.0f;
    public float lungeJump = 3.0f;
    public float biteZoomOrthoSize = 5.0f;
    public float zoomVelocity = 1.0f;
    public AnimationCurve zoomBehav = AnimationCurve.Linear(0, 0, 1, 1);
    public Vector2 spitForce = new Vector2(4, 0);
    private Vector3 registeredLungePosition;

    [Header("Dialogue Settings")]
    public DialogueSpawner dialogueSpawner;
    public string[] dialogueSentences;
    private bool[] dialogueHasPlayed;

    public GameObject musicObject;

    private bool charge;
    private bool stoppingCharge;
    private bool walking;
    private bool biteConnected;
    private bool laser;
    [HideInInspector] public bool clawing;
    private bool biting;
    private bool jumping;
    private bool stomping;
    private int behaviourIndex;
    bool biteZoomIn;
    bool biteZoomOut;
    float zoomTimer;
    float previousCameraOrthoSize;
    float aimedOrthoSize;
    Vector3 cameraZoomStartPos;
    Vector3 cameraZoomEndPos;
    float zoomElapsedTime;
    float zoomTotalTime;

    private SpriteRenderer renderer;
    private float startingY;
    private bool invulnerable;
    private float changingStateTimer;
    private const float changingStateDuration = 0.5f;
    private bool checkChangeStateLock;
    private const float countdownInvulnerable = 0.5f;
    private float countdownTimer;
    private bool onCountdown;
    private bool dead;
    private float recoveryTimeSlowDown;
    private float orbIntervalTimer;

    // Start is called before the first frame update
    void Start()
    {
        camMov = FindObjectOfType<CameraMovement>();
        behaviourIndex = 0;
        Initialize();
        shakeTimer_internal = 0;
        renderer = GetComponentInChildren<SpriteRenderer>();

        // One played flag per sentence, so PlayDialogue can show each sentence at most once.
        dialogueHasPlayed = new bool [dialogueSentences.Length];
        for (int i = 0; i < dialogueHasPlayed.Length; i++)
        {
            dialogueHasPlayed[i] = false;
        }

    }

    //Physics update
    void FixedUpdate()
    {
        if (GetHitStop())
        {
            UpdateHitstop();
        }
        else
        {
            PhysUpdates();
            if (Tools.OnCamera(transform.position, 30))
            {
                UpdateStates();
            }
        }

        //InvulnerableCountdown
        if (onCountdown)
        {
            countdownTimer -= Time.deltaTime;
            if (countdownTimer < 0)
            {
                hurtBox.SetInvulnerable(false);
                onCountdown = false;
            }
        }

        //CheckChangeStateLock
        if (checkChangeStateLock && (changingStateTimer -= Time.deltaTime) <= 0)
        {
            checkChangeStateLock = false;
            anim.SetBool("lockChangeState", false);
        }

        //Dead
        if (hurtBox.health < 1 && !dead)
        {
            dead = true;
            anim.SetTrigger("Dead");
        }
    }

    protected override void UpdateStates()
    {
        // Facing shows only through the mirrored scale, because the SetFacingRight override just
        // stores the flag.
        transform.localScale = new Vector3(facingRight ? 1 : -1, 1, 1);
        UpdateChecks();
        UpdateAnimator();
        // Within 9 units of x = 0 the pushback is zero. Beyond that it takes the side of the
        // player: a boss at x = 10 with the player at -3 gives -1.
        forcePushback = Mathf.Abs(transform.position.x) < 9 ? 0 : (int)Mathf.Sign(Player.player.transform.position.x);

        if (charge)
        {
            Charging();
        }

        if (jumping)
        {
            // A jump counts as landed only while falling and grounded; `jumping` itself stays set
            // until ResetStates.
            if (rb.velocity.y < 0 && CheckGround(false))
            {
                SetVel(Vector2.zero);
                stomping = false;
            }
        }

        if (biteConnected)
        {
            Player.player.GetRB().isKinematic = true;
            // The bitten player is held at the hitbox's collider offset, mirrored by facing, and
            // the one-second stun is renewed every step, so it lasts as long as the bite.
            Player.player.transform.position = hitBox.transform.position + Vector3.Scale(hitBox.GetCollider().offset, new Vector2(FacingMult(), 1));
            Player.player.SetStunned(1.0f);
        }

        if (walking)
        {
            Walking();
        }

        if (shakeTimer_internal > 0)
        {
            // Counts down in fixed steps and releases the camera shake when it reaches zero; a
            // negative value is reset to zero.
            shakeTimer_internal -= Time.fixedDeltaTime;
            if (shakeTimer_internal <= 0)
            {
                UnloadCameraShake();
            }
        }
        else { shakeTimer_internal = 0; }

        float zoomPercent = 0;
        if (biteZoomIn || biteZoomOut)
        {
            // Progress is the elapsed time, scaled by `zoomVelocity`, divided by the total,
            // clamped and passed through the curve. A time of 2 with velocity 1 and 0.02 s steps
            // takes 100 steps.
            zoomElapsedTime += Time.fixedDeltaTime * zoomVelocity;
            zoomPercent = Mathf.Clamp01(zoomElapsedTime / zoomTotalTime);
            zoomPercent = zoomBehav.Evaluate(zoomPercent);
            if (biteZoomIn)
                cameraZoomEndPos = Player.player.transform.position;
            float zoomValue = Mathf.Lerp(previousCameraOrthoSize, aimedOrthoSize, zoomPercent);
            Vector3 movement = Vector3.Lerp(cameraZoomStartPos, cameraZoomEndPos, zoomPercent);
            movement.z = camMov.transform.position.z;
            camMov.transform.position = movement;
            Camera.main.orthographicSize = zoomValue;

            // The end is detected when the curve's output is exactly 1, which the default linear
            // curve gives at full progress.
            if (zoomPercent == 1)
            {
                if (biteZoomOut)
                {
                    // Finishing a zoom-out gives camera control back to CameraMovement.
                    CameraMovement.lockUpdate = false;
                }
                if (!biteZoomIn)
                    biteZoomIn = false;
                biteZoomOut = false;
            }
        }
        // After a completed zoom-in the camera keeps tracking the player.
        if (biteZoomIn && zoomPercent == 1)
        {
            Vector3 movement = Player.player.transform.position;
            movement.z = camMov.transform.position.z;
            camMov.transform.position = movement;
        }

    }

    public void PlayerWait(float time)
    {
        Player.player.GetPlayerIn().SetWait(time);
    }

    public void RegisterLungePoint()
    {
        registeredLungePosition = Player.player.transform.position;
    }

    public void JumpToOppositeCorner()
    {
        // Facing right jumps to the right corner (stompLocation2), facing left to the left one
        // (stompLocation1).
        Vector3 newPosition = facingRight ? stompLocation2.transform.position : stompLocation1.transform.position;
        // Uses the bite jump height rather than the stomp height.
        Jump(newPosition, biteJumpHeight);
    }

    public void LoadCameraShake(float timer, CameraShakeAsset asset)
    {
        // Setting the timer starts a countdown in UpdateStates that calls UnloadCameraShake; a
        // null asset still sets the timer.
        shakeTimer_internal = timer;
        if (asset != null)
        {
            camMov.LoadShakeProperties(asset);
        }
    }

    public void UnloadCameraShake()
    {
        camMov.UnloadShakeProperties();
    }

    public void SpitPlayer()
    {
        if (biteConnected)
        {
            Player.player.GetRenderer().enabled = true;
            Player.player.GetRB().isKinematic = false;
            biteConnected = false;
            Player.player.Damage();
            // Rewrites the stored force with a sign set by facing: (4,0) facing left becomes
            // (-4,0). Taking Abs keeps later spits correct.
            spitForce.x = facingRight ? Mathf.Abs(spitForce.x) : Mathf.Abs(spitForce.x) * (-1);
            Player.player.GetRB().velocity = spitForce;
        }
    }

    public void AbortSpit()
    {
        // Releases the player as SpitPlayer does, without damage or launch; ResetStates and Die
        // rely on it.
        if (biteConnected)
        {
            Player.player.GetRenderer().enabled = true;
            Player.player.GetRB().isKinematic = false;
            biteConnected = false;
        }
    }

    public void EnableWalk()
    {
        walking = true;
    }

    public void DisableWalk()
    {
        walking = false;
    }

    public override void SetFacingRight(bool newRight)
    {
        facingRight = newRight;
    }

    public void ClawConnected()
    {
        clawing = false;
        anim.SetTrigger("ClawConnected");
    }

    public void BiteConnected()
    {
        // Turns a pending bite into a hold: the player is hidden, and UpdateStates pins them while
        // `biteConnected` is set.
        biting = false;
        anim.SetTrigger("BiteConnected");
        Player.player.GetRenderer().enabled = false;
        biteConnected = true;
    }
    public void Laser()
    {
        laser = true;
    }

    public void EnableClaw()
    {
        clawing = true;
    }

    public void EnableBite()
    {
        Debug.Log("yes bite");
        biting = true;
    }
    public void DisableBite()
    {
        Debug.Log("no bite");
        biting = false;
    }

    public void JumpToPlayer()
    {
        Jump(new Vector3(registeredLungePosition.x, transform.position.x + col.bounds.extents.y, 0), lungeJump);
    }

    public void StartCharge()
    {
        charge = true;
        // Stores the height that Charging holds the boss to for the whole charge.
        startingY = transform.position.y;
    }

    private void Charging()
    {
        Move();
        // After moving, the vertical position is forced back to the start, so the charge stays
        // level.
        Vector3 movement = transform.position;
        movement.y = startingY;
        transform.position = movement;

        float facing = FacingMult();
        // `stoppingCharge` makes EncounteredWall fire only once per charge, until StopCharge
        // clears it.
        if (CheckWall(facing * 8, false, false) && !stoppingCharge)
        {
            EndHoldVel();
            stoppingCharge = true;
            anim.SetTrigger("EncounteredWall");
        }
    }

    public void StopCharge()
    {
        stoppingCharge = false;
        charge = false;
    }

    private void Walking()
    {
        Move();
        if (CheckWall(FacingMult()))
        {
            walking = false;
            anim.SetTrigger("EncounteredWall");
        }
    }

    public void Throw(int throwIndex = 0)
    {
        // The index has to be valid for both arrays and have a prefab, otherwise nothing is
        // thrown.
        if (throwIndex < throwObjects.Length && throwIndex < throwDirs.Length && throwObjects[throwIndex] != null)
        {
            Vector2 position = hitBox.transform.position + Vector3.Scale(hitBox.GetCollider().offset, new Vector2(FacingMult(), 1));
            GameObject newObject = Instantiate(throwObjects[throwIndex], position, Quaternion.identity);
            PhysObject newPhysObject = newObject.GetComponent<PhysObject>();
            // Throw velocities are authored for a FacingMult of 1 and mirrored on x.
            newPhysObject.GetRB().velocity = Vector3.Scale(throwDirs[throwIndex], new Vector2(FacingMult(), 1));
            if (newPhysObject is Bomb)
            {
                (newPhysObject as Bomb).SetLastParent(hurtBox);
            }
        }
    }

    public void Stomp()
    {
        // `this` is needed because the local `stomping` below hides the field.
        this.stomping = true;
        Vector2 titanusPosition = new Vector2(transform.position.x, transform.position.y);
        Vector2 stompPos1 = new Vector2(stompLocation1.transform.position.x, stompLocation1.transform.position.y);
        Vector2 stompPos2 = new Vector2(stompLocation2.transform.position.x, stompLocation2.transform.position.y);
        // Picks the corner farther from the boss; when the distances are equal it picks
        // stompLocation2.
        Vector3 stomping = (Tools.QuickDist(titanusPosition, stompPos1) > Tools.QuickDist(titanusPosition, stompPos2)) ? stompLocation1.transform.position : stompLocation2.transform.position;
        Jump(stomping, stompJumpHeight);
    }

    private void Jump(Vector3 stompLocation, float height)
    {
        jumping = true;

        Vector2 jumpForce = Vector2.zero;
        // The launch speed for the given height is sqrt(2·h·|g|), and `apex` is the whole
        // up-and-down flight time, 2·vy/|g|. With h = 2 and g = -9.81: vy ≈ 6.26, time ≈ 1.28 s,
        // and a 10-unit gap gives vx ≈ 7.83.
        jumpForce.y = Mathf.Sqrt(Mathf.Abs(2 * height * Physics2D.gravity.y));
        float apex = Mathf.Abs(jumpForce.y / Physics2D.gravity.y) * 2;
        jumpForce.x = (stompLocation.x - transform.position.x) / apex;

        SetVel(jumpForce, true);
    }

    protected override void UpdateAnimator()
    {
        anim.SetBool("Grounded", grounded);
        // The x distance is multiplied by FacingMult, so its sign follows the boss's facing rather
        // than the world axis.
        anim.SetFloat("xDist", (Player.player.transform.position.x - transform.position.x) * FacingMult());
        anim.SetFloat("yDist", (Player.player.transform.position.y - transform.position.y));
        anim.SetFloat("Random", UnityEngine.Random.value);
        anim.SetBool("PlayerOnSight", CheckLoS());

        // Distances to the corners are measured from the bottom of the collider, not from its
        // center.
        float stompDist1 = Tools.QuickDist(new Vector2(transform.position.x, transform.position.y - col.bounds.extents.y), new Vector2(stompLocation1.transform.position.x, stompLocation1.transform.position.y));
        float stompDist2 = Tools.QuickDist(new Vector2(transform.position.x, transform.position.y - col.bounds.extents.y), new Vector2(stompLocation2.transform.position.x, stompLocation2.transform.position.y));
        anim.SetFloat("DistStomp1", stompDist1);
        anim.SetFloat("DistStomp2", stompDist2);

        float minDist = (stompDist1 < stompDist2) ? stompDist1 : stompDist2;

        anim.SetBool("FacingRight", facingRight);
        // At a corner means the nearer stomp location is less than 1 by QuickDist.
        anim.SetBool("IsAtCorner", minDist < 1);
        anim.SetInteger("Health", hurtBox.GetHealth());
    }

    public void ResetStates()
    {
        FacePlayer();
        anim.ResetTrigger("EncounteredWall");
        // A Dizzy trigger is kept after death; otherwise it is cleared with the other triggers.
        if (!dead)
        {
            anim.ResetTrigger("Dizzy");
        }
        walking = false;
        charge = false;
        clawing = false;
        jumping = false;
        stomping = false;
        // AbortSpit has to run while `biteConnected` is still true, so a held player is shown and
        // freed before the flag is cleared.
        AbortSpit();
        biteConnected = false;
        laser = false;
        biting = false;
        SetVel(Vector2.zero);
        EndAttack();
    }

    public void SetAnimationTime(AnimationEvent animEvent)
    {
        SetAnimation(animEvent.stringParameter);
        // The animation name comes from the event's string parameter and the start time from its
        // float parameter.
        spineCon.SetTime(animEvent.floatParameter);
    }

    public void JumpToLeftCorner()
    {
        Vector3 stompLocation = stompLocation1.transform.position;
        Jump(stompLocation, jumpHeight);
    }
    public void JumpToRighttCorner()
    {
        Vector3 stompLocation = stompLocation2.transform.position;
        Jump(stompLocation, jumpHeight);
    }

    public void EndAttack()
    {
        Player.player.GetRB().isKinematic = false;
    }

    public void FacePlayer(int middleOfTheScreen = 1)
    {
        // A value of 1 turns the boss toward the arena center at x = 0: at x = 5 facing right it
        // turns around. Any other value turns it toward the player.
        if (middleOfTheScreen == 1)
        {
            if (transform.position.x > 0 && facingRight)
            {
                TurnAround();
            }
            else if (transform.position.x < 0 && !facingRight)
            {
                TurnAround();
            }
        }
        else
        {
            if ((Player.player.transform.position.x - transform.position.x) < 0 && facingRight)
            {
                TurnAround();
            }
            else if ((Player.player.transform.position.x - transform.position.x) > 0 && !facingRight)
            {
                TurnAround();
            }
        }
        
    }

    public void ChangeTitanusStage()
    {
        // Stops at the last controller: with three behaviours the index goes 0, 1, 2 and then
        // stays. Vulnerability is restored either way.
        if (behaviourIndex + 1 < behaviours.Length)
        {
            anim.runtimeAnimatorController = behaviours[++behaviourIndex];
        }
        SetVulnerableTitanus();
    }
    public void SetInvulnerableTitanus()
    {
        hurtBox.SetInvulnerable(true);
        anim.SetBool("ChangingState", true);
    }

    public void LockStateChange()
    {
        anim.SetBool("lockChangeState", true);
    }
    public void SetVulnerableTitanus()
    {
        hurtBox.SetInvulnerable(false);
        anim.SetBool("ChangingState", false);
        // Starts the 0.5 s timer that FixedUpdate uses to clear `lockChangeState`.
        changingStateTimer = changingStateDuration;
        checkChangeStateLock = true;
    }

    public void SetInvulnerableForBomb()
    {
        // Only arms the countdown; FixedUpdate calls SetInvulnerable(false) once 0.5 s have
        // passed.
        countdownTimer = countdownInvulnerable;
        onCountdown = true;
    }

    public void PlayDialogue(int index)
    {
        // Indexes past the end and sentences already played are ignored.
        if (index < dialogueSentences.Length && !dialogueHasPlayed[index])
        {
            dialogueSpawner.sentenceID = dialogueSentences[index];
            dialogueSpawner.CallSpawnDialogue(string.Empty);
            dialogueHasPlayed[index] = true;
        }
    }

    public override void Hit(Hurtbox other)
    {
        base.Hit(other);
        // A hit landed while clawing or biting becomes the matching connected state, which starts
        // its follow-up animation.
        if(clawing)
        {
            ClawConnected();
        }
        if (biting)
        {
            BiteConnected();
        }
    }

    public override void Damage()
    {
        base.Damage();
    }

    public override bool CanDamage(Hitbox other)
    {
        Debug.Log("Hit by " + other.gameObject);
        // Explosions are recognized by their spawned clone name and make the boss dizzy, whether
        // or not damage is then allowed.
        if (other.gameObject.name == "Explosion(Clone)")
        {
            Debug.Log("Ka-Bomb!");
            anim.SetTrigger("Dizzy");
        }
        // The achievement unlocks when a hitbox with Fireball in its name deals enough damage to
        // finish the boss: health 3 and damage 3 qualifies.
        if(hurtBox.GetHealth() - other.damage <= 0 && other.name.Contains("Fireball"))
        {
            AchievementsManager.instance.UnlockAchievement("Nice Shot!");
        }
        return base.CanDamage(other);
    }

    public override void Die()
    {
        Debug.Log("No!  NOOOOO!");
        AbortSpit();
        // Death uses the final controller in `behaviours`.
        anim.runtimeAnimatorController = behaviours[behaviours.Length - 1];
        dead = true;
    }

    public void GlobalHitstop(float time)
    {
        LevelManager.levelManager.SetGlobalHitstop(time);
    }

    public void ActivateExit()
    {
        // The exit appears only once, 8 units from the center on the side opposite the boss: a
        // boss at x = 6 puts it at (-8, -3.5).
        if (exitDoor != null && !exitDoor.activeSelf)
        {
            exitDoor.transform.position = new Vector3(8 * -Mathf.Sign(transform.position.x), -3.5f, 0);
            exitDoor.SetActive(true);
        }
    }

    public void BiteZoomIn(float time)
    {
    }
    public void BiteZoomOut(float time)
    {
        biteZoomOut = true;
        biteZoomIn = false;
        zoomElapsedTime = 0;
        zoomTotalTime = time;
        CameraMovement.lockUpdate = true;
        // The stored size becomes the target and the current size is saved, so the zoom-out heads
        // back to the stored size. The camera moves from the player to the point the current room
        // allows.
        aimedOrthoSize = previousCameraOrthoSize;
        previousCameraOrthoSize = Camera.main.orthographicSize;
        cameraZoomStartPos = Player.player.transform.position;
        cameraZoomEndPos = camMov.GetCurrentRoom().FitPoint(Player.player.transform.position);
    }

    public void TurnOnWalls()
    {
        // Turns on every SpikeWalls object in the scene.
        SpikeWalls[] walls = FindObjectsOfType<SpikeWalls>();
        for (int i = 0; i < walls.Length; i++)
        {
            walls[i].TurnOnWall();
        }
    }

    public void InitHealthBar()
    {
        EnemyHPBarSpawner.instance.SpawnBossHealthBar(hurtBox);
    }

    public void ClearHealthBar()
    {
        EnemyHPBarSpawner.instance.ClearBossHealthBar();
    }

}

public class TitanusExplosionHitbox : Hitbox
{

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Hit(Hurtbox target)
    {
        // Explosions from this hitbox never damage the boss itself.
        if (target.GetComponent<Titanus>() != null)
            return;

        base.Hit(target);

    }
}
