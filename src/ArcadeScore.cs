/*
 * Drives one leaderboard row made of two child Text fields for name and score. The row is coloured
 * yellow for the player's own entry and blue otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArcadeScore : MonoBehaviour {
	private Text score;
	private Text playerName;

	public void Initialize() {
		Text[] textbox = GetComponentsInChildren<Text>();

		// A Text whose name contains Score becomes the score field, and any other becomes the name
		// field; if several match, the last one wins.
		foreach (Text txt in textbox) {
			if (txt.name.Contains("Score")) {
				score = txt;
			} else {
				playerName = txt;
			}
		}
	}

	public void UpdateInformation(string playerName, int score) {
		if (playerName == "ZAR") {
			this.playerName.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Yellow).outlineColor;
			this.score.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Yellow).outlineColor;
		} else {
			this.playerName.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
			this.score.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
		}

		this.playerName.text = playerName;
		this.score.text = score.ToString();
	}

	public int GetScore() {
		return int.Parse(score.text);
	}
}
