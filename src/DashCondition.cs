/*
 * Maps dialogue variables to a state name for this NPC. A base state comes from the Dash Sterling
 * updates, then a chain of separate checks overwrites it in order: four vPlot windows, the
 * entireGame phase branch and skipArrested. The latest check that matches decides the result.
 */
using UnityEngine;

public class DashCondition : NPCBaseCondition {
	public enum DashStates {gone, mainNotTalked, mainTalked, solved, gossip, beginning, intro, silent, ending, vPlot1, vPlot2, vPlot3, vPlot4}
	DashStates dashState = DashStates.mainNotTalked;
	public override string Evaluate()
	{

		// Gossip is tested before solved, so with update 4 set and Wiseheart 4 unset the state is
		// gossip even if update 5 is set.
		if(DialogueHandler.instance.CheckDialogueVariable("update:Dash Sterling:2")){
			if(DialogueHandler.instance.CheckDialogueVariable("update:Dash Sterling:4") && !DialogueHandler.instance.CheckDialogueVariable("update:Wiseheart:4")){
				dashState = DashStates.gossip;
			}else if(DialogueHandler.instance.CheckDialogueVariable("update:Dash Sterling:5")){
				dashState = DashStates.solved;
			}else{
				dashState = DashStates.mainTalked;
			} 
		}
		else{
			dashState = DashStates.mainNotTalked;
		}

		// Each vPlot window opens on one flag and closes on a later one. If windows overlap, the
		// later if wins; for example, vPlot4 set, vPlot5 unset and Varkhx 5 set ends as vPlot4.
		if(DialogueHandler.instance.CheckDialogueVariable("vPlot1") && !DialogueHandler.instance.CheckDialogueVariable("vPlot2")){
			dashState = DashStates.vPlot1;
		}

		if(DialogueHandler.instance.CheckDialogueVariable("update:Varkhx:3") && !DialogueHandler.instance.CheckDialogueVariable("vPlot3")){
			dashState = DashStates.vPlot2;
		}

		if(DialogueHandler.instance.CheckDialogueVariable("vPlot4") && !DialogueHandler.instance.CheckDialogueVariable("vPlot5")){
			dashState = DashStates.vPlot3;
		}

		if(DialogueHandler.instance.CheckDialogueVariable("update:Varkhx:5") && !DialogueHandler.instance.CheckDialogueVariable("vPlot7")){
			dashState = DashStates.vPlot4;
		}

		// Within the entireGame phase before mainLoop, tutorialOver outranks
		// investigationTutorial, which outranks trainingOver.
		if(DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop")){
			if(DialogueHandler.instance.CheckDialogueVariable("tutorialOver")){
				dashState = DashStates.intro;
			}else if(DialogueHandler.instance.CheckDialogueVariable("investigationTutorial")){
					dashState = DashStates.gone;
			}else if(DialogueHandler.instance.CheckDialogueVariable("trainingOver")){
				dashState = DashStates.silent;
			}else{
				dashState = DashStates.beginning;
			}
		}
		
		// skipArrested overrides everything above: gone with invasion, ending without.
		if(DialogueHandler.instance.CheckDialogueVariable("skipArrested")){
			if(DialogueHandler.instance.CheckDialogueVariable("invasion")){
				dashState = DashStates.gone;
			}else{
				dashState = DashStates.ending;
			}
		}

		return dashState.ToString();
	}
}
