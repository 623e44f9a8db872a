/*
 * Each LateUpdate, shows or hides the door by asking QuickKeyManager whether its key color is
 * active this frame. With invertActive, which is on by default, an active key turns the collider,
 * physics and sprite off.
 */
using UnityEngine;

public class QuickDoor : MonoBehaviour {
	public bool invertActive = true;
	public QuickKeyManager.KeyColor keyColor;

	Collider2D col;
	Rigidbody2D rb;
	SpriteRenderer sprite;

	void Awake () {
		col = GetComponent<Collider2D> ();
		rb = GetComponent<Rigidbody2D> ();
		sprite = GetComponent<SpriteRenderer> ();
	}

	void LateUpdate () {
		ToggleState (QuickKeyManager.CheckKey (keyColor));
	}

	void ToggleState (bool newState) {
		if (invertActive) {
			newState = !newState;
		}
		// Each component is optional, and a missing one is simply skipped.
		if (col != null) {
			col.enabled = newState;
		}
		if (rb != null) {
			rb.simulated = newState;
		}
		if (sprite != null) {
			sprite.enabled = newState;
		}
	}
}
