/*
 * An Interactable whose activations take turns: the first opens the level select and passes itself
 * along, and the next only clears the flag.
 */
using UnityEngine;

public class LevelSelectInteractable : Interactable
{
    private bool turnedOn;

    protected override void ActivateInteractable()
    {
        // The base cooldown and switch logic can block itself, but the toggle below still runs on
        // every call.
        base.ActivateInteractable();
        if(MenuController.instance.GetLevelSelect()!=null)
        {
            if(!turnedOn)
            {
                MenuController.instance.GetLevelSelect().ActivateLevelSelect(this);
                turnedOn = true;
            }
            else
            {
                turnedOn = false;
            }
        }
    }

    public void ForceActivate()
    {
        ActivateInteractable();
    }
}
