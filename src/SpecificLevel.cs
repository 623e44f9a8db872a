/// <summary>
/// The levels a "LastLevel" dialogue variable names.
/// </summary>
public enum SpecificLevel
{
    Swamp,
    Cave,
    Caravan
}
