// Stand-in for UnityEngine.PostProcessing.PostProcessingBehaviour (holds the active profile; nothing is rendered).
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
