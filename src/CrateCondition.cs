/*
 * Chooses the crate's state name: gone when entireGame is set without Locked crate, otherwise
 * solved or main depending on the Hidden message update.
 */
using UnityEngine;

public class CrateCondition : NPCBaseCondition {
	public enum CrateStates {gone, main, solved}
	CrateStates crateState = CrateStates.main;
	public override string Evaluate()
	{
		if(DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("Locked crate")){
			crateState = CrateStates.gone;
		}else{
			if(DialogueHandler.instance.CheckDialogueVariable("update:Hidden message:2")){
				crateState = CrateStates.solved;
			}else{
				crateState = CrateStates.main;
			}
		}

		// Checked last, so calledAtTheEnd hides the crate whatever the earlier branches chose.
		if(DialogueHandler.instance.CheckDialogueVariable("calledAtTheEnd")){
			crateState = CrateStates.gone;
		}

		return crateState.ToString();
	}
}
