// Stand-in for Spine.Unity.SkeletonAnimation (builds a skeleton and state on Awake; Update advances the tracks by scaled time).
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [NonSerialized] public Spine.AnimationState state;
        [NonSerialized] public Skeleton skeleton;
        public float timeScale = 1f;

        public Spine.AnimationState AnimationState { get { Initialize(); return state; } }
        public Skeleton Skeleton { get { Initialize(); return skeleton; } }

        void Initialize()
        {
            if (state != null) return;
            skeleton = new Skeleton();
            state = new Spine.AnimationState();
        }

        void Awake() { Initialize(); }

        void Update() { state.Update(Time.deltaTime * timeScale); }
    }
}
