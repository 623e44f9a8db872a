/*
 * Carries a set of Movable objects along a chain of waypoints on a shared clock. FixedUpdate
 * advances the time, and each object turns it into a path fraction using its own offset plus
 * baseOffset. GetLocalProgress maps that fraction to a segment number, where even means moving
 * from waypoint k to k+1 and odd means waiting at k+1. CalculateMovement and CalculateRotation
 * turn the segment into a pose. Switches drive the clock through SetTarTime, Stop and Move, and
 * Reset restores the starting state.
 */
using UnityEngine;

public class MovementSystem : MonoBehaviour
{
    public EffectTrigger effectTrigger;
    public Movable[] moveObjects;
    public Movement[] movements;
    public bool teleportBackAtTheEnd;
    public bool runOnce;
    public bool reverseWhenStopped;
    public bool resetOnRespawn;
    [Range(0f, 1f)]
    public float baseOffset;
    public bool matchRotation;
    public float timeMultiplier = 1f;
    public bool stopped;
    /// <summary>
    /// Full loop length in seconds, summed by CalculatePath in Start; every progress fraction
    /// divides by it.
    /// </summary>
    private float travelTime;
    public bool freeze;
    private bool finished;

    /// <summary>
    /// Segment number from the last CheckEffect call, so effects play only on a change; -1 makes
    /// the first call always differ.
    /// </summary>
    private int lastMove = -1;
    private float time;
    private bool useTarTime;
    /// <summary>
    /// Time the clock heads for while useTarTime is set by SetTarTime.
    /// </summary>
    private float tarTime;
    private bool initStopped;
    /// <summary>
    /// Switch that last drove this system; Reset turns it off.
    /// </summary>
    private Switch lastSwitch;

    // Start is called before the first frame update
    private void Start()
    {
        if (effectTrigger == null)
            effectTrigger = GetComponent<EffectTrigger>();

        CalculatePath();

        //Set default animation if none is defined (no keyframes)
        for (int i = 0; i < movements.Length; i++)
        {
            // A curve with no keys falls back to a linear ease from 0 to 1.
            if (movements[i].curve.keys.Length == 0)
                movements[i].curve = AnimationCurve.Linear(0, 0, 1, 1);
        }

        initStopped = stopped;

        // Unless reverseWhenStopped is set, FixedUpdate does no movement while stopped, so the
        // objects are placed at their time-zero pose here.
        if (stopped)
            for (int i = 0; i < moveObjects.Length; i++)
            {
                float progress = ((moveObjects[i].GetOffset(time % travelTime / travelTime) + baseOffset) % 1f);
                int currMove = GetLocalProgress(progress, out progress);
                moveObjects[i].transform.position = CalculateMovement(currMove, progress);

                if (matchRotation)
                {
                    moveObjects[i].transform.eulerAngles = new Vector3(0, 0, CalculateRotation(currMove, progress));
                }
            }
    }

    void FixedUpdate()
    {
        // reverseWhenStopped keeps the clock running while stopped, but backward.
        if (!stopped || reverseWhenStopped)
            if (moveObjects.Length > 0 && movements.Length > 0 && !freeze)
            {
                float deltaTime = ((Time.deltaTime * timeMultiplier) * ((stopped && reverseWhenStopped)? -1 : 1));
                float lastTime = time;
                if (useTarTime)
                {
                    // A NaN clock is reset to 0 before MoveTowards.
                    if (float.IsNaN(time))
                        time = 0;

                    // Approaches the target at normal speed from either side and stops there
                    // without overshooting.
                    time = Mathf.MoveTowards(time, tarTime, Mathf.Abs(deltaTime));
                }

                else
                    time += deltaTime;

                //Clamp to just under end
                if (runOnce)
                    time = Mathf.Clamp(time, 0, travelTime - .01f);

                //Wrap around if negative
                if (time < 0)
                    time = travelTime + time;

                // For runOnce the time was clamped just below travelTime, so the modulo never
                // wraps it to the start. A negative time was folded back once; for example, -0.5
                // with travelTime 10 becomes 9.5.
                for (int i = 0; i < moveObjects.Length; i++)
                {
                    float progress = ((moveObjects[i].GetOffset(time % travelTime / travelTime) + baseOffset) % 1f);

                    //Teleport back
                    if (teleportBackAtTheEnd)
                    {
                        //Check time to see if it teleported
                        float prevTime = ((moveObjects[i].GetOffset(lastTime % travelTime / travelTime) + baseOffset) % 1f);
                        // A fraction smaller than last frame's means the clock wrapped past the
                        // end, so the object is told it jumped back.
                        if (prevTime > progress)
                        {
                            moveObjects[i].OnTeleport();
                        }

                    }

                    // progress is reused as the out value and now holds the 0 to 1 fraction within
                    // the current segment.
                    int currMove = GetLocalProgress(progress, out progress);
                    CheckEffect(currMove);

                    moveObjects[i].transform.position = CalculateMovement(currMove, progress);

                    if (matchRotation)
                    {
                        moveObjects[i].transform.eulerAngles = new Vector3(0, 0, CalculateRotation(currMove, progress));
                    }
                }
            }
    }

