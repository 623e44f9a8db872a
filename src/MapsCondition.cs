/*
 * Gives the maps' state name: gone when entireGame is set but Reptarria case is not unlocked,
 * otherwise solved or main depending on the Abstract art update.
 */
using UnityEngine;

public class MapsCondition : NPCBaseCondition {
	public enum MapsStates {gone, main, solved}
	MapsStates mapsState = MapsStates.main;
	public override string Evaluate()
	{
		if(DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("unlock:Reptarria case")){
			mapsState = MapsStates.gone;
		}else{
			if(DialogueHandler.instance.CheckDialogueVariable("update:Abstract art:2")){
				mapsState = MapsStates.solved;
			}else{
				mapsState = MapsStates.main;
			}
		}

		// Checked last, so skipArrested always hides the maps.
		if(DialogueHandler.instance.CheckDialogueVariable("skipArrested")){
			mapsState = MapsStates.gone;
		}

		return mapsState.ToString();
	}
}
