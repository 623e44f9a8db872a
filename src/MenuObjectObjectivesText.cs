using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One objective line of the objectives panel; enabling or disabling it shows or hides its text.
/// </summary>
public class MenuObjectObjectivesText : MonoBehaviour
{
    ObjectiveManager.Objective objective;
    Text text;

    public void Initialize(ObjectiveManager.Objective inObjective)
    {
        objective = inObjective;
        text = GetComponentInChildren<Text>(true);
        text.text = LocalizationDictionary.Translate(objective.description);
    }

    public ObjectiveManager.Objective GetObjective()
    {
        return objective;
    }

    void OnEnable()
    {
        if (text != null)
            text.enabled = true;
    }

    void OnDisable()
    {
        if (text != null)
            text.enabled = false;
    }
}
