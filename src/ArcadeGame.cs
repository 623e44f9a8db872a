/*
 * Holds one arcade game's player record and builds a five-row leaderboard by slotting that score
 * among descending default scores. It flips one switch when the score reaches the board and
 * another when it reaches the top.
 */
using UnityEngine;

public class ArcadeGame : MonoBehaviour {
	public int playerScore;

	[Header("Default Scores")]
	public string[] defaultNames;
	public int[] defaultScores;

	[Header("Score Switches")]
	public Switch activateOnScoreReached;
	public Switch activateOnHighscore;
	public bool scoresUpdated;

	[Header("Game Settings")]
	public float startTime = 60f;

	private void Start() {
		ActivateLowestScoreSwitch();
		ActivateHighScoreSwitch();
	}

	/// <summary>
	/// Example with defaults 100, 80, 60, 40, 20 and playerScore 70: ranks 0 and 1 return their
	/// defaults, rank 2 returns the player entry, and ranks 3 and 4 return the defaults from one
	/// rank above, shifting the board down. A tied score sits below the default.
	/// </summary>
	public string GetName(int rank) {
		int currDefaultScore = defaultScores[rank];

		if (currDefaultScore < playerScore) {
			if (rank == 0 || defaultScores[rank-1] >= playerScore) return "ZAR";
			else return defaultNames[rank-1];
		} else {
			return defaultNames[rank];
		}
	}

	public int GetScore(int rank) {
		int currDefaultScore = defaultScores[rank];

		if (currDefaultScore < playerScore) {
			if (rank == 0 || defaultScores[rank-1] >= playerScore) return playerScore;
			else return defaultScores[rank-1];
		} else {
			return defaultScores[rank];
		}
	}

	public void PrintScores() {
		Debug.Log("---" + name + "---");
		for (int i = 0; i < 5; i++) {
			Debug.Log("#" + (i+1) + ": " + GetName(i) + " | " + GetScore(i));
		}
	}

	/// <summary>
	/// True once the score beats the last default entry, which means it appears on the board.
	/// </summary>
	public bool CheckLowestScore() {
		return playerScore > defaultScores[defaultScores.Length - 1];
	}

	public bool CheckHighestScore() {
		return playerScore > defaultScores[0];
	}

	public void ActivateLowestScoreSwitch() {
		if (activateOnScoreReached != null && !activateOnScoreReached.GetActiveStatus() && CheckLowestScore()) {
			Debug.Log("On the board for " + gameObject.name);
			activateOnScoreReached.FlipCurrentState();
		}
	}

	public void ActivateHighScoreSwitch() {
		if (activateOnHighscore != null && !activateOnHighscore.GetActiveStatus() && CheckHighestScore()) {
			Debug.Log("Got top score for " + gameObject.name);
			activateOnHighscore.FlipCurrentState();
		}
	}
}
