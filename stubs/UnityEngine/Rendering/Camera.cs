// Stand-in for UnityEngine.Camera (fields only; orthographic world/screen/viewport conversions centred on the transform).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float Near = 0.3f, Far = 1000f;

        public float orthographicSize = 5f;
        float m_Aspect = -1f;
        Matrix4x4 m_Projection;
        bool m_CustomProjection;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        /// <summary>
        /// This projection is always orthographic, with clip planes fixed at 0.3 and 1000, whereas
        /// a Unity camera can be perspective and has settable clip planes.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_CustomProjection) return m_Projection;
                float h = orthographicSize, w = h * aspect;
                Matrix4x4 m = Matrix4x4.identity;
                m.m00 = 1f / w;
                m.m11 = 1f / h;
                m.m22 = -2f / (Far - Near);
                m.m23 = -(Far + Near) / (Far - Near);
                return m;
            }
            set { m_Projection = value; m_CustomProjection = true; }
        }

        public void ResetProjectionMatrix() { m_CustomProjection = false; }

        // The view always follows the transform here, so there is no custom view matrix to drop.
        public void ResetWorldToCameraMatrix() { }

        /// <summary>
        /// This conversion ignores the camera's rotation and any projectionMatrix set on it, while
        /// Unity converts through the camera's full view and projection matrices.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f;
            return new Vector3((p.x - c.x) / (h * aspect) + 0.5f, (p.y - c.y) / h + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f;
            return new Vector3(c.x + (v.x - 0.5f) * h * aspect, c.y + (v.y - 0.5f) * h, c.z + v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        }
    }
}
