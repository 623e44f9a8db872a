// Stand-in for UnityEngine.AnimatorStateInfo (the Animator stand-in's current state: name, length, normalized time).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string stateName;

        public AnimatorStateInfo(string stateName, float length, float normalizedTime)
        {
            this.stateName = stateName;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }
        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == "Base Layer." + stateName);
        }
    }
}
