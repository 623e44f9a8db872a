/*
 * Draws outlines by adding a child object that shares this object's mesh and is sorted 10 below
 * it. When every light-shaft rim material is set, a second copy is added on the LightEffects
 * layer. Each late update while on camera, the copies follow the mesh, the visibility and a z flip
 * taken from scale. Each material slot gets the rim material named after the source material plus
 * _Rim, falling back to the first entry. Start must run before SetOutlineColor, which swaps in
 * per-instance copies tinted through _BaseColor.
 */
using UnityEngine;

public class SpineOutline : MonoBehaviour 
{
	public Material[] outlineMaterials;
	public Material[] outlineMaterials_LightShaft;
	public bool invertZ;

	MeshRenderer otherRenderer;
	MeshFilter otherMesh;
	GameObject otherObject;

	MeshRenderer otherRenderer_lightShaftRim;
	MeshFilter otherMesh_lightShaftRim;
	GameObject otherObject_lightShaftRim;

	MeshFilter mesh;
	MeshRenderer meshRenderer = null;
	bool overrideColor;
	Material [] overrideMat;
	Color forcedColor = Color.clear;
	Color startColor = Color.white;
	Material[] tempMat;

    void Start()
	{
		mesh = GetComponent<MeshFilter>();
		meshRenderer = GetComponent<MeshRenderer>();
		otherObject = new GameObject(gameObject.name + "_OutlineCopy");
		otherObject.transform.parent = transform;
		otherObject.transform.localPosition = new Vector3(0, 0, 0);
		otherObject.transform.localScale = Vector3.one;
		otherMesh = otherObject.AddComponent<MeshFilter>();
		otherRenderer = otherObject.AddComponent<MeshRenderer>();
		otherRenderer.receiveShadows = true;
		otherRenderer.sortingOrder = meshRenderer.sortingOrder - 10;
		otherRenderer.sharedMaterial = null;
		otherObject.layer = LayerMask.NameToLayer("Default");
		// The shaft copy exists only if that array is non-empty and has no null entry.
		if (outlineMaterials_LightShaft.Length > 0 && !CheckNullMaterialInArray(outlineMaterials_LightShaft))
		{
			otherObject_lightShaftRim = new GameObject(gameObject.name + "_OutlineCopy_ShaftOutline");
			otherObject_lightShaftRim.transform.parent = transform;
			otherObject_lightShaftRim.transform.localPosition = new Vector3(0, 0, 0);
			otherObject_lightShaftRim.transform.localScale = Vector3.one;
			otherMesh_lightShaftRim = otherObject_lightShaftRim.AddComponent<MeshFilter>();
			otherRenderer_lightShaftRim = otherObject_lightShaftRim.AddComponent<MeshRenderer>();
			otherRenderer_lightShaftRim.receiveShadows = true;
			otherRenderer_lightShaftRim.sortingOrder = meshRenderer.sortingOrder - 10;
			otherRenderer_lightShaftRim.sharedMaterial = null;
			otherObject_lightShaftRim.layer = LayerMask.NameToLayer("LightEffects");
			otherMesh_lightShaftRim.mesh = mesh.sharedMesh;
		}
		tempMat = new Material[0];
		otherMesh.mesh = mesh.sharedMesh;
		InitOverrides();
    }

	/// <summary>
	/// True at the first null entry; an empty array gives false.
	/// </summary>
	bool CheckNullMaterialInArray(Material[]materialArray)
	{
		for (int k = 0; k < materialArray.Length; k++)
		{
			if (materialArray[k] == null) {
				return true;
			}
		}
		return false;
	}

    void LateUpdate()
    {
		if (Tools.OnCamera(transform.position)) {
			UpdateOutline();
			UpdateMaterial();
		}
    }

