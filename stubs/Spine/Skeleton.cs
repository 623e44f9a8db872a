// Stand-in for Spine.Skeleton (tint only; no skins, bones or attachments).
namespace Spine
{
    public class Skeleton
    {
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
        // Skins hold no state here.
        public void SetSkin(string skinName) { }

        // Slots hold no state here, so the setup pose is already in place.
        public void SetSlotsToSetupPose() { }
    }
}
