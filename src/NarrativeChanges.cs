/// <summary>
/// The two narrative changes, enlarge and reduce.
/// </summary>
public enum NarrativeChanges
{
    enlarge,
    reduce
}
