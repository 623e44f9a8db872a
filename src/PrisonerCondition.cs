/*
 * Reports a prisoner NPC's state by testing the two dialogue variable names stored in jailedIf and
 * talkedIf. skipArrested then overrides that result.
 */
using UnityEngine;

public class PrisonerCondition : NPCBaseCondition {

	public enum PrisonerStates
	{
		gone = 0,
		imprisoned = 1,
		imprisonedTalked = 2,
		ending = 3,
	}

	/// <summary>
	/// Per-instance dialogue variable names; jailedIf decides imprisoned versus gone, and talkedIf
	/// picks the talked variant.
	/// </summary>
	public string jailedIf;
	public string talkedIf;

	private PrisonerStates prisonerState;

	public PrisonerCondition()
	{
	}

	public override string Evaluate()
	{
		if (DialogueHandler.instance.CheckDialogueVariable(this.jailedIf))
		{
			if (DialogueHandler.instance.CheckDialogueVariable(this.talkedIf))
			{
				this.prisonerState = PrisonerStates.imprisonedTalked;
			}
			else
			{
				this.prisonerState = PrisonerStates.imprisoned;
			}
		}
		else
		{
			this.prisonerState = PrisonerStates.gone;
		}

		// Applied after the jail checks, so it replaces their result.
		if(DialogueHandler.instance.CheckDialogueVariable("skipArrested"))
		{
			if(DialogueHandler.instance.CheckDialogueVariable("invasion"))
            {
				this.prisonerState = PrisonerStates.gone; //never show end, it only shows on later loops
			}
			else
            {
				this.prisonerState = PrisonerStates.ending;
			}
		}

		return this.prisonerState.ToString();
	}
}
