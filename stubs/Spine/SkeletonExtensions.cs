// Stand-in for Spine.Unity.SkeletonExtensions (the skeleton tint as a UnityEngine.Color).
using UnityEngine;

namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton skeleton) { return new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A); }

        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }
    }
}
