// Stand-in for UnityEngine.Animator (parameters and the current state are stored and read back; no clips play).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] public float speed = 1f;

        [NonSerialized] readonly Dictionary<string, double> parameters = new Dictionary<string, double>();
        [NonSerialized] string state;
        [NonSerialized] AnimationClip stateClip;

        /// <summary>
        /// Unset names read as 0; Unity warns about parameters its controller lacks.
        /// </summary>
        double Get(string name)
        {
            double value;
            return parameters.TryGetValue(name, out value) ? value : 0;
        }

        public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
        public bool GetBool(string name) { return Get(name) != 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return (float)Get(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return (int)Get(name); }
        // No transitions run, so a trigger stays set until it is reset.
        public void SetTrigger(string name) { parameters[name] = 1; }
        public void ResetTrigger(string name) { parameters[name] = 0; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateName == state && float.IsNegativeInfinity(normalizedTime))
                return;
            // Any name is accepted; Unity warns when its controller lacks the state.
            state = stateName;
            stateClip = new AnimationClip { name = stateName };
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            // Switches at once; Unity blends over the given duration.
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void StopPlayback()
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return stateClip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(stateClip) };
        }
    }
}
