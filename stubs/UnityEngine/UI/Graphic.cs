// Stand-in for UnityEngine.UI.Graphic: a coloured UI element on a RectTransform that can catch raycasts.
namespace UnityEngine.UI
{
    public partial class Graphic
    {
        public Color color = Color.white;

        public bool raycastTarget = true;

        // A graphic always sits on a RectTransform: a plain Transform is replaced when it is added.
        public RectTransform rectTransform => RectTransform.Require(gameObject);

        protected internal override void Awake() => RectTransform.Require(gameObject);
    }
}
