using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One icon on the end-of-level screen, tied to a single collectable; it animates that
/// collectable's state and, for orbs, saves it once the particle effect arrives.
/// </summary>
public class MenuObjectLevelEndObject : MonoBehaviour {

	int index;
	Image visual;

	Collectable connectedCollectable;

	Animator anim;

	MenuObjectLevelEnd.EndObjectType type;
	MenuObjectLevelEnd levelEnd;

	ParticleMoveTo spawnedMovingSystem;

	public void Initialize(int id, MenuObjectLevelEnd.EndObjectType inType) {

		index = id;

		visual = GetComponent<Image> ();

		anim = GetComponent<Animator> ();

		type = inType;

		// Cached once here, so Initialize must run before Update or TriggerCollectedEffect use
		// levelEnd.
		levelEnd = MenuController.instance.GetLevelEndInfo ();

	}

	public void SetConnectedCollectable(Collectable inObject) {
		connectedCollectable = inObject;
	}

	void Update() {

		// If it did spawn update the position every frame to make sure it is moving towards the intended location!
		if (spawnedMovingSystem != null) {

			// Make sure it wants to be at the slider end position! (Always recalculates on the update because the size can change)
			spawnedMovingSystem.SetMoveToPosition (levelEnd.GetSliderEndPos());

			// Calls update to the counters if it reaches the target position
			if (spawnedMovingSystem.GetReachedPos ()) {
				// Makes sure it hasn't been collected yet!
				if (!SaveManager.GetBool (connectedCollectable.GetUID ())) {
					// This cast assumes every object that spawns a moving effect is linked to an
					// UpgradeOrb; any other Collectable type would throw here.
					UpdateOrbCounters ((UpgradeOrb)connectedCollectable);
				}
			}
		}

	}

	public void UpdateAnimator(bool onScreen = true) {


		// This chunk updates the activity as it is spawned!
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
		}

		anim.SetBool ("OnScreen", onScreen);

		// This object has been collected this time around
		if (connectedCollectable.GetCollected()) {

			// CollectedState 2 is collected this run, 1 is saved from an earlier run, 0 is never
			// collected; the animator states depend on these numbers.
			anim.SetInteger ("CollectedState", 2);

		} 

		// This object has been collected at some point it is just not gone yet
		else if (SaveManager.GetBool(connectedCollectable.GetUID())) {
			
			anim.SetInteger ("CollectedState", 1);

		} 

		// This object hasn't been collected yet
		else {
			
			anim.SetInteger ("CollectedState", 0);

		}

	}

	// Called from the animation to go to the next in the queue!
	public void TriggerAnimFinished() {

		Debug.Log ("Triggered the anim");
		// Triggers the next one in the chain
		if (type == MenuObjectLevelEnd.EndObjectType.Upgradium) {
			// Only Upgradium orbs chain into the next object, so other types end the sequence after
			// their own animation.
			MenuController.instance.GetLevelEndInfo().GetObjectCountArea(type).TriggerNextObject(this);
		}

	}

	public void TriggerCollectedEffect() {
		
		if (levelEnd.GetEffectTrigger () != null) {
			
			// The effect is spawned as a child of this object, so zeroing its local position
			// starts it exactly on the icon.
			spawnedMovingSystem = levelEnd.GetEffectTrigger ().PlayEffect ("orbCollected", gameObject).GetComponent<ParticleMoveTo> ();
			spawnedMovingSystem.transform.localPosition = Vector3.zero;

		}

	}

	void UpdateOrbCounters(UpgradeOrb currentOrb) {

		// The save flag is checked again here as well as in Update, so the orb is counted and
		// saved at most once even though the effect stays at its target for many frames.
		if (currentOrb.GetCollected() && !SaveManager.GetBool(currentOrb.GetUID())) {

			UpgradeManager.GetOrb ();	
			SaveManager.Set (currentOrb.GetUID (), true);
			// index tells the slider which orb has just been added.
			levelEnd.UpdateLevelSlider (true, index);

		}

	}

	/// <summary>
	/// The moving effect is destroyed here because it would otherwise keep calling into a
	/// collectable that is now null.
	/// </summary>
	public void Reset() {

		// Used for the deactivation of the object in the pool that it is linked to!
		connectedCollectable = null;

		anim.SetBool ("OnScreen", false);
		anim.SetBool ("Collected", false);
		// Jumping straight to "Not Visible" stops a pooled object from replaying its old animation
		// when it is reused.
		anim.Play ("Not Visible");

		if (spawnedMovingSystem != null) {
			Destroy (spawnedMovingSystem.gameObject);
			spawnedMovingSystem = null;
		}
	}

	public float GetVisualXSize() {
		return visual.rectTransform.sizeDelta.x;
	}
		
	public int GetIndex() {
		return index;
	}

	public Collectable GetConnecedObject() {
		return connectedCollectable;
	}

}
