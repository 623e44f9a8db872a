using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("investigationRoot")]
public class InvestigationIndex {

    [XmlArray("investigationObjects"), XmlArrayItem("investigationObject")]
    public List<InvestigationInfo> investigationInfo {
        get; set;
    }

    [XmlArray("correctDeductions"), XmlArrayItem("deduction")]
    public List<DeductionInfo> deductionInfo {
        get; set;
    }

    [XmlArray("correctAccusations"), XmlArrayItem("accusation")]
    public List<AccusationInfo> accusationInfo {
        get; set;
    }

    public static InvestigationIndex LoadInvestigationInfo(string path)
    {
        // Resources.Load takes the path without an extension, relative to a Resources folder.
        TextAsset _xml = Resources.Load<TextAsset>(path);

        //prevent null reference
        if(_xml == null)
        {
            Debug.Log("INVESTIGATION XML ERROR: XML path invalid, check spelling and the folder structure!");
            // If the asset is missing, an index with null lists is returned, and the foreach loops
            // in LoadInvestigationXML will then throw.
            return new InvestigationIndex();
        }

        //Get a text serializer for the 'InvestigationIndex' class
        XmlSerializer serializer = new XmlSerializer(typeof(InvestigationIndex));
        //make a string text reader to read xml
        StringReader reader = new StringReader(_xml.text);

        //run deserialization function to serialize class info
        InvestigationIndex index = serializer.Deserialize(reader) as InvestigationIndex;
        reader.Close(); //close reader

        return index;
    }
}

public class InvestigationInfo {

    [XmlElement("name")]
    public string name;

    [XmlElement("type")]
    public string type;

    [XmlElement("image")]
    public string image;

    [XmlArray("descriptions"), XmlArrayItem("description")]
    public List<string> descriptions = new List<string>();
}

public class DeductionInfo {

    [XmlElement("profile")]
    public string profile;

    [XmlElement("clue")]
    public string clue;
}

public class AccusationInfo {
    
    [XmlElement("boss")]
    public string boss;

    [XmlArray("evidences"), XmlArrayItem("evidence")]
    public List<string> evidences = new List<string>();
}

public class InvestigationXMLReader : MonoBehaviour
{
    //Load state + XML file name
    bool initialized;
    public string fileName = "investigation"; //XML file name

    //Convert the index to individual investigation entries
    public void LoadInvestigationXML()
    {
        //Don't reload the investigation data if it has already been loaded
        if(initialized == true)
            return;

        // The file is read from Resources/XML/Investigation/, so renaming fileName must match an
        // asset there.
        InvestigationIndex index = InvestigationIndex.LoadInvestigationInfo("XML/Investigation/" + fileName);

        //Cycle through the index and fill the lists
        foreach(InvestigationInfo i in index.investigationInfo) {
            InvestigationManager.instance.AddInvestigationObject(i.name, i.type, i.image, i.descriptions);
        }

        foreach(DeductionInfo d in index.deductionInfo) {
            InvestigationManager.instance.AddCorrectDeduction(d.profile, d.clue);
        }

        foreach(AccusationInfo a in index.accusationInfo) {
            InvestigationManager.instance.AddCorrectAccusation(a.boss, a.evidences);
        }
        
        // The flag is set only after all three lists are filled; Reset clears it so a reload is
        // allowed.
        initialized = true;
    }

    public void Reset() {
        initialized = false;
    }
}
