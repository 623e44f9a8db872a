/*
 * One world's page of four level buttons. Initialize finds this pane's WorldInfo in the world
 * index by name, then orders child buttons by their numeric name suffix and gives each the level
 * info at the same index. EnablePane unlocks the buttons whose dialogue variable is met, picks a
 * focus button and registers this pane as active. ShowPane and HidePane only move the pane to the
 * center or away from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectLevelSelectPane : MonoBehaviour {

	[HideInInspector]
	public float progressToPosition;

	public World world;

	Image worldImage;
	Image worldImageFrame;

	Vector3 startPos;
	Vector3 endPos;

	Animator anim;
	int paneID;

	WorldInfo worldInfo;

	MenuObjectLevelSelect levelSelect;

	MenuObjectLevelSelectButton[] levelButtons = new MenuObjectLevelSelectButton[4];

	bool active;

	public void Initialize (int newPaneID, Vector3 inStartPos) {

		WorldIndex passIndex = GameManager.instance.GetWorldIndexFile();
		paneID = newPaneID;
		anim = GetComponent<Animator> ();
		// The entry whose worldName equals the enum's name is used, so World.Gootopia matches
		// "Gootopia". If several match, the last one wins.
		for (int y = 0; y < passIndex.worldInfo.Length; y++) {
			if (passIndex.worldInfo [y].worldName == world.ToString ()) {
				worldInfo = passIndex.worldInfo [y];
			}
		}

		// Get the image menu objects that are available in the pane!
		Image[] childImages = GetComponentsInChildren<Image> ();
		foreach (Image current in childImages) {
			if (current.name.Contains ("Image") && !current.name.Contains ("Frame")) {
				worldImage = current;
			}
		}

		startPos = inStartPos;

		levelSelect = MenuController.instance.GetLevelSelect ();

		BuildAndSetButtons ();
	}

	void BuildAndSetButtons() {

		MenuObjectLevelSelectButton[] allLevelButtons = GetComponentsInChildren<MenuObjectLevelSelectButton> ();
		string[] splitName = new string[3];
		for (int y = 0; y < allLevelButtons.Length; y++) {
			splitName = allLevelButtons [y].name.Split (new char[]{ '_' });
			// "Level_2" goes to slot 1. There are four slots, so suffixes run from 1 to 4.
			levelButtons [int.Parse (splitName [splitName.Length - 1]) - 1] = allLevelButtons [y];
		}

		// Finds the buttons and sets to the right position, as well as the right information!
		for(int x = 0; x < levelButtons.Length; x++) {
			
			// Button x gets levelInfo[x], so the WorldInfo level order follows the buttons' name
			// suffixes.
			levelButtons [x].Initialize (this, worldInfo.levelInfo[x], MenuController.instance.GetWorldFromString(worldInfo.id), x);

		}
	}
		
	void Update () {
	}

	public void EnablePane(bool enableButtons = true, int startIndex = 0) {

		// If it is the pane to be opened, and it is supposed to! Enable the buttons and ready it to continue!
		if (enableButtons) {
			
			EnableAllButtons ();

			// If the requested button is still locked, focus steps back one button. For example, a
			// locked startIndex 2 falls back to 1; it only steps back once.
			if (!levelButtons [startIndex].GetMenuButton ().interactable) {
				startIndex--;
			}

			// Focus is set only while menu input is active.
			if (MenuInput.instance.active) {
				levelSelect.SetActiveObject (levelButtons [startIndex].GetMenuButton ());
			}
		}

		active = true;

		levelSelect.SetActivePane(this);
	}

	public void DisablePane() {
		DisableAllButtons ();
		active = false;
	}

	public void DisableAllButtons() {

		foreach (MenuObjectLevelSelectButton button in levelButtons) {
			button.GetMenuButton ().interactable = false;
		}

	}

	public void EnableAllButtons() {

		foreach (MenuObjectLevelSelectButton button in levelButtons) {
			// Locked buttons are not re-enabled here, so they keep whatever interactable state
			// they had, such as false after DisableAllButtons.
			if (button.GetLevelInfo ().unlockVar != null) {
				if (DialogueHandler.instance.CheckDialogueVariable (button.GetLevelInfo ().unlockVar) || levelSelect.unlockBossLevels) {
					button.GetMenuButton ().interactable = true;
				}
			} else {
				button.GetMenuButton ().interactable = true;
			}
			button.UpdateButtonText ();
		}

	}

	public void ShowPane() {
		transform.localPosition = Vector3.zero;
		levelSelect.SetActivePane (this);
	}

	public void HidePane() {
		// Moves the pane 900 local units to the right of center.
		transform.localPosition = new Vector3 (900, 0, 0);
		levelSelect.SetActivePane (this);
	}

	public MenuObjectLevelSelectButton[] GetAllButtons() {
		return levelButtons;
	}

	public int GetPaneID() {
		return paneID;
	}

	public bool GetPaneActive() {
		return active;
	}

}
