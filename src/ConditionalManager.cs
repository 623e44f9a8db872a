/*
 * Keeps one lazily created shared list of conditions, each added once; EvaluateAndActivateAll
 * turns each condition's result into state options and applies them to its object, and ClearAll
 * empties the list.
 */
using System.Collections.Generic;

/// <summary>
/// Holds the scene's conditions and applies the state options each one evaluates to.
/// </summary>
public class ConditionalManager
{
    static ConditionalManager current;

    public static ConditionalManager instance
    {
        get { return current ?? (current = new ConditionalManager()); }
    }

    List<BaseCondition> conditions = new List<BaseCondition>();

    public void AddToList(BaseCondition condition)
    {
        if (!conditions.Contains(condition))
        {
            conditions.Add(condition);
        }
    }

    public void EvaluateAndActivateAll()
    {
        conditions.RemoveAll(c => c == null);
        // Iterating a copy lets activation add conditions without breaking the loop.
        foreach (BaseCondition condition in conditions.ToArray())
        {
            BaseCondition.StateOptions options = condition.GetStateOptionsFromString(condition.Evaluate());
            if (options != null)
            {
                options.Activate(condition.gameObject);
            }
        }
    }

    public void ClearAll()
    {
        conditions.Clear();
    }
}
