/// <summary>
/// The worlds; each name equals a worldName and worldID in WOR_MainData.
/// </summary>
public enum World { Rift, Reptarria, Gootopia, Funderdome }
