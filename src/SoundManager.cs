using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays sound effects from Resources/Sounds/ on a pool of AudioSources kept across scenes. A pitch
/// of zero or below means a random pitch within that distance of 1.
/// </summary>
public static class SoundManager
{
    const string soundPath = "Sounds/";
    // Clips with variants are stored as "<path>1" to "<path>3".
    const int variantCount = 3;

    static GameObject holder;
    static List<AudioSource> sources = new List<AudioSource>();

    public static void Init()
    {
        if (holder != null)
        {
            return;
        }
        holder = new GameObject("SoundManager");
        Object.DontDestroyOnLoad(holder);
        sources.Clear();
    }

    public static void Play(string path)
    {
        Play(path, 1f, false, 1f, null, false);
    }

    public static void Play(string path, float pitch, bool loop, float volume, AudioMixerGroup group, bool hasVariants = false)
    {
        if (hasVariants)
        {
            path += Random.Range(1, variantCount + 1);
        }
        Play(Resources.Load<AudioClip>(soundPath + path), pitch, loop, volume, group);
    }

    public static void Play(AudioClip clip, float pitch, bool loop, float volume, AudioMixerGroup group)
    {
        if (clip == null)
        {
            return;
        }
        AudioSource source = FreeSource();
        source.clip = clip;
        source.pitch = GetPitch(pitch);
        source.loop = loop;
        source.volume = volume;
        source.outputAudioMixerGroup = group != null ? MixerSwap.Swap(group) : EffectsGroup();
        source.Play();
    }

    /// <summary>
    /// Stops every sound playing the clip of that name (the last part of its path).
    /// </summary>
    public static void Stop(string clipName)
    {
        foreach (AudioSource source in sources)
        {
            if (source != null && source.clip != null && ClipName(source.clip) == clipName)
            {
                source.Stop();
            }
        }
    }

    public static float GetPitch(float pitch)
    {
        return pitch > 0f ? pitch : 1f + Random.Range(pitch, -pitch);
    }

    static string ClipName(AudioClip clip)
    {
        return clip.name.Substring(clip.name.LastIndexOf('/') + 1);
    }

    static AudioSource FreeSource()
    {
        Init();
        foreach (AudioSource source in sources)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }
        AudioSource added = holder.AddComponent<AudioSource>();
        sources.Add(added);
        return added;
    }

    static AudioMixerGroup EffectsGroup()
    {
        if (GameManager.instance == null || GameManager.instance.audioMixer == null)
        {
            return null;
        }
        AudioMixerGroup[] groups = GameManager.instance.audioMixer.FindMatchingGroups("Effects");
        return groups.Length > 0 ? groups[0] : null;
    }
}
