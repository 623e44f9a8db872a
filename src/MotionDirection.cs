/// <summary>
/// Which way a slider fills or a motion button cycles.
/// </summary>
public enum MotionDirection { LeftRight, RightLeft }
