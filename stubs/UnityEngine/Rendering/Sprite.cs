// Stand-in for UnityEngine.Sprite (a named asset with local bounds; blank ones have zero size).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Bounds bounds { get; set; }
    }
}
