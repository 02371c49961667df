// Stand-in for UnityEngine.UI.LayoutElement: sizes a UI element asks of its layout group; a negative value leaves that size to the element's content.
namespace UnityEngine.UI
{
    public partial class LayoutElement
    {
        public bool ignoreLayout;

        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
        public float flexibleWidth = -1f;
        public float flexibleHeight = -1f;
    }
}