    void UpdateOutline()
    {
		if (otherObject != null)
		{
			// Z scale is -1 when exactly one of the x and z scales is negative, flipped again by
			// invertZ; for example, x -1, z 1 and invertZ false give -1.
			otherObject.transform.localScale = new Vector3(1, 1, Mathf.Sign(transform.lossyScale.x) * (Mathf.Sign(transform.lossyScale.z)) * (invertZ ? -1 : 1));
			otherObject.transform.localPosition = new Vector3(0, 0, 0);
			// Reassigned every frame so the copy follows whatever mesh the source currently has.
			otherMesh.mesh = mesh.sharedMesh;
			otherRenderer.enabled = meshRenderer.enabled;
		}
		if (otherObject_lightShaftRim != null)
		{
			otherObject_lightShaftRim.transform.localScale = new Vector3(1, 1, Mathf.Sign(transform.lossyScale.x) * (Mathf.Sign(transform.lossyScale.z)) * (invertZ ? -1 : 1));
			otherObject_lightShaftRim.transform.localPosition = new Vector3(0, 0, 0);
			otherMesh_lightShaftRim.mesh = mesh.sharedMesh;
			otherRenderer_lightShaftRim.enabled = meshRenderer.enabled;
		}
    }

    void UpdateMaterial()
	{
		//Temp materials array must have the same lenght as rendered materials. So copy length of whole material array.
		if (otherRenderer.sharedMaterials.Length < meshRenderer.sharedMaterials.Length)
		{
			// A grown array starts all null, and the loop below treats null slots as needing a
			// rim.
			otherRenderer.sharedMaterials = new Material[meshRenderer.sharedMaterials.Length];
		}
		if (otherRenderer_lightShaftRim != null && otherRenderer_lightShaftRim.sharedMaterials.Length < meshRenderer.sharedMaterials.Length)
		{
			otherRenderer_lightShaftRim.sharedMaterials = new Material[meshRenderer.sharedMaterials.Length];
		}

		// tempMat starts from the current slots, so matched slots keep their material and only
		// null or mismatched ones are replaced.
		tempMat = otherRenderer.sharedMaterials;
		for(int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
		{
			//If there is no rim material or it was NOT found in corressponding rim mat array. Change it.
			if (otherRenderer.sharedMaterials[i] == null || !CheckMat(meshRenderer.sharedMaterials[i].name, otherRenderer.sharedMaterials[i].name)) {
				tempMat[i] = FindRimMat (meshRenderer.sharedMaterials [i].name);
				// With override on, the tinted per-instance copy replaces the rim and the stored
				// color is reapplied.
				if (overrideColor)
				{
					tempMat[i] = FindOverrideMat(meshRenderer.sharedMaterials[i].name);
					tempMat[i].SetColor("_BaseColor", forcedColor);
				}
			}
		}
		otherRenderer.sharedMaterials = tempMat;
		if (otherRenderer_lightShaftRim != null)
		{
			tempMat = otherRenderer_lightShaftRim.sharedMaterials;

			for(int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
			{
				//If there is no rim material or it was NOT found in corressponding rim mat array. Change it.
				if (otherRenderer_lightShaftRim.sharedMaterials[i] == null || !CheckMat(meshRenderer.sharedMaterials[i].name, otherRenderer_lightShaftRim.sharedMaterials[i].name)) {
					if (FindRimMat_Shaft(meshRenderer.sharedMaterials [i].name) != null)
					{
						tempMat[i] = FindRimMat_Shaft(meshRenderer.sharedMaterials[i].name);
						if (overrideColor)
						{
							tempMat[i] = FindOverrideMat_Shaft(meshRenderer.sharedMaterials[i].name);
							tempMat[i].SetColor("_BaseColor", forcedColor);
						}
					}
				}
			}
			otherRenderer_lightShaftRim.sharedMaterials = tempMat;
		}
    }

	/// <summary>
	/// Linear search by name; with no match it returns entry 0, so outlineMaterials needs at least
	/// one entry.
	/// </summary>
	Material FindRimMat(string baseMatName)
	{
		for (int i = 0; i < outlineMaterials.Length; i++)
		{
			if (CheckMat(baseMatName, outlineMaterials[i].name))
			{
				return outlineMaterials[i];
			}
		}
		//Assume first is for all missing outlines.
		return outlineMaterials[0];
	}

	Material FindRimMat_Shaft(string baseMatName)
	{
		for (int i = 0; i < outlineMaterials_LightShaft.Length; i++)
		{
			if (outlineMaterials_LightShaft[i] != null && CheckMat(baseMatName, outlineMaterials_LightShaft[i].name))
			{
				return outlineMaterials_LightShaft[i];
			}
		}
		//Assume first is for all missing outlines.
		return outlineMaterials_LightShaft[0];
	}

	Material FindOverrideMat_Shaft(string baseMatName)
	{
		for (int i = 0; i < outlineMaterials_LightShaft.Length; i++)
		{
			// Shaft overrides sit after the main ones in overrideMat, offset by
			// outlineMaterials.Length.
			Material m = overrideMat[outlineMaterials.Length + i];
			if (m != null && CheckMat(baseMatName, m.name))
			{
				return m;
			}
		}
		return overrideMat[outlineMaterials.Length];
	}

	/// <summary>
	/// Same search as FindRimMat but over the per-instance copies, so tinting never touches the
	/// shared assets.
	/// </summary>
	Material FindOverrideMat(string baseMatName)
	{
		for (int i = 0; i < outlineMaterials.Length; i++)
		{
			if (CheckMat(baseMatName, overrideMat[i].name))
			{
				return overrideMat[i];
			}
		}
		//Assume first is for all missing outlines.
		return overrideMat[0];
	}

	/// <summary>
	/// Each slot takes the override copy matched to its material, whose _BaseColor is then set.
	/// Any other call restores the matched rim materials.
	/// </summary>
	public void SetOutlineColor(bool overrideEnabled, Color color = new Color())//Color if you want multi-color NPCs.
	{
		overrideColor = overrideEnabled;
		tempMat = otherRenderer.sharedMaterials;
		if (tempMat.Length < meshRenderer.sharedMaterials.Length)
		{
			tempMat = new Material[meshRenderer.sharedMaterials.Length];
		}
		for(int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
		{
			if (overrideColor) {
				tempMat[i] = FindOverrideMat(meshRenderer.sharedMaterials[i].name);
				// Stored so UpdateMaterial can reapply the color whenever it replaces a slot.
				forcedColor = color;
				tempMat[i].SetColor ("_BaseColor", forcedColor);
			} else {
				tempMat [i] = FindRimMat (meshRenderer.sharedMaterials [i].name);
			}
		}
		// Only the main outline is set here, not the shaft copy.
		otherRenderer.sharedMaterials = tempMat;
	}

	/// <summary>
	/// The rim name, cut at its last _Rim, must equal the source name: Body_Rim and Body_Rim2 both
	/// match Body, and names without _Rim never match.
	/// </summary>
	public bool CheckMat(string rendMat, string rimMat)
	{
		if (rimMat.Contains ("_Rim")) {
			return rimMat.Substring (0, rimMat.LastIndexOf ("_Rim")) == rendMat;
		}
		return false;
	}

	void InitOverrides()
	{
		// One array holds copies of the main materials followed by the shaft materials; a null
		// shaft entry leaves its slot null.
		overrideMat = new Material[outlineMaterials.Length + outlineMaterials_LightShaft.Length];
		for (int i = 0; i < outlineMaterials.Length; i++)
		{
			overrideMat[i] = new Material(outlineMaterials[i]);
		}
		for (int i = 0; i < outlineMaterials_LightShaft.Length; i++)
		{
			if (outlineMaterials_LightShaft[i] != null)
			{
				overrideMat[outlineMaterials.Length + i] = new Material(outlineMaterials_LightShaft[i]);
			}
		}
	}
}
