/*
 * Asks the player to commit to the rift case, which SubmitCase passes here instead of finishing
 * it. Initialize stores four values from SubmitCase, shows the dialog with input enabled and
 * selects the back button. ReturnToGame discards those values and changes nothing else.
 * CommitToEnd sets the pointOfNoReturn save flag, marks the case and its evidence used, plays the
 * conversation and updates objectives, then closes the same way.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectNotebookNoReturn : MonoBehaviour
{
    private Button confirm;
    private Button back;
    private Animator anim;

    private string[] commitInfo;
    private MenuObjectNotebookInteraction interactNotebook;

    public void Initialize(string[] useInfomation)
    {
        // Buttons are looked up on every call, with names containing "Button" checked first.
        Button[] tempButtons = GetComponentsInChildren<Button>(true);
        foreach(Button tempBuffer in tempButtons)
        {
            if(tempBuffer.name.Contains("Button"))
            {
                confirm = tempBuffer;
            }
            else if(tempBuffer.name.Contains("Return"))
            {
                back = tempBuffer;
            }
        }

        // Expected order is conversation ID, completed objective, follow-up objective, case name;
        // selection starts on back rather than confirm.
        commitInfo = useInfomation;
        interactNotebook = MenuController.instance.GetNotebookInteract();

        gameObject.SetActive(true);
        MenuInput.SetInputStatus(true);
        MenuInput.instance.SetCurrentSelectedObject(back, true, false);
    }

    public void ReturnToGame()
    {
        gameObject.SetActive(false);
        MenuInput.instance.SetCurrentSelectedObject(null, true, true);
        MenuInput.SetInputStatus(false);
        // The case is not marked used here, so it can be submitted again later.
        commitInfo = null;
    }

    public void CommitToEnd()
    {
        SaveManager.Set("pointOfNoReturn", true);
        AchievementsManager.instance.UnlockAchievement("A Hollow Victory");

        // Repeats the closing steps of a non-rift submission in SubmitCase using the stored
        // indices: 3 for the case, 0 for the conversation, and 1 and 2 for the objectives.
        InvestigationManager.instance.SetState(commitInfo[3], InvestigationState.used);

        InvestigationAccusation tempAccusation = InvestigationManager.instance.GetAccusationFromCase(commitInfo[3]);
        foreach(string statement in tempAccusation.evidenceNames)
        {
            InvestigationManager.instance.SetState(statement, InvestigationState.used);
        }

        interactNotebook.caseFilesSpawnOptions.CallSpawnDialogue(commitInfo[0]);
        ObjectiveManager.Objective tempObjective = ObjectiveManager.instance.FindByName(commitInfo[1]);
        if (tempObjective != null && tempObjective.GetCompleted() == false)
        {
            ObjectiveManager.instance.CompleteObjective(tempObjective);
        }

        if (commitInfo[2] != string.Empty)
        {
            tempObjective = ObjectiveManager.instance.FindByName(commitInfo[2]);
            if (tempObjective != null && tempObjective.GetActive() == false)
            {
                ObjectiveManager.instance.ActivateByName(tempObjective.name, true);
            }
        }

        gameObject.SetActive(false);
        MenuInput.instance.SetCurrentSelectedObject(null, true, true);
        MenuInput.SetInputStatus(false);
        commitInfo = null;
    }
}
