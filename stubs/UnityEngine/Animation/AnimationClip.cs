// Stand-in for UnityEngine.AnimationClip (a name and a length; nothing is animated).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }
}
