/*
 * Stores colour and intensity settings for materials in a named preset asset, and collects the
 * scene materials such presets can target. GetMaterialsInScene goes through every Renderer,
 * prefers its shared material, and keeps each distinct material that has a _BleedIntensity
 * property.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class MaterialProperties {
    public string materialName;

    public Color lightMultiplier;
    public float lightIntensity;

    public Color shadowMultiplier;
    public float shadowIntensity;

    public Color bleedMultiplier;
    public float bleedIntensity;
}

[Serializable]
public class MaterialPreset : ScriptableObject {
    public string sceneName;
    public string materialConfigurationName;
    public MaterialProperties[] properties;
    public string lastTimeSaved;
    public static Material[] GetMaterialsInScene() {
        int index = 0;
        // The result always has 100 slots. Entries after the last material found stay null.
        Material[] materials = new Material[100];

        Renderer[] rendererComponents = FindObjectsOfType<Renderer>();
        foreach (Renderer componentRendererComponent in rendererComponents) {
            Material mat = null;
            if (componentRendererComponent.sharedMaterial != null) {
                mat = componentRendererComponent.sharedMaterial;
            }

            if (mat == null) {
                mat = componentRendererComponent.material;
            }

            string name = componentRendererComponent.gameObject.name;

            // Renderers on objects named ShadowCaster are skipped. The duplicate check compares
            // references across every slot, null ones included.
            if (mat != null && name != "ShadowCaster" && mat.HasProperty("_BleedIntensity")) {
                bool isDupe = false;

                for (int j = 0; j < materials.Length; j++) {
                    if (materials[j] == mat) {
                        isDupe = true;
                        break;
                    }
                }

                if (!isDupe) {
                    materials[index++] = mat;
                }
            }             
        }

        return materials;
    }
}
