/*
 * Slides the confirm window between its off-screen start and a target position. An Animator drives
 * progressToPosition, Update lerps from startPos to endPos each frame, and ReachedEndPos makes the
 * end the new start. Initialize moves the window in and focuses its first button. DeclineLoad
 * sends it back and disables its buttons. ConfirmLoad starts the transition to the selected
 * level's scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectLevelSelectConfirm : MonoBehaviour {

	[HideInInspector]
	public float progressToPosition;

	Vector3 startPos;
	Vector3 endPos;
	Vector3 offScreenPos;

	MenuObjectLevelSelectButton selectedLevel;
	Animator anim;

	MenuObjectLevelSelect levelSelect;

	Button[] buttons = new Button[2];

	bool active;
	bool initialized;

	// Use this for initialization
	void Start () {

		// The scene position at Start becomes the off-screen resting position that DeclineLoad
		// returns to.
		startPos = transform.localPosition;
		offScreenPos = startPos;

	}

	public void Initialize(MenuObjectLevelSelectButton inLevel, Vector3 inEndPos) {


		if (!initialized) {
			anim = GetComponent<Animator> ();
			buttons = GetComponentsInChildren<Button> ();
			levelSelect = GetComponentInParent<MenuObjectLevelSelect> ();

			initialized = true;
		}

		// Makes the buttons interactable again
		foreach(Button button in buttons) {
			button.interactable = true;
		}

		// sets the objects as the currently decided choices
		levelSelect.SetActiveObject (buttons[0]);

		// Sets the level of the selected button
		selectedLevel = inLevel;
		endPos = inEndPos;

		// Starting from the current position lets a move begun mid-slide continue without a jump.
		startPos = transform.localPosition;

		anim.SetTrigger ("Start Move");

		active = true;
	}

	// Update is called once per frame
	void Update () {


		transform.localPosition = Vector3.Lerp (startPos, endPos, progressToPosition);

	}

	public void ConfirmLoad() {

		GameManager.instance.CreateTransition (selectedLevel.GetLevelInfo ().loadLevel);

	}

	public void DeclineLoad(bool callLevelSelect = false) {

		endPos = offScreenPos;
		anim.SetTrigger ("Start Move");

		// Makes the buttons non-interactable
		foreach(Button button in buttons) {
			button.interactable = false;
		}

		// Defaults to false because GoBack calls CloseConfirmWindow itself after declining.
		if (callLevelSelect) {
			levelSelect.CloseConfirmWindow ();
		}
		active = false;
	}

	public void ReachedEndPos() {
		// Once the end is reached, start and end match and progress is zero, so the lerp holds
		// still.
		startPos = endPos;
		progressToPosition = 0;
	}

	public bool GetActive() {
		return active;
	}

}
