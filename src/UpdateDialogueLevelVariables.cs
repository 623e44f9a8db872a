/*
 * On start, clears the three LastLevel flags and then sets the one named after level; for example,
 * a level named Swamp gives "LastLevelSwamp". Each call defers its save to the next despawn.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UpdateDialogueLevelVariables : MonoBehaviour
{
    public SpecificLevel level;
    private void Start()
    {
        DialogueHandler.instance.SetDialogueVariable("LastLevelSwamp", false, false);
        DialogueHandler.instance.SetDialogueVariable("LastLevelCave", false, false);
        DialogueHandler.instance.SetDialogueVariable("LastLevelCaravan", false, false);

        DialogueHandler.instance.SetDialogueVariable(LevelVariableName(), true, false);
    }

    private string LevelVariableName()
    {
        return "LastLevel" + level.ToString();
    }
}
