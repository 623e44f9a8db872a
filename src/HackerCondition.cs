/*
 * Turns dialogue variables into this NPC's state name. The base state from the Hacker updates is
 * overwritten first by the entireGame phase branch, then by skipArrested, which yields gone with
 * invasion and ending without.
 */
using UnityEngine;

public class HackerCondition : NPCBaseCondition {
	public enum HackerStates {gone, mainNotTalked, mainTalked, solved, gossip, beginning, intro, ending}
	HackerStates hackerState = HackerStates.mainNotTalked;
	public override string Evaluate()
	{

		if(DialogueHandler.instance.CheckDialogueVariable("update:Hacker:2")){
			// Gossip wins over solved while Reptarria case 3 is set and Boss 3 is not.
			if(DialogueHandler.instance.CheckDialogueVariable("update:Reptarria case:3") && !DialogueHandler.instance.CheckDialogueVariable("update:Boss:3")){
				hackerState = HackerStates.gossip;
			}else if(DialogueHandler.instance.CheckDialogueVariable("update:Hacker:3")){
				hackerState = HackerStates.solved;
			}else{
				hackerState = HackerStates.mainTalked;
			} 
		}
		else{
			hackerState = HackerStates.mainNotTalked;
		}

		// Only in the phase where entireGame is set and mainLoop is not: tutorialOver gives intro,
		// trainingOver gives gone, and otherwise beginning.
		if(DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop")){
			if(DialogueHandler.instance.CheckDialogueVariable("tutorialOver")){
				hackerState = HackerStates.intro;
			}else if(DialogueHandler.instance.CheckDialogueVariable("trainingOver")){
				hackerState = HackerStates.gone;
			}else{
				hackerState = HackerStates.beginning;
			}
		}
		
		if(DialogueHandler.instance.CheckDialogueVariable("skipArrested")){
			if(DialogueHandler.instance.CheckDialogueVariable("invasion")){
				hackerState = HackerStates.gone;
			}else{
				hackerState = HackerStates.ending;
			}
		}

		return hackerState.ToString();
	}
}
