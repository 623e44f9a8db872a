/*
 * A column of world buttons that slides on or off screen. Update pushes onScreen into the Animator
 * every frame. EnablePane re-enables the buttons and focuses the given world's button. DisablePane
 * turns the buttons off and leaves onScreen true when the whole menu is closing.
 */
using UnityEngine;

public class MenuObjectWorldSelectPane : MonoBehaviour {
	

	MenuObjectLevelSelect levelSelect;
	Animator anim;

	MenuObjectWorldSelectButton[] worlds = new MenuObjectWorldSelectButton[3];
	/// <summary>
	/// Starts true, so a back press from world select exits the menu rather than returning to a
	/// pane.
	/// </summary>
	bool onScreen = true;

	public void Initialize() {

		levelSelect = GetComponentInParent<MenuObjectLevelSelect> ();
		worlds = GetComponentsInChildren<MenuObjectWorldSelectButton> ();

		anim = GetComponent<Animator> ();

		foreach (MenuObjectWorldSelectButton world in worlds) {
			world.Initialize (this);
		}
	}

	// Update is called once per frame
	void Update () {

		if (anim != null) {
			// Manages the animations
			anim.SetBool ("OnScreen", onScreen);
		}

	}

	public void EnablePane(World prevSelectedWorld) {
		EnableAllButtons ();
		// GetButtonFromWorld returns null when no button has that world.
		levelSelect.SetActiveObject (GetButtonFromWorld (prevSelectedWorld));
		onScreen = true;
	}

	public void DisablePane(bool disableForClose) {
		DisableAllButtons ();

		if (!disableForClose) {
			onScreen = false;
		}
	}

	public void EnableAllButtons() {
		foreach (MenuObjectWorldSelectButton button in worlds) {
			button.EnableButton ();
		}
	}

	public void DisableAllButtons() {
		foreach (MenuObjectWorldSelectButton button in worlds) {
			button.DisableButton (false);
		}
	}

	MenuButton GetButtonFromWorld(World wor) {
		for (int x = 0; x < worlds.Length; x++) {
			if (worlds [x].world == wor) {
				return worlds [x].GetMenuButton ();
			}
		}

		return null;
	}

	public bool GetOnScreen() {
		return onScreen;
	}

}
