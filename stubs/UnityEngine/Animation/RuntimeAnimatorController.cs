// Stand-in for UnityEngine.RuntimeAnimatorController (a named controller; no states or clips).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
