/*
 * Holds the investigation data (profiles, boss profiles, clues and evidence) together with the
 * correct profile/clue deductions and boss/evidence accusations, all filled during Awake by
 * InvestigationXMLReader calling back into the Add methods. A single instance lives in a static
 * field. Entries are found by name and moved through states from notFound to justFound, updated,
 * found and used. Each state change writes a save key "unlock:" plus the name, and most also
 * record the previous state as a dialogue variable. The deduction and accusation checks compare
 * the player's choices against the loaded answers.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvestigationObject {

    public string name;
    public string image;
    public int buttonIndex;
    public InvestigationType type;
    public InvestigationState state;
    public InvestigationDescription description;

    /// <summary>
    /// A type string other than the four handled ones leaves type at the enum's zero value.
    /// </summary>
    public InvestigationObject(string newName, string newType, string newImage, List<string> newDescriptions) {

        switch(newType) {
            case "Profile":
                type = InvestigationType.profile;
                break;
            case "Boss":
                type = InvestigationType.bossProfile;
                break;
            case "Clue":
                type = InvestigationType.clue;
                break;
            case "Evidence":
                type = InvestigationType.evidence;
                break;
        }

        state = InvestigationState.notFound;
        name = newName;
        image = newImage;

        description = new InvestigationDescription();
        description.descriptions = new string[newDescriptions.Count];
        for(int i = 0; i < description.descriptions.Length; i++) {
            description.descriptions[i] = newDescriptions[i];
        }

        description.progress = new bool[newDescriptions.Count];
        // The descriptions list must hold at least one entry, because description 0 starts out
        // unlocked.
        description.progress[0] = true;
    }
}

[System.Serializable]
public class InvestigationDescription {

    public string[] descriptions;
    public bool[] progress;
}

[System.Serializable]
public class CorrectDeduction {

    public string profileName;
    public string clueName;
    public bool done;

    public CorrectDeduction(string newProfile, string newClue) {
        profileName = newProfile;
        clueName = newClue;
        done = false;
    }
}

/// <summary>
/// evidenceNames comes from the InvestigationAccusation base class.
/// </summary>
[System.Serializable]
public class CorrectAccusation : InvestigationAccusation {

    public string bossName;
    public bool done;

    public CorrectAccusation(string newBoss, List<string> newEvidences) {
        bossName = newBoss;
        evidenceNames = new string[newEvidences.Count];
        for(int i = 0; i < newEvidences.Count; i++) {
            evidenceNames[i] = newEvidences[i];
        }
    }
}

public class InvestigationManager : MonoBehaviour {

    public static InvestigationManager instance;

    public List<InvestigationObject> investigationList;
    public List<CorrectDeduction> deductionList;
    public List<CorrectAccusation> accusationList;

    /// <summary>
    /// A duplicate removes only this component, not its GameObject, and returns before the lists
    /// are touched.
    /// </summary>
    private void Awake() {
        if(instance == null) {
            instance = this;
        } else if(instance != this) {
            Destroy(this);
            return;
        }

        investigationList = new List<InvestigationObject>();
        deductionList = new List<CorrectDeduction>();
        accusationList = new List<CorrectAccusation>();

        // The lists must exist before this call, since the reader adds entries through instance.
        // An InvestigationXMLReader is required on the same GameObject.
        GetComponent<InvestigationXMLReader>().LoadInvestigationXML();
    }

    public void AddInvestigationObject(string name, string type, string image, List<string> descriptions) {
        InvestigationObject o = new InvestigationObject(name, type, image, descriptions);
        investigationList.Add(o);
    }

    public void AddCorrectDeduction(string profile, string clue) {
        CorrectDeduction o = new CorrectDeduction(profile, clue);
        deductionList.Add(o);
    }

    public void AddCorrectAccusation(string boss, List<string> evidences) {
        CorrectAccusation o = new CorrectAccusation(boss, evidences);
        accusationList.Add(o);
    }

    /// <summary>
    /// This is a linear, case-insensitive search where the first match wins; it returns null when
    /// nothing matches.
    /// </summary>
    public InvestigationObject FindByName(string name) {
        //Find the investigation in the investigationList that has the same name
        foreach(InvestigationObject o in investigationList) {
            if(o.name.ToLower() == name.ToLower()) {
                return o;
            }
        }

        return null;
    }

    /// <summary>
    /// With onlyUnlocked set, entries still in notFound are skipped; results keep load order.
    /// </summary>
    public List<InvestigationObject> GetObjectsOfType(InvestigationType type, bool onlyUnlocked = false) {
        //Get a list of investigations of a given type (i.e. all profiles)
        List<InvestigationObject> returnList = new List<InvestigationObject>();

        for(int i = 0; i < investigationList.Count; i++) {
            if(investigationList[i].type == type) {
                if(!onlyUnlocked || investigationList[i].state != InvestigationState.notFound) {
                    returnList.Add(investigationList[i]);
                }
            }
        }

        return returnList;
    }

    public List<string> GetNamesOfType(InvestigationType type, bool onlyUnlocked = false) {
        //Get a list of the names of investigations of a given type (i.e. all profiles)
        List<string> returnList = new List<string>();

        for(int i = 0; i < investigationList.Count; i++) {
            if(investigationList[i].type == type) {
                if(!onlyUnlocked || investigationList[i].state != InvestigationState.notFound) {
                    returnList.Add(investigationList[i].name);
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// An unknown name reports clue rather than failing.
    /// </summary>
    public InvestigationType GetType(string name) {
        InvestigationObject o = FindByName(name);

        if(o == null) {
            return InvestigationType.clue;
        } else {
            return o.type;
        }
    }

    public InvestigationState GetState(string name) {
        InvestigationObject o = FindByName(name);

        if(o == null) {
            return InvestigationState.notFound;
        } else {
            return o.state;
        }
    }

    public Sprite GetImage(string name) {
        InvestigationObject o = FindByName(name);

        if(o == null) {
            return null;
        } else {
            // image is a Resources path, and the sprite is loaded on every call.
            return Resources.Load<Sprite>(o.image);
        }
    }

    public InvestigationDescription GetDescription(string name) {
        InvestigationObject o = FindByName(name);

        if(o == null) {
            return null;
        }

        // Reading a description acknowledges the new or updated marker by moving the entry to
        // found.
        if(o.state == InvestigationState.justFound || o.state == InvestigationState.updated)
            SetState(name, InvestigationState.found);

        return o.description;
    }

    /// <summary>
    /// The boss name must match exactly, including case.
    /// </summary>
    public CorrectAccusation GetAccusationFromCase(string caseFileName) {
        for(int i = 0; i < accusationList.Count; i++) {
            if(accusationList[i].bossName == caseFileName) {
                return accusationList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// caseFileName must name a loaded entry, because its state is read directly. A case with no
    /// accusation counts as ready. Otherwise every evidence name except "NO" entries must be past
    /// notFound. For example, {A, NO, B} with B still notFound gives false.
    /// </summary>
    public bool GetCaseReadyToHandIn(string caseFileName) {
        if(instance.FindByName(caseFileName).state == InvestigationState.used)
            return false;

        CorrectAccusation c = GetAccusationFromCase(caseFileName);

        if(c != null) {
            for(int i = 0; i < c.evidenceNames.Length; i++) {
                if(c.evidenceNames[i] != "NO" && GetState(c.evidenceNames[i]) == InvestigationState.notFound) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Entries in used keep their state unless forceReset is true, and unknown names are ignored.
    /// Setting notFound saves 0. Any other state saves buttonIndex * 4 plus the state value (index
    /// 3 with value 2 saves 14) and stores the previous state under "stateChange:" plus the name as
    /// passed, while the save key uses the stored name.
    /// </summary>
    public void SetState(string name, InvestigationState newState, bool forceReset = false) {
        InvestigationObject o = FindByName(name);
        InvestigationState prevState = InvestigationState.notFound;

        if(o != null) {
            prevState = o.state;

            if(o.state != InvestigationState.used || forceReset) {
                o.state = newState;

                if(newState == InvestigationState.notFound) {
                    SaveManager.Set("unlock:" + o.name, 0);
                } else {
                    if(DialogueHandler.dialogueVariables.ContainsKey("stateChange:" + name))
                        DialogueHandler.dialogueVariables["stateChange:" + name] = (int)prevState;
                    else
                        DialogueHandler.dialogueVariables.Add("stateChange:" + name, (int)prevState);

                    SaveManager.Set("unlock:" + o.name, (o.buttonIndex * 4) + (int)o.state);
                }
            }
        }
    }

    /// <summary>
    /// If no MenuController exists, nothing changes and the entry stays notFound, so a later call
    /// can still unlock it.
    /// </summary>
    public void Discover(string name) {
        //Check to see if the item hasn't already been unlocked
        for(int i = 0; i < investigationList.Count; i++) {
            if(investigationList[i].name.ToLower() == name.ToLower() && investigationList[i].state != InvestigationState.notFound) {
                return; //Item found and is already unlocked, don't do anything!
            }
        }

        //Item is being unlocked for the first time, add it to the notebook!
        if(MenuController.instance != null && FindByName(name) != null) {
            SetState(name, InvestigationState.justFound);
            // Progress 0 is already true from the constructor, so this returns early; the state
            // was set just above.
            SetDescriptionProgress(name, 0);
            MenuController.instance.GetNotebook().UnlockNewItem(name, -1);
        }
    }

    public void Utilize(string name) {
        //Set to "used" state
        SetState(name, InvestigationState.used);
    }

    /// <summary>
    /// Each flag is set only once, so repeat calls do nothing. Index 0 marks justFound, and any
    /// higher index marks updated. num must lie within the descriptions array.
    /// </summary>
    public void SetDescriptionProgress(string name, int num) {
        //Set progress of a specified description index
        InvestigationObject o = FindByName(name);

        if(o != null) {
            if(CheckDescriptionProgress(name, num) == true)
                return;

            o.description.progress[num] = true;

            if(num < 1) {
                SetState(name, InvestigationState.justFound);
            } else {
                SetState(name, InvestigationState.updated);
            }
        }
    }

    public bool CheckDescriptionProgress(string name, int num) {
        InvestigationObject o = FindByName(name);

        if(o != null)
            return o.description.progress[num];

        return false;
    }

    /// <summary>
    /// Without reader.Reset the reader's loaded flag would make LoadInvestigationXML return,
    /// leaving the lists empty. Saved unlock keys are not cleared here.
    /// </summary>
    public void ResetInvestigation() {
        investigationList.Clear();
        deductionList.Clear();
        accusationList.Clear();

        InvestigationXMLReader reader = GetComponent<InvestigationXMLReader>();

        if(reader != null) {
            reader.Reset();
            reader.LoadInvestigationXML();
        }
    }

    /// <summary>
    /// Only the first deduction with an exactly matching clue decides. If it is not done and the
    /// profile matches, the clue becomes used and the method returns true. Any other first match
    /// returns false without checking later entries.
    /// </summary>
    public bool CheckDeduction(string profile, string clue) {
        foreach(CorrectDeduction c in deductionList) {
            if(clue.Equals(c.clueName)) {
                if(!c.done && profile.Equals(c.profileName)) {
                    Utilize(clue);
                    return true;
                } else {
                    return false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// This behaves the same way but ignores case and changes no state.
    /// </summary>
    public bool CheckDeductionLite(string profile, string clue) {
        foreach(CorrectDeduction c in deductionList) {
            if(clue.ToLower().Equals(c.clueName.ToLower())) {
                if(!c.done && profile.ToLower().Equals(c.profileName.ToLower())) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The method returns 0 if any two choices are equal before lowering. Otherwise, for every
    /// accusation with this exact boss, it counts the choices found among the first three evidence
    /// names, ignoring case. Choices A, B, X against {a, b, c} give 2.
    /// </summary>
    public int CheckAccusation(string boss, string evidence1, string evidence2, string evidence3) {
        //Check if player has tried to add the same evidence twice
        if(evidence1.Equals(evidence2) || evidence2.Equals(evidence3) || evidence3.Equals(evidence1)) {
            return 0;
        }

        //Lower-case the evidence for checking
        evidence1 = evidence1.ToLower();
        evidence2 = evidence2.ToLower();
        evidence3 = evidence3.ToLower();

        //Check evidence against every accusation to find the correct one
        int numCorrect = 0;
        foreach(CorrectAccusation c in accusationList) {
            if(boss.Equals(c.bossName)) {
                if(evidence1.Equals(c.evidenceNames[0].ToLower()) ||
                   evidence1.Equals(c.evidenceNames[1].ToLower()) ||
                   evidence1.Equals(c.evidenceNames[2].ToLower())) {
                    numCorrect++;
                }

                if(evidence2.Equals(c.evidenceNames[0].ToLower()) ||
                   evidence2.Equals(c.evidenceNames[1].ToLower()) ||
                   evidence2.Equals(c.evidenceNames[2].ToLower()))
                {
                    numCorrect++;
                }

                if(evidence3.Equals(c.evidenceNames[0].ToLower()) ||
                   evidence3.Equals(c.evidenceNames[1].ToLower()) ||
                   evidence3.Equals(c.evidenceNames[2].ToLower()))
                {
                    numCorrect++;
                }
            }
        }

        return numCorrect;
    }

    /// <summary>
    /// The result is 2 when this case's accusation lists a "NO" entry, and 3 otherwise, including
    /// when no accusation names the case.
    /// </summary>
    public int CheckCaseFileEvidence(InvestigationObject inCase) {
        foreach(CorrectAccusation a in accusationList) {
            if(a.bossName == inCase.name) {
                for(int i = 0; i < a.evidenceNames.Length; i++) {
                    if(a.evidenceNames[i] == "NO") {
                        return 2;
                    }
                }
            }
        }
        return 3;
    }
}
