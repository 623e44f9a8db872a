// Stand-in for UnityEngine.AsyncOperation (a scene load whose progress climbs over frames; stops at 0.9 until activation is allowed).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
