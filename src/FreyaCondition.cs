/*
 * Computes this NPC's state name from dialogue variables, with later checks overwriting earlier
 * ones. After the talked or not-talked base state and the entireGame phase branch, two overrides
 * force gone: all three unlocks counted by EnoughGootopiaProgress, and skipArrested.
 */
using UnityEngine;

public class FreyaCondition : NPCBaseCondition {
	public enum FreyaStates {gone, mainNotTalked, mainTalked, tutorial, tutorialSolved, beginning, intro}
	FreyaStates freyaState = FreyaStates.mainNotTalked;
	public override string Evaluate()
	{

		if(DialogueHandler.instance.CheckDialogueVariable("update:Freya:2")){
			freyaState = FreyaStates.mainTalked;
		}
		else{
			freyaState = FreyaStates.mainNotTalked;
		}

		if(DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop")){
			if(DialogueHandler.instance.CheckDialogueVariable("tutorialOver")){
				freyaState = FreyaStates.intro;
			}else if(DialogueHandler.instance.CheckDialogueVariable("investigationTutorial")){
				// During the investigation tutorial, the Gootopian goo unlock moves the state from
				// tutorial to tutorialSolved.
				if(DialogueHandler.instance.CheckDialogueVariable("unlock:Gootopian goo"))
					freyaState = FreyaStates.tutorialSolved;
				else
					freyaState = FreyaStates.tutorial;
			}else if(DialogueHandler.instance.CheckDialogueVariable("trainingOver")){
				freyaState = FreyaStates.gone;
			}else{
				freyaState = FreyaStates.beginning;
			}
		}
		
		// Applies after the phase branch, so full progress hides the NPC even during the tutorial
		// states.
		if(EnoughGootopiaProgress())
			freyaState = FreyaStates.gone;

		if(DialogueHandler.instance.CheckDialogueVariable("skipArrested")){
			freyaState = FreyaStates.gone;
		}

		return freyaState.ToString();
	}

	/// <summary>
	/// Counts three unlock flags and returns true only when all three are set; two of three gives a
	/// total of 2 and false.
	/// </summary>
	private bool EnoughGootopiaProgress(){

		int total = 0;

		if(DialogueHandler.instance.CheckDialogueVariable("unlock:Encoded logbook"))
			total++;
		
		if(DialogueHandler.instance.CheckDialogueVariable("unlock:Mysterious goo"))
			total++;

		if(DialogueHandler.instance.CheckDialogueVariable("unlock:Shrinking goo"))
			total++;

		return total == 3;
	}
}
