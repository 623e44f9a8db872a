/*
 * Translates fixed controller-style names (A, B, X, Y, L, R, LB, RB, Plus and four directions)
 * into queries against CustomInput actions, always for slot 0. The first UpdateStates call runs
 * CustomInput.Init. Directions compare one axis to a threshold, and LAnalog combines four axes
 * into a vector of at most unit length. Each button has held, Down and Up variants. The Any
 * methods repeat a query over controller indices, and MousePos turns the mouse position into world
 * space.
 */
using UnityEngine;
using nn.hid;

public static class InputParser
{
	/// <summary>
	/// Guards Initialize so CustomInput.Init runs from here only once, on the first UpdateStates
	/// call; queries made before that call reach CustomInput without Init having run from this
	/// class.
	/// </summary>
	private static bool initialized = false;
	private const int maxPlayers = 1;
	/// <summary>
	/// Bound for the Any loops: indices 0 through 8, so nine calls at most.
	/// </summary>
	private const int maxControllers = 9;
	/// <summary>
	/// Inclusive cutoff for the digital directions: an axis reading of exactly 0.5 counts as
	/// pressed, while 0.49 does not.
	/// </summary>
	private static float axisThreshold = 0.5f;
	/// <summary>
	/// Frame number of the most recent UpdateStates call; a repeat call in the same frame leaves it
	/// unchanged.
	/// </summary>
	private static int lastChecked = 0;
	/// <summary>
	/// Shared buffer that LAnalog overwrites on each call; since Vector2 is a struct, callers
	/// receive a copy and keep their value after later calls.
	/// </summary>
	private static Vector2 rawAnalog = Vector2.zero;
	public static bool joyconDocked = false;

	public enum ButtonType { Main = 1 }
	
	/// <summary>
	/// Sets the flag only after Init returns, so if Init throws, the next UpdateStates call tries
	/// again.
	/// </summary>
	private static void Initialize()
	{
        CustomInput.Init();
        initialized = true;
	}

	/// <summary>
	/// Initializes lazily on the first call, then stores Time.frameCount; the comparison makes a
	/// second call in the same frame change nothing.
	/// </summary>
	public static void UpdateStates() {
		if (!initialized) Initialize();
		if(Time.frameCount != lastChecked) {
			lastChecked = Time.frameCount;
		}
	}

	private static void UpdateControllerState(int controllerNum, nn.hid.NpadId npadId) {
	}

	public static void ControllerApplet() {
	}

	/// <summary>
	/// pNum is ignored; the vector is built from the Up, Down, Left and Right axes of slot 0.
	/// </summary>
	public static Vector2 LAnalog(int pNum = 1) {
		// Each axis is clamped to 0..1 before subtracting, so x runs from -1 (left only) to 1
		// (right only); right 0.8 with left 0.3 gives 0.5, and both fully held cancel to 0.
		rawAnalog.x = Mathf.Clamp01(CustomInput.GetAxis(0, CustomInput.InputIndex.Right, false, false)) - Mathf.Clamp01(CustomInput.GetAxis(0, CustomInput.InputIndex.Left, false, false));
		rawAnalog.y = Mathf.Clamp01(CustomInput.GetAxis(0, CustomInput.InputIndex.Up, false, false)) - Mathf.Clamp01(CustomInput.GetAxis(0, CustomInput.InputIndex.Down, false, false));
		// Caps the length at 1 without changing direction: (1, 1) has length about 1.414 and
		// becomes about (0.707, 0.707), while (0.3, 0.4) has length 0.5 and stays as it is; a zero
		// vector stays zero.
		rawAnalog = rawAnalog.normalized * Mathf.Min(rawAnalog.magnitude, 1);
		return rawAnalog;
	}

	public static Vector2 RAnalog(int pNum = 1) {
		return Vector2.zero;
	}

