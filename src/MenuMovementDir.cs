/// <summary>
/// A direction of menu navigation.
/// </summary>
public enum MenuMovementDir { Left, Right, Up, Down }
