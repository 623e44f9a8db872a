using System.Xml.Serialization;

/// <summary>
/// One line of a conversation. The tag attributes are space-separated words; an absent tag reads
/// as an array whose first entry is null.
/// </summary>
public class Sentence
{
    [XmlAttribute] public string id;
    [XmlAttribute] public string name = string.Empty;
    [XmlAttribute] public string portrait = string.Empty;
    [XmlAttribute] public string onBool;
    [XmlAttribute] public string offBool;
    [XmlAttribute] public string cue;
    [XmlAttribute] public string music;
    [XmlAttribute] public string fx;
    [XmlAttribute] public string background;
    [XmlAttribute] public string next;
    [XmlText] public string text = string.Empty;

    public string[] cueTagData { get { return Split(cue); } }
    public string[] musicTagData { get { return Split(music); } }
    public string[] fxTagData { get { return Split(fx); } }
    public string[] backgroundTagData { get { return Split(background); } }
    public string[] nextTagData { get { return Split(next); } }

    static string[] Split(string tag)
    {
        return string.IsNullOrEmpty(tag) ? new string[1] : tag.Split(' ');
    }
}
