// Stand-in for UnityEngine.SpriteRenderer (sprite and tint; bounds from the sprite's bounds, the position and the world scale).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector3 s = transform.lossyScale, size = sprite.bounds.size;
                size = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z));
                return new Bounds(transform.TransformPoint(sprite.bounds.center), size);
            }
        }
    }
}
