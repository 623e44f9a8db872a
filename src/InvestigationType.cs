/// <summary>
/// The four kinds of investigation entry: profiles, boss profiles, clues and evidence.
/// </summary>
public enum InvestigationType
{
    profile,
    bossProfile,
    clue,
    evidence
}
