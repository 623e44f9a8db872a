/*
 * Places the player at scene start according to story progress. Start calls Evaluate, which turns
 * the active scene name and dialogue variables into a PlayerConditionStates name. It then looks up
 * the PlayerStateOptions whose id matches that name and activates it on the player object.
 * Activation can move the player and refocus the main camera's CameraMovement on them.
 */
using UnityEngine;

public class PlayerCondition : BaseCondition
{
	[System.Serializable]
	public class PlayerStateOptions : BaseCondition.StateOptions
	{
		public bool changePos;
		public Vector3 moveToPos;
		public bool turnOffSprite;

		public override void Activate(GameObject ownerObject)
		{
			// Forces enable on before the base activation runs, whatever value was set in the
			// inspector.
			this.enable = true;
			base.Activate(ownerObject);
			if (this.changePos)
			{
				// Only x and y are taken from moveToPos; z is set to 0.
				ownerObject.transform.position = new Vector3(this.moveToPos.x, this.moveToPos.y, 0);
				Camera.main.GetComponent<CameraMovement>().FocusOnPlayer(true, null);
			}
		}
	}

	public enum PlayerConditionStates
	{
		NoChange = 0,
		AlternatePosition1 = 1,
		AlternatePosition2 = 2,
		AlternatePosition3 = 3,
		AlternatePosition4 = 4,
	}
	public PlayerStateOptions[] playerStateOptions;

	private PlayerConditionStates playerConditionState;

	public PlayerCondition()
	{
	}

	private void Start()
	{
		// DialogueHandler, GameManager and Player.player must all exist by the time Start runs.
		string condition = this.Evaluate();
		StateOptions playerOptions = this.GetStateOptionsFromString(condition);
		playerOptions.Activate(Player.player.gameObject);
	}

	public override string Evaluate()
	{
		PlayerConditionStates state = PlayerConditionStates.NoChange;

		// Substring match, so any scene whose name contains this text qualifies. When both the
		// step 3 and step 4 flags are set, no branch below matches and the state stays NoChange.
		if (GameManager.instance.GetActiveSceneName().Contains("Interlevel RZ"))
		{
			if (!DialogueHandler.instance.CheckDialogueVariable("unlock:Rogue Zahra"))
			{
				//nothing
				state = PlayerConditionStates.NoChange;
			}
			else if (!DialogueHandler.instance.CheckDialogueVariable("update:Rogue Zahra:3"))
			{
				state = PlayerConditionStates.AlternatePosition1;
			}
			else if (!DialogueHandler.instance.CheckDialogueVariable("update:Rogue Zahra:4"))
			{
				state = PlayerConditionStates.AlternatePosition2;
			}
		}
		else if (GameManager.instance.GetActiveSceneName() == "HubWorld")
		{
			// Entered when incursionStart is set or entireGame is off; if neither inner test
			// holds, the state stays NoChange.
			if (DialogueHandler.instance.CheckDialogueVariable("incursionStart") || !DialogueHandler.instance.CheckDialogueVariable("entireGame"))
			{
				if(!DialogueHandler.instance.CheckDialogueVariable("investigationTutorial") && DialogueHandler.instance.CheckDialogueVariable("incursionEnd"))
				{
					state = PlayerConditionStates.AlternatePosition2;
				}
				else if(DialogueHandler.instance.CheckDialogueVariable("skipArrested") && !DialogueHandler.instance.CheckDialogueVariable("readyForRZ"))
				{
					state = PlayerConditionStates.AlternatePosition4;
				}
			}
			else if (DialogueHandler.instance.CheckDialogueVariable("trainingOver"))
			{
				state = PlayerConditionStates.AlternatePosition1;
			}
			else
			{
				state = PlayerConditionStates.AlternatePosition3;
			}
		}

		return state.ToString();
	}

	public override StateOptions GetStateOptionsFromString(string inString)
	{
		// Linear search by id; if ids repeat, the first match wins, and an unmatched name is
		// passed to the base class.
		for (int i = 0; i < this.playerStateOptions.Length; i++)
		{
			if (this.playerStateOptions[i].id == inString)
				return this.playerStateOptions[i];
		}
		return base.GetStateOptionsFromString(inString);
	}
}
