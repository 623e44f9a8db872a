/*
 * Keeps the objectives panel in step with active objectives. AddNewObjective instantiates a line
 * from the prefab, and ClearObjective destroys the lines for one objective. The panel's object
 * stays active only while lines remain.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The on-screen objectives panel: one line per active objective, hidden while there are none.
/// </summary>
public class MenuObjectObjectives : MonoBehaviour
{
    public static MenuObjectObjectives instance;

    public GameObject objectiveTextPrefab;

    List<MenuObjectObjectivesText> lines = new List<MenuObjectObjectivesText>();

    public void Initialize()
    {
        // Each call overwrites the static instance, so the last panel initialized is the one
        // others reach.
        instance = this;
        gameObject.SetActive(lines.Count > 0);
    }

    public MenuObjectObjectivesText AddNewObjective(ObjectiveManager.Objective newObjective)
    {
        MenuObjectObjectivesText line = Instantiate(objectiveTextPrefab, transform).GetComponent<MenuObjectObjectivesText>();
        line.Initialize(newObjective);
        lines.Add(line);
        gameObject.SetActive(true);
        return line;
    }

    public void ClearObjective(ObjectiveManager.Objective objective)
    {
        // Walks backwards so that RemoveAt does not shift lines still to be checked; every line
        // for the objective is removed, not only the first.
        for (int i = lines.Count - 1; i >= 0; i--)
        {
            if (lines[i].GetObjective() == objective)
            {
                Destroy(lines[i].gameObject);
                lines.RemoveAt(i);
            }
        }

        gameObject.SetActive(lines.Count > 0);
    }

    public void ClearAllObjectives()
    {
        for (int i = 0; i < lines.Count; i++)
        {
            Destroy(lines[i].gameObject);
        }

        lines.Clear();
        gameObject.SetActive(false);
    }
}
