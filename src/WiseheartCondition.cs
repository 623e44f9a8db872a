/// <summary>
/// Produces Wiseheart's state name from dialogue variables in three overwriting passes: Wiseheart's
/// own progress with a gossip window, the entireGame prologue, and the arrest storyline. The first
/// pass assigns only when Wiseheart has reached step 3. Otherwise the value left by the previous
/// Evaluate is returned, or mainNotTalked on a new instance. TwoBossesBeaten opens the gossip
/// window.
/// </summary>
public class WiseheartCondition : NPCBaseCondition
{
    public enum WiseheartStates
    {
        gone = 0,
        mainNotTalked = 1,
        mainTalked = 2,
        gossip = 3,
        intro = 4,
        silent = 5,
        tutorial = 6,
        beginning = 7,
        investigationEnd = 8,
        ending = 9,
    }

    private WiseheartStates wiseheartState = WiseheartStates.mainNotTalked;

    public WiseheartCondition()
    {
    }

    public override string Evaluate()
    {
        if (DialogueHandler.instance.CheckDialogueVariable("update:Wiseheart:3"))
        {
            // Gossip needs at least two finished cases and Dash Sterling below step 4; otherwise
            // the state is mainTalked.
            if (this.TwoBossesBeaten() && !DialogueHandler.instance.CheckDialogueVariable("update:Dash Sterling:4"))
            {
                this.wiseheartState = WiseheartStates.gossip;
            }
            else
            {
                this.wiseheartState = WiseheartStates.mainTalked;
            }
        }

        // Prologue order is tutorialOver, then investigationTutorial, then trainingOver, else
        // beginning; it replaces the first pass.
        if (DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop"))
        {
            if (DialogueHandler.instance.CheckDialogueVariable("tutorialOver"))
            {
                this.wiseheartState = WiseheartStates.intro;
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("investigationTutorial"))
            {
                this.wiseheartState = WiseheartStates.tutorial;
            }
            else if(DialogueHandler.instance.CheckDialogueVariable("trainingOver"))
            {
                this.wiseheartState = WiseheartStates.silent;
            }
            else
            {
                this.wiseheartState = WiseheartStates.beginning;
            }
        }

        // With skipArrested set, investigationEnd shows until readyForRZ is set; after that,
        // invasion picks gone over ending.
        if (DialogueHandler.instance.CheckDialogueVariable("skipArrested"))
        {
            if (DialogueHandler.instance.CheckDialogueVariable("readyForRZ"))
            {

                if (DialogueHandler.instance.CheckDialogueVariable("invasion"))
                {
                    this.wiseheartState = WiseheartStates.gone; //never show end, it only shows on later loops
                }
                else
                {
                    this.wiseheartState = WiseheartStates.ending;
                }
            }
            else
            {
                this.wiseheartState = WiseheartStates.investigationEnd;
            }
        }

        return this.wiseheartState.ToString();
    }

    private bool TwoBossesBeaten()
    {
        // Returns true only when two or three of the case flags are set. Example: Reptarria and
        // Gootopia at step 3 give 2, so true; Funderdome alone gives 1, so false.
        int amount = 0;
        if (DialogueHandler.instance.CheckDialogueVariable("update:Reptarria case:3"))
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
        return amount > 1;
    }
}
