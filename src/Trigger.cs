/*
 * Turns a 2D trigger collider into on/off signals for a Switch. Depending on the enabler,
 * qualifying objects collect in objectsInside through the collider callbacks, or the trigger flips
 * on hits, toggles, hook state or a count of cleared objects. Each frame UpdateState watches for
 * the inside count going from zero to some or back, and calls Switch on that edge. Switch flips
 * isActive and relays it to masterSwitch through TurnOn and TurnOff; Once triggers stop after
 * activatedOnce is set unless forced. Start registers with the master switch and may defer to a
 * BaseCondition component.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class Trigger : MonoBehaviour
{
	public Switch masterSwitch;
	public TriggerEnabler enabler;
	public TriggerType type;
    public bool activeAtStart = false;
    public GameObject key;
    public string containsString;
    public int numOfObjectsToClear;
    public float resetTime = 0;
    public float delayTime = 0;
    public bool autoResetOnTrigger = false; // activates and then immediately resets
    public bool resetOnRespawn = false; // automatically resets the trigger upon respawning at checkpoint
    public UnityEngine.Events.UnityEvent triggerActivationCallback;

	/// <summary>
	/// Null entries left by destroyed objects are pruned in UpdateState before counting.
	/// </summary>
	private List<GameObject> objectsInside = new List<GameObject>(); // stores gameobjects inside
    public List<GameObject> clearObjects = new List<GameObject>(); // stores objects to clear within trigger zone
	/// <summary>
	/// Inside count at the previous check, used to detect the empty-to-occupied and
	/// occupied-to-empty edges.
	/// </summary>
	private int lastCount;

	private bool isActive = false;
    private Spawner keySpawner;
    private float resetTimer = 0;
    private float delayTimer = 0;
    private Collider2D col;
    private bool activatedOnce = false;
    private int numObjectsCleared = 0;
    private Hurtbox otherHurtbox;
    private BaseCondition condition;
    private MenuPopUp objectCounterPopup;

    public float startDelay = 0;
	
	public enum TriggerEnabler {
		Player, AllObjects, Attack, KeyPrefab, KeyObject, KeyColor, KeySpawner, Grab, ByName, PlayerOrEnemy, Hooked, ClearObjects, PlayerToggle, PlayerFullHealth
	}

	public enum TriggerType {
		Once, Repeat
	}

	void Start () {
        if (masterSwitch == null) {
            masterSwitch = GetComponent<Switch>();
        }
        if (masterSwitch != null) {
            masterSwitch.AddTriggerToList(this);
        }
        // check if condition components are attached, if so base enabling of triggers on those conditions instead of key/key enabler/etc
        condition = GetComponent<BaseCondition>();
        // With a condition component, setup stops here unless Evaluate returns "on"; its state
        // options are applied inside CheckAndActivateConditions either way. With no condition the
        // call returns false, but setup continues.
        if (!CheckAndActivateConditions() && condition != null) { // is false if not meeting condition or no condition component exists.
            return;
        }
        lastCount = 0;
        if (enabler == TriggerEnabler.KeySpawner) {
            // KeySpawner needs key to be set; Destroy(this) removes only this component and takes
            // effect after the frame, so the rest of Start still runs.
            keySpawner = key.GetComponent<Spawner>();
            if (keySpawner == null) {
                Destroy(this);
            }
        }

        isActive = activeAtStart;
        // An active-at-start trigger with a delay starts off and is switched on by the startDelay
        // countdown; with delayTime 2 it turns on after 2 seconds.
        if (activeAtStart && delayTime>0) {
            isActive = false;
            startDelay = delayTime;
        }
        if (isActive) {
            if(triggerActivationCallback != null) triggerActivationCallback.Invoke();
            activatedOnce = true;
            // The master acts on its targets but does not pass the state on to its other triggers.
            TurnOn(true, false);
        }
        else {
            TurnOff(false, false);
        }

		col = GetComponent<Collider2D>();
	}

	void Update () {
        if(enabler ==TriggerEnabler.Hooked)
            HookCheck();
        UpdateState();
        if (resetOnRespawn && CheckpointManager.CheckRespawned())
            Reset();
    }

	protected virtual void UpdateState() {
		// count down the reset timer after triggering
		if (resetTime > 0) {
			// The countdown is cancelled once the trigger is back in its initial state; otherwise,
			// at zero it forces a Switch, which flips it back even for a spent Once trigger.
			if (resetTimer > 0) { // in the process of resetting
                if (IsOnInitialState())
                    resetTimer = 0;
                else {
                    resetTimer -= Time.deltaTime;
                    if (resetTimer <= 0)
                        Switch(true);
                }
			}
		}

        // start delay on trigger start up
        if(startDelay>0) {
            startDelay -= Time.deltaTime;
            if(startDelay<=0)
                Switch();
        }

        // delay on turning off
        if (objectsInside.Count == 0)
            delayTimer = delayTime;
        else if (delayTimer > 0) 
            delayTimer -= Time.deltaTime;

        // turns back off after it turns on if autoreset is set
        if (isActive && autoResetOnTrigger && delayTime > 0) {
            // Auto-reset acts only when delayTime is above zero: the trigger is switched back the
            // frame after it turns on, and the delay and count are reset.
            Switch();
            delayTimer = delayTime;
            lastCount = 0;
        }

        // turns off (if trigger should be off) if delay time has been reached
        if (objectsInside.Count == 0 || delayTimer <= 0) {
			// Attack triggers never fill objectsInside; they switch straight from
			// OnTriggerEnter2D.
			if(enabler != TriggerEnabler.Attack) {

				// remove things from list if they've gone missing
				objectsInside.RemoveAll(x => x == null);

				// delayTimer stays at delayTime while the zone is empty and counts down while
				// occupied, so an entry switches only after delayTime of occupancy and an exit
				// switches at once. With delayTime 0.5, an object that enters goes from count 0 to
				// 1 and switches after 0.5s; a change from 2 to 1 does not switch.
				if (lastCount != objectsInside.Count) { // count changed
					if (objectsInside.Count == 0) {
                        Switch();
                    }
                    else if (lastCount == 0) {
                        Switch();
                    }
				}
				lastCount = objectsInside.Count;
			}
		}

        if(enabler==TriggerEnabler.ClearObjects) {
            if (clearObjects.Count > 0) {
                // loop through game objects in trigger's list, if any are null clear them out
                for (int i = 0; i < clearObjects.Count; i++) {
                    // After a RemoveAt, the next element shifts into index i and is checked on a
                    // later frame.
                    if (clearObjects[i] == null) {
                        // this null corresponds to an object within this triggerzone that spawned it's own counter so it deletes it it's cleared
                        if (objectCounterPopup == null) {
                            objectCounterPopup = MenuPopUpHandler.instance.GetActivePopupByType(PopupType.Counter);
                        }
                        if (objectCounterPopup != null) {
                            objectCounterPopup.RemoveCounterObjects(1);
                        }
                        clearObjects.RemoveAt(i);
                        numObjectsCleared++;
                    }
                }
            }
            clearObjects.TrimExcess();

            // if the amount that were destroyed is more than set, switch
            if (numObjectsCleared >= numOfObjectsToClear) {
                if (objectCounterPopup != null) {
                    objectCounterPopup.DismissPopup(false);
                }
                objectCounterPopup = null;
                Switch();
            }
        }
	}

    [ContextMenu("Reset")]
	protected void Reset() {
		// Clears activatedOnce so a Once trigger can fire again, then turns the master off and
		// lets it forward the change; masterSwitch must be set.
		if(type == TriggerType.Once && activatedOnce) {
			activatedOnce = false;
		}
		if(masterSwitch.GetActiveStatus()) {
			masterSwitch.TurnOff(true);
		}
	}

	protected void HookCheck() {
		// For Hooked triggers, isActive follows whether the player's hook is holding this object.
		bool state = Player.player.GetHook().IsHooked(gameObject);
		if(state != isActive){
			Switch();
		}
    }

    void OnTriggerEnter2D(Collider2D other) {
        // The entry and exit filters match, so an object added on entry is removed on exit; exit
        // also covers PlayerFullHealth.
        if ((enabler == TriggerEnabler.AllObjects && other.tag != "HitBox" ||
            enabler == TriggerEnabler.Player && other.tag == "Player" ||
            enabler == TriggerEnabler.KeyObject && other.gameObject == key ||
            enabler == TriggerEnabler.KeySpawner && keySpawner.DidSpawnObject(other.gameObject) ||
            enabler == TriggerEnabler.PlayerOrEnemy && (other.tag == "Player" || other.tag == "Enemy") ||
            enabler == TriggerEnabler.ByName && other.name.Contains(containsString)
            )) {
            if (objectsInside.Contains(other.gameObject) == false) {
                objectsInside.Add(other.gameObject);
            }
        }
        if(enabler == TriggerEnabler.PlayerFullHealth && other.tag == "Player") {
            // For PlayerFullHealth, entry only caches the hurtbox; OnTriggerStay2D adds the player
            // while health equals max, and the player then stays in the list until exit even if
            // health drops.
            otherHurtbox = other.GetComponent<Hurtbox>();
        }

        // Attack and PlayerToggle bypass objectsInside and flip the trigger on every qualifying
        // entry.
        if (enabler == TriggerEnabler.Attack && other.tag == "HitBox" || enabler == TriggerEnabler.PlayerToggle && other.tag == "Player") {
            Switch();
        }
    }

    void OnTriggerStay2D(Collider2D other) {
        // for when you're enabling with a player that has full health
        if (other.tag == "Player" && otherHurtbox != null && otherHurtbox.GetHealth() == otherHurtbox.GetMaxHealth()) {
            if (!objectsInside.Contains(other.gameObject))
                objectsInside.Add(other.gameObject);
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        if ((enabler == TriggerEnabler.AllObjects && other.tag != "HitBox" ||
            enabler == TriggerEnabler.Player && other.tag == "Player" ||
            enabler == TriggerEnabler.KeyObject && other.gameObject == key ||
            enabler == TriggerEnabler.KeySpawner && keySpawner.DidSpawnObject(other.gameObject) ||
            enabler == TriggerEnabler.PlayerOrEnemy && (other.tag == "Player" || other.tag == "Enemy") ||
            enabler == TriggerEnabler.ByName && other.name.Contains(containsString) ||
            enabler == TriggerEnabler.PlayerFullHealth && other.tag == "Player"
            )) {
            if (objectsInside.Contains(other.gameObject)) {
                objectsInside.Remove(other.gameObject);
            }
        }
    }

	public void Switch(bool forced = false) {
        // forced skips the Once gate; the reset countdown uses it.
        if (forced || type == TriggerType.Repeat || (type == TriggerType.Once && !activatedOnce)) {
            if (isActive) {
                TurnOff();
            }
            else {
                TurnOn();
                // The first object inside is reported to the master as the one that activated it.
                if (objectsInside.Count > 0 && masterSwitch != null) {
                    masterSwitch.SetActivateObject(objectsInside[0]);
                }
            }
            // For Once triggers the callback runs on each switch that passes the gate, on or off;
            // Repeat triggers invoke it only from Start.
            if(type==TriggerType.Once) {
				if(triggerActivationCallback != null) triggerActivationCallback.Invoke();
				activatedOnce = true;
            }
            if (resetTime > 0) {
                resetTimer = resetTime;
            }
        }
	}

    public bool IsActive() {
        return isActive;
    }

    public bool ActivatedOnce() {
        return activatedOnce;
    }

    protected bool IsOnInitialState() {
        // True whenever isActive equals activeAtStart.
        return (isActive && activeAtStart) || (!isActive && !activeAtStart);
    }

    public void SetActiveAtStart(bool activeStatus) {
        activeAtStart = activeStatus;
    }

    public void TurnOn(bool callMaster = true, bool sendInfo = true) {
        // With no master switch, isActive is left unchanged, so Switch cannot change the trigger's
        // state.
        if (masterSwitch == null) return;

        if (callMaster) {
            masterSwitch.TurnOn(sendInfo);
        }
        isActive = true;
    }

    public void TurnOff(bool callMaster = true, bool sendInfo = true) {
        if (masterSwitch == null) return;

        if (callMaster) {
            masterSwitch.TurnOff(sendInfo);
        }
        isActive = false;
    }

    public bool CheckAndActivateConditions() {
        bool active = false;
        if (condition!=null) {
            string state = condition.Evaluate();
            if (state == "on") {
                active = true;
            }
            // The options for the evaluated state are activated whatever that state is, not only
            // for "on".
            condition.GetStateOptionsFromString(state).Activate(this.gameObject);
        }
        return active;
    }

	void OnDrawGizmos() {
		
	}
}
