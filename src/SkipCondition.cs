/// <summary>
/// Derives Skip's state name from dialogue variables in four ordered passes, each able to overwrite
/// the previous one. The passes are: Skip's own progress with a gossip window, a Varkhx plot
/// interruption, the entireGame prologue, and the arrest storyline. Because later passes replace
/// earlier results, the arrest pass has the final say, then the prologue, then vPlot. ABossBeaten
/// counts finished cases to open the gossip window.
/// </summary>
public class SkipCondition : NPCBaseCondition
{
    public enum SkipStates
    {
        gone = 0,
        mainNotTalked = 1,
        mainTalked = 2,
        solved = 3,
        gossip = 4,
        tutorial = 5,
        tutorialSolved = 6,
        beginning = 7,
        intro = 8,
        arrested = 9,
        arrestedTalked = 10,
        vPlot = 11,
        final = 12,
    }

    private SkipStates skipState = SkipStates.mainNotTalked;

    public SkipCondition()
    {
    }

    public override string Evaluate()
    {
        if (DialogueHandler.instance.CheckDialogueVariable("update:Skip Hollister:2"))
        {
            // Gossip applies while at least one of the three cases is at step 3 and Gunsalot is
            // below step 4. It is tested before solved, so it can hide the solved state.
            if (this.ABossBeaten() && !DialogueHandler.instance.CheckDialogueVariable("update:Gunsalot:4"))
            {
                this.skipState = SkipStates.gossip;
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("update:Skip Hollister:3"))
            {
                this.skipState = SkipStates.solved;
            }
            else
            {
                this.skipState = SkipStates.mainTalked;
            }
        }
        else
        {
            this.skipState = SkipStates.mainNotTalked;
        }

        // Holds while Varkhx has reached step 2 but vPlot1 is not yet set; it replaces whatever
        // the first pass chose.
        if (DialogueHandler.instance.CheckDialogueVariable("update:Varkhx:2") && !DialogueHandler.instance.CheckDialogueVariable("vPlot1"))
        {
            this.skipState = SkipStates.vPlot;
        }

        // Prologue order is tutorialOver, then investigationTutorial, then trainingOver, else
        // beginning. Within the tutorial, whether Reptarrian wrench is unlocked picks
        // tutorialSolved or tutorial.
        if (DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop"))
        {
            if (DialogueHandler.instance.CheckDialogueVariable("tutorialOver"))
            {
                this.skipState = SkipStates.intro;
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("investigationTutorial"))
            {
                if(DialogueHandler.instance.CheckDialogueVariable("unlock:Reptarrian wrench"))
                {
                    this.skipState = SkipStates.tutorialSolved;
                }
                else
                {
                    this.skipState = SkipStates.tutorial;
                }
            }
            else if(DialogueHandler.instance.CheckDialogueVariable("trainingOver"))
            {
                this.skipState = SkipStates.gone;
            }
            else
            {
                this.skipState = SkipStates.beginning;
            }
        }

        // With invasion set, Skip is final until the RIFT case reaches step 4 and gone after that.
        // Without invasion, talkToSkipInJail picks arrestedTalked over arrested.
        if (DialogueHandler.instance.CheckDialogueVariable("skipArrested"))
        {
            if(DialogueHandler.instance.CheckDialogueVariable("invasion"))
            {
                if (DialogueHandler.instance.CheckDialogueVariable("update:RIFT case:4"))
                {
                    this.skipState = SkipStates.gone;
                }
                else
                {
                    this.skipState = SkipStates.final;
                }
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("talkToSkipInJail"))
            {
                this.skipState = SkipStates.arrestedTalked;
            }
            else
            {
                this.skipState = SkipStates.arrested;
            }
        }

        return this.skipState.ToString();
    }

    private bool ABossBeaten()
    {
        // Counts how many of the three case flags are set, and any count above zero returns true.
        // Example: only Gootopia at step 3 gives 1, so true.
        int amount = 0;
        if(DialogueHandler.instance.CheckDialogueVariable("update:Reptarria case:3"))
        {
            amount++;
        }
        if (DialogueHandler.instance.CheckDialogueVariable("update:Funderdome case:3"))
        {
            amount++;
        }
        if (DialogueHandler.instance.CheckDialogueVariable("update:Gootopia case:3"))
        {
            amount++;
        }
        return amount > 0;
    }
}
