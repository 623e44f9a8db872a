// Stand-in for Spine.AnimationState and Spine.TrackEntry (named animations per track; time advances, nothing is posed).
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal string animationName;
        public float trackTime;
        /// <summary>
        /// Spine sets this to the animation's duration; this stub uses 1.
        /// </summary>
        public float animationEnd = 1f;
        public bool loop;
        public float TimeScale { get; set; } = 1f;
        public float MixTime { get; set; }
        public float MixDuration { get; set; }

        public override string ToString() { return animationName; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public float TimeScale { get; set; } = 1f;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any name is accepted here; Spine throws for a name its skeleton data lacks.
            TrackEntry entry = new TrackEntry { animationName = animationName, loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            tracks.TryGetValue(trackIndex, out entry);
            return entry;
        }

        public void Update(float delta)
        {
            foreach (TrackEntry entry in tracks.Values)
            {
                float d = delta * TimeScale * entry.TimeScale;
                entry.trackTime += d;
                entry.MixTime += d;
            }
        }

        // Posing is not modelled; true when any track has an animation to apply.
        public bool Apply(Skeleton skeleton) { return tracks.Count > 0; }
    }
}
