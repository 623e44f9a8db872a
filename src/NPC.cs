/*
 * An Interactable for a character that offers a speech menu. Initialize finds the investigation
 * entry by NPCName and loads the default deduction dialogue's XML before the base setup.
 * Activation spawns speech options from the popup using interactionOptions and sets the static
 * menuInteractableOpen flag. While those options exist, the base update will not claim input. The
 * menu actions and ExitMenu set a 0.1 second exit delay that pauses the base range and button
 * checks.
 */
using UnityEngine;

public class NPC : Interactable
{
    /// <summary>
    /// Static, so it is shared by all NPCs; set on activation and cleared by ExitMenu.
    /// </summary>
    public static bool menuInteractableOpen = false;

    /// <summary>
    /// Each pair holds a button flag and a visible flag for talk, show item and build case.
    /// </summary>
    [System.Serializable]
    public class InteractOptions
    {
        [Header("Button Options")]
        public bool talk;
        public bool talkVisible;
        public bool showItem;
        public bool showItemVisible;
        public bool buildCase;
        public bool buildCaseVisible;

        public bool altInteractionNames;
    }

    private InteractOptions interactionOptions;
    public string NPCName = string.Empty;
    private InvestigationObject info;

    private DialogueSpawner baseDialogue;
    private DialogueSpawner deductionDialogue;
    public bool useAlternativeInteractionNames;
    public DialogueSpawner defaultDeductionDialogue;
    public bool useCaseFileInteractable;

    private NPCSpeechOptions spawnedOptions;

    private bool alertPopup;
    private bool talkedTo;

    protected override void Initialize()
    {
        info = InvestigationManager.instance.FindByName(NPCName);
        // defaultDeductionDialogue must be assigned, because its XMLName is read on the next line.
        deductionDialogue = defaultDeductionDialogue;

        XMLReader.InitializeDialogueXMLFile(deductionDialogue.XMLName);

        base.Initialize();
    }

    protected override void UpdateObject()
    {
        base.UpdateObject();
    }

    protected override void UpdatePopup()
    {
        base.UpdatePopup();
    }

    public void SetShowingMenu()
    {
        spawnedPopup.GetAnim().SetTrigger("pressedContinue");
    }

    protected override void ActivateInteractable()
    {
        // The base cooldown, one-shot and pause logic run only when a switch exists; the options
        // menu opens either way.
        if(masterSwitch!=null)
        {
            base.ActivateInteractable();
        }

        // spawnedPopup must be an NPCSpeechBubble.
        spawnedOptions = ((NPCSpeechBubble)spawnedPopup).SpawnSpeechOptions(interactionOptions);
        menuInteractableOpen = true;
    }

    public InvestigationObject GetInvestigationInfo()
    {
        return info;
    }

    public void StartConversation()
    {
        talkedTo = true;

        // baseDialogue must have been supplied through SetBaseDialogue.
        baseDialogue.CallSpawnDialogue(string.Empty);

        // For 0.1 unscaled seconds the base update skips its range and button checks.
        exitDelayTimer = 0.1f;
    }

    public void StartDeduction()
    {
        talkedTo = true;

        MenuController.instance.GetNotebookInteract().Initialize(InvestigationType.clue, this);

        exitDelayTimer = 0.1f;
    }

    public void StartCaseFile()
    {
        // Unlike the conversation and deduction paths, this does not mark the NPC as talked to.
        MenuController.instance.GetNotebookInteract().Initialize(InvestigationType.bossProfile, this);

        exitDelayTimer = 0.1f;
    }

    public void ExitMenu()
    {
        exitDelayTimer = 0.1f;
        menuInteractableOpen = false;
    }

    public NPCSpeechOptions GetSpawnOptions()
    {
        return spawnedOptions;
    }

    public InteractOptions GetInteractOptions()
    {
        return interactionOptions;
    }
    public void SetInteractOptions(InteractOptions inOptions)
    {
        interactionOptions = inOptions;
    }

    public void SetBaseDialogue(DialogueSpawner dSpawner)
    {
        baseDialogue = dSpawner;
    }
    public DialogueSpawner GetBaseDialogue()
    {
        return baseDialogue;
    }

    public void SetDeductionDialogue(DialogueSpawner dSpawner)
    {
        deductionDialogue = dSpawner;
    }
    public DialogueSpawner GetDeductionDialogue()
    {
        return deductionDialogue;
    }

    public bool GetTalkedTo()
    {
        return talkedTo;
    }

    public bool GetAlertPopup()
    {
        return alertPopup;
    }

    /// <summary>
    /// Also swaps the popup sprite right away when a popup exists.
    /// </summary>
    public void SetAlertPopup(bool alert)
    {
        alertPopup = alert;

        if(spawnedPopup != null)
        {
            ((NPCSpeechBubble)spawnedPopup).ChangeSprite(alertPopup);
        }
    }

    /// <summary>
    /// True when any of the six button flags is set, and false when no options are assigned;
    /// altInteractionNames plays no part.
    /// </summary>
    public bool GetInteractable()
    {
        bool isInteractable = false;

        if(interactionOptions!=null)
        {
            if(interactionOptions.talk || interactionOptions.talkVisible || interactionOptions.showItem || interactionOptions.showItemVisible || interactionOptions.buildCase || interactionOptions.buildCaseVisible)
            {
                isInteractable = true;
            }
        }

        return isInteractable;
    }
}
