// Stand-in for UnityEngine.AnimatorClipInfo (the clip of the Animator stand-in's current state).
namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        public AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }
}
