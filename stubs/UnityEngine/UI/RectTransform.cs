// Stand-in for UnityEngine.RectTransform (anchors, pivot and size; rect and anchoredPosition from the parent's rect).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        Rect ParentRect()
        {
            RectTransform p = parent as RectTransform;
            return p != null ? p.rect : new Rect(0, 0, 0, 0);
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect().size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        // The pivot's offset from its anchor point (the anchors lerped by the pivot) in the parent's rect.
        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorPoint(); }
            set
            {
                Vector2 p = AnchorPoint() + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        Vector2 AnchorPoint()
        {
            Rect r = ParentRect();
            Vector2 a = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
            return r.min + Vector2.Scale(r.size, a);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentRect().size;
            if (axis == Axis.Horizontal)
                sizeDelta.x = size - parentSize.x * (anchorMax.x - anchorMin.x);
            else
                sizeDelta.y = size - parentSize.y * (anchorMax.y - anchorMin.y);
        }
    }
}
