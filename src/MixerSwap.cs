/*
 * Redirects AudioSource outputs to the groups of the same name in GameManager's audio mixer. Init
 * builds a static name-to-group map once, when GameManager exists, and Swap maps a group through
 * that map; each MixerSwap component applies Swap to its source in Awake.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class MixerSwap : MonoBehaviour
{
    static AudioMixer mixer = null;
    static Dictionary<string, AudioMixerGroup> mixerGroups;
    static bool initialized = false;

    public AudioSource source;

    public static void Init()
    {
        if (!initialized && GameManager.instance != null)
        {
            mixer = GameManager.instance.audioMixer;

            mixerGroups = new Dictionary<string, AudioMixerGroup>();

            List<AudioMixerGroup> groups = new List<AudioMixerGroup>(mixer.FindMatchingGroups(string.Empty));
            Debug.Log("Found " + groups.Count + " groups");

            foreach (AudioMixerGroup amg in groups)
            {
                // Dictionary.Add throws if two groups share a name.
                mixerGroups.Add(amg.name, amg);
            }

            initialized = true;
        }
    }

    public static AudioMixerGroup Swap(AudioMixerGroup group)
    {
        if(!initialized)
        {
            Init();
        }

        // Still uninitialized means GameManager is absent, so the group passes through unchanged.
        if(!initialized)
        {
            return group;
        }

        // Null groups and groups already in the target mixer are returned as is; a name with no
        // match returns null.
        if(group == null || group.audioMixer == mixer)
        {
            return group;
        }

        AudioMixerGroup newGroup;
        if(mixerGroups.TryGetValue(group.name, out newGroup))
        {
            return newGroup;
        }

        return null;
    }

    void Awake()
    {
        if(source == null)
        {
            source = gameObject.GetComponent<AudioSource>();
        }

        if (source != null && source.outputAudioMixerGroup != null)
        {
            source.outputAudioMixerGroup = Swap(source.outputAudioMixerGroup);
        }
    }
}
