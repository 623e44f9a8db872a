/*
 * Drives menu navigation and button presses from controller and keyboard input as one shared
 * instance, in place of the EventSystem's own navigation. Each frame while active, Update limits
 * presses and directional moves with two unscaled timers. It sends presses to the selected element
 * through TrySubmit and to the enclosing MenuObject through CheckEventActivation, and it forces
 * the EventSystem selection back to the tracked one. SetCurrentSelectedObject is the path that
 * changes the selection. SetInputStatus turns input on at once but off only after a 0.1 second
 * delay.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(EventSystem))]
public class MenuInput : MonoBehaviour
{
    public static MenuInput instance;

    public bool active;
    public Selectable firstSelectedObject;

    public float timeBetweenSelect = 0.1f; // How long until you can make a menu selection change
    /// <summary>
    /// Both private timers start at 1, so with the default 0.1 second intervals the first move and
    /// press can happen on the first active frame.
    /// </summary>
    float timeBetweenSelectTimer = 1;
    public float timeBetweenButtonPresses = 0.1f; // How long before you can press a button on a menu object
    float timeBetweenButtonPressTimer = 1;
    public float activateDelay = 0.1f;

    public string changeSelectionEffect;
    public string submitEffect;
    public string backEffect;
    EffectTrigger effectTrigger;

    [Header("DO NOT TOUCH")]
    public Selectable currentlySelectedObject;
    public MenuButton currentlySelectedMenuButton;
    public MenuObject currentlySelectedMenuObject;
    int lastFrameActive = 0;
    EventSystem eventSystem;
    /// <summary>
    /// Set by SetInputStatus(false); while it is set, Update counts frameWaitTimer up and clears
    /// active once 0.1 unscaled seconds have passed.
    /// </summary>
    bool waitForTurnOff;
    float frameWaitTimer;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (gameObject.transform.parent != null)
        {
            // A later instance destroys its parent object and takes itself with it; a duplicate
            // with no parent stays alive but never replaces the instance.
            Destroy(gameObject.transform.parent.gameObject);
        }

        eventSystem = GetComponent<EventSystem>();

        // With this off, only CheckDirectionalInput moves the selection.
        eventSystem.sendNavigationEvents = false;

        effectTrigger = GetComponent<EffectTrigger>();
    }

    void Start()
    {
        if (firstSelectedObject != null)
        {
            SetCurrentSelectedObject(firstSelectedObject, false);
        }
    }

    void Update()
    {
        if (InputParser.RStickDown(1)) Debug.Log("Menu input is active? " + active);
        if (active)
        {
            if (waitForTurnOff)
            {
                // Input is still read during this wait, so a press in the 0.1 seconds after a
                // turn-off request is still handled.
                if (frameWaitTimer >= 0.1f)
                {
                    waitForTurnOff = false;
                    frameWaitTimer = 0f;
                    active = false;
                }
                else
                {
                    frameWaitTimer += Time.unscaledDeltaTime;
                }
            }

            lastFrameActive = Time.frameCount; // This is set to one frame later to allow the B button to keep things locked

            // The press timer resets only when a press is handled, so with no press it stays above
            // the threshold and input is checked every frame.
            if (timeBetweenButtonPressTimer >= timeBetweenButtonPresses && !LevelTransition.transitionActive) // Checks for button pressing to activate navigation functions
            {
                // Outside the Linux player the pad's B reads as A and its A as B; Return submits
                // as A and Escape as B on every platform, and X and Y are swapped when passed on.
                if      (Application.platform == RuntimePlatform.LinuxPlayer  && InputParser.ADown(1) || (Application.platform != RuntimePlatform.LinuxPlayer  && InputParser.BDown(1) || Input.GetKeyDown(KeyCode.Return))) TrySubmit(ActivatedBy.A);
                else if (Application.platform == RuntimePlatform.LinuxPlayer  && InputParser.BDown(1) || (Application.platform != RuntimePlatform.LinuxPlayer  && InputParser.ADown(1) || Input.GetKeyDown(KeyCode.Escape))) TrySubmit(ActivatedBy.B);
                else if (InputParser.XDown(1)   ) TrySubmit(ActivatedBy.Y);
                else if (InputParser.YDown(1)   ) TrySubmit(ActivatedBy.X);
                else if (InputParser.PlusDown(1) || Input.GetKeyDown(KeyCode.Escape)) TrySubmit(ActivatedBy.Plus);
                else if (InputParser.MinusDown(1) ) TrySubmit(ActivatedBy.Minus);
                else if (InputParser.RBDown(1)  || Input.GetKeyDown(KeyCode.Tab)) TrySubmit(ActivatedBy.RB);
                else if (InputParser.LBDown(1)  ) TrySubmit(ActivatedBy.LB);

                // This runs in the same frame, after TrySubmit has zeroed the timer, so one press
                // can both submit the element and fire its MenuObject's events.
                if (currentlySelectedMenuObject != null && currentlySelectedMenuObject.GetNumberOfEvents() > 0) // If we have pressed a button const the events at the object to see if any should trigger now
                {
                    CheckEventActivation();
                }   
            }
            else
            {
                timeBetweenButtonPressTimer += Time.unscaledDeltaTime;
            }

            // Only a successful move resets this timer, so holding a direction repeats the move
            // every timeBetweenSelect seconds.
            if (timeBetweenSelectTimer >= timeBetweenSelect) // Checks for directional pressing to handle element selection
            {
                CheckDirectionalInput();
            }
            else
            {
                timeBetweenSelectTimer += Time.unscaledDeltaTime;
            }

            if (eventSystem != null && eventSystem.currentSelectedGameObject != null && currentlySelectedObject != null && currentlySelectedObject.gameObject != null && eventSystem.currentSelectedGameObject != currentlySelectedObject.gameObject) // Makes sure the event system and ourselves are synced up
            {
                eventSystem.SetSelectedGameObject(currentlySelectedObject.gameObject);
            }
        }
    }

    /// <summary>
    /// A MenuButton decides whether the pressed button applies to it; when it does, its own select
    /// effect plays if one is set, and submitEffect plays otherwise. A plain Button reacts only to
    /// A. The timer is zeroed even when nothing is selected.
    /// </summary>
    void TrySubmit(ActivatedBy pressedButton)
    {
        if (currentlySelectedObject != null)
        {
            if (currentlySelectedObject is MenuButton)
            {
                MenuButton focusedButton = (MenuButton)currentlySelectedObject;
                if (focusedButton.TriggerSubmit(pressedButton, new BaseEventData(eventSystem)))
                {
                    if (focusedButton.GetButtonBehavior().overrideSelectEffect != string.Empty)
                    {
                        if (effectTrigger != null)
                            effectTrigger.AnimPlayEffect(focusedButton.GetButtonBehavior().overrideSelectEffect);
                    }
                    else
                    {
                        if (effectTrigger != null) effectTrigger.AnimPlayEffect(submitEffect);
                    }
                }
                
            }
            else if (currentlySelectedObject is Button && pressedButton == ActivatedBy.A)
            {
                if (effectTrigger != null) effectTrigger.AnimPlayEffect(submitEffect);
                ((Button)currentlySelectedObject).OnSubmit(new BaseEventData(eventSystem));
            }
        }
        timeBetweenButtonPressTimer = 0f;
    }

    /// <summary>
    /// Each held direction is tested against the selection as the previous one left it, so holding
    /// two directions can move twice in one frame.
    /// </summary>
    void CheckDirectionalInput()
    {
        if (currentlySelectedObject != null)
        {
            if (InputParser.Left(1, true) || Input.GetKey(KeyCode.LeftArrow))
            {
                CheckDirectionalMovement(MenuMovementDir.Left);
            }

            if (InputParser.Right(1, true) || Input.GetKey(KeyCode.RightArrow))
            {
                CheckDirectionalMovement(MenuMovementDir.Right);
            }

            if (InputParser.Up(1, true) || Input.GetKey(KeyCode.UpArrow))
            {
                CheckDirectionalMovement(MenuMovementDir.Up);
            }

            if (InputParser.Down(1, true) || Input.GetKey(KeyCode.DownArrow))
            {
                CheckDirectionalMovement(MenuMovementDir.Down);
            }
        }
    }

    /// <summary>
    /// A MotionButton with left-right motion cycles its own options and returns null here, so
    /// nothing moves, no change effect plays and the select timer is not reset.
    /// </summary>
    void CheckDirectionalMovement(MenuMovementDir checkDir)
    {
        Selectable foundSelectable = null;
        switch (checkDir)
        {
            case MenuMovementDir.Left:
                foundSelectable = currentlySelectedObject.FindSelectableOnLeft();
                break;

            case MenuMovementDir.Right:
                foundSelectable = currentlySelectedObject.FindSelectableOnRight();
                break;

            case MenuMovementDir.Up:
                foundSelectable = currentlySelectedObject.FindSelectableOnUp();
                break;

            case MenuMovementDir.Down:
                foundSelectable = currentlySelectedObject.FindSelectableOnDown();
                break;
        }

        if (foundSelectable != null && foundSelectable.interactable)
        {
            if (effectTrigger != null) effectTrigger.AnimPlayEffect(changeSelectionEffect);
            SetCurrentSelectedObject(foundSelectable, true, false);
        }
    }

    /// <summary>
    /// Reads the same presses as Update, but uses RDown and LDown for the bumpers and adds the four
    /// right-stick aim directions; the timer is zeroed only when some button was found.
    /// </summary>
    void CheckEventActivation()
    {
        ActivatedBy activationStatus = ActivatedBy.None;

        if      (Application.platform == RuntimePlatform.LinuxPlayer  && InputParser.ADown(1) || (Application.platform != RuntimePlatform.LinuxPlayer  && InputParser.BDown(1) || Input.GetKeyDown(KeyCode.Return)))        activationStatus = ActivatedBy.A;
        else if (Application.platform == RuntimePlatform.LinuxPlayer  && InputParser.BDown(1) || (Application.platform != RuntimePlatform.LinuxPlayer  && InputParser.ADown(1) || Input.GetKeyDown(KeyCode.Escape))) activationStatus = ActivatedBy.B;
        else if (InputParser.XDown(1)  ) activationStatus = ActivatedBy.Y;
        else if (InputParser.YDown(1)  ) activationStatus = ActivatedBy.X;
        else if (InputParser.PlusDown(1) || Input.GetKeyDown(KeyCode.Escape)) activationStatus = ActivatedBy.Plus;
        else if (InputParser.MinusDown(1)) activationStatus = ActivatedBy.Minus;
        else if (InputParser.RDown(1) || Input.GetKeyDown(KeyCode.Tab)) activationStatus = ActivatedBy.RB;
        else if (InputParser.LDown(1)  ) activationStatus = ActivatedBy.LB;
        else if (InputParser.AimDown(1)) activationStatus = ActivatedBy.RStickDown;
        else if (InputParser.AimUp(1)) activationStatus = ActivatedBy.RStickUp;
        else if (InputParser.AimLeft(1)) activationStatus = ActivatedBy.RStickLeft;
        else if (InputParser.AimRight(1)) activationStatus = ActivatedBy.RStickRight;

        if (activationStatus != ActivatedBy.None)
        {
            if (currentlySelectedMenuObject != null) currentlySelectedMenuObject.CheckEvents(activationStatus);
            timeBetweenButtonPressTimer = 0f;
        }
    }

    //---[ Menu Object Tracking ]---
    void SetActiveMenuObject(Selectable checkSelectable)
    {
        if (checkSelectable != null)
        {
            // Searches this object and its parents; if no MenuObject is found, the previous one
            // stays current.
            MenuObject foundMenuObject = checkSelectable.transform.GetComponentInParent<MenuObject>();
            if (foundMenuObject != null) currentlySelectedMenuObject = foundMenuObject;
        }
    }

    public void SetActiveMenuObject(MenuObject inMenuObject)
    {
        currentlySelectedMenuObject = inMenuObject;
    }

    /// <summary>
    /// The tracked fields change at once, while the EventSystem highlight waits for end of frame in
    /// WaitToHighlight. clearMenuObject only applies to a null selectable, so by default clearing
    /// the selection keeps the current MenuObject.
    /// </summary>
    public void SetCurrentSelectedObject(Selectable newSelectable, bool resetSelectTimer = true, bool clearMenuObject = false)
    {
        currentlySelectedObject = newSelectable;

        if (currentlySelectedObject is MenuButton)
        {
            currentlySelectedMenuButton = (MenuButton)currentlySelectedObject;
        }
        else
        {
            currentlySelectedMenuButton = null;
        }

        if (newSelectable != null)
        {
            StartCoroutine(WaitToHighlight(newSelectable));
        }
        else if (newSelectable == null && clearMenuObject)
        {
            currentlySelectedMenuObject = null;
        }
        
        if (resetSelectTimer) timeBetweenSelectTimer = 0f;

        SetActiveMenuObject(newSelectable);
    }

    System.Collections.IEnumerator WaitToHighlight(Selectable newSelectable)
    {
        yield return new WaitForEndOfFrame();

        eventSystem.SetSelectedGameObject(newSelectable.gameObject);
        newSelectable.Select();
    }

    //---[ Static Functions ]---

    public void ClearMenuInput(bool setInactive = true)
    {
        // With the default setInactive, this only requests the delayed turn-off, so input stays
        // active for about 0.1 seconds more.
        currentlySelectedMenuObject = null;
        eventSystem.SetSelectedGameObject(null);
        currentlySelectedObject = null;

        if (setInactive) SetInputStatus(false);
    }

    public static void SetInputStatus(bool status)
    {
        InputParser.UpdateStates();
        // Requests that match the current state are ignored, as are all requests while a turn-off
        // is pending; e.g. calling SetInputStatus(true) 0.05 s after SetInputStatus(false) does
        // nothing, and input still turns off.
        if (instance != null && status != instance.active && !instance.waitForTurnOff) // The disabling is delayed to allow the inputs to keep being locked to true
        {
            if (status)
            {
                instance.active = status;
                // No press is handled for timeBetweenButtonPresses seconds after input turns on.
                instance.timeBetweenButtonPressTimer = 0f;
                instance.waitForTurnOff = false;
            }
            else
            {
                instance.waitForTurnOff = true;
            }
        }
    }

    public Selectable GetCurrentSelectedObject()
    {
        return currentlySelectedObject;
    }

    public EffectTrigger GetEffectTrigger()
    {
        return effectTrigger;
    }

    public int GetLastActiveFrame()
    {
        return lastFrameActive;
    }
}
