// Stand-in for UnityEngine.TextMesh (world-space text; its string only).
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text = string.Empty;
    }
}
