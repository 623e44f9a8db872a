// Stand-in for UnityEngine.UI.Selectable (interactable, automatic navigation to the nearest neighbour in a direction, Select).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject)
                    es.SetSelectedGameObject(null);
            }
        }

        // Unity's Awake takes the object's own Graphic when none is set.
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null)
                    m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting)
                return;
            es.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Empty here; Unity's Selectable records the selection and updates its transition state.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }

        /// <summary>
        /// Always searches here; Unity's result follows the navigation mode, such as an explicit
        /// target.
        /// </summary>
        public virtual Selectable FindSelectableOnLeft()
        {
            return Find(Vector3.left);
        }

        public virtual Selectable FindSelectableOnRight()
        {
            return Find(Vector3.right);
        }

        public virtual Selectable FindSelectableOnUp()
        {
            return Find(Vector3.up);
        }

        public virtual Selectable FindSelectableOnDown()
        {
            return Find(Vector3.down);
        }

        Selectable Find(Vector3 localDir)
        {
            // Unity's automatic pick: the enabled, interactable selectable scoring highest on
            // dot(dir, offset) / offset.sqrMagnitude among those ahead.
            Vector3 dir = transform.rotation * localDir;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable s in FindObjectsOfType<Selectable>())
            {
                if (s == this || !s.isActiveAndEnabled || !s.interactable)
                    continue;
                // Offsets are taken between transform positions here; Unity measures from this
                // rect's edge to the other rect's centre.
                Vector3 offset = s.transform.position - transform.position;
                float dot = Vector3.Dot(dir, offset);
                if (dot <= 0)
                    continue;
                float score = dot / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }
    }
}
