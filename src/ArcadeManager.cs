/*
 * Runs timed arcade rounds and keeps each game's best score. Scores live in a static array that
 * survives this object being recreated: InitGames fills it from save data, and Awake copies it
 * back into the games on later loads. StartGame opens a round with a popup. Update counts the
 * timer down into a time-up freeze and then a forced loss. EndGame records a higher score and
 * clears the round, and SaveArcade writes the array back.
 */
using UnityEngine;

public class ArcadeManager : MonoBehaviour {
	public static ArcadeManager instance;
	/// <summary>
	/// Indexed like games and null until InitGames runs; EndGame and SaveArcade need it filled.
	/// </summary>
	public static int[] scoreHolder;
	public ArcadeGame[] games;
	public int activeGame = -1;
	public float activeTimer = 0f;
	public int activeScore = 0;

	[Header("Time Up Mask")]
	public float timeUpBuffer = 2f;

	[Header("Score Switch")]
	public Switch scoreSwitch;
	public GameObject[] destroyIfBeatenBefore;
	public GameObject[] enableIfBeatenBefore;

	public GameObject timeUpPrefab;
	private MenuPopUp scorePopup;
	private bool timeUpSpawned;

	private void Awake() {
		instance = this;

		//Reload Scores
		if (scoreHolder != null) {
			for (int i = 0; i < games.Length; i++) {
				games[i].playerScore = scoreHolder[i];
				games[i].scoresUpdated = true;
				Debug.Log(games[i].name + ": " + games[i].playerScore);
			}
		}

		ActivateScoreSwitch();
		CheckHighestScore();
		CheckComplete();
	}

	public void InitGames() {
		Debug.Log("Init Games called");

		scoreHolder = new int[games.Length];
		for (int i = 0; i < games.Length; i++) {
			scoreHolder[i] = SaveManager.GetInt("ArcadeScore" + i);
			games[i].playerScore = scoreHolder[i];
			games[i].ActivateLowestScoreSwitch();
			games[i].ActivateHighScoreSwitch();
			games[i].scoresUpdated = true;
		}

		ActivateScoreSwitch();
		CheckHighestScore();
		CheckComplete();
	}

	private void Update() {
		if (activeGame != -1){
			activeTimer -= Time.deltaTime;

			//Lose Game
			if ((!Player.player.GetRespawning() && activeTimer <= -timeUpBuffer) || Player.player.hurtBox.health <= 0) {
				Player.player.hurtBox.godMode = false;
				// A living player is killed with damage far above their health; a player who is
				// already dead gets the time-up mask instead.
				if (Player.player.hurtBox.health > 0) {
					Player.player.hurtBox.Damage(Player.player.hurtBox.health * 1000);
				} else {
					// Scaling by (1,1,0) drops the menu root's z, and subtracting forward times
					// three places the mask at z -3.
					GameObject timeMaskObj = Instantiate(timeUpPrefab, Vector3.Scale(MenuController.instance.transform.root.position, Vector3.right + Vector3.up) - (Vector3.forward * 3f), Quaternion.identity);
					timeUpSpawned = true;
				}
				EndGame();
			}

			//Spawn Time's Up
			else if (!timeUpSpawned && activeTimer <= 0f) {
				// At zero the player is held still, stunned and invulnerable for the buffer, and
				// timeUpSpawned stops this from repeating on later frames.
				Player.player.GetPlayerIn().SetWait(timeUpBuffer);
				Player.player.SetStunned(timeUpBuffer);
				Player.player.HoldVel(Vector2.zero, timeUpBuffer);
				Player.player.hurtBox.godMode = true;
				GameObject timeMaskObj = Instantiate(timeUpPrefab, Vector3.Scale(MenuController.instance.transform.root.position, Vector3.right + Vector3.up) - (Vector3.forward * 3f), Quaternion.identity);
				timeUpSpawned = true;
			}
		}
	}

	public void StartGame(int game) {
		// Ignored while a round is running or when the index falls outside games.
		if (activeGame == -1 && game > -1 && game < games.Length) {
			activeGame = game;
			activeTimer = games[game].startTime;
			activeScore = 0;
			timeUpSpawned = false;
			scorePopup = MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.Arcade, this));
			Debug.Log("STARTO!");
		}
	}

	public void EndGame() {
		if (activeGame != -1) {
			if (activeScore > scoreHolder[activeGame]) {
				scoreHolder[activeGame] = activeScore;
				games[activeGame].playerScore = scoreHolder[activeGame];
				Debug.Log("NEW RECORD: " + activeScore);
				games[activeGame].scoresUpdated = true;
			}
			// A round ended during its time-up buffer gives the player back its vulnerability.
			if (timeUpSpawned) Player.player.hurtBox.godMode = false;
			activeGame = -1;
			scorePopup.DismissPopup();
		}
	}

	public void SaveArcade() {
		Debug.Log("SAVING ARCADE SCORES");
		for (int i = 0; i < games.Length; i++) {
			SaveManager.Set("ArcadeScore" + i, scoreHolder[i]);
		}
	}

	private void ActivateScoreSwitch() {
		if (scoreSwitch != null && !scoreSwitch.GetActiveStatus()) {
			foreach(ArcadeGame arcGame in games) {
				if (!arcGame.CheckLowestScore()) {
					return;
				}
			}
			Debug.Log("Arcade has been beaten");
			scoreSwitch.FlipCurrentState();
		}
	}

	private void CheckHighestScore() {
		int counter = 0;

		// Stops at the first game whose top default is not beaten, so counter reaches games.Length
		// only when every game holds the top score.
		foreach (ArcadeGame arcGame in games) {
			if (!arcGame.CheckHighestScore())
			{
				break;
			}

			counter++;
		}
		
		if (counter >= games.Length) 
		{
			AchievementsManager.instance.UnlockAchievement("The Wizard");
		}
	}

	private void CheckComplete() {
		if (SaveManager.GetBool("LevelComplete arcade")) {
			Debug.Log("Clear cutscenes");
			for (int i = 0; i < destroyIfBeatenBefore.Length; i++) {
				if (destroyIfBeatenBefore[i] != null) Destroy(destroyIfBeatenBefore[i]);
			}
			for (int i = 0; i < enableIfBeatenBefore.Length; i++) {
				if (enableIfBeatenBefore[i] != null) enableIfBeatenBefore[i].SetActive(true);
			}
		}
	}
}
