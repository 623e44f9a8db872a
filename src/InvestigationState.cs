/// <summary>
/// Saved as buttonIndex * 4 + state, so the states a notebook button shows are 1 to 4.
/// </summary>
public enum InvestigationState
{
    NULL = -1,
    notFound = 0,
    justFound = 1,
    found = 2,
    updated = 3,
    used = 4,
    unlocked = 5,
    undiscovered = 6
}
