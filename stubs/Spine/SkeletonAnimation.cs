// Stand-in for Spine.Unity.SkeletonAnimation (builds a skeleton and state on Awake; Update advances the tracks by scaled time).
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [NonSerialized] public Spine.AnimationState state;
        [NonSerialized] public Skeleton skeleton;
        public bool loop;
        public float timeScale = 1f;
        string _animationName;

        public Spine.AnimationState AnimationState { get { Initialize(); return state; } }
        public Skeleton Skeleton { get { Initialize(); return skeleton; } }

        public string AnimationName
        {
            get
            {
                TrackEntry entry = state == null ? null : state.GetCurrent(0);
                return entry == null ? _animationName : entry.ToString();
            }
            set
            {
                _animationName = value;
                if (state != null && !string.IsNullOrEmpty(value)) state.SetAnimation(0, value, loop);
            }
        }

        void Initialize()
        {
            if (state != null) return;
            skeleton = new Skeleton();
            state = new Spine.AnimationState();
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        void Awake() { Initialize(); }

        void Update() { state.Update(Time.deltaTime * timeScale); }
    }
}
