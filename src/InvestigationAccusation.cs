/// <summary>
/// The evidence a case needs ("NO" marks an empty slot); CorrectAccusation adds the case name.
/// </summary>
[System.Serializable]
public class InvestigationAccusation
{
    public string[] evidenceNames;
}
