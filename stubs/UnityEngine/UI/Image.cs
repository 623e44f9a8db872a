// Stand-in for UnityEngine.UI.Image (sprite; SetNativeSize sizes the rect from the sprite).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite == null)
                return;
            // Pixel size = world size times the canvas's 100 reference pixels per unit.
            Vector3 size = sprite.bounds.size * 100f;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(size.x, size.y);
        }
    }
}
