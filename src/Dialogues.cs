using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// One conversation of a dialogue file: its starting portraits and its sentences in order.
/// </summary>
public class Dialogues
{
    [XmlAttribute] public string id;
    [XmlElement("starter")] public DialogueStarter[] starters;
    [XmlElement("sentence")] public List<Sentence> sentences = new List<Sentence>();

    /// <summary>
    /// The last sentence with a music tag, or a blank sentence (musicTagData[0] null) if none has one.
    /// </summary>
    public Sentence GetFinalMusicChange()
    {
        for (int i = sentences.Count - 1; i >= 0; i--)
        {
            if (sentences[i].musicTagData[0] != null)
            {
                return sentences[i];
            }
        }
        return new Sentence();
    }

    /// <summary>
    /// The "unlock:" and "update:" variables the sentences set, and every other variable they set
    /// when allVariables.
    /// </summary>
    public List<string> GetAllUnlocks(bool allVariables)
    {
        List<string> unlocks = new List<string>();
        foreach (Sentence s in sentences)
        {
            if (s.onBool != null && (allVariables || s.onBool.StartsWith("unlock:") || s.onBool.StartsWith("update:")))
            {
                unlocks.Add(s.onBool);
            }
        }
        return unlocks;
    }
}
