/*
 * Runs the scene's dialogue controller. It creates the dialogue box prefab that matches a
 * spawner's box type, then pauses the player or places the box according to that type. When a box
 * is despawned it restores input, starts any level transition, runs deferred saves and flips
 * follow-up switches. Dialogue variables go into the static dialogueVariables table and into
 * SaveManager, and names beginning with "unlock" or "update" also change investigation objects and
 * raise pop-ups on the active box. The static BOX_TYPE and activeHandler are read from outside,
 * and a save requested during a conversation waits in callSaveAfterDialogue until DespawnDialogue
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Linq;

public class DialogueHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the first handler that survives; any later handler destroys itself instead.
    /// </summary>
    public static DialogueHandler instance;
    /// <summary>
    /// Box type of the most recently spawned dialogue; DespawnDialogue resets it to None and
    /// DialoguePausingPlayer reads it.
    /// </summary>
    public static DialogueHandler.BoxType BOX_TYPE = BoxType.None;

    /// <summary>
    /// Static, so it keeps its entries across scene loads; maps a variable name to 1 for true or 0
    /// for false as written by SetDialogueVariable.
    /// </summary>
    public static Dictionary<string, int> dialogueVariables = new Dictionary<string, int>();
    public static bool dialogueInProgress = false;

    public bool allowSkipping = true;

    [Header("Default Options")]
    [Tooltip("The default bottom of screen in SCREEN SPACE")]
    public Vector3 dScreenPos;
    /// <summary>
    /// Fallback letter delay that DialogueSpawner uses when its own value is 0 or -1.
    /// </summary>
    public float dTimeBetweenLetters;
    /// <summary>
    /// Fallback auto-advance delay that DialogueSpawner applies when its value is 0 and the box is
    /// not InLevelNoPause.
    /// </summary>
    public float dProceedAfterSeconds = 1f;
    public Font dFont, dBoldFont;
    /// <summary>
    /// Music name a DialogueSpawner takes when its startingMusic is empty.
    /// </summary>
    public string dMusic;
    /// <summary>
    /// Searched by box type in SpawnDialogue; when several entries share a type, the last one wins.
    /// </summary>
    public DialoguePrefabs[] dialogueOptions;
    [HideInInspector]
    public Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Each portrait instantiates its own copy of this material for sprites whose names contain the
    /// word "radio".
    /// </summary>
    public Material radioMaterial;
    /// <summary>
    /// Base folder for portraits; SpawnDialogue appends "Large Portraits/" for full-screen boxes
    /// and "Small Portraits/" for the others.
    /// </summary>
    public static string portraitpath = "Sprites/GUI/DialogueBox/";
    public string dialogueAudioSnapshot;
    public static string defaultAudioSnapshot = "Default";
    public Sprite[] forwardSprites, skipSprites;

    /// <summary>
    /// The investigation object whose pop-up SetDialogueVariable last raised; read through
    /// GetUnlockedObject and reset by ClearUnlockedObject.
    /// </summary>
    private InvestigationObject holdInvestigationUnlock;

    /// <summary>
    /// Set when SetDialogueVariable postpones a save; DespawnDialogue saves once and then clears
    /// it.
    /// </summary>
    private bool callSaveAfterDialogue;

    /// <summary>
    /// Boxes from end-of-level dialogues, which DespawnDialogue keeps alive instead of destroying;
    /// ClearAllDialogues destroys them.
    /// </summary>
    private List<DialogueBoxHandler> usedDialogueBoxes = new List<DialogueBoxHandler>();

    public static DialogueBoxHandler activeHandler;

    [System.Serializable]
    public class DialoguePrefabs
    {
        public string name;
        public DialogueHandler.BoxType type;
        public GameObject prefab;
    }

    public enum BoxType
    {
        InLevel,
        InLevelNoPause,
        FullScreen,
        Narration,
        None,
    }

    private void Awake()
    {
        // The hub-world reset runs before the duplicate check, so even a handler that is about to
        // destroy itself resets LevelStart and clears the BossFightStart save flag.
        if (SceneManager.GetActiveScene().name == ("HubWorld"))
        {
            if (dialogueVariables.ContainsKey("LevelStart"))
            {
                dialogueVariables["LevelStart"] = 0;
            }
            if (SaveManager.GetBool("BossFightStart"))
            {
                Debug.Log("AFTER BOSS");
                SaveManager.Set("BossFightStart", false);
            }
        }

        // Singleton rule: a second handler destroys its whole GameObject and leaves instance
        // pointing at the first one.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Builds a box for the spawner in this order: pick the prefab, close an open no-pause box, set
    /// the portrait folder, initialize the box, then apply the pause and placement for its type.
    /// </summary>
    public void SpawnDialogue(DialogueSpawner dSpawner)
    {
        GameObject dBoxObj = null, dTemplate = null;
        DialogueBoxHandler boxHandler = null;

        RectTransform dBoxRect = null;

        MenuInput.instance.SetCurrentSelectedObject(null, true, false);
       
        if (boxHandler == null)
        {
            // The loop has no break, so the last matching entry in dialogueOptions is the one
            // used.
            for (int i = 0; i < dialogueOptions.Length; i++)
            {
                if (dialogueOptions[i].type == dSpawner.boxType)
                {
                    dTemplate = dialogueOptions[i].prefab;
                }
            }
            dBoxObj = Instantiate(dTemplate, transform);
            if (dBoxObj != null)
            {
                boxHandler = dBoxObj.GetComponent<DialogueBoxHandler>();
                dBoxRect = dBoxObj.GetComponent<RectTransform>();
            }
            else
            {
                Destroy(dBoxObj);
                return;
            }
        }

        // An open no-pause box is turned off so it does not overlap the new box; pausing boxes are
        // left as they are.
        if (activeHandler != null)
        {
            if (activeHandler.GetDialogueBox().type == BoxType.InLevelNoPause)
            {
                activeHandler.TurnOffDialogue();
            }
        }



        if (boxHandler != null)
        {
            if (dSpawner.boxType == BoxType.FullScreen)
            {
                // Portraits read this folder as box.imagePath when they load sprites, and
                // full-screen boxes use the large set.
                boxHandler.GetDialogueBox().imagePath = portraitpath + "Large Portraits/";
            }
            else
            {
                boxHandler.GetDialogueBox().imagePath = portraitpath + "Small Portraits/";
            }

            boxHandler.Initialize(dSpawner);
        }

        // Recorded so that DialoguePausingPlayer reports a pause for InLevel and FullScreen boxes
        // until DespawnDialogue resets it.
        BOX_TYPE = dSpawner.boxType;
        switch (dSpawner.boxType)
        {
            case BoxType.InLevel:
                //Opens the in-level dialogue box at the bottom of the screen and pauses the player
                Player.player.HoldVel(Vector2.zero, 0.2f, false, false, true);
                PlayerInput.Pause();
                // InLevel boxes always sit at dScreenPos, set through the anchored position.
                dBoxRect.anchoredPosition = dScreenPos;
                break;
            case BoxType.InLevelNoPause:
                //Opens the in-level dialogue box without pausing the player
                if (dSpawner.boxPosition != Vector2.zero)
                {
                    dBoxObj.transform.localPosition = dSpawner.boxPosition;
                }
                else
                {
                    dBoxObj.transform.localPosition = dScreenPos;
                }
                break;
            case BoxType.FullScreen:
                //Opens the full screen dialogue box with character portraits
                if (Player.player != null)
                {
                    Player.player.HoldVel(Vector2.zero, 0.2f, false, false, true);
                }
                PlayerInput.Pause();
                GameManager.instance.audioMixer.FindSnapshot("In Dialogue").TransitionTo(0f);
                break;
            case BoxType.Narration:
                break;
        }

    }

    /// <summary>
    /// True only while the latest spawned box is InLevel or FullScreen and has not yet been
    /// despawned.
    /// </summary>
    public static bool DialoguePausingPlayer()
    {
        if (BOX_TYPE == BoxType.InLevel || BOX_TYPE == BoxType.FullScreen)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tears down a finished box in this order: clear BOX_TYPE, disable menu input, start a level
    /// transition or the level-start screen, unpause, keep or destroy the box, re-evaluate
    /// conditionals, run the deferred save, then flip the follow-up switch.
    /// </summary>
    public void DespawnDialogue(DialogueBoxHandler dialogueBox)
    {
        BOX_TYPE = DialogueHandler.BoxType.None;

        // Menu input is turned off unless the box was a no-pause box or hands over to the
        // level-start screen.
        if (dialogueBox.GetDialogueBox().type != BoxType.InLevelNoPause && !dialogueBox.GetInfo().showLevelStart)
        {
            Debug.Log("Hello?");
            MenuInput.SetInputStatus(false);
        }

        // An endOfLevel box moves to endOfLevelLocation, or to HubWorld when that is empty;
        // leaving the Credits scene this way first rolls back variables and records gameCompleted.
        if (dialogueBox.GetInfo().endOfLevel)
        {
            if (dialogueBox.GetInfo().endOfLevelLocation != string.Empty)
            {
                if (GameManager.instance.GetActiveSceneName() == "Credits")
                {
                    RollBackVariables();
                    SaveManager.Set("gameCompleted", true);
                }
                GameManager.instance.CreateTransition(dialogueBox.GetInfo().endOfLevelLocation, false);
            }
            else
            {
                GameManager.instance.CreateTransition("HubWorld", false);
            }
        }
        else if (dialogueBox.GetInfo().showLevelStart)
        {
            MenuController.instance.GetLevelStartInfo().Initialize(false);
        }

        if (dialogueBox.GetInfo().playSpawnAnim)
        {
            Player.player.PauseAnim(false);
        }

        PlayerInput.Unpause();        

        // Only the active box clears the flag, so despawning any other box leaves the dialogue
        // marked as in progress.
        if (activeHandler == dialogueBox)
        {
            
            dialogueInProgress = false;
            
        }

        // End-of-level boxes are added to usedDialogueBoxes instead of being destroyed here, and
        // ClearAllDialogues removes them later.
        if (dialogueBox.GetInfo().endOfLevel)
        {
            usedDialogueBoxes.Add(dialogueBox);
        }
        else
        {
            Destroy(dialogueBox.gameObject);
        }

        // This runs after the conversation's variables are set, so conditionals see their new
        // values.
        if (ConditionalManager.instance != null)
        {
            ConditionalManager.instance.EvaluateAndActivateAll();    
        }

        // Saves once for all the SetDialogueVariable calls that were deferred during the
        // conversation.
        if (callSaveAfterDialogue)
        {
            SaveManager.SaveFile(false);
            callSaveAfterDialogue = false;
        }
        
        if (dialogueBox.GetInfo().activateAfterDialogue != null)
        {
            Debug.Log("Flipping " + dialogueBox.GetInfo().activateAfterDialogue);
            dialogueBox.GetInfo().activateAfterDialogue.FlipCurrentState();
        }
    }

    /// <summary>
    /// Destroys the kept end-of-level boxes and any active box, and clears activeHandler and the
    /// in-progress flag.
    /// </summary>
    public void ClearAllDialogues()
    {
        for (int i = 0; i < usedDialogueBoxes.Count; i++)
        {
            // Some entries may already be destroyed; Unity's overloaded null check skips them.
            if (usedDialogueBoxes[i] != null)
            {
                Destroy(usedDialogueBoxes[i].gameObject);
            }
        }

        if (activeHandler != null)
        {
            Destroy(activeHandler.gameObject);
            activeHandler = null;
        }

        dialogueInProgress = false;

        usedDialogueBoxes.TrimExcess();
    }

    /// <summary>
    /// Linear search by id; a missing id returns 0, the same value as a match at the first entry.
    /// </summary>
    public int GetDialogueNumberIDFromString(string inString, DialogueIndex dIndex)
    {
        for (int i = 0; i < dIndex.dialogues.Length; i++)
        {
            if (dIndex.dialogues[i].id == inString)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Same search over one conversation's sentences; conversationID must be a valid index, or the
    /// array access throws.
    /// </summary>
    public int GetSentenceNumberIDFromString(string inString, DialogueIndex dI, int conversationID)
    {
        for (int i = 0; i < dI.dialogues[conversationID].sentences.Count; i++)
        {
            if (dI.dialogues[conversationID].sentences[i].id == inString)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Overload for a conversation already in hand; it also returns 0 when nothing matches.
    /// </summary>
    public int GetSentenceNumberIDFromString(string inString, Dialogues dialo)
    {
        for (int i = 0; i < dialo.sentences.Count; i++)
        {
            if (dialo.sentences[i].id == inString)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Direct index with no fallback; an out-of-range id throws.
    /// </summary>
    public Dialogues GetConversationFromID(DialogueIndex dIndex, int id)
    {
        return dIndex.dialogues[id];
    }

    /// <summary>
    /// Plain names go to SaveManager, with "!rb" appended while pointOfNoReturn is set. An
    /// "unlock:&lt;name&gt;" discovers an investigation object and may raise a pop-up, and an
    /// "update:&lt;name&gt;:&lt;n&gt;" advances description progress. Every name is also stored in
    /// dialogueVariables and checked for achievements, and the save then runs at once or is
    /// deferred.
    /// </summary>
    public void SetDialogueVariable(string variableName, bool setBool, bool callSave = false)
    {
        // Unlock names are never written to SaveManager here; they are recorded only through
        // InvestigationManager and dialogueVariables.
        if (!variableName.Contains("unlock"))
        {
            SaveManager.Set(variableName + (SaveManager.GetBool("pointOfNoReturn") ? "!rb" : string.Empty) , setBool);
        }

        if (setBool == true && variableName.Contains("unlock"))
        {
            // Example: "unlock:Map" splits into ["unlock", "Map"], so keyParser[1] is the object
            // name.
            string[] keyParser = variableName.Split(':');
            InvestigationObject unlockedObject = InvestigationManager.instance.FindByName(keyParser[1]);

            // Pop-ups are raised only for objects still notFound; Discover below runs in every
            // case.
            if (unlockedObject.state == InvestigationState.notFound)
            {
                switch (unlockedObject.type)
                {
                    case InvestigationType.clue:
                        holdInvestigationUnlock = InvestigationManager.instance.FindByName(keyParser[1]);
                        GetActiveDialogueBox().TriggerClueUnlockPopUp(true, keyParser[1]);
                        break;
                    case InvestigationType.evidence:
                        holdInvestigationUnlock = InvestigationManager.instance.FindByName(keyParser[1]);
                        GetActiveDialogueBox().TriggerClueUnlockPopUp(true, keyParser[1]);
                        break;
                    case InvestigationType.profile:
                        // Profiles unlocked in the hub world raise the pop-up without a name and
                        // are not held in holdInvestigationUnlock.
                        if (GameManager.instance.GetActiveSceneName() != "HubWorld")
                        {
                            holdInvestigationUnlock = InvestigationManager.instance.FindByName(keyParser[1]);
                            GetActiveDialogueBox().TriggerClueUnlockPopUp(true, keyParser[1]);
                        }
                        else
                        {
                            GetActiveDialogueBox().TriggerClueUnlockPopUp(false, string.Empty);
                        }
                        break;
                }
            }
            InvestigationManager.instance.Discover(keyParser[1]);
        }

        // An update name is also saved by the first branch, because it does not contain "unlock".
        // Example: "update:Wiseheart:4" gives the name Wiseheart and progress index 4 - 1 = 3.
        if (setBool == true && variableName.Contains("update"))
        {
            string[] keyParser = variableName.Split(':');
            Debug.Log("We are setting " + keyParser[1] + " to " + keyParser[2]);
            //Check if card hasn't be found, then set it to discovered using that to display the new evidence card
            if (InvestigationManager.instance.GetState(keyParser[1]) == InvestigationState.notFound)
            {
                InvestigationManager.instance.Discover(keyParser[1]);
                GetActiveDialogueBox().TriggerClueUnlockPopUp(false, keyParser[1]);
            }
            //Then check for description progress
            if (InvestigationManager.instance.CheckDescriptionProgress(keyParser[1], Convert.ToInt32(keyParser[2]) - 1) == false)
            {
                InvestigationManager.instance.SetDescriptionProgress(keyParser[1], Convert.ToInt32(keyParser[2]) - 1);
                GetActiveDialogueBox().TriggerClueUnlockPopUp(false, keyParser[1]);
            }
        }
        
        CheckDialogueAchievements(variableName);

        // Convert.ToInt32 stores true as 1 and false as 0.
        if (dialogueVariables.ContainsKey(variableName) == false)
        {
            dialogueVariables.Add(variableName, Convert.ToInt32(setBool));
        }
        else
        {
            dialogueVariables[variableName] = Convert.ToInt32(setBool);
        }

        // Saves at once only in HubWorld with callSave set or for the mainLoop variable; every
        // other call defers the save to DespawnDialogue through callSaveAfterDialogue.
        if (SceneManager.GetActiveScene().name == "HubWorld" && (callSave || variableName == "mainLoop"))
        {
            SaveManager.SaveFile(false);
        }
        else
        {
            callSaveAfterDialogue = true;
        }
    }

    public InvestigationObject GetUnlockedObject()
    {
        return holdInvestigationUnlock;
    }

    public void ClearUnlockedObject()
    {
        holdInvestigationUnlock = null;
    }

    /// <summary>
    /// Reads SaveManager only, not dialogueVariables; returns true if either the plain key or its
    /// "!rb" variant is set, matching the suffix that SetDialogueVariable adds after
    /// pointOfNoReturn.
    /// </summary>
    public bool CheckDialogueVariable(string variableName)
    {
       
        if (SaveManager.GetBool(variableName))
        {
            return true;
        }
        if (SaveManager.GetBool(variableName + "!rb"))
        {
            return true;
        }
        return false;
    }

    public static void ClearAllDialogueVariables()
    {
        dialogueVariables.Clear();
    }

    /// <summary>
    /// Undoes every recorded variable by its prefix. Unlocks reset the object to notFound and zero
    /// the save key, and updates clear one progress step and zero the key. stateChange entries
    /// restore the stored state without touching the save, and all other names zero their save key.
    /// </summary>
    public void ResetAndClearallDialogueVariables()
    {
        // Copied into a list so the entries can be reached by position.
        List<KeyValuePair<string, int>> holdAllVariables = dialogueVariables.ToList();

        for (int i = 0; i < holdAllVariables.Count; i++)
        {
            // Without an InvestigationManager nothing is reset, yet the table is still cleared
            // below.
            if (InvestigationManager.instance != null)
            {
                if (holdAllVariables[i].Key.Contains("unlock:"))
                {
                    string[] cID = holdAllVariables[i].Key.Split(':');

                    InvestigationManager.instance.SetState(cID[1], InvestigationState.notFound, true);

                    SaveManager.Set(holdAllVariables[i].Key, 0);
                }
                else if (holdAllVariables[i].Key.Contains("update:"))
                {
                    string[] cID = holdAllVariables[i].Key.Split(':');
                    // Uses the same n - 1 indexing as SetDialogueVariable: "update:X:2" clears
                    // progress[1].
                    InvestigationManager.instance.FindByName(cID[1]).description.progress[int.Parse(cID[2]) - 1] = false;
                    SaveManager.Set(holdAllVariables[i].Key, 0);
                }
                else if (holdAllVariables[i].Key.Contains("stateChange:"))
                {
                    string[] cID = holdAllVariables[i].Key.Split(':');

                    // The stored int is cast directly to an InvestigationState.
                    InvestigationManager.instance.SetState(cID[1], (InvestigationState)holdAllVariables[i].Value, true);
                }
                else
                {
                    SaveManager.Set(holdAllVariables[i].Key, 0);
                }
            }
        }
        dialogueVariables.Clear();
    }

    /// <summary>
    /// Zeroes every save entry that SaveManager.Search returns for "!RB", marks "RIFT case" and
    /// each of its evidence names as found, reloads the notebook, clears pointOfNoReturn and saves.
    /// </summary>
    public void RollBackVariables()
    {
        var storedRollbackVariables = SaveManager.Search("!RB");

        foreach (var var in storedRollbackVariables)
        {
            SaveManager.Set(var.Key, 0);
        }
        //Rollback clues
        InvestigationManager.instance.SetState("RIFT case", InvestigationState.found, true);

        var evObjects = InvestigationManager.instance.GetAccusationFromCase("RIFT case");
            
        foreach (var obj in evObjects.evidenceNames)
        {
            InvestigationManager.instance.SetState(obj, InvestigationState.found, true);
        }
        MenuController.instance.GetNotebook().LoadNotebookObjects();


        SaveManager.Set("pointOfNoReturn", false);

        SaveManager.SaveFile(false);
    }

    public DialogueBoxHandler GetActiveDialogueBox()
    {
        return activeHandler;
    }

    /// <summary>
    /// Maps r, g, b, a to x, y, z, w; Vec4ToColor below does the reverse.
    /// </summary>
    public static Vector4 ColorToVec4(Color inColor)
    {
        return new Vector4(inColor.r, inColor.g, inColor.b, inColor.a);
    }

    public static Color Vec4ToColor(Vector4 inVec)
    {
        return new Color(inVec.x, inVec.y, inVec.z, inVec.w);
    }

    /// <summary>
    /// Runs after every SetDialogueVariable call, whether the value set is true or false.
    /// </summary>
    private void CheckDialogueAchievements(string checkVar)
    {
        //For Varkhax evidence
        if (CheckDialogueVariable("update:Varkhx:5"))
        {
            AchievementsManager.instance.UnlockAchievement("Recruiter");
        }
        if (CheckDialogueVariable("talkToSkipInJail"))
        {
            AchievementsManager.instance.UnlockAchievement("Best Friend");
        }
        if (CheckDialogueVariable("secretEnding"))
        {
            AchievementsManager.instance.UnlockAchievement("A Tale Of Two Agents");
        }

        // Counts every time one of these update variables is set, repeats included; the
        // achievement unlocks when the count passes 5, which is on the sixth.
        if (checkVar == "update:Sam Squatch:4" || checkVar == "update:Dash Sterling:4" || checkVar == "update:Skip Hollister:4" || checkVar == "update:Wiseheart:4" || checkVar == "update:Gunsalot:4" || checkVar == "update:Hacker:4" || checkVar == "update:Boss:2"
            || checkVar == "update:Boss:3" || checkVar == "update:Boss:4")
        {
            SaveManager.Set("gossipSeen", SaveManager.GetInt("gossipSeen") + 1);
            if (SaveManager.GetInt("gossipSeen") > 5)
            {
                AchievementsManager.instance.UnlockAchievement("Gossip");
            }

        }
    }
}
