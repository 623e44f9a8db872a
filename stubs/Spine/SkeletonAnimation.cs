// Stand-in for Spine.Unity.SkeletonAnimation (a skeleton and its state; Update advances the tracks by scaled time).
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [NonSerialized] public Spine.AnimationState state = new Spine.AnimationState();
        [NonSerialized] public Skeleton skeleton = new Skeleton();
        public float timeScale = 1f;

        public Spine.AnimationState AnimationState { get { return state; } }
        public Skeleton Skeleton { get { return skeleton; } }

        void Update() { state.Update(Time.deltaTime * timeScale); }
    }
}
