// Stand-in for UnityEngine.UI.LayoutGroup: the padding and child alignment the mod sets.
namespace UnityEngine.UI
{
    public partial class LayoutGroup
    {
        public RectOffset padding = new();

        public TextAnchor childAlignment = TextAnchor.UpperLeft;
    }
}
