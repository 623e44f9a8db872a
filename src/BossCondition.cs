/*
 * Picks the boss NPC's state name from dialogue variables and returns it as a string, like
 * BaseCondition.Evaluate does. A base state comes from whether the boss was talked to, then each
 * later block may overwrite it, so the last matching check wins.
 */
using UnityEngine;

public class BossCondition : NPCBaseCondition {
	public enum BossStates {gone, mainNotTalked, mainTalked, gossip, beginning, intro, ending, vPlot}
	BossStates bossState = BossStates.mainNotTalked;
	public override string Evaluate()
	{

		if(DialogueHandler.instance.CheckDialogueVariable("bossTalked")){
			if(DialogueHandler.instance.CheckDialogueVariable("unlock:Hidden message")&& !DialogueHandler.instance.CheckDialogueVariable("update:Skip Hollister:4")){
				bossState = BossStates.gossip;
			}
			else{
				bossState = BossStates.mainTalked;
			}
		}
		else{
			bossState = BossStates.mainNotTalked;
		}

		// Opens a vPlot window between vPlot3 and vPlot4, but the blocks below can still replace
		// it.
		if(DialogueHandler.instance.CheckDialogueVariable("vPlot3") && !DialogueHandler.instance.CheckDialogueVariable("vPlot4")){
			bossState = BossStates.vPlot;
		}

		// Only applies while entireGame is set and mainLoop is not; tutorialOver is tested before
		// trainingOver or bossLeft.
		if(DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop")){
			if(DialogueHandler.instance.CheckDialogueVariable("tutorialOver")){
				bossState = BossStates.intro;
			}else if(DialogueHandler.instance.CheckDialogueVariable("trainingOver") || DialogueHandler.instance.CheckDialogueVariable("bossLeft")){
				bossState = BossStates.gone;
			}else{
				bossState = BossStates.beginning;
			}
		}
		
		// skipArrested overrides every earlier state: gone if invasion is also set, ending
		// otherwise.
		if(DialogueHandler.instance.CheckDialogueVariable("skipArrested")){
			if(DialogueHandler.instance.CheckDialogueVariable("invasion")){
				bossState = BossStates.gone;
			}else{
				bossState = BossStates.ending;
			}
		}

		return bossState.ToString();
	}
}
