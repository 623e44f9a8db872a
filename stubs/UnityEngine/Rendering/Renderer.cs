// Stand-in for UnityEngine.Renderer, MeshRenderer and TrailRenderer (fields only: own enabled, materials, sorting; bounds a point at the transform).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public bool receiveShadows = true;
        public int sortingOrder;
        Material[] m_Materials = new Material[0];
        [NonSerialized] Material m_Instance;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // Reading gives this renderer its own copy of the shared material (a blank one when none is set).
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (m_Instance == null || shared != m_Instance)
                {
                    m_Instance = shared != null ? new Material(shared) : new Material();
                    m_Instance.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
                    sharedMaterial = m_Instance;
                }
                return m_Instance;
            }
            set { sharedMaterial = value; }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }
}