    private void Update()
    {
        if (resetOnRespawn && CheckpointManager.CheckRespawned())
        {
            Debug.Log("Reset " + gameObject.name);
            Reset();
        }
    }

    //Movement interpolate
    private Vector2 CalculateMovement(int currMove, float currProg)
    {
        //if move
        if (Tools.Even(currMove))
        {
            // Even segment 2k lerps from waypoint k toward k+1, wrapping to waypoint 0 after the
            // last, eased by waypoint k's curve.
            currMove = (currMove / 2) % movements.Length;
            return Vector2.Lerp((Vector2)movements[currMove].waypoint.position, (Vector2)movements[(currMove + 1) % movements.Length].waypoint.position, movements[currMove].curve.Evaluate(currProg));
        }

        else
        {
            // Odd segment 2k+1 holds at waypoint k+1, the one just reached; for example, segment 3
            // holds at waypoint 2.
            currMove = ((currMove + 1) / 2) % movements.Length;
            return (Vector2)movements[currMove].waypoint.position;
        }
    }

    //Rotation Lerp
    private float CalculateRotation(int currMove, float currProg)
    {
        if (Tools.Even(currMove))
        {
            currMove = (currMove / 2) % movements.Length;
            // Rotation follows the same segment rules, blending the waypoints' up vectors and
            // measuring the angle against world up.
            return Tools.Angle(Vector2.Lerp(movements[currMove].waypoint.up, movements[(currMove + 1) % movements.Length].waypoint.up, movements[currMove].curve.Evaluate(currProg)), Vector2.up);
        }

        else
        {
            currMove = ((currMove + 1) / 2) % movements.Length;
            return Tools.Angle(movements[currMove].waypoint.up, Vector2.up);
        }
    }

    //Figures out what movement piece the time is
    private int GetLocalProgress(float progress, out float localProgress)
    {
        // Example: move times 2 and 1, wait times 1 and 0, travelTime 4. A progress of 0.6 gives
        // 2.4 seconds, which is past the first move (ends at 2) but inside its wait (ends at 3),
        // so the method returns 1 with a local progress of 0.4.
        float localTime = progress * travelTime;
        float prevTime = 0;
        localProgress = 0;

        for (int i = 0; i < movements.Length; i++)
        {
            //Check if in move
            prevTime += movements[i].time;
            // A move or wait of zero length never passes the strict less-than, so it is skipped
            // and never used as a divisor.
            if (localTime < prevTime)
            {
                prevTime -= movements[i].time;
                localTime -= prevTime;
                localProgress = localTime / movements[i].time;
                return i * 2;
            }

            //Check if in wait
            prevTime += movements[i].waitTime;
            if (localTime < prevTime)
            {
                prevTime -= movements[i].waitTime;
                localTime -= prevTime;
                localProgress = localTime / movements[i].waitTime;
                return i * 2 + 1;
            }
        }

        //Default
        return 0;
    }

    private void CalculatePath()
    {
        float rawDist = 0;
        for (int i = 0; i < movements.Length - 1; i++)
        {
            rawDist += Tools.QuickDist(movements[i].waypoint.position, movements[i + 1].waypoint.position);
            // travelTime is only added to here, so it must start at zero for the sum to be one
            // loop.
            travelTime += movements[i].time;
            travelTime += movements[i].waitTime;
        }

        // With teleportBackAtTheEnd the last waypoint's move and wait are left out, so the path
        // ends at that waypoint and objects jump back instead of travelling the closing leg.
        if (!teleportBackAtTheEnd)
        {
            rawDist += Tools.QuickDist(movements[movements.Length - 1].waypoint.position, movements[0].waypoint.position);
            travelTime += movements[movements.Length - 1].time;
            travelTime += movements[movements.Length - 1].waitTime;
        }
    }

