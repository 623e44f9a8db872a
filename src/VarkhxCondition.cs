/*
 * Chooses Varkhx's state from dialogue variables and, in three plot stages, from SaveManager flags
 * that make the player wait before the next state appears. Evaluate sets a waitFor flag and starts
 * a 30 second timer. OnUpdate counts the timer down and, when it runs out, converts the flag to
 * its hasWaitedFor form and asks ConditionalManager to re-evaluate everything, so the next
 * Evaluate reaches the later state. Start performs the same conversion when the component starts.
 * Later checks in Evaluate overwrite earlier ones.
 */
using UnityEngine;

public class VarkhxCondition : NPCBaseCondition
{
    public enum VarkhxStates
    {
        gone = 0,
        beginning = 1,
        intro = 2,
        free = 3,
        freeCasual = 4,
        waitFirst = 5,
        rejected = 6,
        rejectedCasual = 7,
        readyForTheDirector = 8,
        directorsOffice = 9,
        waitAgain = 10,
        accepted = 11,
        acceptedCasual = 12,
    }
    private VarkhxStates varkhxState = VarkhxStates.free;

    /// <summary>
    /// Seconds left on the current wait; zero or less means no timer is running.
    /// </summary>
    private float timeWaiting;

    public VarkhxCondition()
    {
    }

    private void Start()
    {
        // Each pending waitFor flag is swapped for its hasWaitedFor flag, so a wait still pending
        // when this component starts counts as finished.
        this.timeWaiting = 0f;
        if(SaveManager.GetBool("waitForReject"))
        {
            SaveManager.Set("waitForReject", false);
            SaveManager.Set("hasWaitedForReject", true);
        }
		if (SaveManager.GetBool("waitForAdvice"))
		{
			SaveManager.Set("waitForAdvice", false);
			SaveManager.Set("hasWaitedForAdvice", true);
		}
		if (SaveManager.GetBool("waitForAcceptance"))
		{
			SaveManager.Set("waitForAcceptance", false);
			SaveManager.Set("hasWaitedForAcceptance", true);
		}
	}

	/// <summary>
	/// Does nothing until StartTimer sets a positive time, then subtracts frame time and fires once
	/// when the value reaches zero. Every pending waitFor flag is served in that single frame, and
	/// each one triggers its own EvaluateAndActivateAll.
	/// </summary>
	public override void OnUpdate()
    {
        if(this.timeWaiting > 0f)
        {
            this.timeWaiting -= Time.deltaTime;
            if(this.timeWaiting <= 0f)
            {
                if (SaveManager.GetBool("waitForReject"))
                {
                    SaveManager.Set("waitForReject", false);
                    SaveManager.Set("hasWaitedForReject", true);
                    ConditionalManager.instance.EvaluateAndActivateAll();
                }
				if (SaveManager.GetBool("waitForAdvice"))
				{
					SaveManager.Set("waitForAdvice", false);
					SaveManager.Set("hasWaitedForAdvice", true);
					ConditionalManager.instance.EvaluateAndActivateAll();
				}
				if (SaveManager.GetBool("waitForAcceptance"))
				{
					SaveManager.Set("waitForAcceptance", false);
					SaveManager.Set("hasWaitedForAcceptance", true);
					ConditionalManager.instance.EvaluateAndActivateAll();
				}
			}
        }
    }

    public override string Evaluate()
    {
        // Default before any check; it stays intro unless a later block matches.
        this.varkhxState = VarkhxStates.intro;
        // All four flags must be set before Varkhx becomes free; Varkhx step 2 switches that to
        // the casual variant.
        if (DialogueHandler.instance.CheckDialogueVariable("update:Rogue Zahra:2") && DialogueHandler.instance.CheckDialogueVariable("bossTalked") && DialogueHandler.instance.CheckDialogueVariable("update:Dash Sterling:3") && DialogueHandler.instance.CheckDialogueVariable("update:Skip Hollister:2"))
        {
            if (!DialogueHandler.instance.CheckDialogueVariable("update:Varkhx:2"))
            {
                this.varkhxState = VarkhxStates.free;
            }
            else
            {
                this.varkhxState = VarkhxStates.freeCasual;
            }
        }
        // Rejection stage: before Varkhx step 3, Evaluate shows waitFirst and starts the wait, and
        // once hasWaitedForReject is saved it shows rejected. Each Evaluate in the waiting branch
        // sets the timer back to 30 seconds.
        if (DialogueHandler.instance.CheckDialogueVariable("vPlot2"))
        {
            if (!DialogueHandler.instance.CheckDialogueVariable("update:Varkhx:3"))
            {
                if(SaveManager.GetBool("hasWaitedForReject"))
                {
                    this.varkhxState = VarkhxStates.rejected;
                }
                else
                {
                    varkhxState = VarkhxStates.waitFirst;
                    SaveManager.Set("waitForReject", true);
                    StartTimer();
                }
            }
            else
            {
                this.varkhxState = VarkhxStates.rejectedCasual;
            }
        }

        // Advice stage: during the wait the state stays rejectedCasual; after the wait it is
        // readyForTheDirector until vPlot6 is set, then directorsOffice.
        if (DialogueHandler.instance.CheckDialogueVariable("vPlot5"))
        {
            if (!DialogueHandler.instance.CheckDialogueVariable("vPlot6"))
            {
                if (SaveManager.GetBool("hasWaitedForAdvice"))
                {
                    this.varkhxState = VarkhxStates.readyForTheDirector;
                }
                else
                {
                    varkhxState = VarkhxStates.rejectedCasual;
                    SaveManager.Set("waitForAdvice", true);
                    StartTimer();
                }
            }
            else
            {
                this.varkhxState = VarkhxStates.directorsOffice;
            }
        }

        // Acceptance stage, tested after the earlier stages, so it replaces them once Varkhx
        // reaches step 4.
        if (DialogueHandler.instance.CheckDialogueVariable("update:Varkhx:4"))
        {
            if (!DialogueHandler.instance.CheckDialogueVariable("update:Varkhx:5"))
            {
                if (SaveManager.GetBool("hasWaitedForAcceptance"))
                {
                    this.varkhxState = VarkhxStates.accepted;
                }
                else
                {
                    varkhxState = VarkhxStates.waitAgain;
                    SaveManager.Set("waitForAcceptance", true);
                    StartTimer();
                }
            }
            else
            {
                this.varkhxState = VarkhxStates.acceptedCasual;
            }
        }

        // Both tutorialOver and incursionStart give intro; the prologue gives beginning only when
        // neither is set.
        if (DialogueHandler.instance.CheckDialogueVariable("entireGame") && !DialogueHandler.instance.CheckDialogueVariable("mainLoop"))
        {
            if (DialogueHandler.instance.CheckDialogueVariable("tutorialOver"))
            {
                this.varkhxState = VarkhxStates.intro;
            }
            else if (DialogueHandler.instance.CheckDialogueVariable("incursionStart"))
            {
                this.varkhxState = VarkhxStates.intro;
            }
            else
            {
                this.varkhxState = VarkhxStates.beginning;
            }
        }

        // Last check; it replaces every earlier choice.
        if (DialogueHandler.instance.CheckDialogueVariable("skipArrested"))
        {
            varkhxState = VarkhxStates.gone;
		}

        return this.varkhxState.ToString();
    }

    private void StartTimer()
    {
        // Starts a fresh 30 second wait; calling it again replaces any time left rather than
        // adding to it.
        this.timeWaiting = 30f;
    }
}
