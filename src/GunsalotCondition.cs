/*
 * Resolves this NPC's state name from dialogue variables in layers, with each later block free to
 * overwrite the result: the talk-based base state, then the entireGame phase before mainLoop, then
 * skipArrested.
 */
using UnityEngine;

public class GunsalotCondition : NPCBaseCondition {
	public enum GunsalotStates {gone, mainNotTalked, mainTalked, solved, gossip, beginning, beginning2, intro, ending}
	GunsalotStates gunsalotState = GunsalotStates.mainNotTalked;
	public override string Evaluate()
	{

		if(DialogueHandler.instance.CheckDialogueVariable("update:Gunsalot:2")){
			// Gossip is checked before solved, so while Gootopia case 3 is set and Boss 2 is not,
			// gossip shows even if Gunsalot 3 is set.
			if(DialogueHandler.instance.CheckDialogueVariable("update:Gootopia case:3") && !DialogueHandler.instance.CheckDialogueVariable("update:Boss:2")){
				gunsalotState = GunsalotStates.gossip;
			}else if(DialogueHandler.instance.CheckDialogueVariable("update:Gunsalot:3")){
				gunsalotState = GunsalotStates.solved;
			}else{
				gunsalotState = GunsalotStates.mainTalked;
			} 
		}
		else{
			gunsalotState = GunsalotStates.mainNotTalked;
		}

		// tutorialOver and incursionStart both lead to intro; trainingOver alone gives beginning2,
		// and none of the three gives beginning.
		if(DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop")){
			if(DialogueHandler.instance.CheckDialogueVariable("tutorialOver")){
				gunsalotState = GunsalotStates.intro;
			}else if(DialogueHandler.instance.CheckDialogueVariable("incursionStart")){
				gunsalotState = GunsalotStates.intro;
			}else if(DialogueHandler.instance.CheckDialogueVariable("trainingOver")){
				gunsalotState = GunsalotStates.beginning2;
			}else{
				gunsalotState = GunsalotStates.beginning;
			}
		}
		
		// Last override: gone when invasion is also set, ending otherwise.
		if(DialogueHandler.instance.CheckDialogueVariable("skipArrested")){
			if(DialogueHandler.instance.CheckDialogueVariable("invasion")){
				gunsalotState = GunsalotStates.gone;
			}else{
				gunsalotState = GunsalotStates.ending;
			}
		}


		return gunsalotState.ToString();
	}
}