    /// <summary>
    /// Can also be called from the inspector's context menu.
    /// </summary>
    [ContextMenu("Reset")]
    public void Reset()
    {
        time = 0;
        stopped = initStopped;

        for (int i = 0; i < moveObjects.Length; i++)
        {
            float progress = ((moveObjects[i].GetOffset(time % travelTime / travelTime) + baseOffset) % 1f);
            int currMove = GetLocalProgress(progress, out progress);
            CheckEffect(currMove);

            moveObjects[i].transform.position = CalculateMovement(currMove, progress);

            if (matchRotation)
            {
                moveObjects[i].transform.eulerAngles = new Vector3(0, 0, CalculateRotation(currMove, progress));
            }
        }

        if (lastSwitch != null)
        {
            // Turns off the switch that last drove the system, if it is still active.
            if (lastSwitch.GetActiveStatus())
                lastSwitch.TurnOff(true);
        }
    }

    public float CalculateTimeAtIndex(int index)
    {
        float returnVal = 0;
        // Sums the time to arrive at waypoint index: every earlier move plus the waits between
        // them, without the wait after arriving. Index 2 gives time0 + wait0 + time1, and index 0
        // gives 0.
        for (int i = 0; i < index; i++)
        {
            //Adds time from previous waypoints
            returnVal += movements[i].time;

            //If it's not the last point, it adds it's wait time.
            if (i != index - 1)
                returnVal += movements[i].waitTime;
        }

        return returnVal;
    }

    public void SetTarTime(float inTime, Switch newSwitch)
    {
        // When the target is 0 and the clock is nearer the end than the start, the target becomes
        // travelTime so the clock runs forward through the end. For example, travelTime 10 and
        // time 7 give a target of 10, which the modulo shows as the start pose.
        tarTime = inTime;
        time = time % travelTime;
        //Account for 0
        if (inTime == 0 && travelTime - time < time)
            tarTime += travelTime;

        useTarTime = true;
        stopped = false;
        lastSwitch = newSwitch;
    }

    public float GetCurrentTime()
    {
        return time;
    }

    public void Stop(Switch newSwitch)
    {
        stopped = true;
        // Clears any target, so a later Move resumes free running.
        useTarTime = false;
        lastSwitch = newSwitch;
    }

    public void Move(Switch newSwitch)
    {
        useTarTime = false;
        stopped = false;
        lastSwitch = newSwitch;
    }

    public bool HasFinished()
    {
        return finished;
    }

    public void LoadPlatformInfo(bool freeze)
    {
        // A frozen system skips all movement in FixedUpdate.
        this.freeze = freeze;
    }

    //Will check to play effects
    public void CheckEffect(int currMove)
    {
        //Must have effect trigger and new current piece
        if (effectTrigger != null && currMove != lastMove)
        {
            //Check if it is in a wait or move
            int currIndex = Mathf.FloorToInt((float)currMove / 2);
            // Even numbers are moves and play that movement's start effect; odd numbers are waits
            // and play its wait effect.
            if (currMove % 2 == 0)
            {
                if (movements[currIndex].startEffect != string.Empty)
                    effectTrigger.PlayEffect(movements[currIndex].startEffect);
            }

            //else if wait
            else
            {
                if (movements[currIndex].waitEffect != string.Empty)
                    effectTrigger.PlayEffect(movements[currIndex].waitEffect);
            }
        }

        // Updated even when there is no effect trigger.
        lastMove = currMove;
    }

    //Path visualizer
    private void OnDrawGizmos()
    {
        // Green lines join the waypoints, a blue line shows the closing leg unless the path
        // teleports back, and red cubes mark each waypoint.
        if (movements.Length > 1)
        {
            for (int i = 0; i < movements.Length - 1; i++)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(movements[i].waypoint.position, movements[i + 1].waypoint.position);

                Gizmos.color = Color.red;
                Gizmos.DrawCube(movements[i].waypoint.position, Vector3.one * .5f);

                if (matchRotation)
                {
                    Gizmos.DrawRay(movements[i].waypoint.position, movements[i].waypoint.up);
                }
            }

			if (!teleportBackAtTheEnd)
			{
				Gizmos.color = Color.blue;
				Gizmos.DrawLine(movements[movements.Length - 1].waypoint.position, movements[0].waypoint.position);
			}
			Gizmos.color = Color.red;
			Gizmos.DrawCube(movements[movements.Length - 1].waypoint.position, Vector3.one * .5f);

			if (matchRotation)
			{
				Gizmos.DrawRay(movements[movements.Length - 1].waypoint.position, movements[movements.Length - 1].waypoint.up);
			}
		}
    }
}
