using System.Xml.Serialization;

/// <summary>
/// A dialogue file's root: its conversations.
/// </summary>
[XmlRoot("dialogueIndex")]
public class DialogueIndex
{
    [XmlElement("dialogue")] public Dialogues[] dialogues = new Dialogues[0];
}
