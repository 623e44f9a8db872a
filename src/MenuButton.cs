using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Selectable that MenuInput focuses; its ExtendedButton on the same object holds the press
/// events and the neighbour lists.
/// </summary>
public class MenuButton : Button
{
    ExtendedButton buttonBehavior;

    public void Initialize()
    {
        if (buttonBehavior == null)
        {
            buttonBehavior = GetComponent<ExtendedButton>();
            buttonBehavior.SetMenuButton(this);
        }
    }

    public ExtendedButton GetButtonBehavior()
    {
        Initialize();
        return buttonBehavior;
    }

    /// <summary>
    /// True when a press event of the ExtendedButton ran for this button.
    /// </summary>
    public bool TriggerSubmit(ActivatedBy pressedButton, BaseEventData eventData)
    {
        if (!isActiveAndEnabled || !interactable)
        {
            return false;
        }

        return GetButtonBehavior().TriggerButton(pressedButton);
    }

    public override Selectable FindSelectableOnLeft()
    {
        return FindFromDir(MenuMovementDir.Left, base.FindSelectableOnLeft);
    }

    public override Selectable FindSelectableOnRight()
    {
        return FindFromDir(MenuMovementDir.Right, base.FindSelectableOnRight);
    }

    public override Selectable FindSelectableOnUp()
    {
        return FindFromDir(MenuMovementDir.Up, base.FindSelectableOnUp);
    }

    public override Selectable FindSelectableOnDown()
    {
        return FindFromDir(MenuMovementDir.Down, base.FindSelectableOnDown);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        GetButtonBehavior().TriggerSelected();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        GetButtonBehavior().TriggerUnSelected();
    }

    /// <summary>
    /// A blocked direction gives null; otherwise the ExtendedButton's lists decide, then the
    /// Selectable's own navigation unless dontFallback is set.
    /// </summary>
    Selectable FindFromDir(MenuMovementDir checkDir, System.Func<Selectable> baseNavigation)
    {
        ExtendedButton behavior = GetButtonBehavior();
        if (!behavior.CheckDirectionalOverride(checkDir))
        {
            return null;
        }

        Selectable found = behavior.GetButtonFromDir(checkDir);
        if (found == null && !behavior.dontFallback)
        {
            found = baseNavigation();
        }

        return found;
    }
}