	/// <summary>
	/// The lookup ignores pNum and useDPad and reads slot 0; the result is true once the Left axis
	/// reaches axisThreshold, and the other three directions work the same way.
	/// </summary>
	public static bool Left(int pNum = 1, bool useDPad = false) {
		return CustomInput.GetAxis(0, CustomInput.InputIndex.Left, false, false) >= axisThreshold;
	}

	public static bool Right(int pNum = 1, bool useDPad = false) {
		return CustomInput.GetAxis(0, CustomInput.InputIndex.Right, false, false) >= axisThreshold;
	}

	public static bool Down(int pNum = 1, bool useDPad = false) {
		return CustomInput.GetAxis(0, CustomInput.InputIndex.Down, false, false) >= axisThreshold;
	}

	public static bool Up(int pNum = 1, bool useDPad = false) {
		return CustomInput.GetAxis(0, CustomInput.InputIndex.Up, false, false) >= axisThreshold;
	}

	public static bool AimLeft(int pNum = 1) {
		return false;
	}

	public static bool AimRight(int pNum = 1) {
		return false;
	}

	public static bool AimDown(int pNum = 1) {
		return false;
	}

	public static bool AimUp(int pNum = 1) {
		return false;
	}

	/// <summary>
	/// Button letters map onto CustomInput actions: A reads Heal, B Jump, Y LightAtk, X HeavyAtk,
	/// Plus Start, L Burst, R Fireball, LB Dodge and RB Hook.
	/// </summary>
	public static bool A(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.Heal, false, false);
	}
	
	/// <summary>
	/// The Down and Up variants of each button pass the same action to CustomInput.GetDown and
	/// CustomInput.GetUp instead of Get, so changing a mapping means editing all three methods
	/// together.
	/// </summary>
	public static bool ADown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.Heal, false, false);
	}
	
	public static bool AUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.Heal, false, false);
	}

	public static bool B(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.Jump, false, false);
	}

	public static bool BDown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.Jump, false, false);
	}

	public static bool BUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.Jump, false, false);
	}

	public static bool Y(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.LightAtk, false, false);
	}

	public static bool YDown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.LightAtk, false, false);
	}

	public static bool YUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.LightAtk, false, false);
	}

	public static bool X(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.HeavyAtk, false, false);
	}

	public static bool XDown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.HeavyAtk, false, false);
	}

	public static bool XUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.HeavyAtk, false, false);
	}

	public static bool Plus(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.Start, false, false);
	}

	public static bool PlusDown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.Start, false, false);
	}

	public static bool PlusUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.Start, false, false);
	}

	public static bool Minus(int pNum = 1) {
		return false;
	}

	public static bool MinusDown(int pNum = 1) {
		return false;
	}

	public static bool MinusUp(int pNum = 1) {
		return false;
	}

	public static bool L(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.Burst, false, false);
	}

	public static bool LDown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.Burst, false, false);
	}

	public static bool LUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.Burst, false, false);
	}

	public static bool R(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.Fireball, false, false);
	}

	public static bool RDown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.Fireball, false, false);
	}

	public static bool RUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.Fireball, false, false);
	}

	public static bool LB(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.Dodge, false, false);
	}

	public static bool LBDown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.Dodge, false, false);
	}

	public static bool LBUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.Dodge, false, false);
	}

	public static bool RB(int pNum = 1) {
		return CustomInput.Get(0, CustomInput.InputIndex.Hook, false, false);
	}

	public static bool RBDown(int pNum = 1) {
		return CustomInput.GetDown(0, CustomInput.InputIndex.Hook, false, false);
	}

	public static bool RBUp(int pNum = 1) {
		return CustomInput.GetUp(0, CustomInput.InputIndex.Hook, false, false);
	}

	public static bool LStick(int pNum = 1) {
		return false;
	}

	public static bool LStickDown(int pNum = 1) {
		return false;
	}

	public static bool LStickUp(int pNum = 1) {
		return false;
	}

	public static bool RStick(int pNum = 1) {
		return false;
	}

	public static bool RStickDown(int pNum = 1) {
		return false;
	}

	public static bool RStickUp(int pNum = 1) {
		return false;
	}

	/// <summary>
	/// Calls Left for pNum 0 through 8 and stops at the first true; because Left reads slot 0
	/// whatever pNum is, the first call already decides the result and the later calls repeat it.
	/// </summary>
	public static bool AnyLeft() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(Left(pNum)) return true;
		}

		return false;
	}

	public static bool AnyRight() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(Right(pNum)) return true;
		}

		return false;
	}

	public static bool AnyDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(Down(pNum)) return true;
		}

		return false;
	}

	public static bool AnyUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(Up(pNum)) return true;
		}

		return false;
	}

	public static bool AnyAimLeft() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(AimLeft(pNum)) return true;
		}

		return false;
	}

	public static bool AnyAimRight() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(AimRight(pNum)) return true;
		}

		return false;
	}
	
	public static bool AnyAimDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(AimDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyAimUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(AimUp(pNum)) return true;
		}

		return false;
	}

	/// <summary>
	/// Each button's Any method follows one pattern: loop pNum 0..8 over the per-player method,
	/// return true on the first hit, and return false after nine misses.
	/// </summary>
	public static bool AnyA() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(A(pNum)) return true;
		}

		return false;
	}

	public static bool AnyADown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(ADown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyAUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(AUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyB() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(B(pNum)) return true;
		}

		return false;
	}

	public static bool AnyBDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(BDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyBUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(BUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyY() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(Y(pNum)) return true;
		}

		return false;
	}

	public static bool AnyYDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(YDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyYUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(YUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyX() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(X(pNum)) return true;
		}

		return false;
	}

	public static bool AnyXDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(XDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyXUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(XUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyPlus() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(Plus(pNum)) return true;
		}

		return false;
	}

	public static bool AnyPlusDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(PlusDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyPlusUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(PlusUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyMinus() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(Minus(pNum)) return true;
		}

		return false;
	}

	public static bool AnyMinusDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(MinusDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyMinusUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(MinusUp(pNum)) return true;
		}

		return false;
	}

	/// <summary>
	/// AnyL and its Down and Up forms reach the Burst action through L, LDown and LUp.
	/// </summary>
	public static bool AnyL() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(L(pNum)) return true;
		}

		return false;
	}

	public static bool AnyLDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(LDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyLUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(LUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyR() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(R(pNum)) return true;
		}

		return false;
	}

	/// <summary>
	/// Reaches the Fireball action's GetDown query through RDown, following the same loop.
	/// </summary>
	public static bool AnyRDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(RDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyRUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(RUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyLB() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(LB(pNum)) return true;
		}

		return false;
	}

	public static bool AnyLBDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(LBDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyLBUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(LBUp(pNum)) return true;
		}

		return false;
	}

	/// <summary>
	/// Queries the Hook action in the same way; a new button needs its per-player trio and its
	/// three Any loops added side by side.
	/// </summary>
	public static bool AnyRB() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(RB(pNum)) return true;
		}

		return false;
	}

	public static bool AnyRBDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(RBDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyRBUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(RBUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyLStick() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(LStick(pNum)) return true;
		}

		return false;
	}
	
	public static bool AnyLStickDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(LStickDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyLStickUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(LStickUp(pNum)) return true;
		}

		return false;
	}

	public static bool AnyRStick() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(RStick(pNum)) return true;
		}

		return false;
	}

	public static bool AnyRStickDown() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(RStickDown(pNum)) return true;
		}

		return false;
	}

	public static bool AnyRStickUp() {
		for(int pNum = 0; pNum < maxControllers; pNum++) {
			if(RStickUp(pNum)) return true;
		}

		return false;
	}

    /// <summary>
    /// The implicit Vector3-to-Vector2 conversion drops the z of ScreenToWorldPoint's result;
    /// without a camera tagged MainCamera, Camera.main is null and the result is (0, 0).
    /// </summary>
    public static Vector2 MousePos() {
        if(Camera.main != null)
        {
            return Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        return Vector2.zero;
    }
}
