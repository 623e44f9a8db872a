/*
 * Keeps a list of objectives, switches them on by name with an entry on the menu's objectives
 * screen, and checks active ones for completion. Awake stores the static instance and, if a
 * MenuController exists, initializes its objectives screen. Update checks every active objective
 * except trigger ones each frame. Trigger objectives are checked only when ActivateByName is
 * called with activate false. A completed objective that has attached text calls
 * CompleteObjective, which asks MenuObjectObjectives to clear it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectiveManager : MonoBehaviour
{
	#region Variables
	public static ObjectiveManager instance;

	public List<Objective> objectives = new List<Objective>();

	[System.Serializable]
	public class Objective
	{
		public string name;

		public enum ObjectiveType
		{
			ButtonPresses,
			ItemCollection,
			ActionPerformed,
			TriggerActivated
		}
		public ObjectiveType type;

		[ConditionalEnumHide("type", 0, true)]
		public ActivatedBy buttonToWatch;

		[ConditionalEnumHide("type", (int)ObjectiveType.ActionPerformed, true)]
		public Player.ActionState actionToPerform;
		public string attackName;
		public int numberOfTimes;
		public string description;

		[System.NonSerialized]
		private MenuObjectObjectivesText attachedText;
		private bool active = false;
		private bool completed = false;

		private int numOfPerformedTimes = 0;
		/// <summary>
		/// Does nothing once completed; completion is reported to the manager only when a text
		/// entry is attached.
		/// </summary>
		public void CheckCompleted()
		{
			if(!completed)
            {
				switch (type)
				{
					case ObjectiveType.ActionPerformed:
						CheckActionPerformed();
						break;
					case ObjectiveType.ButtonPresses:
						break;
					case ObjectiveType.ItemCollection:
						break;
					case ObjectiveType.TriggerActivated:
						// Completes on the first check made while active, so its completion
						// depends entirely on when the check is called.
						if(active)
							completed = true;
						break;
				}

				if (completed && attachedText != null)
					ObjectiveManager.instance.CompleteObjective(this);
            }
		}

		public bool GetCompleted()
		{
			return completed;
		}

		/// <summary>
		/// Attacking needs both the attack state and a matching attack name from the attack
		/// controller; any other state needs only CheckActState to pass.
		/// </summary>
		private void CheckActionPerformed()
		{
			if(actionToPerform != Player.ActionState.Attacking)
			{
				if(Player.player.CheckActState(actionToPerform))
				{
					active = false;
					completed = true;
				}
			}
			else
			{
				if(Player.player.CheckActState(Player.ActionState.Attacking) && Player.player.GetAtkCon() != null)
				{
					if(Player.player.GetAtkCon().GetActiveAttackInfo().name == attackName)
					{
						active = false;
						// This path hides any attached text entry before the menu
						// clears it.
						if (attachedText != null)
							attachedText.gameObject.SetActive(false);
						completed = true;
					}
				}
			}
		}

		/// <summary>
		/// Turns false once completed, so Update stops checking the objective.
		/// </summary>
		public bool GetActive()
		{
			if (active && !completed)
				return true;
			else
				return false;
		}

		/// <summary>
		/// active becomes true whatever newActive is; newActive only enables or disables the text
		/// component.
		/// </summary>
		public void SetActive(bool newActive, MenuObjectObjectivesText inTextObject)
		{
			attachedText = inTextObject;
			if (attachedText != null)
				attachedText.enabled = newActive;

			active = true;
		}

		public MenuObjectObjectivesText GetAttachedText()
		{
			return attachedText;
		}
	}
	#endregion

	private void Awake()
	{
		instance = this;

		if(MenuController.instance != null)
			MenuController.instance.GetObjectivesScreen().Initialize();
	}

	private void Update()
	{
		//check objectives that require checking constantly here
		for (int i = 0; i < objectives.Count; i++)
		{
			// Trigger objectives are skipped because checking them here would complete them on the
			// first frame after activation.
			if (objectives[i].GetActive() && objectives[i].type != Objective.ObjectiveType.TriggerActivated)
				objectives[i].CheckCompleted();
		}
	}

	/// <summary>
	/// Returns the objective only when it is newly activated. A deactivation request runs a
	/// completion check on every matching active entry and returns null, as does an empty name.
	/// </summary>
	public Objective ActivateByName(string objectiveName, bool activate)
	{
		if (objectiveName != string.Empty)
		{
			for (int i = 0; i < objectives.Count; i++)
			{
				if (objectives[i].name == objectiveName)
				{
					if (objectives[i].GetActive() && !activate)
					{
						objectives[i].CheckCompleted();
					} else if(!objectives[i].GetActive() && activate)
					{
						MenuObjectObjectivesText text = MenuController.instance.GetObjectivesScreen().AddNewObjective(objectives[i]);
						objectives[i].SetActive(true, text);
						return objectives[i];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first objective with that name, or null for an empty or unknown name.
	/// </summary>
	public Objective FindByName(string objectiveName)
    {
		if(objectiveName != string.Empty)
        {
			for (int i = 0; i < objectives.Count; i++)
			{
				if (objectives[i].name == objectiveName)
                {
					return objectives[i];
                }
			}
        }

		return null;
    }

	public void CompleteObjective(Objective inObjective)
    {
		MenuObjectObjectives.instance.ClearObjective(inObjective);
    }
}
