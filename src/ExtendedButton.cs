/*
 * Adds controller-style input to a MenuButton. Each PressEvent pairs a UnityEvent with the buttons
 * that fire it, and direction arrays give explicit menu navigation. TriggerButton fires the first
 * matching event and sets a "Pressed" animator trigger. GetButtonFromDir picks the first
 * interactable neighbour in a direction and calls a virtual move hook when there is none. The
 * virtual select, move, enable and disable methods are hooks for subclasses, and movementOverrides
 * records directions that CheckDirectionalOverride reports as blocked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class ActivateOptions
{
    public bool A;
    public bool B;
    public bool X;
    public bool Y;
    public bool Plus;
    public bool Minus;
    public bool LB;
    public bool RB;

    /// <summary>
    /// The result is the flag that matches the pressed button; a value with no case falls through
    /// to false.
    /// </summary>
    public bool CheckActivation(ActivatedBy checkBtn)
    {
        switch(checkBtn)
        {
            case ActivatedBy.A:
                if(A)
                {
                    return true;
                }
                break;

            case ActivatedBy.B:
                if (B)
                {
                    return true;
                }
                break;

            case ActivatedBy.X:
                if (X)
                {
                    return true;
                }
                break;

            case ActivatedBy.Y:
                if (Y)
                {
                    return true;
                }
                break;

            case ActivatedBy.Plus:
                if (Plus)
                {
                    return true;
                }
                break;

            case ActivatedBy.Minus:
                if (Minus)
                {
                    return true;
                }
                break;

            case ActivatedBy.LB:
                if (LB)
                {
                    return true;
                }
                break;

            case ActivatedBy.RB:
                if (RB)
                {
                    return true;
                }
                break;
        }

        return false;
    }
}

/// <summary>
/// One entry in pressEvents: its event fires when any button flagged in activateOptions is pressed.
/// </summary>
[System.Serializable]
public class PressEvent
{
    public string name;
    public UnityEvent pressEvent;
    public ActivateOptions activateOptions;
}

[RequireComponent(typeof(MenuButton))]
public class ExtendedButton : MonoBehaviour
{
    // Based on Nintendo Switch controller
    [Tooltip("Based on Nintendo Switch controller")]
    public List<PressEvent> pressEvents;
    public bool dontFallback;
    public Selectable[] up;
    public Selectable[] down;
    public Selectable[] left;
    public Selectable[] right;
    public bool useSelector;

    private MenuButton menuButton;
    public List<MovementOverride> movementOverrides = new List<MovementOverride>();
    public string overrideSelectEffect = string.Empty;

    /// <summary>
    /// Only the first matching entry fires, so when two entries share a button the later one never
    /// runs. The result is true whether or not an Animator exists.
    /// </summary>
    public virtual bool TriggerButton(ActivatedBy pressedButton)
    {
        for(int i = 0; i < pressEvents.Count; i++)
        {
            if(pressEvents[i].activateOptions.CheckActivation(pressedButton))
            {
                pressEvents[i].pressEvent.Invoke();

                if(GetComponent<Animator>() != null)
                {
                    GetComponent<Animator>().SetTrigger("Pressed");
                }

                return true;
            }
        }

        return false;
    }

    public virtual void TriggerSelected()
    {

    }

    public virtual void TriggerUnSelected()
    {

    }

    /// <summary>
    /// The base move hooks do nothing and return true; GetButtonFromDir ignores their result.
    /// </summary>
    public virtual bool TriggerMoveLeft()
    {
        return true;
    }

    public virtual bool TriggerMoveRight()
    {
        return true;
    }

    public virtual bool TriggerMoveUp()
    {
        return true;
    }

    public virtual bool TriggerMoveDown()
    {
        return true;
    }

    /// <summary>
    /// The base ignores makeVisible and only restores interactability.
    /// </summary>
    public virtual void EnableButton(bool makeVisible = false)
    {
        GetMenuButton().interactable = true;
    }

    /// <summary>
    /// Passing interactable as true leaves the button usable; the base ignores makeInvisible.
    /// </summary>
    public virtual void DisableButton(bool interactable = false, bool makeInvisible = false)
    {
        GetMenuButton().interactable = interactable;
    }    

    /// <summary>
    /// Runs the same test as TriggerButton without invoking anything, so a caller can ask whether a
    /// press would be handled.
    /// </summary>
    public bool CheckEventActivation(ActivatedBy pressedButton)
    {
        for (int i = 0; i < pressEvents.Count; i++)
        {
            if (pressEvents[i].activateOptions.CheckActivation(pressedButton))
            {
                return true;
            }
        }

        return false;
    }

    public virtual Selectable GetButtonFromDir(MenuMovementDir checkDir)
    {
        Selectable move = null;

        // A direction with no case leaves move null and calls no hook.
        switch(checkDir)
        {
            case MenuMovementDir.Left:
                move = GetSelectableFromDirection(left);

                if(move == null)
                {
                    TriggerMoveLeft();
                }
                break;

            case MenuMovementDir.Right:
                move = GetSelectableFromDirection(right);

                if (move == null)
                {
                    TriggerMoveRight();
                }
                break;

            case MenuMovementDir.Up:
                move = GetSelectableFromDirection(up);

                if (move == null)
                {
                    TriggerMoveUp();
                }
                break;

            case MenuMovementDir.Down:
                move = GetSelectableFromDirection(down);

                if (move == null)
                {
                    TriggerMoveDown();
                }
                break;
        }

        if (move != null)
        {
            // A neighbour whose object is inactive yields null rather than moving focus to a
            // hidden control.
            if(!move.gameObject.activeSelf || !move.gameObject.activeInHierarchy || !move.interactable)
            {
                move = null;
            }
        }


        return move;
    }

    /// <summary>
    /// Array order sets priority: the first non-null interactable entry wins even if its object is
    /// inactive. GetButtonFromDir then returns null instead of trying the next entry.
    /// </summary>
    public Selectable GetSelectableFromDirection(Selectable[] checkList)
    {
        for(int i = 0; i < checkList.Length; i++)
        {
            if(checkList[i] != null)
            {
                if(checkList[i].interactable)
                {
                    return checkList[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// True means movement in this direction is allowed; false means a recorded override blocks it.
    /// </summary>
    public bool CheckDirectionalOverride(MenuMovementDir checkDir)
    {
        if (movementOverrides.Count > 0)
        {
            for(int i = 0; i < movementOverrides.Count; i++)
            {
                if(movementOverrides[i].blockDir == checkDir)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// A direction that is already blocked is not added twice.
    /// </summary>
    public void AddBlockDir(MenuMovementDir newBlockDir)
    {
        if (movementOverrides.Count > 0)
        {
            for (int i = 0; i < movementOverrides.Count; i++)
            {
                if (movementOverrides[i].blockDir == newBlockDir)
                    return;
            }
        }

        movementOverrides.Add(new MovementOverride(newBlockDir));
    }

    public void SetMenuButton(MenuButton parent)
    {
        menuButton = parent;
    }

    /// <summary>
    /// A button set through SetMenuButton is used as is; otherwise the required MenuButton is
    /// fetched and initialized on first access.
    /// </summary>
    public MenuButton GetMenuButton()
    {
        if (menuButton == null)
        {
            menuButton = GetComponent<MenuButton>();
            menuButton.Initialize();
        }

        return menuButton;
    }

    /// <summary>
    /// Serializable so the list of blocked directions can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class MovementOverride
    {
        public MenuMovementDir blockDir;

        public MovementOverride (MenuMovementDir inDir)
        {
            blockDir = inDir;
        }
    }
}
