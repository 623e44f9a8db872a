/*
 * Pins a grabbed PhysObject to this object while the player stays in the Attacking action state,
 * then lets it go. StartSmash saves both rigidbodies' constraints, freezes both bodies, parents
 * the target here and pauses PlayerInput. FixedUpdate and LateUpdate re-pin the target and redraw
 * the hook line each frame. Either one calls EndSmash once the target is gone or the state
 * changes, and EndSmash restores the bodies, unpauses input and gives an Enemy a downward
 * velocity.
 */
using UnityEngine;

public class HookSmash : MonoBehaviour {
	public Player player;
	public PhysObject target;
	[Header ("Target Settings")]
	public float smashLaunchVel = 60f;
	bool				isActive;

	/// <summary>
	/// Filled by StartSmash and restored by EndSmash, so each StartSmash needs its EndSmash before
	/// the next one; otherwise the value saved here would already be FreezeAll.
	/// </summary>
	RigidbodyConstraints2D playerConst;
	RigidbodyConstraints2D targetConst;

	TrailRenderer 		trail;

	public void StartSmash(PhysObject newTar) {
		Debug.Log ("bloof");

		isActive = true;

		if(player == null) {
			player = GetComponentInParent<Player>();
		}

		player.EndGrab();

		PlayerInput.Pause();

		playerConst = player.GetRB().constraints;
		player.GetRB().constraints = RigidbodyConstraints2D.FreezeAll;
		player.GetRB().bodyType = RigidbodyType2D.Static;
		player.GetRB().velocity = Vector2.zero;

		target = newTar;
		target.transform.parent = transform;
		target.transform.localPosition = Vector3.zero;

		targetConst = target.GetRB().constraints;
		target.GetRB().constraints = RigidbodyConstraints2D.FreezeAll;
		target.GetRB().bodyType = RigidbodyType2D.Static;
		target.GetRB().velocity = Vector2.zero;

		// The don't-die flag set here for Enemy and Bomb targets is cleared in EndSmash for the
		// same two types, so changes to one side need the matching change on the other.
		if(target is Enemy) {
			((Enemy)target).hurtBox.SetDontDie(true);
		}

		if(target is Bomb) {
			((Bomb)target).GetHurtBox().SetDontDie(true);
		}

		if(trail == null) {
			trail = GetComponentInChildren<TrailRenderer>();
		}

		UpdateLine(true);
	}

	void FixedUpdate() {
		if(isActive) {
			if(target != null && player.CheckActState(Player.ActionState.Attacking)) {
				player.GetRB().velocity = Vector2.zero;

				target.GetRB().velocity = Vector2.zero;
				target.transform.localPosition = Vector3.zero;

				if(trail != null) {
					// Multiplying by the sign of lossyScale.z keeps the trail on the positive
					// world z side when the hierarchy is mirrored: a z scale of -1 gives local
					// -7.5, which lands at world +7.5.
					trail.transform.localPosition = Vector3.forward * Mathf.Sign(transform.lossyScale.z) * 7.5f;
				}
			} else {
				EndSmash();
			}
		}
	}

	void LateUpdate() {
		if(isActive) {
			if(target != null && player.CheckActState(Player.ActionState.Attacking)) {
				UpdateLine(true);
			} else {
				EndSmash();
			}
		}
	}

	public void EndSmash() {
		UpdateLine(false);

		PlayerInput.Unpause();

		player.GetRB().constraints = playerConst;
		player.GetRB().bodyType = RigidbodyType2D.Dynamic;

		if(target != null) {
			target.transform.parent = null;
			target.GetRB().constraints = targetConst;
			target.GetRB().bodyType = RigidbodyType2D.Dynamic;

			if(target is Enemy) {
				if(target.GetComponent<Hurtbox>().GetHealth() <= 0) {
					target.HoldVel(Vector2.down * smashLaunchVel, 2f, true, false, true);
				} else {
					target.HoldVel(Vector2.down * smashLaunchVel, 2f, true, false, true);
				}

				((Enemy)target).hurtBox.SetDontDie(false);
			}

			if(target is Bomb) {
				((Bomb)target).GetHurtBox().SetDontDie(false);
			}

			target = null;
		}

		isActive = false;
	}

	void UpdateLine(bool enabled = true) {
		LineRenderer line = player.GetHook().GetLine();

		if(target != null && enabled) {
			line.enabled = true;

			for(int i = 0; i < line.positionCount; ++i) {
				// Spreads the points evenly from the line's own position to the target; with 5
				// points, t is 0, 0.25, 0.5, 0.75 and 1.
				line.SetPosition (i, Vector2.Lerp(line.transform.position, target.transform.position, i / (line.positionCount - 1f)));
			}

			player.GetHook().SetHookPos(target.transform.position);
			player.GetHook().UpdateIK();
		} else {
			line.enabled = false;
		}
	}

	public bool GetIsActive() {
		return isActive;
	}

	void OnDrawGizmos() {
		if (isActive) {
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(transform.position, player.transform.position);
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, 1f);
		}
	}
}
