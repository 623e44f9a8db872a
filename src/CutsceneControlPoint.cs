/*
 * Marks one stop on a cutscene camera path. It holds the wait there, either a plain speed or eased
 * speed bounds, room fitting, the target camera size, an optional dialogue switch, and enter and
 * exit callbacks.
 */
using UnityEngine;
using UnityEngine.Events;

public class CutsceneControlPoint : MonoBehaviour
{
    [Header ("General control variables")]
    public bool applyEasing;
    public float waitAmount;

    [Header ("Position Correction")]
    [Tooltip ("Should the camera be restrictred to the room?")]
    public bool fitToRoom;

    [Header ("No easing variables")]
    public float speed;

    [Header ("Dialogue Options")]
    public Switch linkedSwitch;
    public bool stopOnDialogue;

    [Header ("Callbacks")]
    public UnityEvent onEnter;
    public UnityEvent onExit;
    /// <summary>
    /// Set to true by the cutscene once it has turned on linkedSwitch at this point.
    /// </summary>
    [HideInInspector] public bool dialogueStarted;

    [Header ("Camera Size")]
    [Tooltip ("Bases on the STANDARD SIZE (current")]
    public float zoomValue = 7;

    [Header ("Easing variables")]
    public float maxSpeed = 1;
    public float minSpeed = 1;

}
