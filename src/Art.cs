/*
 * Serializable data record holding a name, an ArtType and two sprites.
 */
using UnityEngine;

[System.Serializable]
public class Art {
	public string name;
	public ArtType artType;
	public UnityEngine.Sprite icon;
	public UnityEngine.Sprite fullImage;
}
