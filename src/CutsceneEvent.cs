/*
 * Drives the camera through a list of control points in order. A cutscene starts in Start at level
 * load, when its activator trigger fires, or when ActivateCutscene is called. While idle, each
 * FixedUpdate polls for activation. Once active, each physics step zeroes the player's horizontal
 * velocity, scales the zoom by the fraction of the current leg already covered, waits at points,
 * steps toward the current point, detects arrival and fires callbacks and dialogue switches. After
 * the last point it brings the camera back to the player and restores input. The static active and
 * activeCutscene fields are shared with other scripts, and CheckpointManager records finished
 * cutscenes so dontReplay cutscenes are skipped later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class CutsceneEvent : MonoBehaviour
{
    // Static Control
    public static bool active;
    /// <summary>
    /// Set to this instance in CreateEvent and cleared in DestroyCutsceneImmediately. Parallax
    /// reads the static active flag to freeze its layers while a cutscene runs.
    /// </summary>
    public static CutsceneEvent activeCutscene;


    // Start Cutscend Initialization
    public static bool cutsceneAtTheBeginning = false;

    [Header ("Initialization options")]
    [Tooltip ("Can be played at the start of the level?")]
    static bool canPlayAtLevelStart = true;
    public bool playAtLevelStart;
    public bool dontReplay;

    [Header ("Translation Speed")]
    [Tooltip ("Whats the default speed of the translation?")]
    public float defaultSpeed = 0.1f;

    [Header ("Triggers")]
    [Tooltip ("Which trigger should activate this cutscene?")]
    public Trigger activator;
    [Tooltip ("Which trigger should be activated when the cutscene finishes?")]
    public Trigger finishTrigger;

    [Header ("Control Points")]
    [Tooltip ("List of control points where the camera should pass through")]
    public CutsceneControlPoint[] controlPoints;

    [Header ("Fade Effect Start variables")]
    [Tooltip ("Should fade in to the first control point?")]
    public bool fadeInTransitionToFirstPoint;
    [Tooltip ("How long the first fade should last")]
    public float startTransitionDuration = 5f;

    [Header ("Fade Effect Finish variables")]
    [Tooltip ("Should fade in to the first control point?")]
    bool fadeInTransitionToPlayer;
    [Tooltip ("Should fade to the player when it finishes?")]
    public float endTransitionDuration = 5f;

    [Header ("Finish translation speed (If it's not fading)")]
    [Tooltip ("If it's not fading to the player, the camera will translate to it with this speed")]
    public float endTranslationSpeed = 0.1f; // Case it's not fading to the player
    public float endTranslationCameraSizeSpeed = 0.1f;

    [Header ("Callbacks")]
    public UnityEvent OnStart;
    public UnityEvent onExit;


    [Header ("DEBUG")]
    public bool showControlPointsTracks;

    /// <summary>
    /// Set when a point with stopOnDialogue turns on its switch. It holds the cutscene at that
    /// point until DialogueHandler reports no dialogue in progress.
    /// </summary>
    bool waitingForDialogToFinish;
    /// <summary>
    /// True from arrival at currPoint until the next point is loaded. It gates advancing, dialogue
    /// activation and further arrival checks.
    /// </summary>
    bool reachedPoint;
    /// <summary>
    /// Set once the last control point has been reached. From then on, AdjustZoomSize aims at the
    /// player's room-fitted position instead of a point.
    /// </summary>
    bool isOnFinalPoint;
    /// <summary>
    /// Moves FixedUpdate from the path phase into the end-transition phase.
    /// </summary>
    bool finishedCutscene;
    /// <summary>
    /// Once true, FixedUpdate does nothing more for this instance.
    /// </summary>
    bool finishedEvent;
    bool finishedEndTransition;
    bool activateEndTransition;

    bool translateCameraToPlayer;

    bool waitingForTransition;
    /// <summary>
    /// Wait timer at a point: the counter is reset to 0 on arrival and sleepingTime takes that
    /// point's waitAmount.
    /// </summary>
    float sleepingCounter;
    float sleepingTime;

    Camera cam;


    /// <summary>
    /// Position of currPoint in controlPoints.
    /// </summary>
    int index;
    float transitionTimer;
    bool executed;
    bool activated;
    /// <summary>
    /// Length of the last camera step. Half of it is the arrival tolerance in CheckIfReachedPoint.
    /// </summary>
    float currSpeed;

    CutsceneControlPoint currPoint;

    CameraMovement camMov;


    /// <summary>
    /// Distance from the camera to the target at the start of the current leg, together with the
    /// zoom change and starting zoom for that leg; AdjustZoomSize interpolates between them.
    /// </summary>
    float magnitudeDeltaBetweeenPoints;
    float zoomDeltaBetweenTransitions;
    float startingZoomValue;
    float estimtedTravelTimeWithEasing;
    float sizeBeforeCutscene;

    float startingSize;
    [HideInInspector] public float aimedSize;
    float currDistance;









    // Start - END

    void Start()
    {
        // Mirrors the fade flag before the replay check below can reset it.
        cutsceneAtTheBeginning = fadeInTransitionToFirstPoint;

        sizeBeforeCutscene = Camera.main.orthographicSize;
        if (canPlayAtLevelStart && playAtLevelStart)
        {
            // A cutscene already recorded as seen, with dontReplay set, is marked finished and
            // never runs.
            if (CheckpointManager.Instance.CheckCutsceneActivation(CheckpointManager.GenerateCutsceneID(name, transform, this)) && dontReplay)
            {
                cutsceneAtTheBeginning = false;
                finishedEvent = true;
                return;
            }

            // Blocks the remaining instances from also starting in their Start until FixedUpdate
            // reopens the flag.
            canPlayAtLevelStart = false;
            activated = true;
            Letterbox.instance.StartTransitionIn(fadeInTransitionToFirstPoint);
            // CreateEvent must come first: it sets cam, camMov and currPoint, which
            // GetCurrentPoint relies on. The camera then jumps straight to the first point and its
            // zoom, with no travel.
            CreateEvent();
            Camera.main.transform.position = GetCurrentPoint(currPoint.transform.position);
            Camera.main.orthographicSize = currPoint.zoomValue;
        }

    }


    private void OnDisable()
    {


        // Only an activated cutscene tears down the shared state, so disabling an idle one leaves
        // a running cutscene alone.
        if (activated)
        {
            DestroyCutsceneImmediately();
        }

    }

    //
    // COMMON METHODS
    //

    public void DestroyCutsceneImmediately()
    {
        if (active)
        {
            // finishedEvent is set only when the static active flag was on, so calling this while
            // no cutscene runs leaves this instance able to start later.
            active = false;
            finishedEvent = true;
        }

        if (Letterbox.instance)
            Letterbox.instance.StartTransitionOut();

        activated = false;

        activeCutscene = null;

    }






    void FixedUpdate()
    {
        // Reopens level-start playback on the first physics step, so the block set in Start only
        // covers Starts that run before it.
        if (!canPlayAtLevelStart)
            canPlayAtLevelStart = true;

        if (!finishedEvent)
        {
            if (!activated)
            {
                CheckForTransition();
                CheckActivation();

            }
            else
            {
                // Only horizontal velocity is cleared, so the player stops walking but still falls
                // under gravity.
                Vector2 velBeforeCutscene = Player.player.GetRB().velocity;
                velBeforeCutscene.x = 0;
                Player.player.GetRB().velocity = velBeforeCutscene;

                // Zoom is updated before the sleep check, so it keeps running while the camera
                // waits at a point.
                AdjustZoomSize();


                if (IsSleeping())
                {
                    return;
                }

                if (!finishedCutscene)
                {
                    PlayerInput.Pause();

                    // Order matters. The end check reads the point already reached,
                    // ValidateNextPoint swaps in the next point before the move, and
                    // CheckIfReachedPoint tests the move just made, so arrival callbacks, the wait
                    // and dialogue activation all begin in the same step.
                    VerifyCutsceneEnd();
                    CleanDialogue();
                    ValidateNextPoint();
                    TranslateToPoint();
                    CheckIfReachedPoint();
                    VerifyDialogueActivation();
                }
                else
                {
                    PlayerInput.Pause();

                    CheckEndTransition();
                    FinalTransition();
                }


                // Destroy cutscene if player got to the next scene
                if (LevelTransition.transitionActive)
                {
                    CleanDialogue();
                    Letterbox.instance.StartTransitionOut();
                    DestroyCutsceneImmediately();
                }

            }




        }

    }

    private void AdjustZoomSize()
    {
        int sizeSignal = startingSize - aimedSize < 0 ? 1 : -1;

        Vector2 aimPointPos;

        // The target is the current point. After the last point, it is the player's position
        // fitted to the current room.
        if (!isOnFinalPoint)
            aimPointPos = currPoint.transform.position;
        else
        {
            aimPointPos = camMov.GetCurrentRoom().FitPoint(Player.player.transform.position, null, false);
        }

        float currSizeDelta = Tools.QuickDist(Camera.main.transform.position, aimPointPos);
        // A zero-length leg is skipped, which avoids dividing by zero; the size then stays where
        // it is.
        if (magnitudeDeltaBetweeenPoints != 0)
        {
            // Distances under 0.1 count as zero, so the size lands exactly on the target.
            if (currSizeDelta < 0.1)
            {
                currSizeDelta = 0;
            }
            // Size grows linearly with the share of the leg covered. For example, if the leg began
            // 10 away at size 5 with target 7, then at 4 away the size is 5 + (1 - 4/10) * 2 =
            // 6.2.
            cam.orthographicSize = startingZoomValue + (1.0f - currSizeDelta / magnitudeDeltaBetweeenPoints) * zoomDeltaBetweenTransitions;
        }
    }

    private void CheckEndTransition()
    {
        // The ending is chosen once, on the first call after finishedCutscene, and
        // activateEndTransition blocks choosing again. The translate branch sets
        // translateCameraToPlayer, which FinalTransition acts on in the same step.
        if (!activateEndTransition && finishedCutscene && !waitingForTransition)
        {
            activateEndTransition = true;
            if (fadeInTransitionToPlayer)
            {
                transitionTimer = 0;
                waitingForTransition = true;
            }
            else
            {
                translateCameraToPlayer = true;
                startingSize = cam.orthographicSize;
                aimedSize = CameraMovement.main.GetCurrentRoom().cameraOrthoSize;

            }
        }
        else if (waitingForTransition)
        {
            // Fade ending: once the timer passes startTransitionDuration, the camera snaps to the
            // player's fitted position and the room's camera size, keeping its own z.
            transitionTimer += Time.deltaTime;
            if (transitionTimer > startTransitionDuration)
            {
                float savedZ = Camera.main.transform.position.z;
                cam.transform.position = GetCurrentPoint(Player.player.transform.position);
                Vector3 c = cam.transform.position;
                c.z = savedZ;
                cam.transform.position = c;
                cam.orthographicSize = CameraMovement.main.GetCurrentRoom().cameraOrthoSize;
                active = false;
            }

            // The event only finishes after LevelManager reports its transition over.
            // finishedEndTransition stops OnFinishEvent from running twice.
            if (LevelManager.levelManager.IsOnTransition() == false && LevelManager.levelManager.TransitionIsOver() && !finishedEndTransition)
            {
                waitingForTransition = false;
                finishedEndTransition = true;
                finishedEvent = true;

                OnFinishEvent();
            }

        }
    }

    bool IsSleeping()
    {
        // Counts physics steps, since this runs from FixedUpdate. For example, waitAmount 1 with a
        // 0.02 step waits 50 steps; a waitAmount of 0 never waits.
        if (sleepingCounter < sleepingTime)
        {
            sleepingCounter += Time.deltaTime;
            return true;
        }

        return false;

    }

    void FinalTransition()
    {

        if (true == translateCameraToPlayer)
        {
            // The forced room fit keeps the return target inside the room, whatever the last
            // point's fitToRoom setting is.
            Vector3 fitPos = GetCurrentPoint(Player.player.transform.position, true);
            Vector3 direction = cam.transform.position - fitPos;
            direction.z = cam.transform.position.z;
            // z is cleared so the step moves the camera only in x and y.
            direction.z = 0;
            cam.transform.position -= direction.normalized * endTranslationSpeed;


            // Arrival is within half a step. For example, endTranslationSpeed 0.1 ends the move
            // within 0.05, then finishes the event and gives control back.
            if (Tools.QuickDist(cam.transform.position, fitPos) < endTranslationSpeed * 0.5f)
            {
                translateCameraToPlayer = false;
                finishedEvent = true;
                active = false;
                OnFinishEvent();
            }
        }
    }

    void VerifyCutsceneEnd()
    {


        // Ends on a final point whose linked switch dialogue has started, once that dialogue is
        // over or uses an in-level box that does not pause.
        if (currPoint != null && currPoint.linkedSwitch != null && currPoint.dialogueStarted && isOnFinalPoint)
        {
            if (DialogueHandler.dialogueInProgress == false || DialogueHandler.BOX_TYPE == DialogueHandler.BoxType.InLevelNoPause)
            {
                finishedCutscene = true;
                CameraMovement.main.OverwriteOriginalCamPos(CameraMovement.main.transform.position);
                return;
            }
        }

        // Ends on a final point that has no linked switch, under the same dialogue condition. This
        // dereferences currPoint, so it needs a loaded point.
        if (isOnFinalPoint && (DialogueHandler.dialogueInProgress == false || DialogueHandler.BOX_TYPE == DialogueHandler.BoxType.InLevelNoPause) && (currPoint.linkedSwitch == null))
        {
            finishedCutscene = true;
            CameraMovement.main.OverwriteOriginalCamPos(CameraMovement.main.transform.position);
        }
    }

    void CleanDialogue()
    {
        // Clears the dialogue wait only for points without stopOnDialogue once no dialogue is
        // running.
        if (DialogueHandler.dialogueInProgress == false && currPoint.stopOnDialogue == false)
        {
            waitingForDialogToFinish = false;
        }
    }

    void ValidateNextPoint()
    {
        if (reachedPoint)
        {

            // Advances only after arrival and only while points remain. A waiting point moves on
            // as soon as its dialogue ends.
            if (index + 1 < controlPoints.Length)
            {
                if (!waitingForDialogToFinish)
                {
                    if (currPoint.stopOnDialogue == false)
                    {
                        // Pre-increment makes index point at the entry just loaded.
                        LoadNextPoint(controlPoints[++index]);
                        reachedPoint = false;
                    }
                }
                else if (DialogueHandler.dialogueInProgress == false)
                {
                    waitingForDialogToFinish = false;
                    reachedPoint = false;

                    LoadNextPoint(controlPoints[++index]);
                }
            }
            else
            {
                // Past the last point, the zoom is retargeted to the room's standard size over the
                // distance to the player's fitted position.
                CalculateZoomValues(camMov.GetCurrentRoom().cameraOrthoSize, camMov.GetCurrentRoom().FitPoint(Player.player.transform.position, null, false));

                isOnFinalPoint = true;
            }

        }
    }

    void CalculateZoomValues(float aimedZoomValue, Vector2 point)
    {
        // Records the leg's starting size and distance so AdjustZoomSize can scale size by
        // progress. For example, a size of 5 aiming at 7 gives a delta of 2.
        zoomDeltaBetweenTransitions = aimedZoomValue - Camera.main.orthographicSize;
        startingZoomValue = Camera.main.orthographicSize;
        startingSize = cam.orthographicSize;
        magnitudeDeltaBetweeenPoints = Tools.QuickDist(new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y), point);
    }

    void CheckForTransition()
    {
        // Runs only while not activated. Once the timer passes startTransitionDuration, the camera
        // snaps to currPoint, keeping its own z.
        if (waitingForTransition)
        {
            transitionTimer += Time.deltaTime;
            if (transitionTimer > startTransitionDuration)
            {
                float savedZ = cam.transform.position.z;
                cam.transform.position = currPoint.transform.position;
                Vector3 nextCamPosition = cam.transform.position;
                nextCamPosition.z = savedZ;
                cam.transform.position = nextCamPosition;
            }
        }
    }




    public void CheckActivation()
    {
        // Polled every physics step while idle. waitingForTransition blocks activation during a
        // running fade.
        if (activator != null && !activated && !waitingForTransition)
        {
            if (activator.ActivatedOnce() == true)
            {
                // The same replay check as in Start: a seen cutscene with dontReplay is marked
                // finished instead of played.
                if (CheckpointManager.Instance.CheckCutsceneActivation(CheckpointManager.GenerateCutsceneID(name, transform, this)) && dontReplay)
                {
                    finishedEvent = true;
                    return;
                }

                // During a CameraMovement room transition, CreateEvent is put off; activated stays
                // false, so this check repeats next step while input stays paused and the
                // letterbox is shown.
                if (CameraMovement.main.camBehaviour != CameraMovement.CameraBehaviour.Transitioning)
                {
                    CreateEvent();
                    activated = true;
                }

                PlayerInput.Pause();

                MenuInput.SetInputStatus(true);

                Letterbox.instance.StartTransitionIn(false);
            }

        }
    }

    /// <summary>
    /// Entry point for other scripts, with the same replay check. Unlike the per-step freeze, it
    /// stops the player on both axes.
    /// </summary>
    public void ActivateCutscene()
    {
        if (!activated && !waitingForTransition)
        {
            if (CheckpointManager.Instance.CheckCutsceneActivation(CheckpointManager.GenerateCutsceneID(name, transform, this)) && dontReplay)
            {
                finishedEvent = true;
                return;
            }

            CreateEvent();
            activated = true;
            Player.player.EndHoldVel(false);
            Player.player.GetRB().velocity = Vector2.zero;
            Letterbox.instance.StartTransitionIn(false);
        }
    }

    void CreateEvent()
    {
        // Claims the shared static state for this instance.
        active = true;
        activeCutscene = this;
        cam = Camera.main;
        // currPoint must be set before LoadNextPoint, which dereferences it. controlPoints needs
        // at least one entry.
        currPoint = controlPoints[0];
        LoadNextPoint(currPoint);
        aimedSize = currPoint.zoomValue;


        PlayerInput.Unpause();

        // camMov is only set here, so GetCurrentPoint and AdjustZoomSize must not run before
        // CreateEvent.
        camMov = cam.GetComponent<CameraMovement>();

    }

    Vector3 GetCurrentPoint(Vector3 candidatePosition, bool forceFitToRoom = false)
    {
        Vector3 camPosition = Vector3.zero;
        // The returned position always keeps the camera's current z.
        float savedZ = cam.transform.position.z;

        if (forceFitToRoom == true)
        {
            camPosition = camMov.GetCurrentRoom().FitPoint(candidatePosition, this, true);
        }
        else
        {
            // candidatePosition is used only when fitting to a room. Otherwise currPoint's own
            // position is returned, whatever the candidate was.
            if (camMov.GetCurrentRoom() == null)
            {
                camPosition = currPoint.transform.position;
            }
            else
            {
                camPosition = currPoint.fitToRoom ? camMov.GetCurrentRoom().FitPoint(candidatePosition, this, true) : currPoint.transform.position;
            }
        }



        camPosition.z = savedZ;


        return camPosition;
    }

    public void TranslateToPoint()
    {
        bool transMoved = false;
        if (activated && !executed && !transMoved)
        {
            Vector3 fitPos = GetCurrentPoint(currPoint.transform.position);

            // Plain mode moves a fixed step each physics step, and a speed of 0 or less falls back
            // to defaultSpeed. For example, a speed of 0.2 covers 3 units in 15 steps.
            if (!currPoint.applyEasing)
            {
                // -------------- Simple Point Reaching --------------

                float savedZ = cam.transform.position.z;

                Vector3 direction = cam.transform.position - fitPos;
                direction.z = 0;

                currSpeed = currPoint.speed <= 0 ? defaultSpeed : currPoint.speed;

                cam.transform.position -= direction.normalized * currSpeed;

                Vector3 nextCamPosition = cam.transform.position;
                nextCamPosition.z = savedZ;
                cam.transform.position = nextCamPosition;
            }
            else
            {
                // -------------- Moveout Reaching --------------
                float savedZ = cam.transform.position.z;

                Vector3 direction = cam.transform.position - fitPos;
                // Eased mode steps 5% of the remaining offset. z is cleared before clamping, so
                // the clamp uses the x and y length only.
                direction *= 0.05f;

                direction.z = 0;

                // Clamps the step between minSpeed and maxSpeed. For example, with min 0.1 and max
                // 1, 10 away gives a step of 0.5, while 1 away gives 0.05, which is raised to 0.1.
                if (direction.magnitude > currPoint.maxSpeed)
                {
                    direction = direction.normalized * currPoint.maxSpeed;
                }
                else if (direction.magnitude < currPoint.minSpeed)
                {
                    direction = direction.normalized * currPoint.minSpeed;
                }

                // The added 0.1 widens the arrival tolerance that CheckIfReachedPoint derives from
                // currSpeed.
                currSpeed = direction.magnitude + 0.1f;


                cam.transform.position -= direction;
                Vector3 nextCamPosition = cam.transform.position;
                nextCamPosition.z = savedZ;
                cam.transform.position = nextCamPosition;




            }

        }
    }

    public void CheckIfReachedPoint()
    {

        // Arrival is not tested again while waiting on dialogue or after the point has already
        // been reached.
        bool notReachedPoint = !waitingForDialogToFinish && !reachedPoint;
        Vector3 fitPos = GetCurrentPoint(currPoint.transform.position);




        if (activated && !executed && notReachedPoint)
        {
            // Within half of the last step counts as arrival.
            if (Tools.QuickDist(cam.transform.position, fitPos) < currSpeed * 0.5f)
            {
                reachedPoint = true;

                float savedZ = cam.transform.position.z;
                // Snaps onto the exact fitted point so the next leg starts from it.
                cam.transform.position = fitPos;
                Vector3 nextCamPosition = cam.transform.position;
                nextCamPosition.z = savedZ;
                cam.transform.position = nextCamPosition;


                if (currPoint.onEnter != null)
                    currPoint.onEnter.Invoke();


                // Starts the wait at this point, which IsSleeping then counts down.
                sleepingCounter = 0;
                sleepingTime = currPoint.waitAmount;
            }

            // Destroy cutscend when reach end (if it can be destroyed)
            if (index > controlPoints.Length && !reachedPoint)
            {
                executed = true;
                cutsceneAtTheBeginning = false;
                activated = false;

                OnFinishCutScene();

            }
        }


    }

    void VerifyDialogueActivation()
    {
        // Turns on the point's switch in the arrival step, before ValidateNextPoint can mark the
        // last point final.
        if (reachedPoint && isOnFinalPoint == false && DialogueHandler.dialogueInProgress == false && currPoint.linkedSwitch != null)
        {
            currPoint.linkedSwitch.TurnOn(true);
            currPoint.dialogueStarted = true;
            if (currPoint.stopOnDialogue == true)
            {
                // Only stopOnDialogue points hold the path until the dialogue ends.
                waitingForDialogToFinish = true;
            }
        }
    }



    void LoadNextPoint(CutsceneControlPoint nextPoint)
    {
        // Fires the exit callback of the point being left.
        if (currPoint.onExit != null)
            currPoint.onExit.Invoke();

        currPoint = nextPoint;

        aimedSize = nextPoint.zoomValue;

        // The new leg's zoom interpolation is measured from the camera's current position.
        CalculateZoomValues(currPoint.zoomValue, currPoint.transform.position);

        if (currPoint.applyEasing)
            estimtedTravelTimeWithEasing = (magnitudeDeltaBetweeenPoints - currPoint.maxSpeed) / currPoint.maxSpeed;

        reachedPoint = false;
    }

    void OnFinishCutScene()
    {
        // Records the cutscene ID so later dontReplay checks skip it.
        CheckpointManager.Instance.SaveCutscene(CheckpointManager.GenerateCutsceneID(name, transform, this));


        if (onExit != null)
            onExit.Invoke();
    }

    void OnFinishEvent()
    {
        Letterbox.instance.StartTransitionOut();

        // Menu input is left as it is while the level end screen is showing.
        if (MenuController.instance.GetLevelEndInfo().gameObject.activeSelf == false)
            MenuInput.SetInputStatus(false);

        // Calls RestoreGameState, then runs OnFinishCutScene below, so the ID is saved and onExit
        // fires when the event ends.
        RestoreGameState();

        if (finishTrigger != null)
        {
            finishTrigger.Switch(false);
        }

        OnFinishCutScene();
    }

    private void RestoreGameState()
    {

        // Player input is only unpaused if dialogue is not pausing the player.
        if (DialogueHandler.DialoguePausingPlayer() == false)
        {
            PlayerInput.Unpause();
        }
    }
}
