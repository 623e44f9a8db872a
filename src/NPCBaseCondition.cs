/*
 * Extends BaseCondition for NPC objects by caching the NPC component and adding NPC-specific state
 * options. GetStateOptionsFromString searches npcStateOptions first and falls back to the base
 * stateOptions, so an id found in both resolves to the NPC entry. NPCStateOptions.Activate runs
 * the base enable step, then applies position, scale, dialogue, popup, skin and facing changes to
 * the owner.
 */
using UnityEngine;

public class NPCBaseCondition : BaseCondition {
	public NPCStateOptions[] npcStateOptions;
	protected NPC ownerNPC;

	
	public override void Initialize()
	{
		// Set before base.Initialize, so ownerNPC is already assigned when this condition is added
		// to the ConditionalManager list; it stays null if the object has no NPC.
		ownerNPC = GetComponent<NPC>();
		base.Initialize();
	}

	public override StateOptions GetStateOptionsFromString(string inString)
	{
		for (int i = 0; i < npcStateOptions.Length; i++)
		{
			if (npcStateOptions[i].id == inString)
			{
				return npcStateOptions[i];
			}
		}

		return base.GetStateOptionsFromString(inString);
	}

	[System.Serializable]
	public class NPCStateOptions : StateOptions {
		/// <summary>
		/// Used only when changeScale is set; the owner's local scale becomes this factor on all
		/// three axes.
		/// </summary>
		public float scaleFactor = 1f;

		[Header("Position Change")]
		public bool changePosition = false;
		public Vector3 newPos;

		[Header("Scale Change")]
		public bool changeScale = false;

		[Header("Facing Direction Change")]
		public bool faceRight = false;

		[Header("Dialogue Change")]
		public bool changeBaseConversation;
		public DialogueSpawner baseConversationSpawner;

		public bool changeDeduction;
		public DialogueSpawner deductionSpawner;

		[Header("Interact Options")]
		public bool alertPopup;

		public bool changeInteractOptions;
		public NPC.InteractOptions interactOptions = new NPC.InteractOptions();
        [Header("Spine Animation Change")]
        public bool changeSpineAnim;
        public string changeToAnim;
        NPC npc;

		[Header("Popup position Change")]
		public bool changePopupPosition;
		public Vector3 newPopupPosition;


		public override void Activate(GameObject ownerObject)
		{
			base.Activate(ownerObject);

			if (changePosition)
			{
				ownerObject.transform.position = newPos;
			}

			// Doesn't immediately affect trigger boxes, but trigger boxes cannot be interacted if disabled
			if (changeScale)
			{
				// Replaces any earlier flip; for example, a scale x of -2 becomes +1 with factor
				// 1, and the facing step below then sets the sign again.
				ownerObject.transform.localScale = Vector3.one * scaleFactor;
			}

			npc = ownerObject.GetComponent<NPC>();

			// Objects without an NPC stop here, so dialogue, popup, skin and facing changes apply
			// only to NPCs.
			if (npc == null)
			{
				return;
			}

			if (changeBaseConversation)
			{
				npc.SetBaseDialogue(baseConversationSpawner);
				XMLReader.InitializeDialogueXMLFile(baseConversationSpawner.XMLName);
			}

			if (changeDeduction)
			{
				npc.SetDeductionDialogue(deductionSpawner);
				XMLReader.InitializeDialogueXMLFile(deductionSpawner.XMLName);
			}
			else
			{
				// With changeDeduction off, the deduction dialogue is reset to the NPC's default
				// rather than left as it was, so each activation sets one of the two.
				npc.SetDeductionDialogue(npc.defaultDeductionDialogue);
				XMLReader.InitializeDialogueXMLFile(npc.defaultDeductionDialogue.XMLName);
			}

			npc.SetAlertPopup(alertPopup);

			if (changeInteractOptions)
			{
				npc.SetInteractOptions(interactOptions);
			}

			// Animation Options
			if (changeSpineAnim){
				// Needs a SpineController on the NPC or a child; otherwise GetComponentInChildren
				// returns null and SetSkin throws.
				npc.GetComponentInChildren<SpineController>().SetSkin(changeToAnim);
			}

			// Facing Right Options
			// Takes the initial facing direction, updates to be the target direction, and flips accordingly
			float newScaleX = ownerObject.transform.localScale.x;
			// Flips the sign of x when it disagrees with faceRight: faceRight true with x = 1.5
			// gives -1.5, so negative x means facing right. This runs on every activation, not
			// only when a flag is set.
			if ((faceRight == true && ownerObject.transform.localScale.x > 0f) || 
				(faceRight == false && ownerObject.transform.localScale.x < 0f))
			{
				newScaleX = -1f * ownerObject.transform.localScale.x;
			}
			ownerObject.transform.localScale = new Vector3(newScaleX, ownerObject.transform.localScale.y, ownerObject.transform.localScale.z);

			// Popup positions will be updated upon returning to NPC, NPC should be out of spot on second visit if used
			if (changePopupPosition)
			{
				// An existing popup gets the new offset directly; otherwise the NPC's start offset
				// is overridden for a popup spawned later.
				if (npc != null && npc.GetSpawnedPopup() != null)
				{
					npc.GetSpawnedPopup().SetNewOffset(newPopupPosition);
				}
				else if (npc != null)
				{
					npc.OverrideStartOffset(newPopupPosition);
				}
			}

		}
	}
}
