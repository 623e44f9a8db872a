// Stand-in for UnityEngine.AudioListener (the component only; nothing is heard).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
