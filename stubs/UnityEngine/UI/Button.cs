// Stand-in for UnityEngine.UI.Button (a Selectable whose OnSubmit invokes onClick while active and interactable).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        // The click listeners the inspector sets; a host or test adds them.
        public UnityEvent onClick = new UnityEvent();

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }
}
