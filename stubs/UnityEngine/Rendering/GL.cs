// Stand-in for UnityEngine.GL (the render state flag MirrorCamera sets; nothing is drawn).
namespace UnityEngine
{
    public static class GL
    {
        public static bool invertCulling;
    }
}
