/*
 * Sends arcade commands to ArcadeManager each time this object is enabled, in the order reset,
 * start, end, save, then a time and score bonus.
 */
using UnityEngine;

public class ArcadeTrigger : MonoBehaviour {
	[Header("Trigger Settings")]
	public bool resetArcade = false;
	public int startGame = -1;
	public bool endGame = false;
	public bool saveArcade = false;
	public float giveTime = 0f;
	public int giveScore = 0;

	private void OnEnable() {
		if (ArcadeManager.instance != null) {
			if (resetArcade) ArcadeManager.instance.InitGames();
			if (startGame > -1) ArcadeManager.instance.StartGame(startGame);
			if (endGame) ArcadeManager.instance.EndGame();
			if (saveArcade) ArcadeManager.instance.SaveArcade();

			// The bonus applies only to a running round with time left, and the score is capped at
			// 255.
			if (ArcadeManager.instance.activeGame > -1 && ArcadeManager.instance.activeTimer > 0f) {
				ArcadeManager.instance.activeTimer += giveTime;
				ArcadeManager.instance.activeScore = Mathf.Min(ArcadeManager.instance.activeScore + giveScore, 255);
			}
		}
	}
}
