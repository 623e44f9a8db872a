/*
 * Lets the player trigger an object in the level by standing near it and pressing the main button.
 * Each frame, UpdateObject measures the distance to the player and runs CheckInterctable's chain
 * of gates. When every gate passes, this object takes the static currentlyOverridingInput slot,
 * blocks button input and shows its popup. A press then runs ActivateInteractable, which flips the
 * master switch, starts the cooldown and can pause the player. At start, a BaseCondition on the
 * same object picks the StateOptions to apply. The object gives the slot back when the player
 * leaves range or is not grounded.
 */
using UnityEngine;
using System;

public class Interactable : MonoBehaviour
{
    /// <summary>
    /// Shared by every Interactable, so only one can hold the input at a time; it is set when the
    /// gates pass and cleared on leaving range or on disable.
    /// </summary>
    public static Interactable currentlyOverridingInput;
    /// <summary>
    /// When true, the first activation clears interactable, so CheckInterctable fails until Reset
    /// runs.
    /// </summary>
    public bool activateOnce = true; 
    public InteractablePopupHolder.PopupType prefabType;
    /// <summary>
    /// Entry uses distToPlayer &lt;= activationDistance, while release needs &gt;=; at exactly the
    /// limit, entry wins because it is checked first.
    /// </summary>
    public float activationDistance;
    public Vector3 popupOffset;
    public Switch masterSwitch;
    public bool resetOnRespawn;
    /// <summary>
    /// Seconds copied into cooldownTimer on each activation, counted down with scaled time.
    /// </summary>
    public float reuseCooldown;
    public float playerPause;
    /// <summary>
    /// True while this object holds the shared input slot; passed to the popup animator as
    /// "Activatable".
    /// </summary>
    public bool activatable;

    //Simple State Options
    protected bool interactable = true;
    protected float distToPlayer;
    protected Animator anim;
    protected InteractablePopup spawnedPopup;
    /// <summary>
    /// While above zero, UpdateObject skips both the claim and the release blocks and only counts
    /// down in unscaled time.
    /// </summary>
    protected float exitDelayTimer;

    protected BaseCondition condition;
    protected BaseCondition.StateOptions stateOptions;
    protected float cooldownTimer;

    /// <summary>
    /// Both branches end in Initialize; the NPC override does its own setup before calling this
    /// base version.
    /// </summary>
    void Start()
    {
        if(this is NPC)
        {
            ((NPC)this).Initialize();
        }
        else
        {
            Initialize();
        }
    }

    protected virtual void Initialize()
    {
        //Update based on your current state.
        CheckState();

        //Activate all game object styles based on state.
        ActivateStateOptions();

        //Spawn on init
        SpawnPopup();

        // Falls back to a Switch on the same object when none is assigned in the inspector.
        if(masterSwitch == null)
        {
            masterSwitch = GetComponent<Switch>();
        }
    }

    void Update()
    {
        UpdateObject();
        // One-shot objects become usable again after a checkpoint respawn.
        if(resetOnRespawn && CheckpointManager.CheckRespawned())
        {
            //Reset based on your state.
            Reset();
        }
    }

    /// <summary>
    /// Clears the shared slot and unblocks input, whichever object was holding them.
    /// </summary>
    private void OnDisable()
    {
        PlayerInput.BlockButtonInput(false);
        activatable = false;
        currentlyOverridingInput = null;
    }

