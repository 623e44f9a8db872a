// Stand-in for UnityEngine.AudioClip (a silent clip: samples at a frequency give its length, 1 s by default).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int frequency = 44100;
        public int samples = 44100;

        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
    }
}
