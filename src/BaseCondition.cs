using UnityEngine;

/// <summary>
/// Sets an on or off state from dialogue variables; subclasses override Evaluate with their own
/// story rules.
/// </summary>
public class BaseCondition : MonoBehaviour {
	public enum BaseStates {on, off}
	public string[] checkVariables;
	public bool useOR;
	public StateOptions[] stateOptions;
	protected bool initialized = false;
	private bool isCutscene;

	private BaseStates state = BaseStates.off;

	// Call Initialize if not yet initialized and return initialized
	// Used to make sure things can be initialized
	public bool GetInit(bool initIfNot) {
		if (initIfNot && !initialized) {
			Initialize();
		}

		return initialized;
	}

	void Start() {
		if (!initialized) Initialize();
	}

	public virtual void Initialize() {
		initialized = true;
		// Registration happens once per object because the initialized flag is set first.
		ConditionalManager.instance.AddToList(this);
		isCutscene = GetComponent<CutsceneEvent>() != null;
	}

	void Update() {
		OnUpdate();
	}

	public virtual void OnUpdate() {
		
	}
	
	//returns the names of the state options 
	public virtual string Evaluate(){
		if(!initialized) Initialize();

		bool needsToBeTrue = false;
		string variable = string.Empty;


		// multiple conditionals can be evalutated for one object
		// best practice to have a different condition for each conversation

		for(int i = 0; i < checkVariables.Length; i++){
			// grab variable with true|false expectation
			variable = checkVariables[i];

			// if ! sign in name, then take the name and checkvariable expectation to false
			if(variable[0] == '!'){
				// Only the text between the first and second '!' is kept, so "!a!b" checks "a".
				variable = variable.Split('!')[1];
				needsToBeTrue = false;
				}
			else
				needsToBeTrue = true;

			//verify every condition until one fails
			//use or OR Check behaviour 
			if(!useOR){
				// AND mode: the first mismatch gives off; on is set only when the last variable
				// also matches.
				if(needsToBeTrue != DialogueHandler.instance.CheckDialogueVariable(variable)){
					state = BaseStates.off;	
					break;
				}
				else{
					if(i + 1 == checkVariables.Length)
						state = BaseStates.on;
				}	
			}else{
				// OR mode: the first match gives on; off only when the last one also fails.
				if(needsToBeTrue == DialogueHandler.instance.CheckDialogueVariable(variable)){
					state = BaseStates.on;	
					break;
				}
				else{
					if(i + 1 == checkVariables.Length)
						state = BaseStates.off;
				}	
			}	
		}

		return state.ToString();
	}

	// Return how special effects of object should be handled when a condition is found
	public virtual StateOptions GetStateOptionsFromString(string inString)
	{
		// The first option with a matching id wins; no match returns null.
		for (int i = 0; i < stateOptions.Length; i++)
		{
			if (stateOptions[i].id == inString)
			{
				return stateOptions[i];
			}
		}

		return null;
	}


	// Class for state options
	[System.Serializable]
	public class StateOptions {
		public string id;

		[Header("Enable Options")]
		public bool enable = true;

		/// <summary>
		/// Disabling also blocks interaction and clears any interactable currently taking over
		/// input.
		/// </summary>
		public virtual void Activate(GameObject ownerObject)
		{
			ownerObject.SetActive(enable);

			if (ownerObject.GetComponent<Interactable>() != null)
			{
				Interactable interactableComponent = ownerObject.GetComponent<Interactable>();

				if (enable == false)
				{
					interactableComponent.activatable = enable;
					Interactable.currentlyOverridingInput = null;
				}
			}

		}
	}

}
