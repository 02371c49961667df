// Stand-in for UnityEngine.UI.ColorBlock: the tints a selectable shows in each of its states.
namespace UnityEngine.UI
{
    public partial struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
    }
}
