// Stand-in for UnityEngine.AnimatorStateInfo (the Animator stand-in's current state name).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string stateName;

        public AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == "Base Layer." + stateName);
        }
    }
}
