/// <summary>
/// Serializable record pairing a name, translated for music button labels, with songFile.
/// </summary>
[System.Serializable]
public class Music {
    public string name;
    public string songFile;
}
