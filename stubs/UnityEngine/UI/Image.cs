// Stand-in for UnityEngine.UI.Image: a graphic that draws a sprite in one of the image modes.
namespace UnityEngine.UI
{
    public partial class Image
    {
        public Sprite sprite;

        public Type type;
    }
}
