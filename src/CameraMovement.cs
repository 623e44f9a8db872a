/*
 * Drives the main camera from FixedUpdate in two modes. Inside a room, separate horizontal and
 * vertical state machines follow the player. While transitioning, the camera eases its position
 * and orthographic size toward a target room. Bound settings are fractions of the view that
 * CalculateScreenToWorld converts to world units each tick, and the room's FitPoint has the last
 * word on each new position. An optional shake asset adds a per-axis offset on top, with
 * originalCamPos as the unshaken base that FixedUpdate restores before moving. CameraSimulation
 * runs the following rules on a room's predicted position without touching the real camera, and
 * the transition branch heads for that prediction.
 */
using System;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
	/// <summary>
	/// When true, FixedUpdate skips following, transitions and shaking. It only records the current
	/// position as the shake base, so a script moving the camera meanwhile isn't undone when
	/// updates resume.
	/// </summary>
	public static bool lockUpdate = false;
    private static CameraMovement main_intern;
	/// <summary>
	/// Resolved lazily: a read while the backing field is null searches the scene with
	/// FindObjectOfType, and Start overwrites it with this instance. A null search result isn't
	/// cached, so every read repeats the search while no instance exists.
	/// </summary>
	public static CameraMovement main
	{
		get
		{
			if(main_intern == null)
			{
				main_intern = FindObjectOfType<CameraMovement>();
			}
			return main_intern;
		}
		set
		{
			main_intern = value;
		}
		
	}
    //--------------------------Region-----------------------------
    //                            CAMERA BOUNDS
    //Outside bound is outside the camera bounds. If the player exceeds these,
    //The camera will move
    //Inside bound is inside the camera bounds. If the player is inside these,
    //The camera will stop (horizontal) or tend to stop (vertical)
    //Camera should always be to the left side
    public float cameraHorInsideBound;
    public float cameraHorOutsideBound;
    /// <summary>
    /// The checks below treat pushback as the middle line: passing it starts a PushBack state, and
    /// passing the outside bound starts a Switch state.
    /// </summary>
    public float cameraHorPushbackBound;

    public float cameraVerInsideBound;
    public float cameraVerInsideOffset;
    public float cameraVerOutsideBound;
    public float cameraVerOutsideOffset;

    public Camera mainLayerCamera;
    /// <summary>
    /// World-unit copies of the Inspector fractions, rewritten by CalculateScreenToWorld. Every
    /// distance check in FixedUpdate reads these, so they must be refreshed whenever the
    /// orthographic size changes.
    /// </summary>
    float horInsideBound;
    float horOutsideBound;
    float horPushbackBound;

    float verInsideBound;
    float verInsideOffset;
    float verOutsideBound;
    float verOutsideOffset;

    /// <summary>
    /// Its limits and stuck flags drive the camera. FixedUpdate dereferences it without a null
    /// check, so FocusOnPlayer, StartTransition, SetNewRoom or OverwriteRoom must have set it
    /// before following runs.
    /// </summary>
    private Room currentRoom;
    //-------------------------EndRegion-----------------------------

    public CameraBehaviour camBehaviour = CameraBehaviour.InsideARoom;
    /// <summary>
    /// Read through GetHorState at the start of each InsideARoom tick. States change only at the
    /// end of a case, so a new state takes effect on the next tick.
    /// </summary>
    public CameraHorState horState = CameraHorState.MovingRight;
    public CameraVerState verState = CameraVerState.MovingUp;

    [Header("Following the player")]
    public float speedPerDeltaHor = 1;
    public float speedPerDeltaVer = 1;
    /// <summary>
    /// Scales push-back speed against the player's last horizontal speed. At 0 the camera doesn't
    /// move during push back, and at 1 it uses the full player speed.
    /// </summary>
    [Range(0,1)]
    public float pushBackCaughtUpFactor = .5f;


    /// <summary>
    /// Exponent on the distance to the target line: 1 gives a step proportional to distance and 2 a
    /// quadratic one. Mathf.Pow of a negative base with an even exponent is positive, so several
    /// branches negate the result when the factor is even to keep leftward or downward steps
    /// negative.
    /// </summary>
    public int polynomialFactorVertical = 1;
    public int polynomialFactorHorizontal = 1;

    [Header("Debug options")]
    public bool debugHorBounds;
    public bool debugVerBounds;
    public Color debugInnerColor1 = Color.red;
    public Color debugInnerColor2 = Color.cyan;
    public Color debugPushBackHorColor = Color.yellow;
    public Color debugOuterColor1 = Color.red;
    public Color debugOuterColor2 = Color.cyan;

    Player player;
    float playerWidth;
    float playerHeight;

    /// <summary>
    /// Set by StartTransition. Its transitionAccelerationFactor drives the Transitioning branch,
    /// which dereferences it, so that branch needs a transition set.
    /// </summary>
    Transition currentTransition;

    /// <summary>
    /// Step applied this tick, in world units. It is kept between ticks because the Switch states
    /// ease from the previous value instead of recomputing it.
    /// </summary>
    float horizontalMove;
    float verticalMove;

    //For shaking cam
    float calmIntervalCounterX;
    /// <summary>
    /// Each shake axis alternates between a calm interval and a shaking interval, timed by these
    /// counters. counterX and counterY hold the wave phase, and shakeX and shakeY hold the offset
    /// added this tick.
    /// </summary>
    float shakeDurationCounterX;
    float calmIntervalCounterY;
    float shakeDurationCounterY;
    bool onCalmIntervalX;
    bool onCalmIntervalY;
    bool shakingX;
    bool shakingY;
    float counterX;
    float counterY;
    public float shakeX;
    public float shakeY;
    /// <summary>
    /// Non-null while a shake runs. Its presence makes FixedUpdate restore originalCamPos and call
    /// ApplyShake.
    /// </summary>
    CameraShakeAsset shakeProperties;

    /// <summary>
    /// Only updated when horizontal speed exceeds 0.1 and never cleared when the player stops, so
    /// push back keeps the speed the player last moved at.
    /// </summary>
    Vector2 lastComputatedPlayerVelocity = Vector2.zero;

    /// <summary>
    /// Needs Player.player and its Collider2D. Bounds extents are half sizes, so these fields hold
    /// half the player's width and height.
    /// </summary>
    void Start()
    {
        main = this;
        player = Player.player;
        playerWidth = player.GetComponent<Collider2D>().bounds.extents.x;
        playerHeight = player.GetComponent<Collider2D>().bounds.extents.y;

        FocusOnPlayer();
    }

    /// <summary>
    /// Snaps the camera to the player's room without easing. With changeRoom, a forced room wins;
    /// otherwise every Room is tested and the last one containing the player is kept, so
    /// overlapping rooms resolve by FindObjectsOfType order. If no room matches, the previous one
    /// stays, and with none at all the method returns without moving.
    /// </summary>
    public void FocusOnPlayer(bool changeRoom = true, Room forceRoom = null)
    {
        if(changeRoom)
        {
            if(forceRoom != null)
            {
                if(currentRoom != forceRoom)
                {
                    currentRoom = forceRoom;
                }
            }
            else
            {
                foreach(Room room in FindObjectsOfType<Room>())
                {
                    if(player != null && room.IsPointInside(player.transform.position))
                    {
                        if(room != currentRoom)
                        {
                            currentRoom = room;
                        }
                    }
                }
            }
        }
        
        if(currentRoom == null)
        {
            return;
        }
        // The room's zoom is applied before CalculateScreenToWorld so the bounds are converted at
        // the new size. The player point is moved 3 units along -z before the room picks its
        // closest point inside.
        Camera.main.orthographicSize = currentRoom.cameraOrthoSize;
        SetCameraPos(currentRoom.ClosestPointInside(player.transform.position + Vector3.forward * -3));
        // Records the snapped position as the shake base, so a running shake restores to here
        // rather than to the old position.
        originalCamPos = Camera.main.transform.position;

        CalculateScreenToWorld();
    }

    public Room GetCurrentRoom()
    {
        return currentRoom;
    }

    /// <summary>
    /// Switches FixedUpdate to the easing branch toward the transition's room. The state machines
    /// don't run again until the easing finishes and sets InsideARoom.
    /// </summary>
    public void StartTransition(Transition transition)
    {
        camBehaviour = CameraBehaviour.Transitioning;
        currentRoom = transition.roomToBeTransitioned;
        currentTransition = transition;
    }

    public bool IsOnATransition()
    {
        return camBehaviour == CameraBehaviour.Transitioning;
    }

    /// <summary>
    /// Changes only the room; behaviour, states and the transition stay as they are.
    /// </summary>
    public void SetNewRoom(Transition transition)
    {
        currentRoom = transition.roomToBeTransitioned;
    }

    /// <summary>
    /// Restores the room's zoom unless a cutscene is active, then drops the transition reference.
    /// </summary>
    void ResetVariablesEndOfTransition()
    {
        if (!CutsceneEvent.active)
        {
            Camera.main.orthographicSize = currentRoom.cameraOrthoSize;
        }
        currentTransition = null;
    }

    public void OverwriteRoom(Room newRoom)
    {
        currentRoom = newRoom;
    }

    /// <summary>
    /// Neither switch in FixedUpdate has a case for None, so the states stay None until another
    /// caller sets them. Meanwhile horizontalMove and verticalMove keep their last values.
    /// </summary>
    public void ResetCameraStates()
    {
        SetHorState(CameraHorState.None);
        SetVerState(CameraVerState.None);
    }

    Vector3 originalCamPos = Vector3.zero;
    /// <summary>
    /// Sets the shake base used by FixedUpdate and ApplyShake. The z comes from the current
    /// position, so camera depth never changes through it.
    /// </summary>
    public void OverwriteOriginalCamPos(Vector3 v)
    {
		v.z = transform.position.z;
        originalCamPos = v;
    }

    /// <summary>
    /// Each fixed tick it exits early during cutscenes or lockUpdate, converts the bounds, and
    /// undoes last tick's shake offset. It then runs either the room-following state machines or
    /// the transition easing, and finally adds the shake offset.
    /// </summary>
    void FixedUpdate()
    {
        if(CutsceneEvent.active || lockUpdate)
        {
            // Keeps the shake base tracking the externally driven position, so resuming doesn't
            // jump back to a stale point.
            originalCamPos = transform.position;
            return;
        }
        CalculateScreenToWorld();

        //If we're onto a shake, don't update the camera pos
        //This is a patch fix so that the camera doesn't go off their original position
        //Or flicker when a cutscene stops manipulating the phase
        if(shakeProperties != null && originalCamPos != Vector3.zero)
        {
            // Returns the camera to the unshaken base so the following math starts from it.
            // Vector3.zero means "no base", so a base exactly at the origin is treated as none and
            // not restored.
            SetCameraPos(originalCamPos);
        }

        float outsideBoundTemp = 0;
        float horDistance = 0;
        float insideBoundTemp = 0;

        // Storing only horizontal speeds above 0.1 keeps a usable push-back speed while the player
        // stands still.
        if (Mathf.Abs(player.GetRB().velocity.x) > 0.1f)
        {
            lastComputatedPlayerVelocity = player.GetRB().velocity;
        }

        if (camBehaviour == CameraBehaviour.InsideARoom)
        {
            switch (GetHorState())
            {
                case CameraHorState.MovingLeft:
                    {
                        // Signed distance from the player to the line horInsideBound right of
                        // center; it is negative while the player is left of it. With exponent 1,
                        // fixedDeltaTime 0.02 and speed 1, a distance of -4 gives a step of -0.08.
                        horDistance = (player.transform.position.x - (Camera.main.transform.position.x + horInsideBound));
                        horizontalMove = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * speedPerDeltaHor;
                        if(polynomialFactorHorizontal % 2 == 0)
                        {
                            horizontalMove = -horizontalMove;
                        }

                        // Caps a leftward step at half the remaining distance. With speed 100, the
                        // step above would be -8, which is below -2, so it is set to -2 and the
                        // camera can't pass the line in one tick.
                        if (horizontalMove < (horDistance * 0.5f))
                        {
                            horizontalMove = horDistance * 0.5f;
                        }

						// Clears the room's stuck-left flag once the player is left of the line,
						// which re-enables the PushBackLeft and SwitchLeft transitions that flag
						// guards.
						if(horDistance < 0)
						{
							currentRoom.cameraStuckLeft = false;
						}

                        // A player right of the inside line doesn't pull the camera back: the step
                        // becomes zero. Only crossing the pushback line starts PushBackRight, and
                        // only if the room isn't stuck on the right.
                        if (player.transform.position.x > transform.position.x + horInsideBound)
                        {
                            horizontalMove = 0;
                            if (player.transform.position.x > transform.position.x + horPushbackBound && !currentRoom.cameraStuckRight)
                            {
                                SetHorState(CameraHorState.PushBackRight);
                            }
                        }
                        break;
                    }
                case CameraHorState.MovingRight:
                    {
                        // Mirror of MovingLeft, with the target line horInsideBound left of
                        // center, so the camera trails with the player left of center. The step is
                        // positive while the player is right of the line, and no even-exponent
                        // negation is applied here.
                        horDistance = (player.transform.position.x - (Camera.main.transform.position.x - horInsideBound));
                        horizontalMove = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * speedPerDeltaHor;
                        // Caps a rightward step at half the remaining distance.
                        if (horizontalMove > (horDistance * 0.5f))
                        {
                            horizontalMove = horDistance * 0.5f;
                        }
						
						// Clears the room's stuck-left flag while the player is right of the
						// target line.
						if(horDistance > 0)
						{
							currentRoom.cameraStuckLeft = false;
						}

                        // Mirror of the stop check in MovingLeft. Past the left inside line the
                        // camera stops, and past the left pushback line it enters PushBackLeft
                        // unless the room is stuck on the left.
                        if (player.transform.position.x < transform.position.x - horInsideBound)
                        {
                            horizontalMove = 0;
                            if (player.transform.position.x < transform.position.x - horPushbackBound && !currentRoom.cameraStuckLeft)
                            {
                                SetHorState(CameraHorState.PushBackLeft);
                            }
                        }
                        break;
                    }
                case CameraHorState.PushBackLeft:
                    {
                        // Distance past the left pushback line; the camera moves only while the
                        // player is beyond it. Speed scales with the player's last horizontal
                        // speed instead of speedPerDeltaHor, so the camera keeps pace with the
                        // player.
                        horDistance = (player.transform.position.x - (Camera.main.transform.position.x - horPushbackBound));
                        horizontalMove = 0;
                        if (horDistance < 0 && !currentRoom.cameraStuckLeft)
                        {
                            // With exponent 1, a distance of -2, fixedDeltaTime 0.02, a last speed
                            // of 5 and factor 0.5, the step is -2 * 0.02 * 5 * 0.5 = -0.1.
                            horizontalMove = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * Mathf.Abs(lastComputatedPlayerVelocity.x) * pushBackCaughtUpFactor;
                            if (polynomialFactorHorizontal % 2 == 0)
                            {
                                horizontalMove = -horizontalMove;
                            }
                        }

                        // Crossing the outside line starts the turn (SwitchLeft), and coming back
                        // inside the left inside line returns to MovingRight. Both checks run, so
                        // when both hold the later one decides.
                        if (player.transform.position.x < transform.position.x - horOutsideBound && !currentRoom.cameraStuckLeft)
                        {
                            SetHorState(CameraHorState.SwitchLeft);
                        }
                        if (player.transform.position.x > transform.position.x - horInsideBound)
                        {
                            SetHorState(CameraHorState.MovingRight);
                        }
                        break;
                    }
                case CameraHorState.PushBackRight:
                    {
                        // Mirror of PushBackLeft, measured from the right pushback line. The step
                        // is positive only while the player is beyond that line and the room isn't
                        // stuck on the right.
                        horDistance = (player.transform.position.x - (Camera.main.transform.position.x + horPushbackBound));
                        horizontalMove = 0;
                        if (horDistance > 0 && !currentRoom.cameraStuckRight)
                        {
                            horizontalMove = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * Mathf.Abs(lastComputatedPlayerVelocity.x) * pushBackCaughtUpFactor;
                        }

                        if (player.transform.position.x > transform.position.x + horOutsideBound && !currentRoom.cameraStuckRight)
                        {
                            SetHorState(CameraHorState.SwitchRight);
                        }
                        if (player.transform.position.x < transform.position.x + horInsideBound)
                        {
                            SetHorState(CameraHorState.MovingLeft);
                        }
                        break;
                    }
                case CameraHorState.SwitchLeft:
                    {
                        // horDistance is reused here to hold the target step, computed as in
                        // MovingLeft, rather than a distance.
                        horDistance = (player.transform.position.x - (Camera.main.transform.position.x + horInsideBound));
                        horDistance = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * speedPerDeltaHor;
                        if(polynomialFactorHorizontal % 2 == 0)
                        {
                            horDistance = -horDistance;
                        }

                        // While the player is still left of the left inside line, the step grows
                        // by 1% of the target each tick, so the turn accelerates from whatever
                        // horizontalMove was. From 0 with a target of -1, it becomes -0.01, then
                        // -0.02.
                        if (player.transform.position.x < Camera.main.transform.position.x - horInsideBound)
                        {
                            horizontalMove += horDistance * 0.01f;
                        }
                        else
                        {
                            // Once the player is past that line, the step eases 10% of the way
                            // toward the target and is capped at half of it. From -0.5 toward -1
                            // it becomes -0.55.
                            horizontalMove -= (horizontalMove - horDistance) * 0.1f;
                            if (horizontalMove < (horDistance * 0.5f))
                            {
                                horizontalMove = horDistance * 0.5f;
                            }
                        }
                        
                        prevDist = horDistance;

                        // Ends the turn and hands over to MovingLeft when the player's x plus the
                        // size of this step passes the line halfway to horInsideBound.
                        if (player.transform.position.x + Mathf.Abs(horizontalMove) > Camera.main.transform.position.x + horInsideBound * 0.5f)
                        {
                            SetHorState(CameraHorState.MovingLeft);
                        }

                        // In a room stuck on the left, a player left of the left inside line sends
                        // the camera to MovingRight instead of turning.
                        if (currentRoom.cameraStuckLeft)
                        {
                            if (player.transform.position.x < Camera.main.transform.position.x - horInsideBound)
                            {
                                SetHorState(CameraHorState.MovingRight);
                            }
                        }
                        break;
                    }
                case CameraHorState.SwitchRight:
                    {
                        // Mirror of SwitchLeft. The target step comes from MovingRight's formula
                        // and grows by 1% per tick while the player is right of the right inside
                        // line. Otherwise it eases 10% toward the target, capped at half, and
                        // hands over to MovingRight near the left half line.
                        horDistance = (player.transform.position.x - (Camera.main.transform.position.x - horInsideBound));
                        horDistance = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * speedPerDeltaHor;
                        if (player.transform.position.x > Camera.main.transform.position.x + horInsideBound)
                        {
                            horizontalMove += horDistance * 0.01f;
                        }
                        else
                        {
                            horizontalMove -= (horizontalMove - horDistance) * 0.1f;
                            if (horizontalMove > (horDistance * 0.5f))
                            {
                                horizontalMove = horDistance * 0.5f;
                            }
                        }
                        
                        prevDist = horDistance;

                        if (player.transform.position.x - Mathf.Abs(horizontalMove) < Camera.main.transform.position.x - horInsideBound * 0.5f)
                        {
                            SetHorState(CameraHorState.MovingRight);
                        }

                        // In a room stuck on the right, a player right of the right inside line
                        // sends the camera to MovingLeft.
                        if (currentRoom.cameraStuckRight)
                        {
                            if (player.transform.position.x > Camera.main.transform.position.x + horInsideBound)
                            {
                                SetHorState(CameraHorState.MovingLeft);
                            }
                        }
                        break;
                    }
            }

            switch (GetVerState())
            {
                case CameraVerState.MovingDown:
                    {
                        // When the room is stuck down, the inside bound is dropped, so the target
                        // line sits only verInsideOffset below center. The camera moves only while
                        // the player is below that line.
                        insideBoundTemp = currentRoom.cameraStuckDown ? 0 : verInsideBound;
                        outsideBoundTemp = ((player.transform.position.y - ((Camera.main.transform.position.y - insideBoundTemp) - verInsideOffset)));
                        if (outsideBoundTemp < 0)
                        {
                            verticalMove = Mathf.Pow(outsideBoundTemp, polynomialFactorVertical) * Time.fixedDeltaTime * speedPerDeltaVer;
                        }
                        else
                        {
                            verticalMove = 0;
                        }

                        // Negation keeps the downward step negative for even exponents. When the
                        // player is above the line, the step is zero and stays zero.
                        if (polynomialFactorVertical % 2 == 0)
                        {
                            verticalMove = -verticalMove;
                        }

                        // Reused as a vertical distance. It turns positive once the player rises
                        // more than verOutsideBound plus verInsideOffset above center, which
                        // starts SwitchUp and cancels this tick's step.
                        horDistance = (player.transform.position.y - Camera.main.transform.position.y - verOutsideBound - verInsideOffset);
                        if (horDistance > 0)
                        {
                            SetVerState(CameraVerState.SwitchUp);
                            verticalMove = 0;
                        }
                        break;
                    }
                case CameraVerState.MovingUp:
                    {
                        verticalMove = 0;
                        // Mirror of MovingDown: the inside bound is dropped when the room is stuck
                        // up, and the camera rises only while the player is above the upper target
                        // line. Positive distances need no even-exponent negation.
                        insideBoundTemp = currentRoom.cameraStuckUp ? 0 : verInsideBound;
                        outsideBoundTemp = ((player.transform.position.y - ((Camera.main.transform.position.y + insideBoundTemp) + verInsideOffset)));
                        if (outsideBoundTemp > 0)
                        {
                            verticalMove = Mathf.Pow(outsideBoundTemp, polynomialFactorVertical) * Time.fixedDeltaTime * speedPerDeltaVer;
                        }

                        // Turns negative once the player falls more than verOutsideBound plus
                        // verInsideOffset below center, which starts SwitchDown.
                        horDistance = (player.transform.position.y - Camera.main.transform.position.y + verOutsideBound + verInsideOffset);
                        if (horDistance < 0)
                        {
                            SetVerState(CameraVerState.SwitchDown);
                            verticalMove = 0;
                        }
                        break;
                    }
                case CameraVerState.SwitchDown:
                    {
                        // Steps toward the lower target line. The step is applied this tick
                        // whatever state is chosen after it.
                        outsideBoundTemp = ((player.transform.position.y - ((Camera.main.transform.position.y - verInsideBound) - verInsideOffset)));
                        verticalMove = Mathf.Pow(outsideBoundTemp, polynomialFactorVertical) * Time.fixedDeltaTime * speedPerDeltaVer;
                        if (polynomialFactorVertical % 2 == 0)
                        {
                            verticalMove = -verticalMove;
                        }

                        // With exponent 1, the threshold equals one world unit of distance; at
                        // fixedDeltaTime 0.02 and speed 1 it is 0.02. A step of -0.06 (player 3
                        // below the line) is under it and hands over to MovingDown. A step over it
                        // means the player is more than one unit above the line, which in a room
                        // stuck down returns to MovingUp.
                        if (verticalMove > speedPerDeltaVer * Time.fixedDeltaTime)
                        {
                            if (currentRoom.cameraStuckDown)
                            {
                                SetVerState(CameraVerState.MovingUp);
                            }
                        }
                        else
                        {
                            SetVerState(CameraVerState.MovingDown);
                        }
                        break;
                    }
                case CameraVerState.SwitchUp:
                    {

                        // Mirror of SwitchDown toward the upper target line. A step at or above
                        // the threshold hands over to MovingUp. A smaller step sends the camera to
                        // MovingDown in a room stuck up, and otherwise it stays in SwitchUp.
                        outsideBoundTemp = ((player.transform.position.y - ((Camera.main.transform.position.y + verInsideBound) + verInsideOffset)));
                        verticalMove = Mathf.Pow(outsideBoundTemp, polynomialFactorVertical) * Time.fixedDeltaTime * speedPerDeltaVer;
                        if (verticalMove < speedPerDeltaVer * Time.fixedDeltaTime)
                        {
                            if (currentRoom.cameraStuckUp)
                            {
                                SetVerState(CameraVerState.MovingDown);
                            }
                        }
                        else
                        {
                            SetVerState(CameraVerState.MovingUp);
                        }
                        break;
                    }
            }
            Vector3 distance = new Vector3(horizontalMove, verticalMove, 0);

            // Translate moves in the camera's local space. The room's FitPoint result is then
            // written back, so the room has the final say on the position.
            Camera.main.transform.Translate(distance);

            SetCameraPos(currentRoom.FitPoint(Camera.main.transform.position, null, true));
            
        }
        else if (camBehaviour == CameraBehaviour.Transitioning)
        {
            horizontalMove = 0;
            verticalMove = 0;

            // Each tick closes a fixed fraction of the gap to the room-fitted future position: new
            // = pos - (pos - target) * factor. With pos.x 10, target.x 0 and factor 0.1, x goes
            // 10, 9, 8.1 and so on, approaching the target without reaching it exactly.
            Vector3 distanceAway = (transform.position - currentRoom.FitPoint(currentRoom.cameraFuturePosition, null, true)) * currentTransition.transitionAccelerationFactor;
            Vector3 reference = transform.position;
            // A position closer than 0.1 to the origin is first scaled out to length 0.1 along the
            // same direction before the step is subtracted.
            reference = reference.magnitude < 0.1f ? reference.normalized * 0.1f : reference;
            reference -= distanceAway;
            // The orthographic size eases toward the room's size with the same factor. z is
            // restored afterwards, so depth isn't eased.
            Camera.main.orthographicSize -= (Camera.main.orthographicSize - currentRoom.cameraOrthoSize) * currentTransition.transitionAccelerationFactor;
            reference.z = transform.position.z;
            transform.position = reference;

            Vector3 fitPoint = currentRoom.FitPoint(transform.position, null, true);
            // The transition ends when the camera is within 0.05 of where the room would fit its
            // current position and the size is within 0.1 of the room's. Reaching the future
            // position itself isn't required.
            if(Vector3.Distance(transform.position, fitPoint) < 0.05f)
            {
                if(Mathf.Abs(Camera.main.orthographicSize - currentRoom.cameraOrthoSize) < 0.1f)
                {
                	
                	fitPoint = currentRoom.FitPoint(transform.position, null, true);
                    // Uses the room's stored horizontal state unless a stuck flag is set. Stuck
                    // left forces MovingRight and stuck right forces MovingLeft; stuck left is
                    // checked first when both are set.
                    if(!currentRoom.cameraStuckLeft && !currentRoom.cameraStuckRight)
                    {
                        SetHorState(currentRoom.roomHorState);
                    }
                    else if(currentRoom.cameraStuckLeft)
                    {
                        SetHorState(CameraHorState.MovingRight);
                    }
                    else if(currentRoom.cameraStuckRight)
                    {
                        SetHorState(CameraHorState.MovingLeft);
                    }
                    SetVerState(currentRoom.roomVerState);
                    camBehaviour = CameraBehaviour.InsideARoom;
                }
            }
        }

        // Shake runs after following or easing, so its offset lands on top of this tick's
        // position. The asset is unloaded once both axis duration counters reach their durations
        // at the same time.
        if(shakeProperties != null)
        {
            ApplyShake();
            if(shakeDurationCounterX >= shakeProperties.shakeDurationX && shakeDurationCounterY >= shakeProperties.shakeDurationY)
            {
                UnloadShakeProperties();
            }
        }
    }

    /// <summary>
    /// Starts a shake from the current position. Both axes begin in their calm interval with zero
    /// offset and zeroed counters, so the first visible movement comes after calmDurationX or
    /// calmDurationY.
    /// </summary>
    public void LoadShakeProperties(CameraShakeAsset cameraShake)
    {
        originalCamPos = transform.position;
        shakeProperties = cameraShake;
        shakeDurationCounterY = 0;
        shakeDurationCounterX = 0;
        calmIntervalCounterX = 0;
        calmIntervalCounterY = 0;
        shakeX = 0;
        shakeY = 0;
        onCalmIntervalX = true;
        onCalmIntervalY = true;
        shakingX = true;
        shakingY = true;
        Debug.Log("load shake");
    }

    /// <summary>
    /// Resetting originalCamPos to Vector3.zero is what stops FixedUpdate from restoring a base
    /// position once the shake is gone.
    /// </summary>
    public void UnloadShakeProperties()
    {
        Debug.Log("unload!");
        shakeProperties = null;
        originalCamPos = Vector3.zero;
    }

    public CameraShakeAsset GetLoadedAsset()
    {
        return shakeProperties;
    }

    /// <summary>
    /// Converts the Inspector fractions to world units at the current orthographic size, assuming a
    /// 16:9 view. For example, cameraHorInsideBound 0.2 at size 5 gives 0.2 * 5 * 16 / 9, about
    /// 1.78 units, and cameraVerInsideBound 0.2 at size 5 gives 1.
    /// </summary>
    void CalculateScreenToWorld()
    {
        //16:9 can alter to depend on the aspect ratio
        horInsideBound = cameraHorInsideBound * Camera.main.orthographicSize * 16.0f / 9.0f;
        horOutsideBound = cameraHorOutsideBound * Camera.main.orthographicSize * 16.0f / 9.0f;
        horPushbackBound = cameraHorPushbackBound * Camera.main.orthographicSize * 16.0f / 9.0f;

        verInsideBound = cameraVerInsideBound * Camera.main.orthographicSize;
        verInsideOffset = cameraVerInsideOffset * Camera.main.orthographicSize;
        verOutsideBound = cameraVerOutsideBound * Camera.main.orthographicSize;
        verOutsideOffset = cameraVerOutsideOffset * Camera.main.orthographicSize;
    }

    public void SetHorState(CameraHorState newState)
    {
        this.horState = newState;
    }

    public CameraHorState GetHorState()
    {
        return horState;
    }

    public void SetVerState(CameraVerState newState)
    {
        this.verState = newState;
    }

    /// <summary>
    /// Treats the current position as the base, computes an offset per axis, and moves the camera
    /// to base plus offset. Called from FixedUpdate, where Time.deltaTime equals the fixed step, so
    /// the counters advance once per tick.
    /// </summary>
    void ApplyShake()
    {
        originalCamPos = transform.position;

        shakeX = 0;
        shakeY = 0;

        // During the calm interval the offset stays zero and the phase resets. After calmDurationX
        // the axis starts shaking with a fresh duration counter.
        if (onCalmIntervalX)
        {
            shakeX = shakeX * -0.5f;
            counterX = 0;
            calmIntervalCounterX += Time.deltaTime;
            if (calmIntervalCounterX > shakeProperties.calmDurationX)
            {
                calmIntervalCounterX = 0;
                shakeDurationCounterX = 0;
                onCalmIntervalX = false;
                shakingX = true;
            }
        }
        else if (shakingX)
        {
            // The phase advances by frequency times time and wraps at 360. The offset is amplitude
            // times a random value in [0,1] times |cos(phase)|, so it lies in [0, amplitudeX] and
            // only shifts the camera toward +x.
            counterX += (Time.deltaTime * shakeProperties.frequencyX);
            if (counterX > 360)
                counterX -= 360;
            shakeX = (shakeProperties.amplitudeX * UnityEngine.Random.value) * Mathf.Abs(Mathf.Cos(counterX));
            shakeX = Mathf.Clamp(shakeX, 0, shakeProperties.amplitudeX);
            shakeDurationCounterX += Time.deltaTime;
            // After shakeDurationX the axis goes back to a calm interval, and its duration counter
            // resets to 0.
            if (shakeDurationCounterX > shakeProperties.shakeDurationX)
            {
                shakeDurationCounterX = 0;
                shakingX = false;
                onCalmIntervalX = true;
                calmIntervalCounterX = 0;
            }
        }

        // The Y axis runs the same calm and shaking cycle with its own durations, using |sin|
        // instead of |cos|, so its offset lies in [0, amplitudeY].
        if (onCalmIntervalY)
        {
            shakeY = shakeY * -0.65f;
            counterY = 0;
            calmIntervalCounterY += Time.deltaTime;
            if (calmIntervalCounterY > shakeProperties.calmDurationY)
            {
                calmIntervalCounterY = 0;
                shakeDurationCounterY = 0;
                onCalmIntervalY = false;
                shakingY = true;
            }
        }
        else if (shakingY)
        {
            counterY += (Time.deltaTime * shakeProperties.frequencyY);
            if (counterY > 360)
                counterY -= 360;
            shakeY = (shakeProperties.amplitudeY * UnityEngine.Random.value) * Mathf.Abs(Mathf.Sin(counterY));
            shakeY = Mathf.Clamp(shakeY, 0, shakeProperties.amplitudeY);
            shakeDurationCounterY += Time.deltaTime;
            if (shakeDurationCounterY > shakeProperties.shakeDurationY)
            {
                shakeDurationCounterY = 0;
                shakingY = false;
                onCalmIntervalY = true;
                calmIntervalCounterY = 0;
            }
        }

        // Apply the shake
        SetCameraPos(new Vector3(originalCamPos.x + shakeX, originalCamPos.y + shakeY, originalCamPos.z));
    }

    public CameraVerState GetVerState()
    {
        return verState;
    }

    /// <summary>
    /// Always draws a marker at the right inside bound. With the debug flags it also draws the
    /// bound lines, and it calls CalculateScreenToWorld, which rewrites the same world-unit fields
    /// FixedUpdate reads.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(transform.position + new Vector3(horInsideBound, 0, 0), 0.5f);

        if (debugHorBounds || debugVerBounds)
        {
            //16:9 can alter to depend on the aspect ratio
            CalculateScreenToWorld();
            
            //Up and down calibration extensions
            Vector3 up = Camera.main.transform.position + new Vector3(0, Camera.main.orthographicSize, 10);
            // Orthographic size is half the view height, so up and down sit at the top and bottom
            // edges of the view, pushed 10 along z.
            Vector3 down = Camera.main.transform.position + new Vector3(0, -Camera.main.orthographicSize, 10);

            //horLeftRight calibration extensions
            Vector3 horLeft = Camera.main.transform.position + new Vector3(Camera.main.orthographicSize * Screen.width / Screen.height / 2, 0, 10);
            // orthographicSize * width / height is half the view width, so halving it again places
            // these points a quarter of the view width either side of center. The vertical-bound
            // lines span between them.
            Vector3 horRight = Camera.main.transform.position + new Vector3(-Camera.main.orthographicSize * Screen.width / Screen.height / 2, 0, 10);

            //Horizontal bounds
            if (debugHorBounds)
            {
                Gizmos.color = debugInnerColor2;
                Gizmos.DrawLine(up + new Vector3(-horInsideBound, 0, 0), down + new Vector3(-horInsideBound, 0, 0));

                Gizmos.color = debugInnerColor1;
                Gizmos.DrawLine(up + new Vector3(horInsideBound, 0, 0), down + new Vector3(horInsideBound, 0, 0));
                
                Gizmos.color = debugPushBackHorColor;
                Gizmos.DrawLine(up + new Vector3(horPushbackBound, 0, 0), down + new Vector3(horPushbackBound, 0, 0));

                Gizmos.color = debugOuterColor2 * 0.75f;
                Gizmos.DrawLine(up + new Vector3(horOutsideBound, 0, 0), down + new Vector3(horOutsideBound, 0, 0));

                Gizmos.color = debugOuterColor1 * 0.75f;
                Gizmos.DrawLine(up + new Vector3(-horOutsideBound, 0, 0), down + new Vector3(-horOutsideBound, 0, 0));

                Gizmos.color = debugPushBackHorColor;
                Gizmos.DrawLine(up + new Vector3(-horPushbackBound, 0, 0), down + new Vector3(-horPushbackBound, 0, 0));
            }

            //LeftRight vertical bounds
            if(debugVerBounds)
            {
                Gizmos.color = debugInnerColor2;
                Gizmos.DrawLine(horLeft + new Vector3(0, -verInsideBound + verInsideOffset, 0), horRight + new Vector3(0, -verInsideBound + verInsideOffset, 0));

                Gizmos.color = debugInnerColor1;
                Gizmos.DrawLine(horLeft + new Vector3(0, verInsideBound + verInsideOffset, 0), horRight + new Vector3(0, verInsideBound + verInsideOffset, 0));

                Gizmos.color = debugOuterColor2 * 0.75f;
                Gizmos.DrawLine(horLeft + new Vector3(0, verOutsideBound + verOutsideOffset, 0), horRight + new Vector3(0, verOutsideBound + verOutsideOffset, 0));

                Gizmos.color = debugOuterColor1 * 0.75f;
                Gizmos.DrawLine(horLeft + new Vector3(0, -verOutsideBound + verOutsideOffset, 0), horRight + new Vector3(0, -verOutsideBound + verOutsideOffset, 0));
            }
        }
    }

    /// <summary>
    /// Advances one tick of the following rules for a room without moving the real camera. Bounds
    /// come from the room's orthographic size, and the state, steps and predicted position live on
    /// the room's own fields. Repeated calls move cameraFuturePosition, which the Transitioning
    /// branch eases toward; a null room is ignored.
    /// </summary>
    public void CameraSimulation(Room simulationRoom)
    {
        if(simulationRoom == null)
        {
            return;
        }
        float outsideBoundTemp = 0;
        float horDistance = 0;
        float insideBoundTemp = 0;

        float horInsideBound = cameraHorInsideBound * simulationRoom.cameraOrthoSize * 16.0f / 9.0f;
        float horOutsideBound = cameraHorOutsideBound * simulationRoom.cameraOrthoSize * 16.0f / 9.0f;
        float horPushbackBound = cameraHorPushbackBound * simulationRoom.cameraOrthoSize * 16.0f / 9.0f;

        float verInsideBound = cameraVerInsideBound * simulationRoom.cameraOrthoSize;
        float verInsideOffset = cameraVerInsideOffset * simulationRoom.cameraOrthoSize;
        float verOutsideBound = cameraVerOutsideBound * simulationRoom.cameraOrthoSize;
        float verOutsideOffset = cameraVerOutsideOffset * simulationRoom.cameraOrthoSize;

        switch (simulationRoom.roomHorState)
        {
            case CameraHorState.MovingLeft:
                {
                    horDistance = (player.transform.position.x - (simulationRoom.cameraFuturePosition.x + horInsideBound));
                    simulationRoom.horizontalMove = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * speedPerDeltaHor;
                    if(polynomialFactorHorizontal % 2 == 0)
                    {
                        simulationRoom.horizontalMove = -simulationRoom.horizontalMove;
                    }

                    if (simulationRoom.horizontalMove < (horDistance * 0.5f))
                    {
                        simulationRoom.horizontalMove = horDistance * 0.5f;
                    }

                    if (player.transform.position.x > simulationRoom.cameraFuturePosition.x + horInsideBound)
                    {
                        if (player.transform.position.x > simulationRoom.cameraFuturePosition.x + horPushbackBound && !currentRoom.cameraStuckRight)
                        {
                            simulationRoom.roomHorState = CameraHorState.PushBackRight;
                        }
                    }
                    break;
                }
            case CameraHorState.MovingRight:
                {
                    horDistance = (player.transform.position.x - (simulationRoom.cameraFuturePosition.x - horInsideBound));
                    simulationRoom.horizontalMove = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * speedPerDeltaHor;
                    if (simulationRoom.horizontalMove > (horDistance * 0.5f))
                    {
                        simulationRoom.horizontalMove = horDistance * 0.5f;
                    }

                    if (player.transform.position.x < simulationRoom.cameraFuturePosition.x - horInsideBound)
                    {
                        if (player.transform.position.x < simulationRoom.cameraFuturePosition.x - horPushbackBound && !currentRoom.cameraStuckLeft)
                        {
                            simulationRoom.roomHorState = CameraHorState.PushBackLeft;
                        }
                    }
                    break;
                }
            case CameraHorState.PushBackLeft:
                {
                    horDistance = (player.transform.position.x - (simulationRoom.cameraFuturePosition.x - horPushbackBound));
                    simulationRoom.horizontalMove = 0;
                    if (horDistance < 0 && !simulationRoom.cameraStuckLeft)
                    {
                        // Reads lastComputatedPlayerVelocity, which only FixedUpdate refreshes, so
                        // the prediction uses the real player's last horizontal speed.
                        simulationRoom.horizontalMove = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * Mathf.Abs(lastComputatedPlayerVelocity.x) * pushBackCaughtUpFactor;
                        if (polynomialFactorHorizontal % 2 == 0)
                        {
                            simulationRoom.horizontalMove = -simulationRoom.horizontalMove;
                        }
                    }

                    if (player.transform.position.x < simulationRoom.cameraFuturePosition.x - horOutsideBound && !simulationRoom.cameraStuckLeft)
                    {
                        simulationRoom.roomHorState = CameraHorState.SwitchLeft;
                    }
                    if (player.transform.position.x > simulationRoom.cameraFuturePosition.x - horInsideBound)
                    {
                        simulationRoom.roomHorState = CameraHorState.MovingRight;
                    }
                    break;
                }
            case CameraHorState.PushBackRight:
                {
                    // This distance is measured from the room's predicted position.
                    horDistance = (player.transform.position.x - (simulationRoom.cameraFuturePosition.x + horPushbackBound));
                    simulationRoom.horizontalMove = 0;
                    if (horDistance > 0 && !simulationRoom.cameraStuckRight)
                    {
                        simulationRoom.horizontalMove = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * Mathf.Abs(lastComputatedPlayerVelocity.x) * pushBackCaughtUpFactor;
                    }

                    if (player.transform.position.x > simulationRoom.cameraFuturePosition.x + horOutsideBound && !simulationRoom.cameraStuckRight)
                    {
                        simulationRoom.roomHorState = CameraHorState.SwitchRight;
                    }
                    if (player.transform.position.x < simulationRoom.cameraFuturePosition.x + horInsideBound)
                    {
                        simulationRoom.roomHorState = CameraHorState.MovingLeft;
                    }
                    break;
                }
            case CameraHorState.SwitchLeft:
                {
                    // As in FixedUpdate, horDistance holds the target step here, but the ease-in
                    // cap is 0.55 of the target rather than 0.5.
                    horDistance = (player.transform.position.x - (simulationRoom.cameraFuturePosition.x + horInsideBound));
                    horDistance = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * speedPerDeltaHor;
                    if(polynomialFactorHorizontal % 2 == 0)
                    {
                        horDistance = -horDistance;
                    }

                    if (player.transform.position.x < simulationRoom.cameraFuturePosition.x - horInsideBound)
                    {
                        simulationRoom.horizontalMove += horDistance * 0.01f;
                    }
                    else
                    {
                        simulationRoom.horizontalMove -= (simulationRoom.horizontalMove - horDistance) * 0.1f;
                        if (simulationRoom.horizontalMove < (horDistance * 0.55f))
                        {
                            simulationRoom.horizontalMove = horDistance * 0.55f;
                        }
                    }

                    if (player.transform.position.x + Mathf.Abs(simulationRoom.horizontalMove) > simulationRoom.cameraFuturePosition.x + horInsideBound * 0.5f)
                    {
                        simulationRoom.roomHorState = CameraHorState.MovingLeft;
                    }
                    break;
                }
            case CameraHorState.SwitchRight:
                {
                    horDistance = (player.transform.position.x - (simulationRoom.cameraFuturePosition.x - horInsideBound));
                    horDistance = Mathf.Pow(horDistance, polynomialFactorHorizontal) * Time.fixedDeltaTime * speedPerDeltaHor;
                    if (player.transform.position.x > simulationRoom.cameraFuturePosition.x + horInsideBound)
                    {
                        simulationRoom.horizontalMove += horDistance * 0.01f;
                    }
                    else
                    {
                        simulationRoom.horizontalMove -= (simulationRoom.horizontalMove - horDistance) * 0.1f;
                        if (simulationRoom.horizontalMove > (horDistance * 0.55f))
                        {
                            simulationRoom.horizontalMove = horDistance * 0.55f;
                        }
                    }

                    if (player.transform.position.x - Mathf.Abs(simulationRoom.horizontalMove) < simulationRoom.cameraFuturePosition.x - horInsideBound * 0.5f)
                    {
                        simulationRoom.roomHorState = CameraHorState.MovingRight;
                    }
                    break;
                }
        }

        switch (simulationRoom.roomVerState)
        {
            case CameraVerState.MovingDown:
                {
                    insideBoundTemp = simulationRoom.cameraStuckDown ? 0 : verInsideBound;
                    outsideBoundTemp = ((player.transform.position.y - ((simulationRoom.cameraFuturePosition.y - insideBoundTemp) - verInsideOffset)));
                    if (outsideBoundTemp < 0)
                    {
                        simulationRoom.verticalMove = Mathf.Pow(outsideBoundTemp, polynomialFactorVertical) * Time.fixedDeltaTime * speedPerDeltaVer;
                    }
                    else
                    {
                        simulationRoom.verticalMove = 0;
                    }

                    if(polynomialFactorVertical % 2 == 0)
                    {
                        simulationRoom.verticalMove = -simulationRoom.verticalMove;
                    }

                    horDistance = (player.transform.position.y - simulationRoom.cameraFuturePosition.y - verOutsideBound - verInsideOffset);
                    if (horDistance > 0)
                    {
                        simulationRoom.roomVerState = CameraVerState.SwitchUp;
                        simulationRoom.verticalMove = 0;
                    }
                    break;
                }
            case CameraVerState.MovingUp:
                {
                    simulationRoom.verticalMove = 0;
                    insideBoundTemp = simulationRoom.cameraStuckUp ? 0 : verInsideBound;
                    outsideBoundTemp = ((player.transform.position.y - ((simulationRoom.cameraFuturePosition.y + insideBoundTemp) + verInsideOffset)));
                    if (outsideBoundTemp > 0)
                    {
                        simulationRoom.verticalMove = Mathf.Pow(outsideBoundTemp, polynomialFactorVertical) * Time.fixedDeltaTime * speedPerDeltaVer;
                    }

                    horDistance = (player.transform.position.y - simulationRoom.cameraFuturePosition.y + verOutsideBound + verInsideOffset);
                    if (horDistance < 0)
                    {
                        simulationRoom.roomVerState = CameraVerState.SwitchDown;
                        simulationRoom.verticalMove = 0;
                    }
                    break;
                }
            case CameraVerState.SwitchDown:
                {
                    outsideBoundTemp = ((player.transform.position.y - ((simulationRoom.cameraFuturePosition.y - verInsideBound) - verInsideOffset)));
                    simulationRoom.verticalMove = Mathf.Pow(outsideBoundTemp, polynomialFactorVertical) * Time.fixedDeltaTime * speedPerDeltaVer;

                    if(polynomialFactorVertical % 2 == 0)
                    {
                        simulationRoom.verticalMove = -simulationRoom.verticalMove;
                    }

                    if (simulationRoom.verticalMove > speedPerDeltaVer * Time.fixedDeltaTime)
                    {
                        if (simulationRoom.cameraStuckDown)
                        {
                            simulationRoom.roomVerState = CameraVerState.MovingUp;
                        }
                    }
                    else
                    {
                        simulationRoom.roomVerState = CameraVerState.MovingDown;
                    }
                    break;
                }
            case CameraVerState.SwitchUp:
                {
                    outsideBoundTemp = ((player.transform.position.y - ((simulationRoom.cameraFuturePosition.y + verInsideBound) + verInsideOffset)));
                    simulationRoom.verticalMove = Mathf.Pow(outsideBoundTemp, polynomialFactorVertical) * Time.fixedDeltaTime * speedPerDeltaVer;
                    // A step over the threshold sends a room stuck up to MovingDown, and any
                    // smaller step goes to MovingUp.
                    if (simulationRoom.verticalMove > speedPerDeltaVer * Time.fixedDeltaTime)
                    {
                        if (simulationRoom.cameraStuckUp)
                        {
                            simulationRoom.roomVerState = CameraVerState.MovingDown;
                        }
                    }
                    else
                    {
                        simulationRoom.roomVerState = CameraVerState.MovingUp;
                    }
                    break;
                }
        }

        Vector3 distance = new Vector3(simulationRoom.horizontalMove, simulationRoom.verticalMove, 0);
        // For the current room the predicted position is stored without passing through FitPoint.
        // Any other room has its prediction fitted on every call.
        simulationRoom.cameraFuturePosition += distance;
        if(currentRoom != simulationRoom)
            simulationRoom.cameraFuturePosition = simulationRoom.FitPoint(simulationRoom.cameraFuturePosition, null, true);
    }

	/// <summary>
	/// The bound checks read this component's transform while every write goes to Camera.main, so
	/// the two describe the same camera only when this component sits on the main camera.
	/// </summary>
	private void SetCameraPos(Vector3 newPos)
	{
		Camera.main.transform.position = newPos;
	}

    float prevDist = 1000;

    /// <summary>
    /// Selects the FixedUpdate branch: easing toward a room, or following inside one.
    /// </summary>
    public enum CameraBehaviour
    {
        Transitioning,
        InsideARoom
    }

    /// <summary>
    /// Moving follows with the player trailing the center. PushBack chases a player who reversed
    /// past the pushback line, at the player's own speed. Switch eases the step over to the
    /// opposite direction before Moving resumes.
    /// </summary>
    public enum CameraHorState
    {
        None,
        MovingLeft,
        MovingRight,
        SwitchLeft,
        SwitchRight,
        PushBackLeft,
        PushBackRight
    }

    public enum CameraVerState
    {
        None,
        MovingDown,
        MovingUp,
        IdleDown,
        IdleUp,
        SwitchDown,
        SwitchUp
    }
}
