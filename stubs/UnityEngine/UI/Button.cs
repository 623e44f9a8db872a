// Stand-in for UnityEngine.UI.Button (OnSubmit invokes onClick when active and interactable).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                m_OnClick.Invoke();
        }
    }
}
