// Stand-in for UnityEngine.UI.Button (a Selectable; no onClick listeners are kept, so OnSubmit has nothing to call).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public virtual void OnSubmit(BaseEventData eventData)
        {
        }
    }
}
