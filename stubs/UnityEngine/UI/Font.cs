// Stand-in for UnityEngine.Font (a fixed-width metric: every character advances half the font size).
namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int advance;
    }

    public sealed class Font : Object
    {
        internal static int Advance(int size)
        {
            return Mathf.CeilToInt(size * 0.5f);
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { advance = Advance(size) };
            return true;
        }

        // Every character is available at once, so there is nothing to render ahead.
        public void RequestCharactersInTexture(string characters, int size)
        {
        }
    }
}
