/*
 * Turns player-one controller and keyboard state into Player commands each frame: a direction
 * vector for move and aim, attack indices for button presses and releases, and heal, dodge, jump,
 * drop, hook, grab and tether calls. All of that is skipped while paused, while MenuInput is
 * active or while a SetWait delay runs, and the direction vectors are then zeroed. Per-button hold
 * timers, updated after the release checks, decide whether a release sends the tap or the held
 * attack index. Pausing is static and immediate, while Unpause only arms a 0.2 second unscaled
 * delay that Update finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerInput : MonoBehaviour
{
    /// <summary>
    /// Set at once by Pause; cleared only by Update after the unpause delay.
    /// </summary>
    public static bool paused;
    public static PlayerInput instance;
    public static bool debugToggle = true;

    private Player player;

    public Vector2 currMove = Vector2.zero;
    public Vector2 currAim = Vector2.zero;

    /// <summary>
    /// Seconds GetMoveTap stays true after a direction is pressed from neutral.
    /// </summary>
    public float moveTapTime = 0.1f;

    /// <summary>
    /// Seconds a button must be down for its release to count as held.
    /// </summary>
    public float holdTime = 1f;
    private float moveTapTimer = 0f;

    private Vector2 lastMove = Vector2.zero;
    private static bool unpauseInput; //used to prevent pausing and unpausing on the same frame

    /// <summary>
    /// -1 means no unpause delay is running.
    /// </summary>
    private float unpauseStartTime = -1f;

    /// <summary>
    /// Indexed 0 X, 1 Y, 2 L, 3 R, the same indices that CheckHold and ResetHold take.
    /// </summary>
    private float[] holdTimers = new float[4];
    /// <summary>
    /// Blocks only the Y-press attack, index 1.
    /// </summary>
    private bool blockPunch = false;
    /// <summary>
    /// Counts down in scaled time; while it is positive, all gameplay input is ignored.
    /// </summary>
    private float waitTime = 0;

    void Awake()
    {
        player = GetComponent<Player>();
        // The last Awake wins; BlockButtonInput works through this reference.
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (InputParser.LStickDown(1) || Input.GetKeyDown(KeyCode.Minus)) {
            debugToggle = !debugToggle;
        }
        //check for unpausing input
        if (unpauseInput) {
            //start the unpausing delay
            if (unpauseStartTime == -1) {
                // Unscaled time keeps the delay running whatever Time.timeScale is.
                unpauseStartTime = Time.unscaledTime;
            }

            //check if the unpausing delay is over
            if (Time.unscaledTime - unpauseStartTime >= .2f) {
                paused = false;
                unpauseStartTime = -1;
                unpauseInput = false;
            }
        }

        if (waitTime > 0)
        {
            waitTime -= Time.deltaTime;
        }
        
        InputParser.UpdateStates();

        if (!paused && !MenuInput.instance.active && waitTime <= 0)
        {
            if (moveTapTimer > 0)
            {
                // Unscaled, so the tap window has the same length at any time scale.
                moveTapTimer -= Time.unscaledDeltaTime;
            }

            // Move and aim are built from the same four direction buttons, so they are always
            // equal, and opposing presses on one axis cancel out.
            currMove = Vector2.right * (Tools.BoolToInt(InputParser.Right(1)) - Tools.BoolToInt(InputParser.Left(1))) +
                                 Vector2.up * (Tools.BoolToInt(InputParser.Up(1)) - Tools.BoolToInt(InputParser.Down(1)));

            currAim = Vector2.right * (Tools.BoolToInt(InputParser.Right(1)) - Tools.BoolToInt(InputParser.Left(1))) +
                                  Vector2.up * (Tools.BoolToInt(InputParser.Up(1)) - Tools.BoolToInt(InputParser.Down(1)));

            CheckMoveTap();

            player.CheckHeal(InputParser.A(1));

            if (InputParser.YDown(1) && !blockPunch)
            {
                // Presses map Y to 1, X to 0, L to 2 and R to 3, each passing the left stick's
                // analog value.
                player.CheckAttack(1,InputParser.LAnalog(1));
            }

            if (InputParser.XDown(1))
            {
                player.CheckAttack(0,InputParser.LAnalog(1));
            }

            if (InputParser.LDown(1))
            {
                player.CheckAttack(2,InputParser.LAnalog(1));
            }

            if (InputParser.RDown(1))
            {
                player.CheckAttack(3,InputParser.LAnalog(1));
            }

            //check for move prep up/held versions
            if (!CheckHold(1) && InputParser.YUp(1))
            {
                // Releases before holdTime send the tap indices Y 5, X 4, L 6 and R 7. Hold timers
                // are only updated at the end of Update, so these checks read time accumulated up
                // to the previous frame.
                player.CheckAttack(5,InputParser.LAnalog(1));
            }

            if (!CheckHold(0) && InputParser.XUp(1))
            {
                player.CheckAttack(4,InputParser.LAnalog(1));
            }

            if (!CheckHold(2) && InputParser.LUp(1))
            {
                player.CheckAttack(6,InputParser.LAnalog(1));
            }

            if (!CheckHold(3) && InputParser.RUp(1))
            {
                player.CheckAttack(7,InputParser.LAnalog(1));
            }

            // Only Y and X have held-release attacks, 9 and 8; a long L or R hold sends nothing on
            // release.
            if (CheckHold(1) && InputParser.YUp(1))
            {
                player.CheckAttack(9,InputParser.LAnalog(1));
            }

            if (CheckHold(0) && InputParser.XUp(1))
            {
                player.CheckAttack(8, InputParser.LAnalog(1));
            }

            // When the player is not stunned or hitstopped, an LB press also reaches
            // CheckTether(true) below, so both run in the same frame.
            if (InputParser.LBDown(1))
            {
                player.StartDodge();
            }
            
            //normal hook only during aiming, can also throw items
            if (player.CheckActState(Player.ActionState.Aiming)) {
                //release tether point
                if (InputParser.RBUp(1) && !player.GetCursor().isTether) {
                    if (!player.GetIsGrabbing()) {
                        player.Hook(false);
                    } else {
                        player.SetThrowTimer(0);
                    }
                }

                if (player.GetCursor().isTether) {
                    //set the tether point
                    if (InputParser.RBDown(1)) {
                        player.GetCursor().LockTether();
                    }

                    //clear the tether point
                    if (InputParser.BDown(1)) {
                        player.GetCursor().ClearTethers();
                    }

                    //confirm tether
                    if (InputParser.LBUp(1)) {
                        player.CheckTether(false);
                    }
                }
            }

            //check for non-aiming inputs only if the player isn't currently stunned or hitstopped
            if (!player.GetHitStop() && !player.GetStunned()) {
                // A down press with no horizontal input drops through, so a diagonal down still
                // jumps, and while climbing B always jumps.
                if (InputParser.BDown(1))
                {
                    //dropdown is prioritized
                    if (InputParser.Down(1) && currMove.x == 0 && !player.CheckActState(Player.ActionState.Climbing))
                    {
                        player.DropDown();
                    } else
                {
                    player.Jump();
                }
                }

                // Hook(true) fires on press here and Hook(false) on release while aiming; when
                // grabbing, the press calls Grab and the aiming release zeroes the throw timer
                // instead.
                if (InputParser.RBDown(1))
                {
                    if (!player.GetIsGrabbing()) {
                        player.Hook(true);
                    } else {
                        player.Grab(false);
                    }
                }

                if (InputParser.LBDown(1)) {
                    player.CheckTether(true);
                }
            } 

            // Runs after the release checks so a release frame still sees its accumulated time,
            // then zeroes that button's timer; timers are not updated on blocked frames.
            UpdateHoldTime();
        }
        //clear values anyway to avoid soft locks
        else
        {
            currMove = Vector2.zero;
            currAim = Vector2.zero;
        }
    }

    /// <summary>
    /// Only a move from neutral to a direction opens the tap window; switching between directions
    /// keeps the timer running, and returning to neutral closes it. Example: neutral, then right,
    /// then right-up opens one window that right-up keeps running.
    /// </summary>
    void CheckMoveTap()
    {
        if (DirToCardinal(currMove) != lastMove)
        {
            if (DirToCardinal(currMove) != Vector2.zero && lastMove == Vector2.zero)
            {
                moveTapTimer = moveTapTime;
            }
            else if (DirToCardinal(currMove) == Vector2.zero)
            {
                moveTapTimer = 0;
            }

            lastMove = DirToCardinal(currMove);
        }
    }

    public bool GetMoveTap(Vector2 dir = new Vector2())
    {
        // The default zero vector accepts any direction; otherwise dir's per-axis Tools.Sign must
        // equal the last cardinal move.
        return moveTapTimer > 0 && (dir == new Vector2() || DirToCardinal(dir) == lastMove);
    }

    public void UpdateHoldTime()
    {
        holdTimers[0] = InputParser.X(1) ? holdTimers[0] + Time.deltaTime : 0;
        holdTimers[1] = InputParser.Y(1) ? holdTimers[1] + Time.deltaTime : 0;
        holdTimers[2] = InputParser.L(1) ? holdTimers[2] + Time.deltaTime : 0;
        holdTimers[3] = InputParser.R(1) ? holdTimers[3] + Time.deltaTime : 0;
    }

    public bool CheckHold(int button)
    {
        // Button must be 0 to 3; any other index throws.
        return holdTimers[button] >= holdTime;
    }

    public bool GetJumpHold()
    {
        return InputParser.B(1);
    }

    public Vector2 DirToCardinal(Vector2 dir)
    {
        return new Vector2(Tools.Sign(dir.x),Tools.Sign(dir.y));
    }

    public void ResetHold(int hold)
    {
        // A zeroed timer makes the next release count as a tap unless the button is held long
        // enough again.
        holdTimers[hold] = 0;
    }

    public void SetWait(float time)
    {
        // Replaces any remaining wait rather than adding to it.
        waitTime = time;
    }

    public static void Pause()
    {
        // Pausing also cancels an armed unpause.
        paused = true;
        unpauseInput = false;
    }

    public static void Unpause()
    {
        // Unpausing only arms the delay; Update clears paused 0.2 seconds later.
        if (paused)
        {
            unpauseInput = true;
        }
    }

    public static void BlockButtonInput(bool blockInput) {
        // Does nothing before any PlayerInput has run Awake.
        if (instance == null) {
            return;
        }

        instance.blockPunch = blockInput;
    }


}
