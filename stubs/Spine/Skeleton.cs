// Stand-in for Spine.Skeleton and Spine.Skin (tint and the skin chosen by name; no bones or attachments).
namespace Spine
{
    public class Skin
    {
        public string Name { get; }
        public Skin(string name) { Name = name; }
    }

    public class Skeleton
    {
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
        public Skin Skin { get; private set; }

        public void SetSkin(string skinName) { Skin = new Skin(skinName); }

        // Slots hold no state here, so the setup pose is already in place.
        public void SetSlotsToSetupPose() { }
    }
}
