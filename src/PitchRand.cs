/*
 * Sets the attached AudioSource's pitch once on Awake, using SoundManager.GetPitch(pitch).
 */
using UnityEngine;

public class PitchRand : MonoBehaviour
{
    public AudioSource source;
    public float pitch = 1;

    private void Awake()
    {
        if (source == null)
            source = GetComponent<AudioSource>();
        source.pitch = SoundManager.GetPitch(pitch);
    }
}
