// Stand-in for UnityEngine.UI.Slider (value clamped to the default 0–1 range).
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        public virtual float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
