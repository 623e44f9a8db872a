/*
 * Holds camera shake settings for each axis (a calm time, a shake time, a frequency and an
 * amplitude) as a ScriptableObject asset.
 */
using UnityEngine;

[System.Serializable]
public class CameraShakeAsset : ScriptableObject
{
    [Header ("X Properties")]
    public float calmDurationX;
    public float shakeDurationX;
    public float frequencyX;
    public float amplitudeX;

    [Header ("Y Properties")]
    public float calmDurationY;
    public float shakeDurationY;
    public float frequencyY;
    public float amplitudeY;
}
