// Stand-in for UnityEngine.RuntimeAnimatorController (a named controller; its clips give the lengths of same-named states).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }
}
