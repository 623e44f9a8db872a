using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static partial class XMLReader {

    static Dictionary<string, DialogueIndex> dialogueFiles = new Dictionary<string, DialogueIndex>();

    /// <summary>
    /// The dialogue file read before, else (when loadIfMissing) read now; null when not read.
    /// </summary>
    public static DialogueIndex GetDialogueFile(string fileName, bool loadIfMissing) {
        DialogueIndex index;
        if (dialogueFiles.TryGetValue(fileName, out index)) {
            return index;
        }
        return loadIfMissing ? InitializeDialogueXMLFile(fileName) : null;
    }

    /// <summary>
    /// Reads Resources/XML/Dialogue/fileName once and keeps it for later calls.
    /// </summary>
    public static DialogueIndex InitializeDialogueXMLFile(string fileName) {
        DialogueIndex index;
        if (!dialogueFiles.TryGetValue(fileName, out index)) {
            TextAsset xml = Resources.Load<TextAsset>("XML/Dialogue/" + fileName);
            XmlSerializer serializer = new XmlSerializer(typeof(DialogueIndex));
            using (StringReader reader = new StringReader(xml.text)) {
                index = serializer.Deserialize(reader) as DialogueIndex;
            }
            dialogueFiles[fileName] = index;
        }
        return index;
    }
}