    /// <summary>
    /// Returns true only when every nested gate passes. The order is distance, player Idle or
    /// Moving, not yet used, input slot free or already ours, no pausing dialogue, and no
    /// level-start info or cutscene.
    /// </summary>
    private bool CheckInterctable()
    {
        //Player is within distance of the Interactable object.
        if(distToPlayer <= activationDistance)
        {
            //The players state is ready for an interaction (ie, not in a menu or already in an action state).
            if(Player.player.CheckActState(Player.ActionState.Idle) || Player.player.CheckActState(Player.ActionState.Moving))
            {
                //This object infact has not been interacted already.
                if(interactable)
                {
                    //No currently overriding input exists, or this is the one overriding the input.
                    if(currentlyOverridingInput == this || currentlyOverridingInput == null)
                    {
                        //Dialogue is either not going on atm, or if Dialogue is going on, it is an InLevelNoPause dialogue.
                        if (!DialogueHandler.dialogueInProgress || (DialogueHandler.dialogueInProgress && DialogueHandler.activeHandler != null && DialogueHandler.activeHandler.GetDialogueBox().type == DialogueHandler.BoxType.InLevelNoPause))
                        {
                            //There isn't currently a start screen with info.
                            if (!MenuController.instance.GetLevelStartInfo().gameObject.activeInHierarchy && !CutsceneEvent.active)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The cooldown uses scaled time and the exit delay uses unscaled time, so a paused timescale
    /// stops only the cooldown.
    /// </summary>
    protected virtual void UpdateObject()
    {
        //Reset cooldown
        if(cooldownTimer>0f)
        {
            cooldownTimer -= Time.deltaTime;
        }

        distToPlayer = Tools.QuickDist(transform.position, Player.player.transform.position);

        //Update Object;
        if (exitDelayTimer <= 0f)
        {
            //Activate Activatable at this time.
            if (CheckInterctable() == true)
            {
                // An NPC that already has speech options spawned, or has no button option enabled,
                // returns here before claiming input; this also skips UpdatePopup for that frame.
                if(this is NPC)
                {
                    if(((NPC)this).GetSpawnOptions() != null || !((NPC)this).GetInteractable())
                    {
                        return;
                    }
                }

                PlayerInput.BlockButtonInput(true);
                currentlyOverridingInput = this;
                activatable = true;
                if (GetSpawnedPopup() != null)
                {
                    GetSpawnedPopup().InRange();
                    GetSpawnedPopup().gameObject.SetActive(true);
                }
                // Activation needs a fresh main-button press in the same frame the gates pass,
                // with no menu input and no cutscene.
                if (InputParser.YDown((int)InputParser.ButtonType.Main) && !MenuInput.instance.active && !CutsceneEvent.active)
                {
                    ActivateInteractable();
                }
            }
            //Deactivate Activatable at this time.
            else if (distToPlayer >= activationDistance || !Player.player.CheckPosState(Player.PositionState.Grounded)) 
            {
                // The slot is released only by its owner. If the gates fail while the player is
                // still in range and grounded, for example after a one-shot use, the slot stays
                // held.
                if (currentlyOverridingInput == this)
                {
                    PlayerInput.BlockButtonInput(false);
                    activatable = false;
                    currentlyOverridingInput = null;
                }
            }
        }
        else if(exitDelayTimer>0f)
        {
            exitDelayTimer -= Time.unscaledDeltaTime;
        }

        UpdatePopup();
    }

    /// <summary>
    /// Passes the distance, used state and held-input state to the popup animator each frame; with
    /// no popup it does nothing.
    /// </summary>
    protected virtual void UpdatePopup()
    {
        if(spawnedPopup == null)
        {
            return;
        }

        spawnedPopup.GetAnim().SetFloat("Dist To Player", distToPlayer);
        spawnedPopup.GetAnim().SetBool("Interactable", interactable);
        spawnedPopup.GetAnim().SetBool("Activatable", activatable);
        if (this is NPC)
        {
            spawnedPopup.GetAnim().SetBool("Alert", ((NPCSpeechBubble)spawnedPopup).GetAlert() && Tools.OnCamera(transform.position, 30f));
        }
    }

    /// <summary>
    /// Any call while cooldownTimer is above zero does nothing. For example, with reuseCooldown 2
    /// the next activation works only after about 2 seconds of scaled time.
    /// </summary>
    [ContextMenu("Activate")]
    protected virtual void ActivateInteractable()
    {
        if (cooldownTimer <= 0)
        {
            if (activateOnce)
            {
                interactable = false;
            }

            if (masterSwitch != null)
            {
                masterSwitch.FlipCurrentState();
            }

            cooldownTimer = reuseCooldown;

            if(playerPause>0f)
            {
                Player.player.GetPlayerIn().SetWait(playerPause);
            }
        }
    }

    /// <summary>
    /// Restores only objects that are one-shot and already used.
    /// </summary>
    [ContextMenu("Reset")]
    protected void Reset()
    {
        if(!interactable && activateOnce)
        {
            interactable = true;
        }
    }

    private void SpawnPopup()
    {
        // The popup is created once at initialization; prefabType picks its kind and popupOffset
        // places it.
        spawnedPopup = InteractablePopupHolder.instance.SpawnInteractablePopup(prefabType, gameObject, popupOffset);
    }

    //States Updates
    public virtual void CheckState()
    {
        if (condition == null)
        {
            condition = GetComponent<BaseCondition>();
        }

        // The condition's result string is mapped to StateOptions only when GetInit(true) is true.
        if (condition != null && condition.GetInit(true))
        {
            string value = condition.Evaluate();
            stateOptions = condition.GetStateOptionsFromString(value);
        }
    }

    public virtual void ActivateStateOptions()
    {
        if (stateOptions != null)
        {
            stateOptions.Activate(gameObject);
        }
    }

    /// <summary>
    /// CheckState must run first so that ActivateStateOptions applies the freshly chosen options.
    /// </summary>
    public void CheckAndActivate()
    {
        CheckState();
        ActivateStateOptions();
    }

    public InteractablePopup GetSpawnedPopup()
    {
        return spawnedPopup;
    }

    public void OverrideStartOffset(Vector3 newOffset)
    {
        popupOffset = newOffset;
    }
}
