/// <summary>
/// Produces Sprout's state name from dialogue variables in three overwriting passes. The first uses
/// Sgt Swole's progress, with a gossip window while Dimensional goo is unlocked and Sam Squatch is
/// below step 4. The second replaces it during the entireGame prologue. The third replaces
/// everything when skipArrested is set, choosing bigAgain rather than ending during invasion.
/// </summary>
public class SproutCondition : NPCBaseCondition
{
    public enum SproutStates
    {
        gone = 0,
        mainNotTalked = 1,
        mainTalked = 2,
        solved = 3,
        gossip = 4,
        gossipSolved = 5,
        beginning1 = 6,
        beginning2 = 7,
        intro = 8,
        ending = 9,
		bigAgain = 10,
    }

    private SproutStates sproutState = SproutStates.mainNotTalked;

    public SproutCondition()
    {
    }

    public override string Evaluate()
    {
        if (DialogueHandler.instance.CheckDialogueVariable("update:Sgt Swole:2"))
        {
            // Inside the gossip window, Sgt Swole step 3 picks gossipSolved instead of gossip;
            // outside it, the same flag picks solved.
            if (DialogueHandler.instance.CheckDialogueVariable("unlock:Dimensional goo") && !DialogueHandler.instance.CheckDialogueVariable("update:Sam Squatch:4"))
            {
                if (DialogueHandler.instance.CheckDialogueVariable("update:Sgt Swole:3"))
                {
                    this.sproutState = SproutStates.gossipSolved;
                }
                else
                {
                    this.sproutState = SproutStates.gossip;
                }
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("update:Sgt Swole:3"))
            {
                this.sproutState = SproutStates.solved;
            }
            else
            {
                this.sproutState = SproutStates.mainTalked;
            }
        }
        else
        {
            this.sproutState = SproutStates.mainNotTalked;
        }

        // Prologue order is incursionStart, then trainingOver, else beginning1, so the later story
        // flag wins. Example: trainingOver set without incursionStart gives beginning2.
        if (DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop"))
        {
            if (DialogueHandler.instance.CheckDialogueVariable("incursionStart"))
            {
                this.sproutState = SproutStates.intro;
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("trainingOver"))
            {
                this.sproutState = SproutStates.beginning2;
            }
            else
            {
                this.sproutState = SproutStates.beginning1;
            }
        }

        // Last pass, so it overrides both passes above.
        if (DialogueHandler.instance.CheckDialogueVariable("skipArrested"))
        {
            if (DialogueHandler.instance.CheckDialogueVariable("invasion"))
            {
                this.sproutState = SproutStates.bigAgain; //never show end, it only shows on later loops
            }
            else
            {
                this.sproutState = SproutStates.ending;
            }
        }

        return this.sproutState.ToString();
    }
}
