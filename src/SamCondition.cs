/// <summary>
/// Computes Sam's state name from dialogue variables in three passes, each able to overwrite the
/// one before. The first pass uses Sam's own progress plus two gossip windows. The second replaces
/// it during the entireGame prologue, when entireGame is set and mainLoop is not. The third
/// replaces everything when skipArrested is set. Only the last assignment counts, so the order of
/// the passes decides priority.
/// </summary>
public class SamCondition : NPCBaseCondition
{
    public enum SamStates
    {
        gone = 0,
        mainNotTalked = 1,
        mainTalked = 2,
        solved = 3,
        gossip = 4,
        metacatalystTalk = 5,
		tutorial = 6,
		tutorialSolved = 7,
		beginning = 8,
        intro = 9,
        ending = 10,
    }

    private SamStates samState = SamStates.mainNotTalked;

    public SamCondition()
    {
    }

    public override string Evaluate()
    {
        if (DialogueHandler.instance.CheckDialogueVariable("update:Sam Squatch:2"))
        {
            // metacatalystTalk is tested before gossip, so if both windows are open at once,
            // metacatalystTalk wins.
            if (DialogueHandler.instance.CheckDialogueVariable("having fun") && !DialogueHandler.instance.CheckDialogueVariable("update:Suspect XX:3"))
            {
                this.samState = SamStates.metacatalystTalk;
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("unlock:Evidence of bribery") && !DialogueHandler.instance.CheckDialogueVariable("update:Hacker:4"))
            {
                this.samState = SamStates.gossip;
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("update:Sam Squatch:3"))
            {
                this.samState = SamStates.solved;
            }
            else
            {
                this.samState = SamStates.mainTalked;
            }
        }
        else
        {
            this.samState = SamStates.mainNotTalked;
        }

        // tutorialOver outranks investigationTutorial, which outranks trainingOver; with none of
        // them set, Sam shows beginning. Example: with investigationTutorial and trainingOver set
        // but not tutorialOver, the result is tutorial or tutorialSolved, not gone.
        if (DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop"))
        {
			if (DialogueHandler.instance.CheckDialogueVariable("tutorialOver"))
			{
				this.samState = SamStates.intro;
			}
			else if (DialogueHandler.instance.CheckDialogueVariable("investigationTutorial"))
			{
				if(DialogueHandler.instance.CheckDialogueVariable("unlock:Funderdome anchorite"))
				{
					this.samState = SamStates.tutorialSolved;
				}
				else
				{
					this.samState = SamStates.tutorial;
				}
			}
			else if (DialogueHandler.instance.CheckDialogueVariable("trainingOver"))
			{
				this.samState = SamStates.gone;
			}
			else
			{
				this.samState = SamStates.beginning;
			}
		}

		// Final override, applied after the prologue pass, so it wins even during the prologue.
		if (DialogueHandler.instance.CheckDialogueVariable("skipArrested"))
        {
            if (DialogueHandler.instance.CheckDialogueVariable("invasion"))
            {
                this.samState = SamStates.gone; //never show end, it only shows on later loops
            }
            else
            {
                this.samState = SamStates.ending;
            }
        }

        return this.samState.ToString();
    }
}
