using System.Xml.Serialization;

/// <summary>
/// The world file's root: one "world" element per world, with no wrapping array element.
/// </summary>
[XmlRoot("worldRoot")]
public class WorldIndex {

    [XmlElement("world")]
    public WorldInfo[] worldInfo = new WorldInfo[0];
}
