// Stand-in for UnityEngine.Canvas (the root of a UI hierarchy; layout is applied at once, so there is nothing to flush).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}
