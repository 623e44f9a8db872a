// Stand-in for UnityEngine.UI.Graphic (colour, material with Unity's shared default, rect and canvas lookups).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        internal static Material defaultGraphicMaterial;

        public Color color = Color.white;
        [SerializeField] Material m_Material;

        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                    return m_Material;
                // Created here on first use; Unity's default comes from
                // Canvas.GetDefaultCanvasMaterial().
                if (defaultGraphicMaterial == null)
                    defaultGraphicMaterial = new Material { name = "Default UI Material" };
                return defaultGraphicMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }
    }
}
