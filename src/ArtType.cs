/// <summary>
/// Gallery art category.
/// </summary>
public enum ArtType { Concept, Design, Early, Key, Special }
