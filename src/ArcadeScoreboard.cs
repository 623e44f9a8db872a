/*
 * Shows a connected ArcadeGame's five-row board and redraws it whenever the game's scoresUpdated
 * flag is set, clearing the flag afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArcadeScoreboard : MonoBehaviour {
	public ArcadeGame connectedGame;

	private Text gameName;
	private ArcadeScore[] scores = new ArcadeScore[5];

	private void Start() {
		ArcadeScore[] scoreBoards = GetComponentsInChildren<ArcadeScore>();
		foreach (ArcadeScore board in scoreBoards) {
			board.Initialize();
			// Each row object needs a 1-based rank as the third underscore-separated part of its
			// name; for example, Row_Score_3 fills index 2.
			scores[int.Parse(board.gameObject.name.Split('_')[2]) - 1] = board;
		}

		Text[] textbox = GetComponentsInChildren<Text>();
		foreach (Text txt in textbox) {
			if (txt.name.Contains("GameName")) {
				gameName = txt;
			} 
		}

		if (gameName != null) {
			gameName.text = connectedGame.gameObject.name.ToUpper();
		}

		UpdateScores();
	}

	private void Update() {
		if (connectedGame != null && connectedGame.scoresUpdated) {
			UpdateScores();
			connectedGame.scoresUpdated = false;
		}
	}

	private void UpdateScores() {
		for (int i = 0; i < scores.Length; i++) {
			scores[i].UpdateInformation(connectedGame.GetName(i), connectedGame.GetScore(i));
		}
	}
}
