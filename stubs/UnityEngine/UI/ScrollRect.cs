// Stand-in for UnityEngine.UI.ScrollRect: the viewport and content it scrolls and how it moves.
namespace UnityEngine.UI
{
    public partial class ScrollRect
    {
        public RectTransform viewport;

        public RectTransform content;

        public bool horizontal = true;

        public bool vertical = true;

        public MovementType movementType = MovementType.Elastic;

        public float scrollSensitivity = 1f;
    }
}
