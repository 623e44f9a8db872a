// Stand-in for UnityEngine.AnimationEvent (the arguments a clip passes to an event method; hosts and tests fill it).
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }
}
