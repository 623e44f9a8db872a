using System.Xml.Serialization;

/// <summary>
/// A portrait already on a full-screen box when its conversation starts; position is 1 to 4.
/// </summary>
public class DialogueStarter
{
    [XmlAttribute] public string name;
    [XmlAttribute] public string portrait;
    [XmlAttribute] public int position;
}
