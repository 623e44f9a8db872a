// Stand-in for UnityEngine.UI.ContentSizeFitter (sets the rect's height from the Text's preferred height).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode verticalFit;

        public virtual void SetLayoutVertical()
        {
            if (verticalFit == FitMode.Unconstrained)
                return;
            Text text = GetComponent<Text>();
            // Reads only a Text; Unity's fitter asks every layout element on the object.
            float height = verticalFit == FitMode.PreferredSize && text != null ? text.preferredHeight : 0f;
            ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
