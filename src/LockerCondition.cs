/*
 * Chooses the locker's state name from an if-else chain in which the first matching branch wins.
 */
using UnityEngine;

public class LockerCondition : NPCBaseCondition {
	public enum LockerStates { unavailable, available, gone }
	LockerStates mapsState;
	public override string Evaluate()
	{

		// Available only after Shrinking goo update 2 and before the Attack plans unlock;
		// otherwise mainLoop gives unavailable, and anything else gives gone.
		if(DialogueHandler.instance.CheckDialogueVariable("update:Shrinking goo:2") && !DialogueHandler.instance.CheckDialogueVariable("unlock:Attack plans")){
			mapsState = LockerStates.available;
		}else if(DialogueHandler.instance.CheckDialogueVariable("mainLoop")){
				mapsState = LockerStates.unavailable;
		}else{
			mapsState = LockerStates.gone;
		}

		return mapsState.ToString();
	}
}
