/*
 * Captures a PowerCore object that enters this object's trigger, pulls it onto the receiver's
 * position and flips a Switch once it arrives. Capture starts in OnTriggerStay2D, which stores the
 * core and disables its movement. Update then moves it at drawInSpeed through Deactivated,
 * Activating and Activated states. While Activated, Update keeps checking that the core is still
 * present and within a radius taken from the trigger collider's shape. If it is gone or out of
 * range, Deactivate releases it and may flip the switch back.
 */
using UnityEngine;

public class PowerCoreReceiver : MonoBehaviour {
	public enum ReceiverState {Deactivated, Activating, Activated}

	public float drawInSpeed;
	public Switch masterSwitch;
	public bool activateSwitchOnce = true;
	public bool firstSwitchToggleOnDeactivate;

	public ReceiverState receiverState=ReceiverState.Deactivated;

	private PowerCore powerCore;
	private Collider2D triggerCollider;

	/// <summary>
	/// activatedSwitch records that the switch has been flipped at least once, which lets
	/// activateSwitchOnce block every later flip on arrival.
	/// </summary>
	private bool activatedSwitch = false, deactivatedOnce = false;

	void Start () {
		// Falls back to a Switch on the same object when none was assigned; triggerCollider is
		// cached because its shape sets the release radius.
		if (!masterSwitch) {
			masterSwitch = GetComponent<Switch> ();
		}
		triggerCollider = GetComponent<Collider2D> ();
	}
	
	void Update () {
		// Runs only while a core is held and not yet seated. MoveTowards never overshoots, so the
		// core ends exactly on transform.position and the arrival check below can succeed.
		if (powerCore != null && receiverState != ReceiverState.Activated) {
			if (receiverState != ReceiverState.Activating) {
				receiverState = ReceiverState.Activating;
			}
			powerCore.transform.position = Vector3.MoveTowards (powerCore.transform.position, transform.position, Time.deltaTime * drawInSpeed);
			if (Tools.QuickDist (powerCore.transform.position, transform.position) <= 0) {
				receiverState = ReceiverState.Activated;
				// Equivalent to !activateSwitchOnce || !activatedSwitch. With the once flag, only
				// the first arrival flips the switch; without it, every arrival does.
				if ((activateSwitchOnce && !activatedSwitch) || !activateSwitchOnce) {
					activatedSwitch = true;
					masterSwitch.FlipCurrentState ();
				}
			}
		}
		if (receiverState == ReceiverState.Activated) {
			// The release radius is the circle's radius, or half the larger side of a box, so size
			// (2, 4) gives 2. Any other collider type leaves 0, so any reported distance above 0
			// releases the core.
			float maxRadius = 0;
			if (triggerCollider is CircleCollider2D) {
				CircleCollider2D circCol = (CircleCollider2D)triggerCollider;
				maxRadius = circCol.radius;
			} else if (triggerCollider is BoxCollider2D) {
				BoxCollider2D circCol = (BoxCollider2D)triggerCollider;
				maxRadius = circCol.size.x>circCol.size.y?circCol.size.x/2:circCol.size.y/2;
			}

			if (powerCore == null || Tools.QuickDist (transform.position, powerCore.transform.position) > maxRadius) {
				Deactivate ();
			}
		}
	}

	/// <summary>
	/// Called every physics step while something overlaps the trigger. A new core is taken only
	/// when the receiver is idle and empty, so it holds one core at a time.
	/// </summary>
	void OnTriggerStay2D(Collider2D col) {
		if (col.gameObject == Player.player.gameObject) {
			return;
		}
		if (receiverState == ReceiverState.Deactivated && powerCore == null) {
			// An object that is currently the player's hook target is left alone until the hook
			// lets go.
			if (Player.player.GetHookTar () != null && Player.player.GetHookTar ().gameObject == col.gameObject) {
				return;
			}
			// If the player's tether holds this object, the hook is reset first, so the tether
			// lets go before the receiver takes over.
			if (Player.player.GetTether () != null && Player.player.GetTether ().IsHooked (col.gameObject)) {
				Player.player.GetTether ().ResetHook ();
			}

			PowerCore pc = col.GetComponent<PowerCore> ();
			if (pc != null) {
				Debug.Log ("Activate " + col.name);
				pc.DisableMovement ();
				powerCore = pc;
				powerCore.SetNewReceiver (this);
            }
        }
	}

	/// <summary>
	/// Switches are flipped back only for a core that reached Activated and only when
	/// activateSwitchOnce is false, so the switch tracks whether a core is present. A core still
	/// Activating is dropped without any flip. The held core and the state are always cleared.
	/// </summary>
	public void Deactivate() {
		Debug.Log ("Deactivate");
		if (receiverState == ReceiverState.Activated) {
			if (!deactivatedOnce) {
				deactivatedOnce = true;
			}
			if (!activateSwitchOnce) {
				masterSwitch.FlipCurrentState ();
			}
		}
		powerCore = null;
		receiverState=ReceiverState.Deactivated;
	}
}
