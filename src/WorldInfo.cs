/*
 * Describes a world and its levels for XML deserialisation. A world has an ID attribute, a name,
 * an image, a dimension ID and repeated level elements read straight into levelInfo without a
 * wrapper element. Each level has an ID attribute, loadLevel and mission texts, unlock and
 * complete variable names, and integer upgradium and difficulty values.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class WorldInfo {

    [XmlAttribute("worldID")]
    public string id;

    [XmlElement("worldName")]
    public string worldName;

    [XmlElement("worldImage")]
    public string worldImage;

    [XmlElement("dimensionID")]
    public string dimensionID;

    [XmlElement("level")]
    public List<LevelInfo> levelInfo = new List<LevelInfo>();
}

public class LevelInfo {

    [XmlAttribute("levelID")]
    public string id;

    [XmlElement("levelName")]
    public string levelName;

    [XmlElement("loadLevel")]
    public string loadLevel;

    [XmlElement("missionFlavor")]
    public string flavorText;

    [XmlElement("missionObjective")]
    public string objective;

    [XmlElement("missionDescription")]
    public string description;

    [XmlElement("unlockVar")]
    public string unlockVar;

    [XmlElement("completeVar")]
    public string completeVar;

    [XmlElement("upgradium")]
    public int upgradiumNum;

    [XmlElement("difficulty")]
    public int difficulty;
}
