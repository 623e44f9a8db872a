// Stand-in for UnityEngine.Audio.AudioMixerGroup (a named group of the mixer that made it).
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
