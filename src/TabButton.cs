/*
 * Button whose left and right navigation skips targets that are not interactable or whose parent
 * is inactive, following the chain of first left or right neighbours. Up and down use the base
 * behaviour. The walk only continues through MenuButton neighbours, and coming back around to this
 * button returns GetMenuButton().
 */
using UnityEngine;
using UnityEngine.UI;

public class TabButton : ExtendedButton
{


    public override Selectable GetButtonFromDir(MenuMovementDir checkDir)
    {
        switch (checkDir)
        {
            case MenuMovementDir.Up:
            case MenuMovementDir.Down:
                return base.GetButtonFromDir(checkDir);
            case MenuMovementDir.Left: 
                return FindNextLeftSelectable(this);
            case MenuMovementDir.Right:
                return FindNextRightSelectable(this);
            default:
                return null;
        }
    }

    Selectable FindNextLeftSelectable(ExtendedButton startSelectable)
    {
        // Only the first entry of left is followed at each step; null means no usable neighbour
        // was found.
        if(startSelectable.left[0] != null)
        {
            if(startSelectable.left[0].interactable && startSelectable.left[0].transform.parent.gameObject.activeInHierarchy)
            {
                return startSelectable.left[0];
            }
            else if(startSelectable.left[0] == this)
            {
                return GetMenuButton();
            }
            else
            {
                if(startSelectable.left[0] is MenuButton)
                {
                    MenuButton tempRef = (MenuButton)startSelectable.left[0];

                    // Continues from the skipped neighbour's own button behaviour; a skipped
                    // neighbour that is not a MenuButton ends the walk with null.
                    return FindNextLeftSelectable(tempRef.GetButtonBehavior());
                }
            }
        }
        return null;
    }

    Selectable FindNextRightSelectable(ExtendedButton startSelectable)
    {
        if (startSelectable.right[0] != null)
        {
            if (startSelectable.right[0].interactable && startSelectable.right[0].transform.parent.gameObject.activeInHierarchy)
            {
                return startSelectable.right[0];
            }
            else if (startSelectable.right[0] == this)
            {
                // The right-hand walk mirrors the left one, following right[0] at each step.
                return GetMenuButton();
            }
            else
            {
                if (startSelectable.right[0] is MenuButton)
                {
                    MenuButton tempRef = (MenuButton)startSelectable.right[0];

                    return FindNextRightSelectable(tempRef.GetButtonBehavior());
                }
            }
        }
        return null;
    }
    
}
