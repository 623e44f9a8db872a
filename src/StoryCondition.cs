/*
 * Evaluates an inspector-built tree of And/Or conditions against dialogue variables. Each
 * StoryVariable passes when the variable's current value equals isTrue. Nested conditions are
 * evaluated recursively and combined with the parent's operator.
 */
using UnityEngine;

public class StoryCondition : MonoBehaviour
{

	[System.Serializable]
	public class StoryVariable
	{
		public string name;
		public bool isTrue;
	}

	[System.Serializable]
	public class Condition
	{
		public string type; //And and Or
		public StoryVariable[] variables;
		public Condition[] conditions;
	}

	public Condition condition;

	public StoryCondition()
	{
	}

	private void Start()
	{
	}

	public bool Evaluate(Condition tempCondition)
	{
		bool result = true;
		// Only the six listed spellings are recognised; any other type returns true without
		// checking anything. Empty arrays give true for And and false for Or.
		if (tempCondition.type == "And" || tempCondition.type == "and" || tempCondition.type == "AND")
		{
			foreach (StoryVariable i in tempCondition.variables)
			{
				// !isTrue XOR value is true exactly when the value equals isTrue. Example: isTrue
				// false and variable false gives true XOR false, which is true.
				result &= !i.isTrue ^ DialogueHandler.instance.CheckDialogueVariable(i.name);
			}
			foreach (Condition condition in tempCondition.conditions)
			{
				// Every child is evaluated; a false result does not stop the loop.
				result &= this.Evaluate(condition);
			}
		}
		else if (tempCondition.type == "Or" || tempCondition.type == "or" || tempCondition.type == "OR")
		{
			result = false;
			foreach (StoryVariable i in tempCondition.variables)
			{
				result |= !i.isTrue ^ DialogueHandler.instance.CheckDialogueVariable(i.name);
			}
			foreach (Condition condition in tempCondition.conditions)
			{
				result |= this.Evaluate(condition);
			}
		}
		return result;
	}
}
