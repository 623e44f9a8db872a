/// <summary>
/// The way a goo tile passes the spread on along its surface.
/// </summary>
public enum SpreadDir { None, Left, Right, LeftRight, Up, Down, UpDown }
