/*
 * Drives the level-select menu. It waits a short unscaled delay after Start, then initializes its
 * world panes, the world-select pane, the highlight panels and the confirm window, and shows the
 * first pane. ActivateLevelSelect turns menu input on, refreshes every level button's text and
 * brings the world-select pane on screen. Choosing a world enables that world's pane, and choosing
 * a level opens the confirm window. GoBack unwinds in the reverse order: confirm window first,
 * then level pane back to world select, then exit. The active pane and active highlight are shared
 * state that panes and highlights register on this object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(EffectTrigger))]
public class MenuObjectLevelSelect : MenuObject {

	/// <summary>
	/// Set true by ActivateLevelSelect and false by ExitLevelSelect and Start, so it is true only
	/// while the menu is open.
	/// </summary>
	public static bool levelSelectActive;

	// Parallax stuff!
	public GameObject destinationControls;

	[Header("Sound Effect")]
	public string openEffect;
	public string pageChangeEffect;

	MenuObjectLevelSelectHighlight currentlyActiveHighlight;

	/// <summary>
	/// Each pane's world is matched against World values by UpdateLevelPane and the world buttons;
	/// pane 0 is shown first on initialization.
	/// </summary>
	public MenuObjectLevelSelectPane[] panes = new MenuObjectLevelSelectPane[3];
	MenuObjectLevelSelectPane currentlyActivePane;

	/// <summary>
	/// Only index 0 is read here, as the start position given to every pane.
	/// </summary>
	public Vector3[] paneAnimPos = new Vector3[3];

	/// <summary>
	/// Filled by InitializeHighlightAreas from child names ending in _1 or _2; index 0 is enabled
	/// during initialization.
	/// </summary>
	MenuObjectLevelSelectHighlight[] highlights = new MenuObjectLevelSelectHighlight[2];
	/// <summary>
	/// Index 0 is the start position handed to each highlight. Index 1 is both the resting position
	/// of the first highlight and the x the confirm window slides to.
	/// </summary>
	public Vector3[] highlightAnimPos = new Vector3[3];

	/// <summary>
	/// Indexed by level difficulty minus one, so difficulties 1 to 4 map to slots 0 to 3.
	/// </summary>
	public Sprite[] difficultySprites = new Sprite[4];

	/// <summary>
	/// When set, locked levels show their names and become selectable whatever their unlock
	/// dialogue variable says.
	/// </summary>
	public bool unlockBossLevels;

	MenuObjectLevelSelectConfirm confirmWindow;
	MenuObjectWorldSelectPane worldSelect;

	// Interactable that called the menuObject
	LevelSelectInteractable activateInteractable;

	// The level that is selected on the confirm window
	MenuObjectLevelSelectButton selectedLevel;

	Image screenPartition;
	Animator controlsAnim;

	/// <summary>
	/// Initialization waits until this 0.1 seconds runs out. It uses unscaled time, so it still
	/// counts down while the game is paused.
	/// </summary>
	float initWaitTimer = 0.1f;

	// An empty frame that prevents adding inputs for a second after already adding inputs to avoid skipping around!
	float paneCooldownTimer = 0;
	public float paneChangeCooldown = 0.2f;

	void Start () {
		MenuController.instance.levelSelect = this;
		effectTrigger = GetComponent<EffectTrigger>();

		levelSelectActive = false;
	}


	void Update() {

		// ActivateLevelSelect may already have initialized the menu before the countdown ends,
		// which the initialized check covers.
		if (!initialized && initWaitTimer <= 0) {
			Initialize ();
		} else if (!initialized) {
			initWaitTimer -= Time.unscaledDeltaTime;
		}

		// Counts up with scaled time and stops at paneChangeCooldown, so it does not advance while
		// time scale is zero.
		if (paneCooldownTimer < paneChangeCooldown) {
			paneCooldownTimer += Time.deltaTime;
		}
	}


	public void Initialize() {

		Debug.Log ("Starting the Initialization process");
		for (int y = 0; y < panes.Length; y++) {
			// Every pane gets paneAnimPos[0] as its start position.
			panes[y].Initialize (y, paneAnimPos[0]);
		}

		worldSelect = GetComponentInChildren<MenuObjectWorldSelectPane> ();
		if (worldSelect != null) {
			worldSelect.Initialize ();
		}

		InitializeHighlightAreas ();

		confirmWindow = GetComponentInChildren<MenuObjectLevelSelectConfirm> ();
		// ShowPane registers pane 0 as the active pane, which the partition color below and the
		// highlight enable both read.
		panes [0].ShowPane ();

		// Includes inactive children; the first image whose name contains "Partition" is used.
		Image[] allImages = GetComponentsInChildren<Image> (true);
		foreach (Image current in allImages) {
			if (current.name.Contains ("Partition")) {
				screenPartition = current;
				break;
			}
		}

		if (screenPartition != null) {
			screenPartition.color = MenuController.instance.GetColorFromID (currentlyActivePane.world).outlineColor;
		}

		// init of the parent!
		base.Initialize ();

		// Snaps the first highlight to highlightAnimPos[1] without animating. It takes its colors
		// from the active pane's world, so it must run after a pane is shown.
		highlights [0].EnableHighlight (highlightAnimPos [1], highlightAnimPos [1]);
			
		initialized = true;
	}

	void InitializeHighlightAreas() {
		
		// Gather the highlight areas inside this menu and organize them on the pain positions!
		MenuObjectLevelSelectHighlight[] allHighlights = GetComponentsInChildren<MenuObjectLevelSelectHighlight> ();
		string[] splitName = new string[3];

		int splitNameNum = 0;
		for (int y = 0; y < allHighlights.Length; y++) {

			splitName = allHighlights [y].name.Split (new char[]{ '_' });
			// Takes the numeric suffix after the last underscore, so "Highlight_2" goes to slot 1.
			// The array has two slots, so suffixes must be 1 or 2 and numeric for int.Parse.
			splitNameNum = int.Parse (splitName [splitName.Length - 1]) - 1;

			highlights [splitNameNum] = allHighlights [y];
			highlights [splitNameNum].Initialize (highlightAnimPos [0]);

		}

	}

	// Pretty basic menu object stuff to open the level menu when an object is in the range of the active object!
	public void ActivateLevelSelect(LevelSelectInteractable interactable) {

		// Opening before the startup delay ends initializes immediately.
		if (!initialized) {
			Initialize ();
		}

		activateInteractable = interactable;
		MenuInput.SetInputStatus (true);
		Debug.Log("Activating Level Select");

		// Plays the sound effect associated with opening the menu!
		if (effectTrigger != null) {
			effectTrigger.PlayEffect (openEffect);
		}

		// Each opening focuses the Gootopia world button.
		worldSelect.EnablePane (World.Gootopia);

		// Re-evaluates locked names each time the menu opens, since unlock dialogue variables can
		// change between openings.
		foreach (MenuObjectLevelSelectPane pane in panes) {
			foreach (MenuObjectLevelSelectButton button in pane.GetAllButtons()) {
				button.UpdateButtonText ();
			}
		}

		levelSelectActive = true;
	}

	public void UpdateHighlightArea(LevelInfo passInfo) {
		currentlyActiveHighlight.SetHighlightInformation (passInfo);
	}

	public void UpdateLevelPane(World selectedWorld) {

		// Hides the current pane and shows the first one whose world matches. With no match the
		// panes stay as they were, but the partition color still changes.
		for (int y = 0; y < panes.Length; y++) {
			if (panes [y].world == selectedWorld) {
				currentlyActivePane.HidePane ();
				panes [y].ShowPane ();
				break;
			}
		}

		if (screenPartition != null) {
			screenPartition.color = MenuController.instance.GetColorFromID (selectedWorld).outlineColor;
		}

	}

	public void OpenConfirmWindow(MenuObjectLevelSelectButton inButton) {

		// Disabling the pane's buttons keeps input on the confirm window. The chosen button is
		// stored so focus can return to it.
		currentlyActivePane.DisableAllButtons ();
		selectedLevel = inButton;
		// The confirm window keeps its own y and slides to highlightAnimPos[1].x.
		confirmWindow.Initialize (inButton, new Vector3 (highlightAnimPos[1].x, confirmWindow.transform.localPosition.y, 0f));

	}

	public void CloseConfirmWindow() {
		
		// EnablePane may focus the first button, so SetActiveObject runs after it to put focus
		// back on the level that was being confirmed.
		currentlyActivePane.EnablePane (true);
		SetActiveObject (selectedLevel.GetMenuButton ());
		selectedLevel = null;

	}

	public void GoBack() {
		Debug.Log ("Go Back");
		MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.backEffect);

		// Back goes one level at a time: an open confirm window closes first, then a level pane
		// returns to world select, and only from world select does the menu exit.
		if (confirmWindow.GetActive ()) {

			confirmWindow.DeclineLoad ();
			CloseConfirmWindow ();

		} else {

			if (!worldSelect.GetOnScreen ()) {
				
				worldSelect.EnablePane (currentlyActivePane.world);
				currentlyActivePane.DisablePane ();

			} else {
				
				// The interactable that opened the menu is force-activated before the menu closes.
				if (activateInteractable != null) {
					activateInteractable.ForceActivate ();
				}

				ExitLevelSelect ();

			}

		}

	}

	public void ExitLevelSelect() {
		
		// Passing true disables the world buttons but leaves the pane's onScreen state unchanged.
		worldSelect.DisablePane (true);

		MenuInput.instance.ClearMenuInput(true);
		levelSelectActive = false;
	}

	public void SetActivePane(MenuObjectLevelSelectPane inPane) {
		currentlyActivePane = inPane;
	}

	public MenuObjectLevelSelectPane GetActivePane() {
		return currentlyActivePane;
	}

	public void SetActiveHighlight(MenuObjectLevelSelectHighlight inHighlight) {
		currentlyActiveHighlight = inHighlight;
	}

	public MenuObjectLevelSelectHighlight GetActiveHighlight() {
		return currentlyActiveHighlight;
	}

}
