/// <summary>
/// Saved as an int: 0 means no language has been chosen, the rest follow the options list.
/// </summary>
public enum Language { None, English, French, German, Spanish, Japanese }
