/// <summary>
/// The controller button (Switch layout) or right-stick direction behind a menu press.
/// </summary>
public enum ActivatedBy { None, A, B, X, Y, Plus, Minus, LB, RB, RStickUp, RStickDown, RStickLeft, RStickRight }
