// Stand-in engine hook: resets the rendering stand-in's statics (shader globals and lookups, GL state).
namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void ResetRendering()
        {
            Shader.ResetGlobals();
            GL.invertCulling = false;
        }
    }
}
