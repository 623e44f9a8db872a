/*
 * Fills and moves the level info panel shown beside the level buttons. Initialize looks everything
 * up once: it sorts child Text and Image objects into slots by name fragments, orders the
 * upgradium counters by their numeric name suffix, hides them and clears the data.
 * SetHighlightInformation reads one level's saved time, completion flag and per-orb flags and
 * shows them in the active pane's world colors. Movement works like the confirm window: an
 * Animator drives progressToPosition, Update lerps, and ReachedEndPos makes the end the new start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuObjectLevelSelectHighlight : MonoBehaviour {

	[HideInInspector]
	public float progressToPosition;

	MenuObjectLevelSelect levelSelect;

	Text levelDescription;
	Text totalTimeInLevel;

	Text currentOrbCount;
	Text totalOrbCount;

	Text objectiveCompleteText;

	Image levelImage;
	Image levelImageFrame;
	Image objectiveCompleteImage;
	Image objectiveCompleteFrame;
	/// <summary>
	/// UpdateColors recolors every LocalizedText child, so each must also carry a Text component.
	/// </summary>
	List<LocalizedText> titles = new List<LocalizedText>();

	/// <summary>
	/// One slot per upgradium counter. OrganizeCounters must fill all 16 slots, since the hide loop
	/// after it uses every one.
	/// </summary>
	Image[] upgradiumCounters = new Image[16];

	Vector3 startPos;
	Vector3 endPos;

	Animator anim;
	bool currentlyActive;

	MenuColors infoColor;

	bool initialized;


	public void Initialize (Vector3 inStartPos) {

		if (!initialized) {
			anim = GetComponent<Animator> ();

			levelSelect = GetComponentInParent<MenuObjectLevelSelect> ();

			// Gets all the localized titles

			LocalizedText[] allTexts = GetComponentsInChildren<LocalizedText>();
			foreach(LocalizedText text in allTexts) {
				titles.Add (text);
			}

			// Gets all the text objects
			Text[] allTextObjects = GetComponentsInChildren<Text> ();
			// The first matching fragment wins, in the order Description, Time, Current, Total.
			foreach (Text texts in allTextObjects) {
				if (texts.name.Contains ("Description")) {
					levelDescription = texts;
				} else if (texts.name.Contains ("Time")) {
					totalTimeInLevel = texts;
				} else if (texts.name.Contains ("Current")) {
					currentOrbCount = texts;
				} else if (texts.name.Contains ("Total")) {
					totalOrbCount = texts;
				}
			}

			// Gets all the image objects
			Image[] allImageObjects = GetComponentsInChildren<Image> ();
			List <Image> passUpgradiumList = new List<Image> ();
			foreach(Image image in allImageObjects) {
				// Names with "Image" become the level image or its frame. The first "Complete"
				// image without "Frame" is the objective badge, and its frame is the second Image
				// found under it, because index 0 is the badge's own Image.
				if (image.name.Contains ("Image")) {
					if (image.name.Contains ("Frame")) {
						levelImageFrame = image;
					} else if (!image.name.Contains ("Frame")) {
						levelImage = image;
					}
				} else if (image.name.Contains ("Complete") && !image.name.Contains("Frame")) {
					objectiveCompleteImage = image;
					objectiveCompleteFrame = objectiveCompleteImage.GetComponentsInChildren<Image> () [1];
					objectiveCompleteText = objectiveCompleteImage.GetComponentInChildren<Text> ();
				} else if (image.name.Contains ("Upgradium") && !image.name.Contains("Frame")) {
					passUpgradiumList.Add (image);
				}
			}

			OrganizeCounters (passUpgradiumList);

			for (int y = 0; y < upgradiumCounters.Length; y++) {
				upgradiumCounters [y].gameObject.SetActive (false);
			}

			objectiveCompleteImage.gameObject.SetActive(false);
			ResetData ();

			initialized = true;
		}

		// The lookups happen once, but startPos is replaced on every call.
		startPos = inStartPos;

	}

	// Organizes the images so I can just do it with a fill amount calculation out of order.
	void OrganizeCounters(List<Image> inList) {

		string[] splitName = new string[2];
		for (int y = 0; y < inList.Count; y++) {
			splitName = inList[y].name.Split(new char[]{ '_' });

			// The suffix after the last underscore sets the slot, so "Upgradium_3" goes to index
			// 2.
			upgradiumCounters[int.Parse(splitName[splitName.Length - 1]) - 1] = inList[y];
		}

	}

	// Update is called once per frame
	void Update () {
		transform.localPosition = Vector3.Lerp (startPos, endPos, progressToPosition);
	}

	public void SetHighlightInformation(LevelInfo inLevelInfo) {

		infoColor = MenuController.instance.GetColorFromID (levelSelect.GetActivePane ().world);
		UpdateColors ();

		// Save management stuff to get some cool readouts!
		if (SaveManager.GetFloat ("TimeMin" + inLevelInfo.id) == 0f && SaveManager.GetFloat("TimeSec" + inLevelInfo.id) == 0f ) {
			totalTimeInLevel.text = LocalizationDictionary.Translate ("---");
		} else {

			float min = SaveManager.GetFloat ("TimeMin" + inLevelInfo.id);
			float sec = SaveManager.GetFloat ("TimeSec" + inLevelInfo.id);

			totalTimeInLevel.text = min.ToString () + ":" + (sec < 10 ? "0" : string.Empty) + sec.ToString ();

		}

		MenuColors passColor = null;
		objectiveCompleteImage.gameObject.SetActive (true);
		// The badge is always shown. It reads green "Complete" when the key ("LevelComplete " plus
		// the id) is set, and red "Incomplete" otherwise.
		if (SaveManager.GetBool ("LevelComplete " + inLevelInfo.id)) {
			passColor = MenuController.instance.GetColorFromID (MenuColors.ColorIdentifier.Green);
			objectiveCompleteText.text = LocalizationDictionary.Translate ("Complete").ToUpper ();
		} else {
			passColor = MenuController.instance.GetColorFromID (MenuColors.ColorIdentifier.NeonRed);
			objectiveCompleteText.text = LocalizationDictionary.Translate ("Incomplete").ToUpper ();
		}
		objectiveCompleteFrame.color = passColor.outlineColor;
		objectiveCompleteImage.color = passColor.backgroundColor;
		objectiveCompleteText.color = passColor.outlineColor;

		levelDescription.text = LocalizationDictionary.Translate (inLevelInfo.description);

		// Does the Image
		levelImage.sprite = Tools.LoadSprite (inLevelInfo.levelName, "Sprites/GUI/LevelSelect/");

		// Image and text overlay for the objects
		Color passColorr = new Color ();
		// There are 16 possible upgradiums on all stages right now
		int passInt = 0;
		// Only the first upgradiumNum counters are shown. Each is opaque if its save key
		// "Upgradium" + id + (y + 1) is set and fully transparent otherwise, and the opaque ones
		// are counted. For id 4 with three orbs, where keys "Upgradium41" and "Upgradium43" are
		// set, counters 0 and 2 show, and the panel reads 2 of 3.
		for (int y = 0; y < upgradiumCounters.Length; y++) {

			if (y < inLevelInfo.upgradiumNum) {
				passColorr = upgradiumCounters [y].color;
				upgradiumCounters [y].gameObject.SetActive (true);
				if (SaveManager.GetBool ("Upgradium" + inLevelInfo.id + (y + 1))) {
					passInt++;
					passColorr.a = 1;

				} else {
					passColorr.a = 0;
				}

				upgradiumCounters [y].color = passColorr;

			} else {
				upgradiumCounters [y].gameObject.SetActive (false);
			}
		}

		currentOrbCount.text = passInt.ToString ();
		totalOrbCount.text = inLevelInfo.upgradiumNum.ToString ();

	}

	/// <summary>
	/// With animate false the panel snaps to inEndPos and ReachedEndPos keeps it there. With
	/// animate true it lerps from inStartPos. Either way it becomes the active highlight. Colors
	/// come from the active pane's world, so a pane must already be active.
	/// </summary>
	public void EnableHighlight(Vector3 inEndPos, Vector3 inStartPos, bool animate = false) {

		infoColor = MenuController.instance.GetColorFromID (levelSelect.GetActivePane ().world);
		UpdateColors ();

		if (animate) {
			startPos = inStartPos;
			endPos = inEndPos;
			anim.SetTrigger ("Start Move");
		} else {
			transform.localPosition = inEndPos;
			endPos = inEndPos;
			ReachedEndPos ();
		}

		levelSelect.SetActiveHighlight(this);
	}

	/// <summary>
	/// Moves from the current position and leaves the active-highlight registration untouched.
	/// </summary>
	public void DisableHighlight(Vector3 inEndPos, bool animate = false) {

		if (animate) {
			startPos = transform.localPosition;
			endPos = inEndPos;
			anim.SetTrigger ("Start Move");
		} else {
			transform.localPosition = inEndPos;
			endPos = inEndPos;
			ReachedEndPos ();
		}

	}

	public void ReachedEndPos() {
		startPos = endPos;
		progressToPosition = 0;
	}

	void ResetData() {
		
		levelDescription.text = string.Empty;
		totalTimeInLevel.text = "---";
		objectiveCompleteImage.gameObject.SetActive (false);
		levelImage.sprite = null;

	}

	public void UpdateColors() {
		for (int y = 0; y < titles.Count; y++) {
			titles [y].GetComponent<Text> ().color = infoColor.outlineColor;
		}
		levelImageFrame.color = infoColor.outlineColor;
	}

	bool GetActive() {
		return currentlyActive;
	}

}
