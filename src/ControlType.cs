/// <summary>
/// The device a controls pane rebinds.
/// </summary>
public enum ControlType { Keyboard, Controller }
