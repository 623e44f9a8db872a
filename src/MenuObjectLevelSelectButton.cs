/*
 * A level button on a world pane. Initialize finds its child text and images by name, stores its
 * LevelInfo, sets the difficulty sprite and writes its label. Highlighting it fills the active
 * highlight panel with its level. Triggering it opens the confirm window. TriggerMoveLeft and
 * TriggerMoveRight return false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuObjectLevelSelectButton : ExtendedButton {

	LevelInfo levelInfo;

	int buttonPos;

	Text levelName;

	Image frame;
	Image background;
	Image difficultyImage;

	MenuObjectLevelSelect levelSelect;
	MenuObjectLevelSelectPane ownerPane;

	MenuColors sendColor;

	public void Initialize(MenuObjectLevelSelectPane inOwner, LevelInfo inLevelInfo, World inWorld, int inButtonPos) {

		// Gathers and sets all the texts and info for the menu!
		levelSelect = GetComponentInParent<MenuObjectLevelSelect> ();
		ownerPane = inOwner;
		buttonPos = inButtonPos;

		levelName = GetComponentInChildren<Text> ();

		sendColor = MenuController.instance.GetColorFromID (inWorld);

		// Checks run in this order. A child whose name contains "Frame" becomes the frame, the
		// button's own Image becomes the background, and a child containing "Difficulty" becomes
		// the difficulty icon.
		Image[] childImages = GetComponentsInChildren<Image> ();
		foreach (Image current in childImages) {
			// Sets the correct image objects to the right slots
			if (current.name.Contains ("Frame")) {
				frame = current;
			} else if (current.gameObject == gameObject) {
				background = current;
			} else if (current.name.Contains ("Difficulty")) {
				difficultyImage = current;
			}
		}

		// Sets the select levelinfo getting recieved
		levelInfo = inLevelInfo;

		SetDifficultyImage ();

		// A level with an unlockVar stays hidden until that dialogue variable is true or
		// unlockBossLevels is set. While hidden it shows the translated "???" and no difficulty
		// icon. A level without an unlockVar always shows its upper-cased name.
		if (levelInfo.unlockVar != null) {
			if (DialogueHandler.instance.CheckDialogueVariable (levelInfo.unlockVar) || levelSelect.unlockBossLevels) {
				levelName.text = LocalizationDictionary.Translate (levelInfo.levelName).ToUpper ();
				difficultyImage.gameObject.SetActive (true);
			} else {
				levelName.text = LocalizationDictionary.Translate ("???");
				difficultyImage.gameObject.SetActive (false);
			}
		} else {
			levelName.text = LocalizationDictionary.Translate (levelInfo.levelName).ToUpper();
		}
	}

	public void TriggerLevelLoad() {
		levelSelect.OpenConfirmWindow (this);
	}

	/// <summary>
	/// After the base selection handling, the active highlight panel is refilled with this level's
	/// info.
	/// </summary>
	public override void TriggerSelected() {
		base.TriggerSelected ();
		levelSelect.UpdateHighlightArea (levelInfo);
	}

	void SetDifficultyImage() {
		// Difficulty 1 picks sprite 0 and difficulty 4 picks sprite 3. A value outside 1 to 4
		// indexes past the array.
		difficultyImage.sprite = levelSelect.difficultySprites [levelInfo.difficulty - 1];
	}

	public void UpdateButtonText() {
		
		// Same unlock rule as Initialize. It runs again each time the menu opens and each time a
		// pane's buttons are enabled.
		if (levelInfo.unlockVar != null) {
			if (DialogueHandler.instance.CheckDialogueVariable (levelInfo.unlockVar) || levelSelect.unlockBossLevels) {
				levelName.text = LocalizationDictionary.Translate (levelInfo.levelName).ToUpper ();
				difficultyImage.gameObject.SetActive (true);
			} else {
				levelName.text = LocalizationDictionary.Translate ("???");
				difficultyImage.gameObject.SetActive (false);
			}
		} else {
			levelName.text = LocalizationDictionary.Translate (levelInfo.levelName).ToUpper();
		}


	}

	public override bool TriggerMoveLeft() {

		Debug.Log ("Here?");
		return false;
	}

	public override bool TriggerMoveRight() {

		return false;
	}
		
	public LevelInfo GetLevelInfo() {
		return levelInfo;
	}

	public int GetButtonPos() {
		return buttonPos;
	}

}
