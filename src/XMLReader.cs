using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads the game's XML data from Resources/XML/.
/// </summary>
public static class XMLReader {

    static Dictionary<string, DialogueIndex> dialogueFiles = new Dictionary<string, DialogueIndex>();

    public static WorldIndex InitializeWorldXMLFile(string fileName) {
        WorldIndex index = Read<WorldIndex>("XML/World/" + fileName);
        Debug.Log("World index " + fileName + ": " + index.worldInfo.Length + " worlds");
        return index;
    }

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
            index = Read<DialogueIndex>("XML/Dialogue/" + fileName);
            dialogueFiles[fileName] = index;
        }
        return index;
    }

    static T Read<T>(string path) where T : class {
        TextAsset xml = Resources.Load<TextAsset>(path);
        using (StringReader reader = new StringReader(xml.text)) {
            return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
        }
    }
}
