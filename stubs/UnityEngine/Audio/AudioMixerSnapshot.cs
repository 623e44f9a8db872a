// Stand-in for UnityEngine.Audio.AudioMixerSnapshot (a named snapshot; TransitionTo makes it its mixer's current one).
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.currentSnapshot = this;
        }
    }
}
