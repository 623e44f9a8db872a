// Stand-in for UnityEngine.UI.Text (text, font, size; preferred height from the font's fixed-width metric).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public Font font;
        public int fontSize = 14;
        [SerializeField] string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        // Lines after word-wrapping at the rect's width, each fontSize high.
        public virtual float preferredHeight
        {
            get
            {
                if (font == null)
                    return 0f;
                float width = rectTransform.rect.width;
                int advance = Font.Advance(fontSize), lines = 0;
                foreach (string paragraph in m_Text.Split('\n'))
                {
                    lines++;
                    int x = 0;
                    foreach (string word in paragraph.Split(' '))
                    {
                        int w = word.Length * advance;
                        if (x > 0 && x + advance + w > width)
                        {
                            lines++;
                            x = w;
                        }
                        else
                            x += (x > 0 ? advance : 0) + w;
                    }
                }
                // Each line counts exactly fontSize here; Unity takes line height from the font's
                // metrics and the lineSpacing setting.
                return lines * fontSize;
            }
        }
    }
}
