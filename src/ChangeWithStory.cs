using UnityEngine;

public class ChangeWithStory : MonoBehaviour {

    public NarrativeChanges change;
    public string activationVariable;
    private bool changed;
	
	// Update is called once per frame
	void Update () {
        //Check every frame if the variable is on and then change the scale of the image accordingly
        if(changed == false)
        if(DialogueHandler.instance.CheckDialogueVariable(activationVariable) == true)
        {
            switch(change)
            {
                case NarrativeChanges.enlarge:
                    // Enlarge and reduce are exact inverses (2 and 0.5), so a scale of 1 becomes 2
                    // or 0.5.
                    transform.localScale = transform.localScale * 2;
                    break;

                case NarrativeChanges.reduce:
                    transform.localScale = transform.localScale * .5f;
                    break;
            }
            // The flag makes the scale change apply once; without it the object would double or
            // halve again every frame while the variable stays on.
            changed = true;
        }
	}
}
