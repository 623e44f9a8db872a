using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads the game's XML data from Resources/XML/.
/// </summary>
public static partial class XMLReader {

    public static WorldIndex InitializeWorldXMLFile(string fileName) {
        TextAsset xml = Resources.Load<TextAsset>("XML/World/" + fileName);
        XmlSerializer serializer = new XmlSerializer(typeof(WorldIndex));
        using (StringReader reader = new StringReader(xml.text)) {
            WorldIndex index = serializer.Deserialize(reader) as WorldIndex;
            Debug.Log("World index " + fileName + ": " + index.worldInfo.Length + " worlds");
            return index;
        }
    }
}
