// Stand-in for UnityEngine.Animator (parameters and the current state are stored and read back; no clips play).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] float speedValue = 1f;

        [NonSerialized] Dictionary<string, double> parameters;
        [NonSerialized] string state;
        [NonSerialized] AnimationClip stateClip;
        [NonSerialized] float stateTime;
        [NonSerialized] float mark;

        public float speed
        {
            get { return speedValue; }
            set { Advance(); speedValue = value; }
        }

        Dictionary<string, double> Parameters
        {
            get { return parameters ?? (parameters = new Dictionary<string, double>()); }
        }

        double Get(string name)
        {
            double value;
            return Parameters.TryGetValue(name, out value) ? value : 0;
        }

        public void SetBool(string name, bool value) { Parameters[name] = value ? 1 : 0; }
        public bool GetBool(string name) { return Get(name) != 0; }
        public void SetFloat(string name, float value) { Parameters[name] = value; }
        public float GetFloat(string name) { return (float)Get(name); }
        public void SetInteger(string name, int value) { Parameters[name] = value; }
        public int GetInteger(string name) { return (int)Get(name); }
        // No transitions run, so a trigger stays set until it is reset.
        public void SetTrigger(string name) { Parameters[name] = 1; }
        public void ResetTrigger(string name) { Parameters[name] = 0; }

        // State time runs on scaled time at this Animator's speed.
        void Advance()
        {
            stateTime += (Time.time - mark) * speedValue;
            mark = Time.time;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Advance();
            if (stateName == state && float.IsNegativeInfinity(normalizedTime))
                return;
            state = stateName;
            stateClip = null;
            if (runtimeAnimatorController != null)
                stateClip = Array.Find(runtimeAnimatorController.animationClips, c => c != null && c.name == stateName);
            if (stateClip == null)
                stateClip = new AnimationClip { name = stateName };
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * stateClip.length;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void StopPlayback()
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            if (stateClip == null)
                return new AnimatorStateInfo(null, 0f, 0f);
            return new AnimatorStateInfo(state, stateClip.length, stateClip.length > 0f ? stateTime / stateClip.length : 0f);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return stateClip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(stateClip) };
        }
    }
}
