// Stand-in for UnityEngine.EventSystems.EventSystem (current system and the selection, sending OnDeselect/OnSelect).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        internal static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        /// <summary>
        /// Read-only in this stub, unlike Unity, whose setter moves the given system to the front
        /// of the list.
        /// </summary>
        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
        }

        public bool sendNavigationEvents = true;

        [NonSerialized] GameObject selected;
        [NonSerialized] bool selecting;

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public bool alreadySelecting
        {
            get { return selecting; }
        }

        void OnEnable()
        {
            enabledSystems.Add(this);
        }

        void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == this.selected)
                return;
            selecting = true;
            BaseEventData pointer = new BaseEventData(this);
            Send<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
            this.selected = selected;
            Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
            selecting = false;
        }

        // As Unity's ExecuteEvents: every active and enabled handler on the object, exceptions logged.
        static void Send<T>(GameObject target, Action<T> call) where T : class
        {
            if (target == null)
                return;
            foreach (Component c in target.GetComponents<Component>())
            {
                T handler = c as T;
                Behaviour b = c as Behaviour;
                if (handler == null || (b != null && !b.isActiveAndEnabled))
                    continue;
                try { call(handler); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }
    }
}
