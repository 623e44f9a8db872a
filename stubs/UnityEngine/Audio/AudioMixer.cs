// Stand-in for UnityEngine.Audio.AudioMixer (keeps floats by name; groups and snapshots are added by the host).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public AudioMixerGroup outputAudioMixerGroup;
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        // The snapshot last transitioned to (the first one added until then).
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixerGroup AddGroup(string groupName)
        {
            AudioMixerGroup group = new AudioMixerGroup { name = groupName, audioMixer = this };
            groups.Add(group);
            return group;
        }

        public AudioMixerSnapshot AddSnapshot(string snapshotName)
        {
            AudioMixerSnapshot snapshot = new AudioMixerSnapshot { name = snapshotName, audioMixer = this };
            snapshots.Add(snapshot);
            if (currentSnapshot == null)
                currentSnapshot = snapshot;
            return snapshot;
        }

        public bool SetFloat(string name, float value)
        {
            // Any name is stored here; Unity returns false for a name that is not an exposed
            // parameter.
            floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return floats.TryGetValue(name, out value);
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            // A substring of the group's name matches here; Unity matches against group paths
            // within the mixer.
            return groups.FindAll(g => g.name.Contains(subPath)).ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return snapshots.Find(s => s.name == name);
        }

        // Blending is not modelled: the most heavily weighted snapshot becomes the current one.
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            float best = float.NegativeInfinity;
            for (int i = 0; i < snapshots.Length; i++)
                if (snapshots[i] != null && weights[i] > best)
                {
                    best = weights[i];
                    currentSnapshot = snapshots[i];
                }
        }
    }
}
