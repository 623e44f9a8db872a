// Stand-in for UnityEngine.AnimationClip (a name only; nothing is animated).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }
}
