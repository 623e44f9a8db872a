/*
 * Picks one of six named Pineapple states from dialogue variables read through DialogueHandler and
 * returns the state's name as a string. Evaluate walks a nested chain: first whether Pineapple is
 * available, then the Pineapple and Love letter progress flags, then a gossip window. A final
 * skipArrested check overrides everything with gone. A static flag captured in Start is what lets
 * the evidenceReady state appear.
 */
using UnityEngine;

public class PineappleCondition : NPCBaseCondition
{
    public enum PineappleStates
    {
        gone = 0,
        mainNotTalked = 1,
        mainTalked = 2,
        evidenceReady = 3,
        solved = 4,
        gossip = 5,
    }

    private  PineappleStates pineappleState = PineappleStates.mainNotTalked;
    /// <summary>
    /// Static, so one value is shared by every instance; the only assignment here sets it to true.
    /// </summary>
    private static bool backWithEvidence = false;

    public PineappleCondition()
    {
    }

    private void Start()
    {
		// Read once when the component starts, not on each Evaluate, so Love letter reaching step
		// 2 later in the same scene has no effect on evidenceReady until a later Start.
		if (DialogueHandler.instance.CheckDialogueVariable("update:Love letter:2"))
		{
            backWithEvidence = true;
		}
	}

    public override string Evaluate()
    {
        // Proceeds when Pineapple is unlocked or when the entireGame flag is off; in every other
        // case the state is gone.
        if (DialogueHandler.instance.CheckDialogueVariable("unlock:Pineapple") || !DialogueHandler.instance.CheckDialogueVariable("entireGame"))
        {
            if (DialogueHandler.instance.CheckDialogueVariable("update:Pineapple:2"))
            {
                if (DialogueHandler.instance.CheckDialogueVariable("update:Love letter:2"))
                {
                    if (DialogueHandler.instance.CheckDialogueVariable("update:Pineapple:3"))
                    {
                        // Gossip needs all three: GetTalkedTo on ownerNPC returns false, the
                        // Funderdome case is at step 3, and Boss has not reached step 4. Any other
                        // combination after Pineapple step 3 shows solved.
                        if (!this.ownerNPC.GetTalkedTo() && DialogueHandler.instance.CheckDialogueVariable("update:Funderdome case:3") && !DialogueHandler.instance.CheckDialogueVariable("update:Boss:4"))
                        {
                            this.pineappleState = PineappleStates.gossip;
                        }
                        else
                        {
                            this.pineappleState = PineappleStates.solved;
                        }
                    }
                    else if (backWithEvidence)
                    {
                        // Reached when Love letter is at step 2 but Pineapple is not yet at step
                        // 3; without the static flag the state is gone instead.
                        this.pineappleState = PineappleStates.evidenceReady;
                    }
                    else
                    {
                        this.pineappleState = PineappleStates.gone;
                    }
                }
                else
                {
                    this.pineappleState = PineappleStates.mainTalked;
                }
            }
            else
            {
                this.pineappleState = PineappleStates.mainNotTalked;
            }
        }
        else
        {
            this.pineappleState = PineappleStates.gone;
        }

        // Checked last so it overrides every branch above.
        if (DialogueHandler.instance.CheckDialogueVariable("skipArrested"))
        {
            this.pineappleState = PineappleStates.gone;
        }

        return this.pineappleState.ToString();
    }
}
