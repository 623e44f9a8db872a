// Stand-in for UnityEngine.UI.Mask (marks the area that clips its children; no drawing here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
    }
}
